using System.Collections.Generic;
using UnityEngine;

namespace Sound
{
    /// <summary>
    /// Plays SoundCues through a shared, fixed pool of AudioSources rather than creating a new source each
    /// time a sound is played.
    ///
    /// Every play in the game shares the pool's 16 voices; once all of them are busy, a new request is
    /// dropped. What keeps one clip from stacking several copies is <see cref="CoalescingWindow"/>: a second
    /// start of the same clip inside it is dropped, except where a cue opts into
    /// <see cref="SoundCue.AllowDuplicates"/>, which is for a sound that is meant to pile up.
    ///
    /// Music and ambience are deliberately not here - they belong on a dedicated player with its own
    /// source, where a long looping voice and a flurry of one-shots cannot evict each other.
    /// </summary>
    public class SoundPlayer : MonoBehaviour
    {
        /// <summary>
        /// The pool grows one voice at a time up to this cap and never shrinks.
        /// </summary>
        private const int MaxVoices = 16;

        private static SoundPlayer _instance;
        private static bool _applicationIsQuitting;

        [SerializeField] private bool _debug;

        /// <summary>
        /// Voices are never removed, so an index stays bound to the same voice.
        /// </summary>
        private readonly List<Voice> _voices = new List<Voice>();

        /// <summary>Unscaled time of each cue's last accepted play, for that cue's own debounce window.</summary>
        private readonly Dictionary<SoundCue, float> _lastPlayedByCue = new Dictionary<SoundCue, float>();

        /// <summary>Unscaled time of each clip's last start, for the coalescing window.</summary>
        private readonly Dictionary<AudioClip, float> _lastStartedByClip = new Dictionary<AudioClip, float>();

        /// <summary>
        /// Back-to-back starts of one clip under this are one sound by accident, not two wanted ones.
        /// </summary>
        private const float CoalescingWindow = 0.05f;

        /// <summary>
        /// How often <see cref="_lastPlayedByCue"/> is pruned of cues that have left their debounce window
        /// behind, so a throttled sound does not leave an entry behind forever.
        /// </summary>
        private const float DebouncePruneInterval = 30f;

        /// <summary>
        /// 0, so the first Update prunes an empty map and schedules the next pass 30s later.
        /// </summary>
        private float _nextDebouncePruneAt = 0f;

        // Pause tracking. AudioListener.pause holds every voice while unscaled time keeps running, so once a
        // pause lifts, the voices still playing have their ScheduledEnd pushed back by its length.
        private bool _wasPaused = false;
        private float _pauseStartedAt = 0f;

        // Static state lives only for a play session, so the gate has to be reset at launch - otherwise a
        // quit (where OnDestroy also runs and would clear the instance) would leave it stuck true and Resolve
        // would refuse to bring the player back.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            _instance = null;
            _applicationIsQuitting = false;
        }

        /// <summary>Plays a one-shot with no world position: UI, dice, board flips, chimes and motifs.</summary>
        public static void Play(SoundCue cue, Object owner = null)
        {
            // Checked before Resolve, so a blank cue never creates the player.
            if (cue == null || !cue.IsAuthored) return;

            SoundPlayer player = Resolve();
            if (player == null) return;

            player.PlayCue(cue, owner, null);
        }

        /// <summary>
        /// Plays a one-shot at a world position - the cue's SpatialBlend, min/max distance and rolloff
        /// apply.
        /// </summary>
        public static void PlayAt(SoundCue cue, Vector3 position, Object owner = null)
        {
            if (cue == null || !cue.IsAuthored) return;

            SoundPlayer player = Resolve();
            if (player == null) return;

            player.PlayCue(cue, owner, position);
        }

