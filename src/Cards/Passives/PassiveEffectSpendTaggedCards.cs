using System.Collections.Generic;
using DecksOfCards;
using Enums;
using Game;
using Managers;
using UnityEngine;
using Visual;

namespace Cards.Passives
{
    //
    // A passive that prevents lethal damage by spending cards of a tag from the hand: one card for each point
    // of damage beyond what would leave the player at HpLeft. When the hand cannot pay it all, nothing is
    // prevented.
    //
    public class PassiveEffectSpendTaggedCards : PassiveEffect, ILethalDamagePrevention
    {
        [Tooltip("The game event that stages a successful activation: this card and the cards paid raised, then burnt. Empty: they burn at once, as a played card.")]
        [SerializeField]
        private GameObject _activationSequence;

        public int TryPrevent(PassiveCard card, int hpDamage, int currentHp)
        {
            //
            // The damage that must be taken away so that the player is left with _hpLeft:
            int hpNeeded = hpDamage - (currentHp - _hpLeft);
            if (hpNeeded <= 0)
                return 0;

            //
            // Try to pay; a shortfall prevents nothing.
            //
            var deckManager = GlobalManager.PlayerDeckManager;
            var paidCards = CollectPayment(deckManager, hpNeeded);
            // A shortfall returns before anything is discarded, so the hand is left untouched.
            if (paidCards.Count < hpNeeded)
                return 0;

            //
            // With an activation sequence the cards are staged by it (PassiveActivationSequence) instead of
            // being removed at once.
            //
            bool playActivationSequence = PassiveActivationSequence.CanPlay(_activationSequence);

            var spentCardIds = new List<Enums.CardId>(paidCards.Count);
            foreach (var paidCard in paidCards)
            {
                spentCardIds.Add(paidCard.CardId);

                // The second argument is false when an activation sequence will stage the cards.
                deckManager.DiscardCard(paidCard.gameObject, !playActivationSequence);
            }
            deckManager.ExhaustFromHand(card, !playActivationSequence);

            if (playActivationSequence)
            {
                // The same cards just discarded are handed to the sequence, with this passive
                // card.
                PassiveActivationSequence.Play(_activationSequence, deckManager.transform, card, paidCards);
            }

            Debug.Log($"DEATH CAN WAIT : {card.CardId} prevented {hpNeeded} of a {hpDamage} damage hit at {currentHp} HP, discarding {string.Join(", ", spentCardIds)}");

            Events.GameEventDispatcher.InvokeOnLethalDamagePrevented(
                new Events.LethalDamagePreventedEvent(card.CardId, currentHp, hpDamage, hpNeeded, spentCardIds));

            return hpNeeded;
        }

        //
        // The prevented amount, for the wording: 0 when not live, else how many cards in the hand could pay now.
        //
        public override bool TryGetDescriptionVariable(bool useLiveValue, out CardDescriptionVariable descriptionVariable)
        {
            if (!useLiveValue)
            {
                descriptionVariable = new CardDescriptionVariable("prevented_damage", 0);
                return true;
            }

            var deckManager = GlobalManager.PlayerDeckManager;
            if (deckManager == null)
            {
                descriptionVariable = default;
                return false;
            }

            // int.MaxValue counts every tagged card in the hand, the dragged one included.
            descriptionVariable = new CardDescriptionVariable("prevented_damage", CollectPayment(deckManager, int.MaxValue, false).Count);
            return true;
        }

        //
        // The hand's cards carrying the tag, up to the needed count; fewer when there are not enough.
        // excludeCardBeingPlayed leaves out the card currently being dragged.
        //
        private List<Card> CollectPayment(PlayerDeckManager deckManager, int needed, bool excludeCardBeingPlayed = true)
        {
            var payment = new List<Card>();
            if (deckManager == null)
            {
                return payment;
            }

            //
            // A card being dragged is not payment.
            var context = GlobalManager.GameContext;
            // Null when not dragging, or when exclusion is off.
            var beingPlayed = excludeCardBeingPlayed && context != null && context.IsDraggingOngoing() ? context.DraggingEntityObject : null;

            foreach (var handCard in deckManager.GetHandCardList())
            {
                // Payment stops at the needed count, so the hand's order decides which cards are
                // spent.
                if (payment.Count >= needed) break;

                // Empty slots and passive cards do not pay.
                if (handCard == null || handCard is PassiveCard) continue;

                // The card being dragged is left out.
                if (beingPlayed != null && handCard.gameObject == beingPlayed) continue;

                // HasFlag needs every bit of _costTag on the card's tag.
                if (handCard.CardTag.HasFlag(_costTag))
                {
                    payment.Add(handCard);
                    continue;
                }
            }

            return payment;
        }

        [SerializeField]
        private Enums.CardTagEnum _costTag = Enums.CardTagEnum.AFFLICTION;

        [SerializeField]
        [Min(1)]
        private int _hpLeft = 1;
    }
}
