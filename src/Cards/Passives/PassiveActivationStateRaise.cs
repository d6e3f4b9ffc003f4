/*
 * When entered, this state collects the target cards from the enclosing sequence and asks the
 * sequence to move each one towards a raised pose, starting them one after another. The sequence
 * keeps a single move per card and plays it in its own Update. With the row option, each card's
 * resting x is replaced by evenly spaced values around a centre that RowCentre picks. OnValidate
 * warns in the editor when the ease curve does not end at (1, 1).
 */
using System.Collections.Generic;
using GameEvents.EventStates;
using UnityEngine;
using Visual.ActionVisualControllers;

namespace Cards.Passives
{
    //
    // Raises the sequence's card(s) towards the camera, each one (left to right) after the last.
    //
    public class PassiveActivationStateRaise : GameEventState
    {
        [Header("Cards")]
        [SerializeField]
        private PassiveActivationTarget _cards;

        [Header("Row")]
        [Tooltip("Lays the cards out side by side about the row's centre, so none hides another, instead of rising from where each was in the hand. A single card goes to the centre.")]
        [SerializeField]
        private bool _arrangeInRow;

        [Tooltip("What the row is centred on: the Passive card's place in the hand, the middle of the hand, or the middle of where these cards were.")]
        [SerializeField]
        private PassiveActivationRowCentre _rowCentre;

        [Tooltip("Delay between one card's start and the next one's, left to right.")]
        [SerializeField, Min(0f)]
        private float _staggerSeconds;

        [Header("Pose")]
        [Tooltip("How far towards the camera: 0 = where the card rests in the hand, 1 = the zoom of a viewed card. Above 1 goes further.")]
        [SerializeField, Range(0f, 1.5f)]
        private float _raiseFraction = 0.6f;

        [Tooltip("How much the card turns to face the camera: 0 = as it lies in the hand, 1 = facing it, as a viewed card.")]
        [SerializeField, Range(0f, 1f)]
        private float _faceCamera = 1f;

        [Tooltip("Added to the raised position, in the space of the hand's cards.")]
        [SerializeField]
        private Vector3 _offset = Vector3.zero;

        [Tooltip("Multiplies the card's own scale at the end of the move.")]
        [SerializeField, Min(0.01f)]
        private float _scale = 1f;

        [Tooltip("Distance between two neighbouring cards' centres, in the space of the hand's cards (a card is about 11.6 wide).")]
        [SerializeField, Min(0f)]
        private float _rowSpacing = 12.5f;

        [Header("Timing (seconds)")]
        [Tooltip("How long each card takes to get there.")]
        [SerializeField, Min(0f)]
        private float _moveSeconds = 0.35f;

        [Tooltip("The move's progress over time (0..1 on both axes).")]
        [SerializeField]
        private AnimationCurve _ease = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        void OnValidate()
        {
            if (_ease == null || _ease.length == 0) return;

            //
            // An ease that falls back down at its end never reaches its target - the curve's last key is its progress the instant the move ends.
            var last = _ease[_ease.length - 1];
            if (!Mathf.Approximately(last.time, 1f) || Mathf.Abs(last.value - 1f) > 0.01f)
                Debug.LogWarning($"{name}: the Ease curve ends at ({last.time:0.###}, {last.value:0.###}), not at (1, 1) - the card will not reach its pose.", this);
        }

        protected override void OnEnterLogic()
        {
            var sequence = GetComponentInParent<PassiveActivationSequence>();
            if (sequence == null) return;

            // This ratio scales both the stagger and the move's length; for example, a
            // _scaledDuration of half of _duration halves both.
            float timingScale = _duration > 0f ? _scaledDuration / _duration : 1f;
            // The cards are copied into a list so they can be counted and indexed for the row.
            var cards = new List<Card>(sequence.CardsOf(_cards));
            // This is the x of the leftmost card. For example, with three cards, spacing 12.5 and
            // centre 0, it is -12.5, so the cards go to -12.5, 0 and 12.5.
            float row = _arrangeInRow ? RowCentre(sequence, cards) - (cards.Count - 1) * _rowSpacing * 0.5f : 0f;
            // Without the row, restingX is null, so each card rises from its own resting x.
            for (int i = 0; i < cards.Count; i++)
                sequence.Raise(cards[i], _raiseFraction, _faceCamera, _offset, _scale, i * _staggerSeconds * timingScale,
                    _moveSeconds * timingScale, _ease, _arrangeInRow ? row + i * _rowSpacing : null);
        }

        //
        // Where the raised cards are laid out about.
        //
        float RowCentre(PassiveActivationSequence sequence, List<Card> cards)
        {
            // Any centre choice not handled below returns 0.
            switch (_rowCentre)
            {
                case PassiveActivationRowCentre.PASSIVE_CARD:
                    // This uses the Passive card's resting x, or 0 when the sequence has no
                    // Passive card or no pose for it.
                    foreach (var card in sequence.CardsOf(PassiveActivationTarget.PASSIVE_CARD))
                        if (sequence.TryGetRestingPosition(card, out var position))
                            return position.x;

                    return 0f;
                case PassiveActivationRowCentre.CARDS_CENTRE:
                    // This is the mean resting x of the cards the sequence holds a pose for. For
                    // example, -10 and 20 give 5, and no such card gives 0.
                    float sum = 0f;
                    int count = 0;
                    foreach (var card in cards)
                        if (sequence.TryGetRestingPosition(card, out var position))
                        {
                            sum += position.x;
                            count++;
                        }

                    return count > 0 ? sum / count : 0f;
                default:
                    return 0f;
            }
        }
    }
}
