/*
 * Keeps the event in this state until a minimum time has passed and the chain death sequencer
 * reports no pending deaths, then moves to the next state.
 */
using Combat;
using Enums;
using Managers;
using UnityEngine;

namespace GameEvents.EventStates
{
    public class GameEventStateWaitForDeaths : GameEventState
    {
        [Tooltip("The shortest hold, in seconds, deaths or not: long enough to see the wounds.")]
        [SerializeField, Min(0f)] private float _minimumSeconds = 0.6f;

        protected override GameEventState OnTickLogic()
        {
            if (Time.time - _startTime < _minimumSeconds)
            {
                return this;
            }

            // With no GlobalManager instance there is no sequencer to wait on, so only the minimum
            // time is held.
            ChainDeathSequencer sequencer = GlobalManager.Instance != null
                ? GlobalManager.ChainDeathSequencer
                : null;

            if (sequencer != null && sequencer.HasPendingDeaths)
            {
                return this;
            }

            return _nextState;
        }
    }
}
