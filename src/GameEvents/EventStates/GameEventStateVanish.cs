/*
 * On entering the state, waits the configured pause, then shrinks the parent object to zero scale
 * over the fade duration, which defaults to 0.2 seconds.
 */
using DG.Tweening;
using UnityEngine;

namespace GameEvents.EventStates
{
    public class GameEventStateVanish : GameEventState
    {
        [SerializeField] protected float _pauseDuration;
        [SerializeField] protected float _fadeOutDuration = 0.2f;

        protected override void OnEnterLogic()
        {
            Sequence sequence = DOTween.Sequence();

            //pause
            sequence.AppendInterval(_pauseDuration);

            //fadeOut
            sequence.Append(_parentGameObject.transform.DOScale(new Vector3(0, 0, 0), _fadeOutDuration));
        }

        protected override void OnExitLogic()
        {
        }
    }
}
