/*
 * Lists stat bonuses, each a stat id paired with a float value, as an inspector-edited list
 * exposed read-only. TryResolve finds the set for an item by looking for this component on the
 * item definition's game entity reference.
 */
using System.Collections.Generic;
using Inventory;
using Stats;
using UnityEngine;

namespace GameEntities
{
    /// <summary>
    /// The stat modifiers an item grants.
    ///
    /// Lives on the item definition's <c>GameEntityReference</c> prefab.
    /// </summary>
    public class ItemBonusSet : MonoBehaviour
    {
        [SerializeField] private List<StatBonus> _bonuses = new List<StatBonus>();

        public IReadOnlyList<StatBonus> Bonuses => _bonuses;

        public static bool TryResolve(ItemDefinition itemDefinition, out ItemBonusSet itemBonusSet)
        {
            // The out value is null on every failing path, including a reference that lacks the
            // component, so callers get null whenever false is returned.
            itemBonusSet = null;
            if (itemDefinition == null || itemDefinition.GameEntityReference == null)
            {
                return false;
            }
            return itemDefinition.GameEntityReference.TryGetComponent(out itemBonusSet);
        }

        [System.Serializable]
        public struct StatBonus
        {
            public StatID Stat;
            public float Value;
        }
    }
}
