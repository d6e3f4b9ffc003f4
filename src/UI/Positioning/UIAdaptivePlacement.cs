/*
 * Serializable settings for where a pop-up opens next to its source: a side, a gap, an extra
 * offset, and whether the gap is measured in screen pixels. It only holds these values. The field
 * initializers give a right-side default with zero offset, which the two-argument constructor
 * keeps, along with a gap in the source's own units.
 */
using System;
using UnityEngine;

namespace UI.Positioning
{
    /// <summary>
    /// Where a pop-up opens against its source: the side, the gap and a nudge.
    /// </summary>
    [Serializable]
    public class UIAdaptivePlacement
    {
        public UIPositioningSide Side = UIPositioningSide.Right;
        public float Distance;
        public Vector2 Offset = Vector2.zero;
        [Tooltip("Distance in screen pixels rather than in the source's units.")]
        public bool ScreenSpaceDistance;

        public UIAdaptivePlacement(UIPositioningSide side, float distance)
        {
            Side = side;
            Distance = distance;
        }

        public UIAdaptivePlacement(UIPositioningSide side, float distance, Vector2 offset, bool screenSpaceDistance)
        {
            Side = side;
            Distance = distance;
            Offset = offset;
            ScreenSpaceDistance = screenSpaceDistance;
        }
    }
}
