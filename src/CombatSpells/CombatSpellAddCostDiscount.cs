/*
 * Casting adds a cost discount of _discount to cards carrying _tag, through the global combat
 * controller. The card and target passed in are ignored, and the spell can always be cast.
 */
using Cards.Upgrades;
using Encounters;
using Enums;
using Managers;
using UnityEngine;

namespace CombatSpells
{
    /// <summary>
    /// Makes cards with the given tag cost less.
    /// </summary>
    public class CombatSpellAddCostDiscount : CombatSpell
    {
        [SerializeField] private CardTagEnum _tag = CardTagEnum.COMBO;
        [CardParameter("cost_discount", "ui_card_parameter_cost_discount", 1)]
        [SerializeField] private int _discount = 1;

        public override bool CanBeCasted(EncounterControllerCombat combatController)
        {
            return true;
        }

        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat combatController)
        {
            // The discount is stored on the combat controller, not on this component or on the
            // target.
            GlobalManager.CombatController.AddCostDiscount(_tag, _discount);
        }
    }
}
