/*
 * Spawns the event prefab, then deals a fixed _damage of _damageType to the target through the
 * global combat controller. The hit is marked as coming from cards, and the spell can always be
 * cast.
 */
using Cards.Upgrades;
using Encounters;
using Enums;
using Events;
using Managers;
using UnityEngine;

namespace CombatSpells
{
    public class CombatSpellDamage : CombatSpell
    {
        [SerializeField] private DamageTypeEnum _damageType;
        [CardParameter("damage", "ui_card_parameter_damage")]
        [SerializeField] private int _damage;
        
        public override bool CanBeCasted(EncounterControllerCombat combatController)
        {
            return true;
        }

        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat combatController)
        {
            SpawnEventPrefab(combatController);
            GlobalManager.CombatController.InflictDamage(combatController, new Combat.Damage(_damageType, _damage, DamageEventSourceEnum.CARDS));
        }
    }
}
