/*
 * Encounter effect that heals the player by a fixed amount through the shared healing logic. It is
 * offered only while a player exists and its HP is below the HP_MAX stat.
 */
using UnityEngine;
using Managers;
using Stats;

namespace Encounters.EncounterInteractions
{
    // Restores HP to the player.
    public class EncounterInteractionHealPlayer : EncounterInteraction
    {
        public const string DescriptionKey = "ui_interact_effect_heal";

        [SerializeField, Min(1)] private int _amount = 1;

        public override bool CanActivate()
        {
            var player = GlobalManager.GameContext.PlayerInstance;
            // HP_MAX is cast to int, so a fractional maximum is truncated before the comparison.
            return player != null && player.UnitHP < (int)player.UnitStats.GetValue(Stats.StatID.HP_MAX);
        }

        public override void Activate(EncounterController encounterController)
        {
            var player = GlobalManager.GameContext.PlayerInstance;
            // The popup shows HP after minus HP before, which is the healing actually applied
            // rather than _amount.
            int before = player.UnitHP;

            Combat.HealingLogic.HealUnit(player, _amount);

            Helpers.DamageNumberHelper.SpawnHealingNumber3D(encounterController.EncounterGameEntity.transform, player.UnitHP - before, true);
        }

        public override string Describe()
        {
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(DescriptionKey).Replace("{amount}", _amount.ToString());
        }
    }
}
