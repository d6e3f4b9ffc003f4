// Stand-in of Unity Visual Scripting's UnityObjectUtility.IsDestroyed for this game's console player.
namespace Unity.VisualScripting
{
    public static class UnityObjectUtility
    {
        /// <summary>True for an object that exists as a reference but has been destroyed.</summary>
        public static bool IsDestroyed(this UnityEngine.Object target) => !ReferenceEquals(target, null) && target == null;
    }
}
