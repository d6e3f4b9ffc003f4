using System.Collections.Generic;
using Managers;

namespace Inventory
{
    /// <summary>
    /// The gear the player finds during a run, banked in the guild vault when the run ends.
    /// </summary>
    public class GearInventoryController : InventoryControllerLogic
    {
        /// <summary>
        /// Moves the run's gear to the vault.
        /// </summary>
        /// <returns>What was banked.</returns>
        public IReadOnlyList<ItemStack> BankRunGear()
        {
            return GlobalManager.GuildLogic.MoveItemsToVault(ItemContainer);
        }
    }
}
