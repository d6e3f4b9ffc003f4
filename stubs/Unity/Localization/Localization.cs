// Stand-in of Unity's Localization package (Locale, LocalizationSettings, AsyncOperationHandle) for this game's console player.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly Func<float> m_Progress;
        private readonly TObject m_Result;

        internal AsyncOperationHandle(Func<float> progress, TObject result)
        {
            m_Progress = progress;
            m_Result = result;
        }

        public bool IsValid() => m_Progress != null;
        public float PercentComplete => m_Progress != null ? Mathf.Clamp01(m_Progress()) : 0f;
        public bool IsDone => IsValid() && PercentComplete >= 1f;
        public AsyncOperationStatus Status => IsDone ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None;
        public Exception OperationException => null;
        public TObject Result => IsDone ? m_Result : default;
    }
}

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier
    {
        [SerializeField] private string m_Code;

        public LocaleIdentifier(string code) { m_Code = code; }

        public string Code => m_Code;
        public override string ToString() => m_Code;
    }

    public class Locale : ScriptableObject
    {
        [SerializeField] private LocaleIdentifier m_Identifier;

        public LocaleIdentifier Identifier { get => m_Identifier; set => m_Identifier = value; }

        public static Locale CreateLocale(string code)
        {
            var locale = CreateInstance<Locale>();
            locale.m_Identifier = new LocaleIdentifier(code);
            locale.name = code;
            return locale;
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public class LocalizationSettings : ScriptableObject
    {
        private const int InitializationFrames = 10;
        private static Locale s_Selected;
        private static int s_InitStartFrame = -1;

        /// <summary>The selected locale ("en" until something selects another).</summary>
        public static Locale SelectedLocale
        {
            get => s_Selected ?? (s_Selected = Locale.CreateLocale("en"));
            set => s_Selected = value;
        }

        /// <summary>Starts on first use and completes InitializationFrames frames later.</summary>
        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation
        {
            get
            {
                if (s_InitStartFrame < 0 || Time.frameCount < s_InitStartFrame) s_InitStartFrame = Time.frameCount;
                return new AsyncOperationHandle<LocalizationSettings>(
                    () => (Time.frameCount - s_InitStartFrame) / (float)InitializationFrames, null);
            }
        }
    }
}
