/*
 * Moves the parent object straight down with a DOTween tween over the set duration, at the set
 * speed.
 */
using DG.Tweening;
using UnityEngine;

namespace GameEvents.EventStates
{
    public class GameEventActionSink : GameEventAction
    {
        [SerializeField]
        private float _speed;

        [SerializeField]
        private float _duration;

        [SerializeField]
        private Ease _ease = Ease.Linear;

        public override void Execute(GameObject parentGameObject)
        {
            if (parentGameObject == null)
            {
                Debug.LogWarning("Cannot execute sink action: parent game object is null.");
                return;
            }

            // If either value is zero or below, nothing moves and only a warning is logged.
            if (_speed <= 0 || _duration <= 0)
            {
                Debug.LogWarning("Cannot execute sink action: speed and duration must be greater than zero.");
                return;
            }

            // The distance is speed × duration: a speed of 2 for 1.5 seconds lowers the object by
            // 3 from its current height.
            float targetY = parentGameObject.transform.position.y - (_speed * _duration);
            parentGameObject.transform
                .DOMoveY(targetY, _duration)
                .SetEase(_ease)
                .SetLink(parentGameObject);
        }
    }
}
