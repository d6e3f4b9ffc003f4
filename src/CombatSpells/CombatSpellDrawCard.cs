/*
 * Asks the player's deck manager to turn one card with the configured tag. The card and target are
 * unused, and the spell can always be cast.
 */
using Encounters;
using Enums;
using Managers;
using UnityEngine;

namespace CombatSpells
{
    public class CombatSpellDrawCard : CombatSpell
    {
        [SerializeField] private CardTagEnum _cardTagToDraw;

        public override bool CanBeCasted(EncounterControllerCombat combatController)
        {
            return true;
        }

        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat combatController)
        {
            Debug.Log($"CombatSpellDrawCard : Casting spell to draw card with tag {_cardTagToDraw.ToString()}");
            GlobalManager.PlayerDeckManager.TurnOneCard(_cardTagToDraw);
        }
    }
}
