using UnityEngine;

namespace Visual
{
    /// <summary>
    /// Set on the hand: where a "viewed" card stands, as an offset from its resting place in the
    /// space of the hand's cards, and the rotation that faces the camera.
    /// </summary>
    public class CardRaiseLine : MonoBehaviour
    {
        [SerializeField] private Vector3 _raisedOffset = new Vector3(0f, 5f, 20f);

        /// <summary>
        /// The raised pose of a card resting at the given local position. Without a raise line
        /// above the card, the card stays where it rests and false is returned.
        /// </summary>
        public static bool TryGetRaisedPose(Transform card, Vector3 restingLocalPosition, out Vector3 raisedLocalPosition, out Quaternion raisedLocalRotation)
        {
            CardRaiseLine raiseLine = card.GetComponentInParent<CardRaiseLine>();
            if (raiseLine == null)
            {
                raisedLocalPosition = restingLocalPosition;
                raisedLocalRotation = card.localRotation;
                return false;
            }
            raisedLocalPosition = restingLocalPosition + raiseLine._raisedOffset;
            raisedLocalRotation = Quaternion.identity;
            return true;
        }
    }
}
