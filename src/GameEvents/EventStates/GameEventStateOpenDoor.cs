/*
 * On entering the state, swings the children marked RightDoorMarker and LeftDoorMarker about their
 * Y axes in opposite directions, then optionally shrinks the parent object away. Each door gets
 * its own DOTween sequence, so when both are present they move at the same time.
 */
using DG.Tweening;
using UnityEngine;

namespace GameEvents.EventStates
{
    public class GameEventStateOpenDoor : GameEventState
    {
        [SerializeField] protected float _rotationTime;
        [SerializeField] protected float _rotationAngle;
        [SerializeField] protected Ease _rotationEase;
        [SerializeField] protected float _pauseDuration;
        [SerializeField] protected float _fadeOutDuration;
        [SerializeField] protected bool _vanish = true;

        protected override void OnEnterLogic()
        {
            GameObject rightDoor = _parentGameObject.GetComponentInChildren<RightDoorMarker>()?.gameObject;
            GameObject leftDoor = _parentGameObject.GetComponentInChildren<LeftDoorMarker>()?.gameObject;

            // When neither marker is found, nothing animates and the parent does not vanish. When
            // only one is found, only that door turns.
            if (rightDoor == null && leftDoor == null)
            {
                Debug.LogWarning("Door objects not found for door opening: RightDoorMarker and LeftDoorMarker");
                return;
            }

            //rotate
            if (rightDoor != null)
            {
                RotateObject(rightDoor, _rotationAngle);
            }
            if (leftDoor != null)
            {
                // The left door turns by the negated angle, so 90 gives 90 for the right door and
                // -90 for the left, mirroring each other.
                RotateObject(leftDoor, -_rotationAngle);
            }
        }

        protected void RotateObject(GameObject doorObject, float angle)
        {
            Sequence sequence = DOTween.Sequence();

            sequence.Append(doorObject.transform.DOLocalRotate(new Vector3(0, angle, 0), _rotationTime, RotateMode.Fast).SetEase(_rotationEase));

            // With _vanish off, the door stays open at full scale. With it on, each sequence waits
            // the pause and then scales the parent to zero.
            if (_vanish)
            {
                //pause
                sequence.AppendInterval(_pauseDuration);

                //fadeOut
                sequence.Append(_parentGameObject.transform.DOScale(new Vector3(0, 0, 0), _fadeOutDuration));
            }
        }

        protected override void OnExitLogic()
        {
        }
    }
}
