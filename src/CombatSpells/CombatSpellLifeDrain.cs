/*
 * Spawns the event prefab, deals fixed damage to the target, and then heals the hero by
 * _healAmount. When the hero was already at full HP before that heal, the spell also grants
 * _apGainAtFullHp action points.
 */
using Cards.Upgrades;
using Combat;
using Encounters;
using Enums;
using Events;
using GameEntities;
using Managers;
using Player;
using Stats;
using UnityEngine;

namespace CombatSpells
{
    public class CombatSpellLifeDrain : CombatSpell
    {
        [SerializeField] private DamageTypeEnum _damageType;
        [CardParameter("damage", "ui_card_parameter_damage")]
        [SerializeField] private int _damage;
        [CardParameter("heal", "ui_card_parameter_heal")]
        [SerializeField] private int _healAmount;
        [CardParameter("ap_gain_at_full_hp", "ui_card_parameter_ap_gain_at_full_hp")]
        [SerializeField] private int _apGainAtFullHp;
        
        public override bool CanBeCasted(EncounterControllerCombat combatController)
        {
            return true;
        }

        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat combatController)
        {
            SpawnEventPrefab(combatController);
            Debug.Log($"CombatSpellLifeDrain : Inflicting {_damage} {_damageType} damage to {combatController.EncounterGameEntity}");

            GlobalManager.CombatController.InflictDamage(combatController, new Damage(_damageType, _damage, DamageEventSourceEnum.CARDS));

            PlayerInstance player = GlobalManager.GameContext.PlayerInstance;
            // Fullness is checked before healing, so a heal that only tops the hero up grants no
            // AP. The max HP stat is cast to int.
            bool playerWasAlreadyFull = player.UnitHP >= (int) player.UnitStats.GetValue(StatID.HP_MAX);
            HealingLogic.HealUnit(player, _healAmount);

            // For example, at 20/20 HP the AP is granted; at 19/20 the hero is healed and gets no
            // AP. A value of 0 turns the AP gain off.
            if (_apGainAtFullHp > 0 && playerWasAlreadyFull)
            {
                player.AddActionPoints(_apGainAtFullHp);
            }
        }
    }
}
