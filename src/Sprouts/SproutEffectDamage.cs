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
        public const string DescriptionKey = "ui_sprout_effect_damage";

        [SerializeField] private DamageTypeEnum _damageType = DamageTypeEnum.PHYSICAL;
        [SerializeField, Min(0)] private int _damagePerStage = 1;

        public override void Activate(int stage, EncounterControllerSprout sprout)
        {
            TryGetPreviewValue(stage, out int damage);
            DungeonTileRoom room = sprout.ParentDungeonTileRoom;
            if (damage <= 0 || room == null || GlobalManager.CombatController == null)
            {
                return;
            }
            Debug.Log("SPROUT EFFECT DAMAGE : " + sprout.name + " deals " + damage + " at stage " + stage);
            foreach (DungeonTileController tile in DungeonTileHelper.Get3x3TileBlock(room.DungeonTileController))
            {
                foreach (EncounterController encounter in tile.GetEncounterControllers())
                {
                    if (encounter is EncounterControllerCombat combat && combat.IsAlive && !combat.Terminated)
                    {
                        GlobalManager.CombatController.InflictDamage(combat, new Damage(_damageType, damage, DamageEventSourceEnum.SPROUT, sprout.gameObject));
                    }
                }
            }
        }

        public override bool TryGetPreviewValue(int stage, out int value)
        {
            value = Mathf.Max(0, stage) * _damagePerStage;
            return stage > 0;
        }

        public override string Describe(int stage)
        {
            TryGetPreviewValue(stage, out int value);
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(DescriptionKey).Replace("{amount}", value.ToString());
        }
    }
}
