using Encounters;
using Managers;

namespace Sprouts
{
    /// <summary>
    /// Heals the player when the sprout is harvested: heal per stage times the stage reached.
    /// </summary>
    public class SproutEffectHealPlayer : SproutEffect
    {
        protected override string DescriptionKey => "ui_sprout_effect_heal";

        public override void Activate(int stage, EncounterControllerSprout sprout)
        {
            TryGetPreviewValue(stage, out int heal);
            if (heal <= 0)
            {
                return;
            }
            Player.PlayerInstance player = GlobalManager.GameContext.PlayerInstance;
            int before = player.UnitHP;
            Combat.HealingLogic.HealUnit(player, heal);
            Helpers.DamageNumberHelper.SpawnHealingNumber3D(sprout.EncounterGameEntity.transform, player.UnitHP - before, true);
        }
    }
}
