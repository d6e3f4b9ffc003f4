// Stand-in of Unity's Debug for this game's console player: log lines go to the player's output with a level prefix.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => true;

        public static void Log(object message) => Write("log", message, null);
        public static void Log(object message, Object context) => Write("log", message, context);
        public static void LogWarning(object message) => Write("warning", message, null);
        public static void LogWarning(object message, Object context) => Write("warning", message, context);
        public static void LogError(object message) => Write("error", message, null);
        public static void LogError(object message, Object context) => Write("error", message, context);
        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            // Only the first stack-trace line is printed; Unity's log keeps the whole trace.
            string at = exception.StackTrace?.Split('\n')[0].Trim();
            Write("error", exception.GetType().Name + ": " + exception.Message + (string.IsNullOrEmpty(at) ? "" : " (" + at + ")"), context);
        }

        private static void Write(string level, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            if (!ReferenceEquals(context, null))
            {
                text += " (" + context.name + ")";
            }
            StandIn.Player.Output.WriteLine("[" + level + "] " + text);
        }
    }
}
