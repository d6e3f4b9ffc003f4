/*
 * Finds the played card in the hand by its GameProgressiveId and takes it out of the candidate
 * list. It then picks the first of the most costly remaining cards, removes that card from the
 * hand, and deals its point cost plus _bonusDamage to the target.
 */
using System.Collections.Generic;
using Cards.Upgrades;
using Encounters;
using Enums;
using Events;
using Game;
using Helpers;
using Managers;
using UnityEngine;

namespace CombatSpells
{
    public class CombatSpellLastWord : CombatSpell
    {
        [SerializeField] private DamageTypeEnum _damageType;
        [CardParameter("bonus_damage", "ui_card_parameter_bonus_damage")]
        [SerializeField] private int _bonusDamage;
        
        public override bool CanBeCasted(EncounterControllerCombat combatController)
        {
            // The played card is itself looked up in the hand below, so a count of 2 means at
            // least one other card is there to spend.
            return GlobalManager.PlayerDeckManager.GetHandCardCount() >= 2;
        }
        
        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat combatController)
        {
            int myCardHandId = cardController.GetComponent<GameProgressiveId>().Id;

            List<Cards.Card> cardsInHand = GlobalManager.PlayerDeckManager.GetHandCardList();
            
            // Cards are matched by their GameProgressiveId, not by reference.
            int indexToRemove = cardsInHand.FindIndex(card => card.GetComponent<GameProgressiveId>().Id == myCardHandId);

            if (indexToRemove < 0)
            {
                Debug.LogWarning("CombatSpellLastWord : Could not find card in player's hand to remove for last word effect.");
                return;
            }

            Debug.Log("CombatSpellLastWord : Removing card with CardHandId " + myCardHandId + " from eligible targets");
            // Removing the played card here keeps it from choosing itself.
            cardsInHand.RemoveAt(indexToRemove);

            if (cardsInHand.Count == 0)
            {
                return;
            }

            List<Cards.Card> mostCostlyCards = CardHelper.GetMostCostlyCards(cardsInHand);
            if (mostCostlyCards.Count == 0)
            {
                return;
            }

            // When several cards tie on cost, the first entry returned by GetMostCostlyCards is
            // used.
            Cards.Card chosenCard = mostCostlyCards[0];
            // For example, a chosen card costing 4 with a bonus of 2 deals 6.
            int damageAmount = chosenCard.PointCost + _bonusDamage;
            Debug.Log($"CombatSpellLastWord : Selected card CardHandId [{chosenCard.GetComponent<GameProgressiveId>().Id}] {chosenCard.name} with cost {damageAmount}");

            SpawnEventPrefab(combatController);

            // The chosen card leaves the hand before the damage is inflicted.
            GlobalManager.PlayerDeckManager.RemoveCardFromHand(chosenCard.gameObject);
            GlobalManager.CombatController.InflictDamage(combatController, new Combat.Damage(_damageType, damageAmount, DamageEventSourceEnum.CARDS));
        }
    }
}
