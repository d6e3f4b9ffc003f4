using Inventory;
using UnityEngine;

namespace Guild
{
    /// <summary>
    /// The guild's mission backpack: items packed for the next run, sent with it and
    /// returned to it when the run ends.
    /// </summary>
    public class GuildMissionBackpackInventoryController : InventoryControllerLogic
    {
        /// <summary>
        /// Puts every packed item in the player's bag as a guild item.
        /// </summary>
        public void SendOnMission(InventoryController playerInventory)
        {
            foreach (ItemStack stack in ItemContainer.TakeAll())
            {
                int overflow = playerInventory.AddGuildItem(stack.definition, stack.quantity);
                if (overflow > 0)
                {
                    ItemContainer.AddItem(stack.definition, overflow);
                }
            }
        }

        /// <returns>The quantity that did not fit back.</returns>
        public int ReturnFromRun(ItemDefinition definition, int amount)
        {
            int overflow = ItemContainer.AddItem(definition, amount);
            Debug.Log($"GUILD : {amount - overflow} x {definition.name} back in the mission backpack.");
            return overflow;
        }
    }
}
