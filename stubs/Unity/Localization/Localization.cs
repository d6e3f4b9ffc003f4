// Stand-in of Unity's Localization package (Locale, LocalizationSettings, AsyncOperationHandle) for this game's console player.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded }

    public struct AsyncOperationHandle<TObject>
    {
        private readonly Func<float> m_Progress;

        internal AsyncOperationHandle(Func<float> progress) { m_Progress = progress; }

        public bool IsValid() => m_Progress != null;
        public float PercentComplete => m_Progress != null ? Mathf.Clamp01(m_Progress()) : 0f;
        public bool IsDone => IsValid() && PercentComplete >= 1f;
        public AsyncOperationStatus Status => IsDone ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None;
        /// <summary>
        /// This is always null and Status never reports a failure in this stub, while in Unity a
        /// failed operation puts its exception here.
        /// </summary>
        public Exception OperationException => null;
    }
}

namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject { }
}

namespace UnityEngine.Localization.Settings
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public class LocalizationSettings : ScriptableObject
    {
        private const int InitializationFrames = 10;
        private static Locale s_Selected;
        private static int s_InitStartFrame = -1;

        /// <summary>The selected locale: one "en" locale, as nothing selects another here.</summary>
        public static Locale SelectedLocale => s_Selected ?? (s_Selected = new Locale { name = "en" });

        /// <summary>Starts on first use and completes InitializationFrames frames later.</summary>
        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation
        {
            get
            {
                if (s_InitStartFrame < 0 || Time.frameCount < s_InitStartFrame) s_InitStartFrame = Time.frameCount;
                return new AsyncOperationHandle<LocalizationSettings>(() => (Time.frameCount - s_InitStartFrame) / (float)InitializationFrames);
            }
        }
    }
}
