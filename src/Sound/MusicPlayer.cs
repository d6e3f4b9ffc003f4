using UnityEngine;
using UnityEngine.Audio;

namespace Sound
{
    /// <summary>
    /// Dedicated player for ambience and music - the one OST slot (SCREEN_01's track), the two Victory beds
    /// and the Defeat track.
    ///
    /// Kept apart from SoundPlayer on purpose: that one is a pool of one-shots, and a long playing track
    /// occupying a one-shot voice would block sound effects from starting. Two players just means there is
    /// one voice here and up to sixteen voices there, which is almost free.
    ///
    /// Everything fades - playback is on unscaled time, so a fade still runs while the game is paused, which
    /// is where the Defeat track's fade-out has to happen.
    ///
    /// The player's Music Volume slider and the mixer's AudioVolumeSettings.MusicParameter are the same
    /// thing: this source routes into the Music group, and the mixer multiplies that into Master. This class
    /// owns only the per-track level (MusicTrack.Volume) and the fade.
    /// </summary>
    public class MusicPlayer : MonoBehaviour
    {
        /// <summary>
        /// Lazily created singleton, kept across scene loads. Only Play creates it; FadeOut never
        /// does.
        /// </summary>
        private static MusicPlayer _instance;
        /// <summary>
        /// Set once Application.quitting fires. From then on Resolve returns null and FadeOut does
        /// nothing, so a Play during teardown cannot build a fresh player.
        /// </summary>
        private static bool _applicationIsQuitting;

        [SerializeField] private bool _debug;

        private AudioSource _source;
        private MusicTrack _track;
        /// <summary>
        /// Set when a clip first starts and never cleared here. A silent track is told apart by
        /// _paused, not by this flag.
        /// </summary>
        private bool _active;
        private bool _paused;

        /// <summary>Current level multiplier, 0..1. Drives the volume; _paused follows from it reaching 0.</summary>
        private float _fade;

        /// <summary>Where the fade is heading. 0 also pauses the source once it lands.</summary>
        private float _fadeTarget;
        private float _fadeSeconds;

        /// <summary>
        /// Once per player instance, not per caller, so a missing clip warns a single time per
        /// session.
        /// </summary>
        private bool _reportedMissingClip;

        // Static state lives only for a play session, so the gate has to be reset at launch - otherwise a
        // quit (where OnDestroy also runs and would clear the instance) would leave it stuck true and Resolve
        // would refuse to bring the player back.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            _instance = null;
            _applicationIsQuitting = false;
        }

        /// <summary>Fades in and plays <paramref name="track"/>, or swaps to it if something else is playing.</summary>
        public static void Play(MusicTrack track, Object owner = null)
        {
            MusicPlayer player = Resolve();
            if (player == null) return;

            player.PlayTrack(track, owner);
        }

        /// <summary>
        /// Fades the current track out and pauses it. A no-op when nothing is playing - called as
        /// "make sure this has stopped" as often as it is called as "stop this".
        /// </summary>
        public static void FadeOut(float seconds, Object owner = null)
        {
            // Nothing to fade when no player exists, so this skips Resolve rather than creating an
            // empty one.
            if (_instance == null || _applicationIsQuitting) return;

            _instance.FadeOutTrack(seconds, owner);
        }

