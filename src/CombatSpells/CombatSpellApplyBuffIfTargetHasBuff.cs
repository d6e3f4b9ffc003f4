/*
 * Applies the inherited buff only when the target is alive and already has an active buff from
 * _requiredTargetBuff. In every other case it returns before the base spawns the event prefab.
 */
using Buffs;
using Buffs.BuffBehaviours;
using Encounters;
using UnityEngine;

namespace CombatSpells
{
    public class CombatSpellApplyBuffIfTargetHasBuff : CombatSpellApplyBuff
    {
        [SerializeField] private BuffBehaviour _requiredTargetBuff;

        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat encounterControllerCombat)
        {
            // A null or dead target stops here, so no effect is spawned and no buff is added.
            if (encounterControllerCombat == null || !encounterControllerCombat.IsAlive)
            {
                return;
            }

            BuffManager buffs = encounterControllerCombat.GetComponent<BuffManager>();
            if (buffs == null || !buffs.HasActiveBuffFrom(_requiredTargetBuff))
            {
                return;
            }

            base.CastLogic(cardController, encounterControllerCombat);
        }

        /// <summary>
        /// OnValidate only logs an editor warning when the required buff is missing; it does not
        /// change the field.
        /// </summary>
        private void OnValidate()
        {
            if (_requiredTargetBuff == null)
            {
                Debug.LogWarning(
                    $"CombatSpellApplyBuffIfTargetHasBuff on '{name}' names no required buff, so it never applies its own.",
                    this);
            }
        }
    }
}
