using System;
using System.Collections.Generic;

namespace Inventory
{
    /// <summary>
    /// A fixed number of item slots. Adding fills stacks of the same item first, then empty slots.
    /// </summary>
    public class ItemContainer
    {
        private readonly List<ItemSlot> _slots = new List<ItemSlot>();

        /// <summary>
        /// Raised after any change of content.
        /// </summary>
        public event Action Changed;

        public ItemContainer(int slotCount)
        {
            for (int i = 0; i < slotCount; i++)
            {
                _slots.Add(new ItemSlot());
            }
        }

        public int SlotCount => _slots.Count;

        public ItemSlot GetSlot(int index) => _slots[index];

        /// <returns>The quantity that did not fit.</returns>
        public int AddItem(ItemDefinition definition, int quantity)
        {
            int left = quantity;
            foreach (ItemSlot slot in _slots)
            {
                if (!slot.IsEmpty && slot.Stack.definition == definition)
                {
                    left = Fill(slot, definition, left);
                }
            }
            foreach (ItemSlot slot in _slots)
            {
                if (left > 0 && slot.IsEmpty)
                {
                    slot.Stack = new ItemStack(definition, 0);
                    left = Fill(slot, definition, left);
                }
            }

            if (left != quantity)
            {
                Changed?.Invoke();
            }
            return left;
        }

        /// <summary>
        /// Takes up to the quantity from one slot; an emptied slot is cleared.
        /// </summary>
        /// <returns>The quantity taken.</returns>
        public int RemoveFromSlot(int index, int quantity)
        {
            ItemSlot slot = _slots[index];
            int taken = Math.Min(quantity, slot.Stack.quantity);
            if (taken == 0)
            {
                return 0;
            }
            slot.Stack.quantity -= taken;
            if (slot.Stack.quantity <= 0)
            {
                slot.Clear();
            }
            Changed?.Invoke();
            return taken;
        }

        /// <summary>
        /// Empties every slot and returns what they held.
        /// </summary>
        public List<ItemStack> TakeAll()
        {
            var stacks = new List<ItemStack>();
            foreach (ItemSlot slot in _slots)
            {
                if (!slot.IsEmpty)
                {
                    stacks.Add(slot.Stack);
                    slot.Clear();
                }
            }
            if (stacks.Count > 0)
            {
                Changed?.Invoke();
            }
            return stacks;
        }

        private static int Fill(ItemSlot slot, ItemDefinition definition, int quantity)
        {
            int added = Math.Min(quantity, definition.MaxStack - slot.Stack.quantity);
            if (added > 0)
            {
                slot.Stack.quantity += added;
                return quantity - added;
            }
            return quantity;
        }
    }
}
