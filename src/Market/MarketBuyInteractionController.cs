using Enums;
using Inventory;
using Managers;
using UI.Inventory;

namespace Market
{
    /// <summary>
    /// The shop reading of a controller: a click takes a stock slot off the
    /// shelf, through the quantity dialog.
    /// </summary>
    public class MarketBuyInteractionController : MarketInteractionControllerBase
    {
        /// <summary>
        /// Null without a market; the base class then logs and ignores the click.
        /// </summary>
        protected override ItemContainer Container => Market != null ? Market.StockContainer : null;
        protected override string ConfirmLabelKey => "ui_buy";
        protected override string TotalLabelKey => "ui_total_price";
        protected override string Verb => "buy";

        /// <summary>
        /// The BUY price, which is what this menu offers for sale.
        /// </summary>
        public override bool TryGetUnitPrice(ItemDefinition item, out int unitPrice)
        {
            MarketManager market = Market;
            if (market == null)
            {
                unitPrice = 0;
                return false;
            }

            return market.TryGetBuyPrice(item, out unitPrice);
        }

        /// <summary>
        /// The whole stack: a shop sells out down to zero.
        /// </summary>
        protected override int ResolveMaximum(ItemSlot slot, int unitPrice)
        {
            // The full stack is offered whatever the price; gold limits are left to the dialog
            // through Budget.
            return slot.Stack.quantity;
        }

        /// <summary>
        /// Gold only, from the guild's resources.
        /// </summary>
        protected override int? Budget
        {
            get
            {
                // Null, meaning no budget, when guild logic is missing.
                if (GlobalManager.GuildLogic == null)
                {
                    return null;
                }

                return GlobalManager.GuildLogic.GetResourceAmount(GuildResourceTypeEnum.GOLD);
            }
        }

        protected override void Execute(int slotIndex, int quantity)
        {
            // Skipped if the market is gone by confirm time; the result of TryBuy is not used
            // here.
            Market?.TryBuy(slotIndex, quantity);
        }
    }
}
