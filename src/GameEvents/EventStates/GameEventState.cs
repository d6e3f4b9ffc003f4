/*
 * Base state of a game event. On entry it records its start time and a preset-scaled duration,
 * shows its object, then runs the subclass entry logic and the matching action components. A tick
 * returns the configured next state once that duration has passed, and otherwise returns the
 * subclass's tick result. Exit runs the subclass logic and then hides the object.
 */
using Settings;
using UnityEngine;

namespace GameEvents.EventStates
{
    public class GameEventState : MonoBehaviour
    {
        [SerializeField]
        protected GameEventState _nextState;

        [SerializeField]
        protected float _duration;

        [Tooltip("Which wait of the animation speed preset this state is. NONE keeps the authored duration whatever the preset.")]
        [SerializeField]
        protected AnimationSpeedCategory _speedCategory;

        [Tooltip("SEQUENTIAL: the next state starts when this one ends. PARALLEL: the next state starts with this one, and this one goes on alongside until its own Duration ends; the event ends once every state has.")]
        [SerializeField]
        protected GameEventStateMode _mode;

        protected float _startTime;
        protected float _scaledDuration;
        protected GameObject _parentGameObject;

        public GameEventStateMode Mode => _mode;
        public GameEventState NextState => _nextState;

        protected virtual void OnEnterLogic() { }
        protected virtual void OnExitLogic() { }

        protected virtual GameEventState OnTickLogic()
        {
            return this;
        }

        public void OnEnter(GameObject parentGameObject)
        {
            _parentGameObject = parentGameObject;
            _startTime = Time.time;
            // Subclass entry logic runs after these assignments, so it can read the parent object
            // and the start time.
            _scaledDuration = AnimationSpeed.Scale(_speedCategory, _duration);
            gameObject.SetActive(true);

            OnEnterLogic();

            PlayEnterActions();
        }

        protected void PlayEnterActions()
        {
            PlayActions(GameEventPhaseEnum.OnEnter);
        }

        protected void PlayActions(GameEventPhaseEnum phase)
        {
            // Actions are taken from this state's own object, and only those whose phase matches
            // are run.
            var actions = GetComponents<GameEventAction>();
            foreach (var action in actions)
            {
                if (action.Phase == phase)
                {
                    action.Execute(_parentGameObject);
                }
            }
        }

        public void OnExit()
        {
            OnExitLogic();
            gameObject.SetActive(false);
        }

        public GameEventState OnTick()
        {
            // A zero scaled duration returns the next state on the first tick. The tick that ends
            // a state never runs its subclass tick logic.
            if (Time.time - _startTime >= _scaledDuration)
            {
                return _nextState;
            }

            return OnTickLogic();
        }
    }
}
