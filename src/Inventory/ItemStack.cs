/*
 * Pairs an item definition with a quantity; marked serializable so Unity can store it as plain
 * fields.
 */
using System;

namespace Inventory
{
    /// <summary>
    /// An amount of one item.
    /// </summary>
    [Serializable]
    public struct ItemStack
    {
        public ItemDefinition definition;
        public int quantity;

        public ItemStack(ItemDefinition definition, int quantity)
        {
            this.definition = definition;
            this.quantity = quantity;
        }
    }
}
