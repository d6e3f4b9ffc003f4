/*
 * Spends all of the hero's HP above 1 to hit the target. The damage is _damagePerHp for each HP
 * spent, plus _bonusDamage.
 */
using Cards.Upgrades;
using Combat;
using Encounters;
using Enums;
using Events;
using Managers;
using UnityEngine;

namespace CombatSpells
{
    public class CombatSpellDamageConsumeLife : CombatSpell
    {
        [SerializeField] private DamageTypeEnum _damageType;
        [CardParameter("damage_per_hp", "ui_card_parameter_damage_per_hp")]
        [SerializeField] private int _damagePerHp;
        [CardParameter("bonus_damage", "ui_card_parameter_bonus_damage")]
        [SerializeField] private int _bonusDamage;

        public override bool CanBePlayed()
        {
            var player = GlobalManager.GameContext.PlayerInstance;
            // Needs at least 2 HP, so at least 1 HP can be spent.
            return player.UnitHP > 1;
        }
        
        public override bool CanBeCasted(EncounterControllerCombat combatController)
        {
            // Uses the same HP gate for casting as for playing.
            return CanBePlayed();
        }

        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat combatController)
        {
            SpawnEventPrefab(combatController);
            var player = GlobalManager.GameContext.PlayerInstance;

            // For example, at 10 HP with 2 damage per HP and a bonus of 3, it spends 9 HP and
            // deals 2 × 9 + 3 = 21.
            var hpToConsume = player.UnitHP - 1;
            var damageAmount = _damagePerHp * hpToConsume + _bonusDamage;

            // The self-inflicted hit is always physical, whatever _damageType is set to.
            CombatLogic.InflictsDamageToPlayer(new Damage(DamageTypeEnum.PHYSICAL, hpToConsume, DamageEventSourceEnum.CARDS));
            GlobalManager.CombatController.InflictDamage(combatController, new Damage(_damageType, damageAmount, DamageEventSourceEnum.CARDS));
        }
    }
}
