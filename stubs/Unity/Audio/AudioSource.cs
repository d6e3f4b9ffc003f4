// Stand-in of Unity's audio for this game's console player: nothing is heard, so plays, pauses, stops and mixer changes print `[audio] ...`.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Linear mode (1) has no member here, so only logarithmic and custom rolloff can be
    /// set.
    /// </summary>
    public enum AudioRolloffMode { Logarithmic = 0, Custom = 2 }
    public enum AudioSourceCurveType { CustomRolloff }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>Stand-in helper for content: a silent clip of that name lasting that many seconds.</summary>
        public static AudioClip Create(string name, float seconds) => new AudioClip { name = name, length = seconds };
    }

    public sealed class AudioListener : Behaviour
    {
        private static bool s_Pause;
        private static float s_Volume = 1f;

        public static bool pause
        {
            get => s_Pause;
            set
            {
                if (s_Pause != value) AudioLog.Print("listener pause " + (value ? "on" : "off"));
                s_Pause = value;
            }
        }

        public static float volume
        {
            get => s_Volume;
            set
            {
                if (s_Volume != value) AudioLog.Print("listener volume " + AudioLog.F(value));
                s_Volume = value;
            }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private Audio.AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_SpatialBlend;
        [SerializeField] private int m_Priority = 128;
        [SerializeField] private bool m_IgnoreListenerPause;
        [SerializeField] private float m_DopplerLevel = 1f;
        [SerializeField] private float m_MinDistance = 1f;
        [SerializeField] private float m_MaxDistance = 500f;
        [SerializeField] private AudioRolloffMode m_RolloffMode;
        private bool m_Playing;
        private bool m_Paused;
        private float m_TimeBase;
        private float m_StartedAt;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }
        public int priority { get => m_Priority; set => m_Priority = value; }
        public bool ignoreListenerPause { get => m_IgnoreListenerPause; set => m_IgnoreListenerPause = value; }
        public float dopplerLevel { get => m_DopplerLevel; set => m_DopplerLevel = value; }
        public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }
        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }
        public AudioRolloffMode rolloffMode { get => m_RolloffMode; set => m_RolloffMode = value; }

        /// <summary>
        /// Position keeps advancing while AudioListener.pause is on, unlike Unity, where listener
        /// pause holds every source whose ignoreListenerPause is off.
        /// </summary>
        private float Elapsed => m_Playing ? m_TimeBase + (Time.unscaledTime - m_StartedAt) * m_Pitch : m_TimeBase;

        /// <summary>Play position in seconds: advances with unscaled time while playing, holds while paused.</summary>
        public float time
        {
            get
            {
                float t = Elapsed, len = m_Clip != null ? m_Clip.length : 0f;
                if (len <= 0f) return 0f;
                return m_Loop ? Mathf.Repeat(t, len) : Mathf.Min(t, len);
            }
        }

        public bool isPlaying => m_Playing && m_Clip != null && (m_Loop || Elapsed < m_Clip.length);

        public void Play()
        {
            m_TimeBase = 0f;
            m_StartedAt = Time.unscaledTime;
            m_Playing = m_Clip != null;
            m_Paused = false;
            AudioLog.Print("play " + Describe(m_Clip) + (m_Loop ? " loop" : "") + " vol " + AudioLog.F(m_Volume) + Group());
        }

        public void Stop()
        {
            if (m_Playing || m_Paused) AudioLog.Print("stop " + Describe(m_Clip));
            m_Playing = false;
            m_Paused = false;
            m_TimeBase = 0f;
        }

        public void Pause()
        {
            if (!m_Playing) return;
            m_TimeBase = Elapsed;
            m_Playing = false;
            m_Paused = true;
            AudioLog.Print("pause " + Describe(m_Clip) + " at " + AudioLog.F(time, "0.0") + "s");
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_StartedAt = Time.unscaledTime;
            m_Playing = true;
            m_Paused = false;
            AudioLog.Print("unpause " + Describe(m_Clip) + " at " + AudioLog.F(time, "0.0") + "s");
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            string at = m_SpatialBlend > 0f
                ? " at (" + AudioLog.F(transform.position.x, "0.0") + "," + AudioLog.F(transform.position.y, "0.0") + "," + AudioLog.F(transform.position.z, "0.0") + ")"
                : "";
            AudioLog.Print(Describe(clip) + " vol " + AudioLog.F(m_Volume * volumeScale) + " pitch " + AudioLog.F(m_Pitch) + Group() + at);
        }

        /// <summary>State only: no rolloff is computed here.</summary>
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { }

        /// <summary>Stand-in: the status `show` prints for a looping source with a clip, else null.</summary>
        internal string Status() =>
            m_Loop && m_Clip != null
                ? "[music " + Describe(m_Clip) + " " + (isPlaying ? "playing" : m_Paused ? "paused" : "stopped") + " vol " + AudioLog.F(m_Volume) + "]"
                : null;

        private string Group() => m_OutputAudioMixerGroup != null ? " group " + m_OutputAudioMixerGroup.name : "";
        private static string Describe(AudioClip c) => c != null ? "'" + c.name + "'" : "(no clip)";
    }

    internal static class AudioLog
    {
        internal static void Print(string line) => StandIn.Player.Output.WriteLine("[audio] " + line);
        internal static string F(float v, string format = "0.00") => v.ToString(format, CultureInfo.InvariantCulture);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Exposed = new Dictionary<string, float>();

        /// <summary>Stand-in helper for content: a mixer with these exposed parameters (all at 0 dB).</summary>
        public static AudioMixer Create(string name, params string[] exposedParameters)
        {
            var mixer = new AudioMixer { name = name };
            foreach (string p in exposedParameters) mixer.m_Exposed[p] = 0f;
            return mixer;
        }

        /// <summary>True and an `[audio] mixer NAME = VALUE` line for an exposed parameter; false otherwise.</summary>
        public bool SetFloat(string name, float value)
        {
            if (!m_Exposed.ContainsKey(name)) return false;
            m_Exposed[name] = value;
            AudioLog.Print("mixer " + name + " = " + AudioLog.F(value, "0.0"));
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; private set; }

        /// <summary>Stand-in helper for content: a group of that mixer.</summary>
        public static AudioMixerGroup Create(AudioMixer mixer, string name) => new AudioMixerGroup { audioMixer = mixer, name = name };
    }
}
