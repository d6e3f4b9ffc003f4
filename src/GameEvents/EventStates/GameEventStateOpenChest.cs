/*
 * On entering the state, plays a DOTween sequence that swings the chest lid about its X axis,
 * waits, then shrinks the whole parent object to zero scale.
 */
using DG.Tweening;
using UnityEngine;

namespace GameEvents.EventStates
{
    public class GameEventStateOpenChest : GameEventState
    {
        [SerializeField] protected float _rotationTime;
        [SerializeField] protected float _rotationAngle;
        [SerializeField] protected Ease _rotationEase;
        [SerializeField] protected float _pauseDuration;
        [SerializeField] protected float _fadeOutDuration;

        private float endTime;
        
        protected override void OnEnterLogic()
        {
            Sequence sequence = DOTween.Sequence();
            
            // The lid is the child carrying ChestCoverMarker; when none is found, the ?. leaves
            // chestCover null.
            GameObject chestCover = _parentGameObject.GetComponentInChildren<ChestCoverMarker>()?.gameObject;
            
            float pause = _pauseDuration;
            
            //rotate
            if (chestCover != null)
            {
                sequence.Append(chestCover.transform.DOLocalRotate(new Vector3(_rotationAngle, 0, 0), _rotationTime, RotateMode.Fast).SetEase(_rotationEase));
            }
            else
            {
                // Without a lid, the rotation time is added to the pause so the shrink starts at
                // the same moment. With a 0.5 s rotation and a 1 s pause, the shrink begins after
                // 1.5 s either way.
                pause += _rotationTime;
            }

            sequence.AppendInterval(pause);

            //fadeOut
            sequence.Append(_parentGameObject.transform.DOScale(new Vector3(0, 0, 0), _fadeOutDuration));
        }

        protected override void OnExitLogic()
        {
        }
    }
}
