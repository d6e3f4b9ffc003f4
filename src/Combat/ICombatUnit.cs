/*
 * Contract for a combat participant: its game object, HP, attack and armor, a player check,
 * setters for HP and armor, and cost subtraction.
 */
using UnityEngine;

namespace Combat
{
    public interface ICombatUnit
    {
        GameObject GameObject { get; }
        int UnitHP { get; }
        int UnitAttack { get; }
        int UnitArmor { get; }

        bool IsPlayer();
        void SetUnitHP(int newHpValue);
        void SetUnitArmor(int newArmorValue);
        void SubtractCombatCost(int costValue);
    }
}
