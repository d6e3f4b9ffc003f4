/*
 * Multiplies the damage dealt by affliction buffs by this buff's primary amount. It needs the
 * target to already carry an affliction.
 */
using UnityEngine;

namespace Buffs.BuffBehaviours
{
    public class BuffBehaviourHex : BuffBehaviour
    {
        public override Enums.BuffPropertiesEnum RequiredCompanionProperties => Enums.BuffPropertiesEnum.AFFLICTION;

        public override int ModifyBuffDamage(BuffBehaviour source, int amount)
        {
            if (source == null || (source.BuffProperties & Enums.BuffPropertiesEnum.AFFLICTION) == 0)
            {
                return amount;
            }

            // The factor is at least 1, so a primary amount of 0 or less leaves damage unchanged.
            // Example: a factor of 3 turns 2 into 6.
            int factor = Mathf.Max(1, _primaryAmount);
            int modified = amount * factor;
            Debug.Log($"BUFF HEX : {source.name} hit on {(_buffTarget != null ? _buffTarget.GetGameObject().name : "?")} x{factor}: {amount} -> {modified}");
            return modified;
        }
    }
}
