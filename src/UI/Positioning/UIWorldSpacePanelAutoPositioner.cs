using UnityEngine;

namespace UI.Positioning
{
    /// <summary>
    /// Places a panel beside a target in the world.
    /// </summary>
    public static class UIWorldSpacePanelAutoPositioner
    {
        /// <summary>
        /// Puts the panel the offset to the right of the target. There is no camera to project
        /// through, so the canvas and bounds are not needed.
        /// </summary>
        public static bool TryAutoPosition(RectTransform panel, Transform worldTarget, float offset, Canvas canvas, RectTransform bounds = null)
        {
            panel.position = worldTarget.position + Vector3.right * offset;
            return true;
        }
    }
}
