// Stand-in of Unity's Application for this game's console player: paths and flags from the player's options.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static event Action quitting;

        public static bool isPlaying => true;
        public static bool isEditor => StandIn.Player.IsEditor;
        /// <summary>
        /// Always LinuxPlayer here, whatever the host system; Unity reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath => StandIn.Player.DataPath;
        public static string temporaryCachePath => System.IO.Path.Combine(StandIn.Player.DataPath, "cache");
        public static string version => StandIn.Player.Version;

        public static void OpenURL(string url) => StandIn.Player.Output.WriteLine("[url] " + url);
        public static void Quit() => StandIn.Player.QuitRequested = true;
        public static bool CanStreamedLevelBeLoaded(string levelName) => StandIn.Player.FindScene(levelName, -1) != null;

        internal static void RaiseQuitting()
        {
            Action handlers = quitting;
            quitting = null;
            handlers?.Invoke();
        }
    }
}