        private static MusicPlayer Resolve()
        {
            if (!Application.isPlaying || _applicationIsQuitting) return null;
            if (_instance != null) return _instance;

            GameObject go = new GameObject("MusicPlayer");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<MusicPlayer>();
            return _instance;
        }

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Debug.LogError("MUSIC PLAYER : Already instanced");
                // Removes only this component. It returns before subscribing to quitting, so
                // OnDestroy's unsubscribe and instance check leave the live player alone.
                Destroy(this);
                return;
            }

            _instance = this;
            Application.quitting += OnApplicationQuitting;

            _source = gameObject.AddComponent<AudioSource>();
            _source.playOnAwake = false;
            _source.loop = true;
            _source.spatialBlend = 0f;
            // 0 is the highest priority, so the music voice is the last to be culled when the
            // engine runs short of voices.
            _source.priority = 0;
            // Keeps ticking while the game is paused, so a pause menu does not stop the track dead.
            _source.ignoreListenerPause = true;
            // Starts silent, so the first audible level always comes from a fade.
            _source.volume = 0f;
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

        private void PlayTrack(MusicTrack track, Object owner)
        {
            if (track == null || !track.IsAuthored)
            {
                if (!_reportedMissingClip)
                {
                    _reportedMissingClip = true;
                    string callerName = owner != null ? owner.name : "unknown caller";
                    Debug.LogWarning($"MUSIC PLAYER : {callerName} asked for a music track with no clip - nothing plays.", owner);
                }

                return;
            }

            // Matched by clip, not by MusicTrack. A different track with the same clip continues
            // playback but takes on its own volume and mixer group.
            if (_active && _source.clip == track.Clip)
            {
                // Same track back before the fade-out finished: resume rather than restart. This is the
                // normal way back from a pause menu.
                if (_paused)
                {
                    Log(
                        $"'{track.Clip.name}' resuming at {_source.time:0.0}s",
                        owner);

                    _track = track;
                    _source.outputAudioMixerGroup = track.MixerGroup;

                    _source.UnPause();
                    _paused = false;
                    StartFade(1f, track.FadeInSeconds);
                    return;
                }

                // A target of 1 means it is already at full level or fading up to it.
                if (_fadeTarget >= 1f)
                {
                    Log($"'{track.Clip.name}' already playing - nothing to do", owner);
                    return;
                }

                // Still audible but heading down: swing it back up from wherever it is. Restarting would cut
                // the track.
                Log(
                    $"'{track.Clip.name}' fading out - fading back in from {_fade:0.00}",
                    owner);

                _track = track;
                _source.outputAudioMixerGroup = track.MixerGroup;
                StartFade(1f, track.FadeInSeconds);
                return;
            }

            if (_active)
            {
                Log($"'{_source.clip.name}' replaced by '{track.Clip.name}'", owner);
            }
            else
            {
                Log($"'{track.Clip.name}' starting", owner);
            }

            // A swap is a hard cut of the old clip. Only the new one fades in.
            _source.Stop();

            _track = track;
            _source.clip = track.Clip;
            _source.outputAudioMixerGroup = track.MixerGroup;
            // Level set to silence before Play, so the new clip's first frame is not heard at full
            // volume.
            _fade = 0f;
            ApplyLevel();

            _source.Play();

            _active = true;
            _paused = false;
            StartFade(1f, track.FadeInSeconds);
        }

        private void FadeOutTrack(float seconds, Object owner)
        {
            // Also a no-op before anything has played. A second call during a fade-out restarts it
            // from the current level with the new duration.
            if (!_active || _paused) return;

            Log(
                $"'{_source.clip.name}' fading out over {seconds:0.##}s",
                owner);

            StartFade(0f, seconds);
        }

        private void StartFade(float target, float seconds)
        {
            _fadeTarget = target;
            _fadeSeconds = seconds;

            // A zero or negative duration lands at once. This also keeps Update from dividing by a
            // zero _fadeSeconds, because _fade already equals _fadeTarget.
            if (seconds <= 0f)
            {
                SettleFade(target);
            }
        }

        /// <summary>
        /// Moves _fade towards _fadeTarget on unscaled time - MoveTowards on a 0..1 value, so a 1.5s fade is
        /// 1.5s whatever timeScale is.
        /// </summary>
        private void Update()
        {
            if (!_active || _paused || Mathf.Approximately(_fade, _fadeTarget)) return;

            // The rate covers the full 0..1 range. For a 1.5s fade at 60 fps, each frame adds
            // about 0.011. Resuming from 0.4 therefore reaches 1 in about 0.9s, not 1.5s.
            float step = Time.unscaledDeltaTime / _fadeSeconds;
            float next = Mathf.MoveTowards(_fade, _fadeTarget, step);

            // Snaps exactly onto the target, so no tiny remainder keeps Update running and a
            // target of 0 reaches the pause.
            if (Mathf.Approximately(next, _fadeTarget))
            {
                SettleFade(_fadeTarget);
                return;
            }

            _fade = next;
            ApplyLevel();
        }

        private void SettleFade(float target)
        {
            _fade = target;
            ApplyLevel();

            // Only a fade to silence pauses the source. Reaching full level just holds.
            if (target > 0f) return;

            Log(
                $"'{_source.clip.name}' paused at {_source.time:0.0}s",
                null);

            // Pause keeps the play position, which is what lets PlayTrack resume at _source.time.
            _source.Pause();
            _paused = true;
        }

        private void ApplyLevel()
        {
            float trackVolume = _track != null ? _track.Volume : 1f;
            // Eased rather than linear. Fade 0.25 gives 0.156, and with Volume 0.8 that makes a
            // source volume of 0.125. Fade 0.5 gives exactly half.
            _source.volume = trackVolume * Mathf.SmoothStep(0f, 1f, _fade);
        }

        private void Log(string message, Object owner)
        {
            if (!_debug) return;

            Debug.Log(
                $"MUSIC PLAYER : {message}", owner);
        }
    }
}
