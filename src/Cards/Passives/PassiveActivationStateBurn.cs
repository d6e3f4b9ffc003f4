/*
 * When entered, this state finds the enclosing PassiveActivationSequence and schedules one burn
 * per card of the chosen target, in the order the sequence lists them. The delays step up by the
 * stagger, and the sequence's Update fires each burn once its time comes.
 */
using GameEvents.EventStates;
using UnityEngine;

namespace Cards.Passives
{
    //
    // Burns the sequence's cards one after the other, left to right.
    //
    public class PassiveActivationStateBurn : GameEventState
    {
        [Header("Cards")]
        [SerializeField]
        private PassiveActivationTarget _cards = PassiveActivationTarget.PAID_CARDS;

        [Header("Burn")]
        [Tooltip("1 = the burn of a played card (about 0.6 s); 0.5 = twice as long.")]
        [SerializeField, Range(0.05f, 2f)]
        private float _burnSpeed = 0.45f;

        [Tooltip("Delay between one card's burn and the next one's, left to right, in seconds.")]
        [SerializeField, Min(0f)]
        private float _staggerSeconds = 0.12f;

        [Tooltip("While it burns the card keeps rising the way it came up, at this share of its rise's average speed. 0 = it stays where it is.")]
        [SerializeField, Range(0f, 1f)]
        private float _riseWhileBurning = 0.2f;

        protected override void OnEnterLogic()
        {
            var sequence = GetComponentInParent<PassiveActivationSequence>();
            if (sequence == null) return;

            //
            // The event's own timing scales the stagger and the burn's speed.
            float timingScale = _duration > 0f ? _scaledDuration / _duration : 1f;
            // For example, with _duration 1 and _scaledDuration 0.5, timingScale is 0.5: the speed
            // becomes 0.45 / 0.5 = 0.9, so the burn is faster, and the stagger shrinks to 0.06 s.
            float burnSpeed = timingScale > 0f ? _burnSpeed / timingScale : _burnSpeed;

            int index = 0;
            foreach (var card in sequence.CardsOf(_cards))
            {
                // The first card burns with no delay, and each later one waits one more scaled
                // stagger.
                sequence.Burn(card, burnSpeed, index * _staggerSeconds * timingScale, _riseWhileBurning);
                index++;
            }
        }
    }
}
