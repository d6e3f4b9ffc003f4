/*
 * Raises an object by a set height, spreading the rise evenly over its own duration. On exit it
 * either shows or hides the object.
 */
using UnityEngine;

namespace GameEvents.EventStates
{
    public class GameEventSprung : GameEventState
    {
        [SerializeField]
        protected GameObject _sprungObject;

        [SerializeField]
        protected float _sprungHeigth;

        [SerializeField]
        protected float _sprungDuration;

        [SerializeField]
        protected bool _disableOnExit;

        private float endTime;

        protected override void OnEnterLogic()
        {
            // The rise is timed with the unscaled duration, not the state's scaled one.
            endTime = Time.time + _sprungDuration;
        }

        protected override void OnExitLogic()
        {
            GetSprungObject().SetActive(!_disableOnExit);
        }

        protected override GameEventState OnTickLogic()
        {
            if (Time.time < endTime)
            {
                // Each fixed step adds height × step time / duration: a height of 2, a duration of
                // 0.5 and a 0.02 step lift the object 0.08 per tick.
                GetSprungObject().transform.position += new Vector3(0, _sprungHeigth, 0) * Time.deltaTime / _sprungDuration;
            }
            return this;
        }

        protected GameObject GetSprungObject()
        {
            return _sprungObject != null ? _sprungObject : _parentGameObject;
        }
    }
}
