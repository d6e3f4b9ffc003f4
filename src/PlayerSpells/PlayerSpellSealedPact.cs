/*
 * Card spell that damages every combat encounter holding an affliction buff, then strips its
 * afflictions and spawns the target event on it.
 */
using Cards.Upgrades;
using Combat;
using DungeonTiles;
using Enums;
using UnityEngine;

namespace PlayerSpells
{
    public class PlayerSpellSealedPact : PlayerSpell
    {
        [SerializeField]
        [CardParameter("damage", "ui_card_parameter_damage", 0)]
        private int _damageAmount;
        [SerializeField]
        private DamageTypeEnum _damageType;

        public override bool CanBeCasted()
        {
            return true;
        }

        public override void CastLogic()
        {
            // The list is built before the loop, so each afflicted encounter is hit once even
            // though its affliction is removed inside.
            Helpers.DungeonEncounterHelper.GetAllCombatEncountersHavingBuffType(BuffPropertiesEnum.AFFLICTION).ForEach(combatController =>
            {
                Managers.GlobalManager.CombatController.InflictDamage(
                    combatController,
                    new Damage(_damageType, _damageAmount, Events.DamageEventSourceEnum.CARDS)
                );
                // Affliction is removed after the damage is dealt.
                Helpers.DungeonEncounterHelper.RemoveBuffType(combatController, BuffPropertiesEnum.AFFLICTION);
                SpawnEventPrefab(combatController);
            });
        }
    }
}
