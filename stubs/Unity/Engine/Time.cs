// Stand-in of Unity's Time for this game's console player: 1/60 s a frame, scaled and unscaled time move together.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime => time;
        public static float unscaledDeltaTime => deltaTime;
        public static float realtimeSinceStartup => time;
        public static int frameCount { get; internal set; }
    }
}
