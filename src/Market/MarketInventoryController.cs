using Inventory;

namespace Market
{
    /// <summary>
    /// A market's inventory surface. All the behaviour lives on
    /// <see cref="InventoryControllerLogic"/>.
    /// </summary>
    public class MarketInventoryController : InventoryControllerLogic
    {
    }
}
