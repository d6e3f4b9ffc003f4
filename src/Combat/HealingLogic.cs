/*
 * Heals by setting HP to current plus amount, then rereads HP to log the real gain; it returns the
 * new HP, not the gain, so with HP 8, a heal of 5 and a unit that stores 10, it logs 2 and returns
 * 10.
 */
using UnityEngine;

namespace Combat
{
    /// <summary>
    /// Shared logic for healing a combat unit
    /// </summary>
    public static class HealingLogic
    {
        public static int HealUnit(ICombatUnit healingUnit, int healAmount)
        {
            int originalHP = healingUnit.UnitHP;
            healingUnit.SetUnitHP(originalHP + healAmount);
            int updatedHP = healingUnit.UnitHP;
            int actualHealAmount = updatedHP - originalHP;
            
            Debug.Log($"HealingLogic : Healed {healingUnit.GameObject.name} for {actualHealAmount} HP (from {originalHP} to {updatedHP})");
            return updatedHP;
        }
    }
}
