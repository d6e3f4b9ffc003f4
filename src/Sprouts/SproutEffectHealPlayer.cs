using Encounters;
using Managers;
using UnityEngine;

namespace Sprouts
{
    /// <summary>
    /// Heals the player when the sprout is harvested: heal per stage times the stage reached.
    /// </summary>
    public class SproutEffectHealPlayer : SproutEffect
    {
        public const string DescriptionKey = "ui_sprout_effect_heal";

        [SerializeField, Min(0)] private int _healPerStage = 1;

        public override void Activate(int stage, EncounterControllerSprout sprout)
        {
            TryGetPreviewValue(stage, out int heal);
            Player.PlayerInstance player = GlobalManager.GameContext.PlayerInstance;
            if (heal <= 0 || player == null)
            {
                return;
            }
            int before = player.UnitHP;
            Combat.HealingLogic.HealUnit(player, heal);
            if (sprout.EncounterGameEntity != null)
            {
                Helpers.DamageNumberHelper.SpawnHealingNumber3D(sprout.EncounterGameEntity.transform, player.UnitHP - before, true);
            }
        }

        public override bool TryGetPreviewValue(int stage, out int value)
        {
            value = Mathf.Max(0, stage) * _healPerStage;
            return stage > 0;
        }

        public override string Describe(int stage)
        {
            TryGetPreviewValue(stage, out int value);
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(DescriptionKey).Replace("{amount}", value.ToString());
        }
    }
}
