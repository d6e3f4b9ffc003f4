/*
 * Holds a position and a rotation for a card, set through the two setters and read through the
 * properties. Until it is set, the position is the zero vector and the rotation is identity.
 * Nothing in this class moves the card.
 */
using UnityEngine;

namespace DecksOfCards
{
    public class CardReadyPosition : MonoBehaviour
    {
        private Vector3 _readyPosition;

        private Quaternion _readyRotation = Quaternion.identity;

        public Vector3 ReadyPosition => _readyPosition;

        public Quaternion ReadyRotation => _readyRotation;

        public void SetReadyPosition(Vector3 position)
        {
            _readyPosition = position;
        }

        public void SetReadyRotation(Quaternion rotation)
        {
            _readyRotation = rotation;
        }
    }
}
