/*
 * Card spell that deals its configured damage and damage type to the player, sourced as CARDS, and
 * is castable only while the player exists and has more HP than that amount.
 */
using Cards.Upgrades;
using Combat;
using Enums;
using UnityEngine;

namespace PlayerSpells
{
    public class PlayerSpellDamageSelf : PlayerSpell
    {
        [SerializeField]
        [CardParameter("self_damage", "ui_card_parameter_self_damage", 0)]
        private int _damage = 1;
        [SerializeField]
        private DamageTypeEnum _damageType = DamageTypeEnum.SOUL;

        public override bool CanBeCasted()
        {
            Player.PlayerInstance player = Managers.GlobalManager.GameContext != null
                ? Managers.GlobalManager.GameContext.PlayerInstance
                : null;
            // The comparison is strict, so with 3 HP and a damage of 3 the card cannot be cast.
            return player != null && player.UnitHP > _damage;
        }

        public override void CastLogic()
        {
            CombatLogic.InflictsDamageToPlayer(
                new Damage(_damageType, _damage, Events.DamageEventSourceEnum.CARDS));
        }
    }
}
