using System;
using UnityEngine;

namespace UI.Positioning
{
    /// <summary>
    /// Places a pop-up beside a source transform, on the side its placement names. The placement
    /// is read through a source function at every placement; the source defaults to this object.
    /// </summary>
    public class UIAdaptivePositioning : MonoBehaviour
    {
        [SerializeField] private UIAdaptivePlacement _placement = new UIAdaptivePlacement(UIPositioningSide.Right, 10f);

        private Func<UIAdaptivePlacement> _placementSource;
        private Transform _sourceTransform;

        private UIAdaptivePlacement Placement => _placementSource?.Invoke() ?? _placement;

        private Transform SourceTransform => _sourceTransform != null ? _sourceTransform : transform;

        public void SetPlacementSource(Func<UIAdaptivePlacement> placementSource)
        {
            _placementSource = placementSource;
        }

        public void SetSourceTransform(Transform source)
        {
            _sourceTransform = source;
        }

        /// <summary>
        /// Moves the pop-up next to the source's rect, on the placement's side.
        /// </summary>
        public void Place(RectTransform popUp)
        {
            UIAdaptivePlacement placement = Placement;
            if (!(SourceTransform is RectTransform source))
            {
                return;
            }

            Rect rect = source.rect;
            Vector2 local = placement.Side switch
            {
                UIPositioningSide.Left => new Vector2(rect.xMin - placement.Distance, rect.center.y),
                UIPositioningSide.Top => new Vector2(rect.center.x, rect.yMax + placement.Distance),
                UIPositioningSide.Bottom => new Vector2(rect.center.x, rect.yMin - placement.Distance),
                _ => new Vector2(rect.xMax + placement.Distance, rect.center.y),
            };
            popUp.position = source.TransformPoint(local + placement.Offset);
        }
    }
}
