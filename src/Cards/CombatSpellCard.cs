/*
 * Plays a combat card built from the list of spells its definition supplies: setup copies the
 * list, the play checks ask every spell in it, and Play casts each spell in list order against the
 * combat controller.
 */
using UnityEngine;
using System.Collections.Generic;
using Encounters;
using CombatSpells;

namespace Cards
{
    public class CombatSpellCard : Card
    {
        private List<CombatSpell> _combatSpellList;

        // A spell whose cost is life pays that cost in full.
        public override bool ReceivesEngagementDiscounts => !_hpAsCost;

        public override void SetupByDefinition(CardDefinition definition)
        {
            base.SetupByDefinition(definition);
            CombatSpellCardDefinition combatSpellCardDefinition = definition as CombatSpellCardDefinition;
            _combatSpellList = combatSpellCardDefinition.CombatSpellList;
        }

        public override bool CanBePlayed()
        {
            // A card with no spells is never playable, while CanBeCasted on an empty list returns
            // true because TrueForAll holds when there is nothing to check.
            if (_combatSpellList == null || _combatSpellList.Count == 0)
                return false;

            return _combatSpellList.TrueForAll(spell => spell.CanBePlayed());
        }

        public bool CanBeCasted(EncounterControllerCombat combatController)
        {
            return _combatSpellList.TrueForAll(spell => spell.CanBeCasted(combatController));
        }

        public void Play(EncounterControllerCombat combatController)
        {
            // Stops at the first spell that cannot be cast and logs a warning; spells earlier in
            // the list have already been cast by then.
            foreach (CombatSpell combatSpell in _combatSpellList)
            {
                if (!combatSpell.CanBeCasted(combatController))
                {
                    Debug.LogWarning("CombatSpellCard : Cannot cast spell " + combatSpell.name);
                    return;
                }

                combatSpell.Cast(this, combatController);
            }
        }
    }
}
