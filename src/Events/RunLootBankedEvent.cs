using System.Collections.Generic;

namespace Events
{
    /// <summary>
    /// Raised at the end of a run once the run bag's items are in the guild vault.
    /// </summary>
    public struct RunLootBankedEvent
    {
        public IReadOnlyList<Inventory.ItemStack> BankedLoot;

        public RunLootBankedEvent(IReadOnlyList<Inventory.ItemStack> bankedLoot)
        {
            BankedLoot = bankedLoot;
        }
    }
}
