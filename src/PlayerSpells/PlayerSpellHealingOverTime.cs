/*
 * PlayerSpellBuff variant whose SpawnEventPrefab override only defers to the base one.
 */
using Buffs.BuffBehaviours;
using Buffs;
using UnityEngine;

namespace PlayerSpells
{


    public class PlayerSpellHealingOverTime : PlayerSpellBuff
    {
        
        protected override GameObject SpawnEventPrefab()
        {
            return base.SpawnEventPrefab();
        }
    }

}
