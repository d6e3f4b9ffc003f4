using Inventory;

namespace UI.Inventory
{
    /// <summary>
    /// Gives the unit price a slot grid prints under an item; false when the item has none.
    /// </summary>
    public interface IInventorySlotPriceProvider
    {
        bool TryGetUnitPrice(ItemDefinition item, out int unitPrice);
    }
}
