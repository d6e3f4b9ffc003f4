/*
 * Card spell that extends, by a set number of turns, every live buff spawned from one buff prefab,
 * and shows its target event on each enemy holding an extended buff.
 */
using System.Collections.Generic;
using Buffs;
using Buffs.BuffBehaviours;
using Cards.Upgrades;
using Encounters;
using Enums;
using Helpers;
using Managers;
using UnityEngine;

namespace PlayerSpells
{
    public class PlayerSpellExtendBuff : PlayerSpell
    {
        [SerializeField]
        private BuffBehaviour _buffPrefab;
        [SerializeField]
        [CardParameter("extra_turns", "ui_card_parameter_extra_turns", 1)]
        private int _extraTurns = 2;

        public override bool CanBeCasted()
        {
            return true;
        }

        public override void CastLogic()
        {
            // Without a prefab there is nothing to look up, so casting only logs an error.
            if (_buffPrefab == null)
            {
                Debug.LogError($"[PlayerSpellExtendBuff] {name} has no buff prefab to extend.");
                return;
            }
            // Live instances are found through the global buff manager from the prefab they came
            // from.
            List<BuffBehaviour> liveBuffs = GlobalManager.BuffGlobalManager.GetLiveBuffsFrom(_buffPrefab);
            foreach (BuffBehaviour buffBehaviour in liveBuffs)
            {
                // The spell's event appears only on an enemy whose buff was extended
                if (buffBehaviour.ExtendDuration(_extraTurns)
                    && _targetGameEventPrefab != null && buffBehaviour.BuffManager != null)
                {
                    // The enemy is found by walking up from the buff's BuffManager; a buff not
                    // under an EncounterController extends silently.
                    EncounterController enemy = buffBehaviour.BuffManager.GetComponentInParent<EncounterController>();
                    if (enemy != null)
                    {
                        SpawnEventPrefab(enemy);
                    }
                }
            }
        }

    }

}
