// Stand-in hook of Unity's player loop for this game's console player: the tweens stage of each frame.
using System;

namespace StandIn
{
    public static class FrameHooks
    {
        public static event Action Tweens;

        internal static void RaiseTweens() => Tweens?.Invoke();
    }
}
