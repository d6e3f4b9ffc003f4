/*
 * Runs one spawned game event as a chain of states driven from FixedUpdate. A sequential state
 * ticks as the current state until it returns another state. The swap happens on the following
 * fixed step, where the old state exits and the new one enters. Parallel states are entered and
 * stepped past at once, then ticked from their own list until their duration ends. When the chain
 * and all parallel states are done, it unregisters from the game event manager, schedules its own
 * removal and may deactivate the object that triggered it.
 */
using System.Collections.Generic;
using GameEvents.EventStates;
using Managers;
using UnityEngine;
using Utils;

namespace GameEvents
{
    public class GameEventController : MonoBehaviour
    {
        [SerializeField]
        private bool _inhibitsInteraction;

        [SerializeField]
        private GameEventState _startingState;

        [SerializeField]
        private bool _disableTriggeringObjectOnEnd;

        // Parallel states only progress while they sit in this list.
        private readonly List<GameEventState> _parallelStates = new List<GameEventState>();

        private GameObject _parentGameObject;
        private GameEventState _currentState;
        private GameEventState _nextState;
        private bool _isTransitioning;
        private bool _shutdownRequested;
        private bool _registered;
        private bool _started;
        private bool _ended;

        public bool InhibitsInteraction => _inhibitsInteraction;

        private void Awake()
        {
            // Registration is tried in Awake and again in Start, because it does nothing while the
            // global manager or its event manager is missing. The _registered flag keeps the
            // second call from adding this event twice.
            Register();
        }

        private void Start()
        {
            Register();
            _started = true;
            // Start runs after SpawnGameEvent has set the parent object, since Instantiate runs
            // Awake but not Start, so the first state sees the triggering object.
            EnterState(_startingState);
        }

        // Called by GameEventManager.SpawnGameEvent so the event can park the triggering object later.
        public void SetParentGameObject(GameObject parentGameObject)
        {
            _parentGameObject = parentGameObject;
        }

        // External end request. Exits every active state, then shuts down.
        public void RequestShutdown()
        {
            // This only sets a flag, which FixedUpdate picks up once any pending transition has
            // completed.
            _shutdownRequested = true;
        }

        private void FixedUpdate()
        {
            if (!_started || _ended)
            {
                return;
            }

            // Parallel states tick on every pass before anything else, including transition and
            // shutdown passes.
            TickParallelStates();

            if (_isTransitioning)
            {
                // Transition frame: OnExit + advance. The new state's OnTick runs next frame.
                CompleteStateTransition();
                return;
            }

            if (_shutdownRequested)
            {
                // Shutdown exits the parallel states now and queues a transition to null. On the
                // next pass the current state exits and EnterState(null) finds no parallel states,
                // which calls ShutDown.
                ExitParallelStates();
                _nextState = null;
                _isTransitioning = true;
                _shutdownRequested = false;
                return;
            }

            if (_currentState == null)
            {
                // Primary chain ended while parallel states still run — keep ticking them.
                if (_parallelStates.Count == 0)
                {
                    ShutDown();
                }
                return;
            }

            GameEventState next = _currentState.OnTick();

            if (_isTransitioning)
            {
                return;
            }

            if (next == _currentState)
            {
                return;
            }

            // Example: a 1-second state entered at t=2 returns its next state on the first fixed
            // step at or after t=3. The exit and the enter then happen one step later.
            _nextState = next;
            _isTransitioning = true;
        }

        private void CompleteStateTransition()
        {
            if (_currentState != null)
            {
                _currentState.OnExit();
            }

            _isTransitioning = false;
            EnterState(_nextState);
        }

        private void EnterState(GameEventState state)
        {
            _currentState = state;

            // Parallel states advance on entry, so a parallel state's _nextState IS the
            // state that started alongside it.
            int guard = 0;
            // The guard stops the walk after 64 parallel states in one call, so a run of parallel
            // states that leads back on itself ends.
            while (_currentState != null && _currentState.Mode == GameEventStateMode.PARALLEL && guard++ < 64)
            {
                GameEventState parallel = _currentState;
                parallel.OnEnter(_parentGameObject);
                // A parallel state reached again is re-entered, which restarts its timer, but it
                // stays in the list only once.
                if (!_parallelStates.Contains(parallel))
                {
                    _parallelStates.Add(parallel);
                }
                _currentState = parallel.NextState;
            }

            if (_currentState != null)
            {
                _currentState.OnEnter(_parentGameObject);
            }
            else if (_parallelStates.Count == 0)
            {
                ShutDown();
            }
        }

        private void TickParallelStates()
        {
            // Walking backwards keeps each removal from shifting entries that have not been
            // visited yet.
            for (int i = _parallelStates.Count - 1; i >= 0; i--)
            {
                GameEventState state = _parallelStates[i];
                if (state == null)
                {
                    _parallelStates.RemoveAt(i);
                    continue;
                }

                // The returned state is ignored, because a parallel state's next state was already
                // entered along with it, so only this state's own exit is due.
                if (state.OnTick() != state)
                {
                    _parallelStates.Remove(state);
                    state.OnExit();
                }
            }
        }

        private void ExitParallelStates()
        {
            // The list is emptied before any exit runs, and the loop walks a copy instead of the
            // emptied list.
            var parallel = new List<GameEventState>(_parallelStates);
            _parallelStates.Clear();
            foreach (GameEventState state in parallel)
            {
                if (state != null)
                {
                    state.OnExit();
                }
            }
        }

        private void Register()
        {
            if (_registered || GlobalManager.Instance == null || GlobalManager.GameEventManager == null)
            {
                return;
            }

            GlobalManager.GameEventManager.AddGameEvent(this);
            _registered = true;
        }

        private void Unregister()
        {
            if (!_registered)
            {
                return;
            }

            _registered = false;

            if (GlobalManager.Instance != null && GlobalManager.GameEventManager != null)
            {
                GlobalManager.GameEventManager.RemoveGameEvent(this);
            }
        }

        private void OnDestroy()
        {
            Unregister();
        }

        private void ShutDown()
        {
            // ShutDown is reached from both FixedUpdate and EnterState; _ended makes it run once
            // and makes FixedUpdate stop afterwards.
            if (_ended)
            {
                return;
            }

            _ended = true;
            Unregister();

            if (TryGetComponent(out LifeTime lifetime))
            {
                lifetime.SetLifespan(0.5f);
            }
            else
            {
                Debug.LogWarning("GameEventController: No LifeTime component found, destroying immediately.");
                Destroy(gameObject);
            }

            // The caller (a creature/grave/box/trap) was only kept around while the event
            // spawned from it ran. Park it now that the event has finished.
            if (_disableTriggeringObjectOnEnd && _parentGameObject != null)
            {
                _parentGameObject.SetActive(false);
            }
        }
    }
}
