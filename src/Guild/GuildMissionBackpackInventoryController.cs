using Inventory;
using UnityEngine;

namespace Guild
{
    /// <summary>
    /// The guild's mission backpack: the items sent on a run come back to it when the run ends.
    /// </summary>
    public class GuildMissionBackpackInventoryController : InventoryControllerLogic
    {
        /// <returns>The quantity that did not fit back.</returns>
        public int ReturnFromRun(ItemDefinition definition, int amount)
        {
            int overflow = ItemContainer.AddItem(definition, amount);
            Debug.Log($"GUILD : {amount - overflow} x {definition.name} back in the mission backpack.");
            return overflow;
        }
    }
}