        private static SoundPlayer Resolve()
        {
            if (!Application.isPlaying || _applicationIsQuitting) return null;
            if (_instance != null) return _instance;

            GameObject go = new GameObject("SoundPlayer");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<SoundPlayer>();
            return _instance;
        }

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Debug.LogError("SOUND PLAYER : Already instanced");
                Destroy(this);
                return;
            }

            _instance = this;
            Application.quitting += OnApplicationQuitting;
        }

        private void OnDestroy()
        {
            Application.quitting -= OnApplicationQuitting;

            if (_instance == this)
            {
                _instance = null;
            }
        }

        private static void OnApplicationQuitting()
        {
            _applicationIsQuitting = true;
        }

        private void Update()
        {
            TrackGlobalPause();
            PruneDebounceEntries();
        }

        /// <summary>
        /// Extends voice ends by the time spent paused, so an AudioListener.pause toggle cannot release
        /// voices early.
        /// </summary>
        private void TrackGlobalPause()
        {
            bool paused = AudioListener.pause;

            if (paused && !_wasPaused)
            {
                _pauseStartedAt = Time.unscaledTime;
            }
            else if (!paused && _wasPaused)
            {
                // A voice due to end at 12.0, paused from 10.0 to 15.0, now ends at 17.0.
                float pauseDuration = Time.unscaledTime - _pauseStartedAt;

                // Only voices still playing when the pause began hold a ScheduledEnd worth shifting.
                for (int i = 0; i < _voices.Count; i++)
                {
                    if (_voices[i].ScheduledEnd > _pauseStartedAt)
                    {
                        _voices[i].ScheduledEnd += pauseDuration;
                    }
                }
            }

            _wasPaused = paused;
        }

        /// <summary>
        /// Drops debounce entries whose cue has left its window - without this they accumulate onto every
        /// distinct cue a throttled sound is ever played as, for the whole session.
        /// </summary>
        private void PruneDebounceEntries()
        {
            if (Time.unscaledTime < _nextDebouncePruneAt) return;
            // Entries are looked at no more than once per interval, so a stale one can linger up
            // to 30s past its window.
            _nextDebouncePruneAt = Time.unscaledTime + DebouncePruneInterval;

            // Collected first, because removing from a Dictionary while enumerating it throws.
            List<SoundCue> expired = new List<SoundCue>();
            foreach (KeyValuePair<SoundCue, float> entry in _lastPlayedByCue)
            {
                if (Time.unscaledTime - entry.Value > entry.Key.DebounceSeconds)
                {
                    expired.Add(entry.Key);
                }
            }

            for (int i = 0; i < expired.Count; i++)
            {
                _lastPlayedByCue.Remove(expired[i]);
            }
        }

        private void PlayCue(SoundCue cue, Object owner, Vector3? position)
        {
            float now = Time.unscaledTime;

            // Checks run before any timestamp is written. A dropped request therefore never
            // extends a debounce or coalescing window.
            if (IsWithinCueDebounce(cue, now))
            {
                LogDropped(cue, owner, "its own debounce window");
                return;
            }

            if (IsWithinCoalescingWindow(cue, now))
            {
                LogDropped(cue, owner, "the coalescing window - the same clip started moments ago");
                return;
            }

            Voice voice = TakeFreeVoice();
            if (voice == null)
            {
                LogDropped(cue, owner, $"no free voice ({MaxVoices} in use)");
                return;
            }

            // Drawn once, so the voice's pitch and its scheduled end agree.
            float pitch = ResolvePitch(cue);

            // Voices are reused, so group, pitch and spatial settings are all rewritten on every
            // play.
            voice.Source.outputAudioMixerGroup = cue.MixerGroup;
            voice.Source.pitch = pitch;

            ApplySpatial(voice.Source, cue, position);
            voice.Source.PlayOneShot(cue.Clip, cue.Volume);
            // A 2s clip ends 2.5s later at pitch 0.8, and 1s later at pitch 2. Voices are judged
            // free by this time, not by AudioSource.isPlaying.
            voice.ScheduledEnd = now + cue.Clip.length / pitch;

            if (cue.DebounceSeconds > 0f)
            {
                _lastPlayedByCue[cue] = now;
            }

            // Recorded for AllowDuplicates cues too, so a non-duplicate cue with the same clip
            // right after is still coalesced.
            _lastStartedByClip[cue.Clip] = now;
        }

        private bool IsWithinCueDebounce(SoundCue cue, float now)
        {
            if (cue.DebounceSeconds <= 0f) return false;

            return _lastPlayedByCue.TryGetValue(cue, out float lastPlayedAt) &&
                   (now - lastPlayedAt) < cue.DebounceSeconds;
        }

        private bool IsWithinCoalescingWindow(SoundCue cue, float now)
        {
            if (cue.AllowDuplicates) return false;

            return _lastStartedByClip.TryGetValue(cue.Clip, out float lastStartedAt) &&
                   (now - lastStartedAt) < CoalescingWindow;
        }

        private static void ApplySpatial(AudioSource source, SoundCue cue, Vector3? position)
        {
            // No position, or a cue authored fully 2D: plain 2D, with the source back at the player's own
            // position.
            if (!position.HasValue || cue.SpatialBlend <= 0f)
            {
                source.spatialBlend = 0f;
                source.transform.localPosition = Vector3.zero;
                return;
            }

            // Moves the voice in world space for this play. The next 2D play puts it back under
            // the player.
            source.transform.position = position.Value;
            source.spatialBlend = cue.SpatialBlend;

            // Clamped so a half-filled cue stays audible: a positive MinDistance, and a MaxDistance no
            // smaller than it.
            float minDistance = Mathf.Max(cue.MinDistance, 0.01f);
            source.maxDistance = Mathf.Max(cue.MaxDistance, minDistance);
            source.minDistance = minDistance;

            // A Custom mode with a null or keyless curve falls through to Logarithmic below.
            if (cue.Rolloff == AudioRolloffMode.Custom && cue.CustomRolloff != null && cue.CustomRolloff.length > 0)
            {
                source.rolloffMode = AudioRolloffMode.Custom;
                source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, cue.CustomRolloff);
                return;
            }

            // Logarithmic is the natural default when no custom curve was authored.
            source.rolloffMode = cue.Rolloff == AudioRolloffMode.Custom ? AudioRolloffMode.Logarithmic : cue.Rolloff;
        }

        private static float ResolvePitch(SoundCue cue)
        {
            // Kept above zero, so the ScheduledEnd division never divides by zero or goes
            // negative.
            float basePitch = Mathf.Max(cue.Pitch, 0.01f);
            if (cue.PitchVariation <= 0f) return basePitch;

            // Pitch 1 with variation 0.2 gives 0.8..1.2. Within the Inspector's 0.5 cap the factor
            // stays between 0.5 and 1.5.
            return basePitch * UnityEngine.Random.Range(1f - cue.PitchVariation, 1f + cue.PitchVariation);
        }

        private Voice TakeFreeVoice()
        {
            // A pause lifted this frame, before Update ran, shifts the voices' ends here first.
            TrackGlobalPause();
            // While the listener is paused the voices' ends have not been shifted yet, so none counts as free.
            if (!AudioListener.pause)
            {
                float now = Time.unscaledTime;
                for (int i = 0; i < _voices.Count; i++)
                {
                    // The lowest free index is reused first, so new voices are only made when
                    // every existing one is busy.
                    if (now >= _voices[i].ScheduledEnd) return _voices[i];
                }
            }

            if (_voices.Count >= MaxVoices) return null;

            GameObject go = new GameObject($"Voice {_voices.Count}");
            // false keeps the local zero position, so a new voice sits on the player object.
            go.transform.SetParent(transform, false);
            AudioSource source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = false;
            source.spatialBlend = 0f;
            // No doppler on a voice that is parented to the player and reused by every caller.
            source.dopplerLevel = 0f;

            // The end is 0 only until PlayCue sets it right after.
            Voice voice = new Voice { Source = source, ScheduledEnd = 0 };
            _voices.Add(voice);
            return voice;
        }

        private void LogDropped(SoundCue cue, Object owner, string reason)
        {
            if (!_debug) return;

            string callerName = owner != null ? owner.name : "unknown caller";
            Debug.Log($"SOUND PLAYER : dropped '{cue.Clip.name}' from {callerName} - {reason}", owner);
        }

        private class Voice
        {
            public AudioSource Source;
            public float ScheduledEnd;
        }
    }
}
