/*
 * Holds a combat spell card's authored spell list and reports the combat spell card type; the
 * description composer takes its description variable from the first spell in the list that offers
 * one.
 */
using Cards.Upgrades;
using Enums;
using UnityEngine;
using Cards;
using System.Collections.Generic;
using CombatSpells;

namespace Cards
{
    public class CombatSpellCardDefinition : CardDefinition
    {
        [SerializeField]
        private List<CombatSpell> _combatSpellList;

        public override CardTypeEnum CardType => CardTypeEnum.COMBAT_SPELL;
        public List<CombatSpell> CombatSpellList => _combatSpellList;

        // A spell counts one value in its description -- the first of its spells
        // that has one stands in.
        public override bool TryGetDescriptionVariable(bool useLiveValue, out CardDescriptionVariable descriptionVariable)
        {
            if (_combatSpellList != null)
            {
                // Null entries are skipped and list order decides: with spells A (no variable) and
                // B (one variable), B's variable is used.
                foreach (CombatSpell combatSpell in _combatSpellList)
                {
                    if (combatSpell != null && combatSpell.TryGetDescriptionVariable(useLiveValue, out descriptionVariable))
                    {
                        return true;
                    }
                }
            }

            // No spell offered a variable, so the out value is default and the composer binds
            // nothing.
            descriptionVariable = default;

            return false;
        }
    }
}
