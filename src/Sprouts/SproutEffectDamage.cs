/*
 * When the effect activates, deals typed damage, scaled by stage, to every living combat encounter
 * on the nine tiles around the sprout.
 */
using Combat;
using DungeonTiles;
using Encounters;
using Enums;
using Events;
using Helpers;
using Managers;
using UnityEngine;

namespace Sprouts
{
    /// <summary>
    /// Hurts every living combat encounter on the 3x3 block around the sprout: damage per stage times the stage.
    /// </summary>
    public class SproutEffectDamage : SproutEffect
    {
        [SerializeField] private DamageTypeEnum _damageType = DamageTypeEnum.PHYSICAL;

        protected override string DescriptionKey => "ui_sprout_effect_damage";

        public override void Activate(int stage, EncounterControllerSprout sprout)
        {
            // The damage comes from the preview value for this stage.
            TryGetPreviewValue(stage, out int damage);
            // Zero or negative damage ends the activation without logging or hitting anything.
            if (damage <= 0)
            {
                return;
            }
            Debug.Log("SPROUT EFFECT DAMAGE : " + sprout.name + " deals " + damage + " at stage " + stage);
            foreach (DungeonTileController tile in DungeonTileHelper.Get3x3TileBlock(sprout.ParentDungeonTileRoom.DungeonTileController))
            {
                foreach (EncounterController encounter in tile.GetEncounterControllers())
                {
                    // Encounters that are not combat ones, and combat ones that are dead or
                    // terminated, are skipped.
                    if (encounter is EncounterControllerCombat combat && combat.IsAlive && !combat.Terminated)
                    {
                        // The damage is tagged with the sprout source and the sprout's object, so
                        // it can be traced back to this sprout.
                        GlobalManager.CombatController.InflictDamage(combat, new Damage(_damageType, damage, DamageEventSourceEnum.SPROUT, sprout.gameObject));
                    }
                }
            }
        }
    }
}
