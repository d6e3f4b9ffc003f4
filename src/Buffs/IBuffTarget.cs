/*
 * Contract for anything buffs act on: it hands out its game object, health and attack, accepts
 * healing and damage typed and attributed to a buff, toggles exploration blocking and raises
 * OnDefeated.
 */
using Buffs.BuffBehaviours;
using Enums;
using System.Collections.Generic;
using UnityEngine;

namespace Buffs 
{
    public interface IBuffTarget
    {
        GameObject GetGameObject();
        event System.Action OnDefeated;
        void InvokeOnBuffUpdated(List<BuffBehaviour> buffList);
        void Heal(int amount);
        void Damage(BuffBehaviour source, DamageTypeEnum type, int amount);
        void SetBlockExploration(bool blocked);
        void ResetBlockExploration();
        int GetHealthValue();
        int GetAttackValue();
        void ModifyAttackValue(int newAttack);
    }
}
