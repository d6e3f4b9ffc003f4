/*
 * When entered, this state runs the held strike of the enclosing sequence; it does nothing if
 * there is no sequence or no held strike.
 */
using GameEvents.EventStates;

namespace Cards.Passives
{
    //
    // Runs the sequence's held strike.
    //
    public class PassiveActivationStateStrike : GameEventState
    {
        protected override void OnEnterLogic()
        {
            var sequence = GetComponentInParent<PassiveActivationSequence>();
            if (sequence != null)
                sequence.Strike();
        }
    }
}
