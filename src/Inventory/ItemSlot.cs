using System;

namespace Inventory
{
    /// <summary>
    /// One place of a container, holding at most one stack.
    /// </summary>
    [Serializable]
    public class ItemSlot
    {
        public ItemStack Stack;

        public bool IsEmpty => Stack.definition == null || Stack.quantity <= 0;

        public void Clear()
        {
            Stack = default;
        }
    }
}
