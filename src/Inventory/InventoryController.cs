using System.Collections.Generic;

namespace Inventory
{
    /// <summary>
    /// The player's run bag. Items sent from the guild are remembered, so the run end can
    /// return them.
    /// </summary>
    public class InventoryController : InventoryControllerLogic
    {
        private readonly List<(ItemDefinition, int)> _guildItems = new List<(ItemDefinition, int)>();

        /// <returns>The quantity that did not fit.</returns>
        public int AddItem(ItemDefinition definition, int quantity)
        {
            return ItemContainer.AddItem(definition, quantity);
        }

        /// <summary>
        /// Puts an item sent from the guild in the bag.
        /// </summary>
        /// <returns>The quantity that did not fit.</returns>
        public int AddGuildItem(ItemDefinition definition, int quantity)
        {
            int overflow = AddItem(definition, quantity);
            if (quantity - overflow > 0)
            {
                _guildItems.Add((definition, quantity - overflow));
            }
            return overflow;
        }

        /// <summary>
        /// Takes out of the bag what is left of the items sent from the guild.
        /// </summary>
        public List<(ItemDefinition, int)> TakeGuildItems()
        {
            var taken = new List<(ItemDefinition, int)>();
            foreach ((ItemDefinition definition, int quantity) in _guildItems)
            {
                int left = quantity;
                for (int i = 0; i < ItemContainer.SlotCount && left > 0; i++)
                {
                    if (ItemContainer.GetSlot(i).Stack.definition == definition)
                    {
                        left -= ItemContainer.RemoveFromSlot(i, left);
                    }
                }
                if (quantity - left > 0)
                {
                    taken.Add((definition, quantity - left));
                }
            }
            _guildItems.Clear();
            return taken;
        }
    }
}
