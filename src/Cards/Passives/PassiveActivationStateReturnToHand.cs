using System.Collections.Generic;
using GameEvents.EventStates;
using UnityEngine;

namespace Cards.Passives
{
    //
    // Gives entering cards back to the hand: their interaction, colliders and smoothing back on, aimed at
    // the pose the layout holds for them.
    //
    public class PassiveActivationStateReturnToHand : GameEventState
    {
        [SerializeField]
        private PassiveActivationTarget _cards;

        protected override void OnEnterLogic()
        {
            var sequence = GetComponentInParent<PassiveActivationSequence>();
            if (sequence == null) return;

            // Cards that did not enter through PlayEntering are ignored by ReturnToHand, so only
            // those come back.
            var cards = new List<Card>(sequence.CardsOf(_cards));
            foreach (var card in cards)
                sequence.ReturnToHand(card);
        }
    }
}
