using GameEvents.EventStates;
using UnityEngine;

namespace Cards.Passives
{
    //
    // Waits here while another passive activation sequence is ahead in the queue, and moves on to the next
    // state once this sequence is at the head.
    //
    public class PassiveActivationStateQueue : GameEventState
    {
        protected override GameEventState OnTickLogic()
        {
            var sequence = GetComponentInParent<PassiveActivationSequence>();
            // Without a sequence above it, the state passes straight through. Otherwise it stays
            // here each tick until the sequence reaches the head of the queue.
            return sequence == null || sequence.IsFirstInQueue ? _nextState : this;
        }
    }
}
