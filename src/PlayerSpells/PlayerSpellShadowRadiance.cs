/*
 * Card spell that deals to each reachable combat encounter its base damage multiplied by the
 * number of reachable encounters, and is castable only when at least one is reachable. The card
 * text shows the base value or, when asked for the live value, the multiplied one.
 */
using System.Collections.Generic;
using Cards;
using Cards.Upgrades;
using Combat;
using Encounters;
using Enums;
using UnityEngine;

namespace PlayerSpells
{
    public class PlayerSpellShadowRadiance : PlayerSpell
    {
        [SerializeField]
        [CardParameter("damage", "ui_card_parameter_damage", 0)]
        private int _damageAmount;
        [SerializeField]
        private DamageTypeEnum _damageType;

        public override bool CanBeCasted()
        {
            // Zero reachable enemies means zero damage, so the card is refused.
            return GetReachableEnemyCount() > 0;
        }

        public override void CastLogic()
        {
            List<EncounterControllerCombat> reachableEncounters =
                Helpers.DungeonEncounterHelper.GetAllReachableCombatEncounters();
            // The count is taken once, so every target takes the same damage for this cast.
            int damageAmount = GetDamageAmount(reachableEncounters.Count);
            reachableEncounters.ForEach(combatController =>
            {
                Managers.GlobalManager.CombatController.InflictDamage(
                       combatController,
                       new Damage(_damageType, damageAmount, Events.DamageEventSourceEnum.CARDS)
                );
                SpawnEventPrefab(combatController);
            });
        }

        public override bool TryGetDescriptionVariable(bool useLiveValue, out CardDescriptionVariable descriptionVariable)
        {
            // The live value recounts reachable enemies now, so it can differ from the base value
            // shown elsewhere.
            int damageAmount = useLiveValue ? GetDamageAmount(GetReachableEnemyCount()) : _damageAmount;
            descriptionVariable = new CardDescriptionVariable(
                "spell_damage",
                damageAmount
            );
            return true;
        }

        private int GetDamageAmount(int reachableEnemyCount)
        {
            // With a base of 3 and 4 reachable enemies, each enemy takes 12.
            return _damageAmount * reachableEnemyCount;
        }

        private int GetReachableEnemyCount()
        {
            return Helpers.DungeonEncounterHelper.GetAllReachableCombatEncounters().Count;
        }
    }
}
