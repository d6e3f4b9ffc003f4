/*
 * Turns a click on a market inventory slot into a quantity dialog, and the dialog's confirmation
 * into a trade. OnSlotClicked checks the market, the container, the slot index and the slot
 * contents. It then asks the subclass for a unit price and a maximum quantity, and opens the
 * dialog from GlobalManager with those values, the label keys and the budget. Subclasses choose
 * the container, the price, the cap, the labels, and what Execute does with the chosen quantity;
 * the dialog reaches Execute through OnConfirm.
 */
using Inventory;
using Managers;
using UI.Dialogs;
using UI.Inventory;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Market
{
    /// <summary>
    /// The shop readings of the market machine's quantity dialog.
    ///
    /// The dialog is the same, the direction of the offer is what a subclass
    /// changes.
    /// </summary>
    public abstract class MarketInteractionControllerBase : MonoBehaviour, IInventorySlotClickHandler, IInventorySlotPriceProvider
    {
        /// <summary>
        /// The slot collection that clicked indexes refer to. When it is null, OnSlotClicked stops
        /// with a warning.
        /// </summary>
        protected abstract ItemContainer Container { get; }
        protected abstract string ConfirmLabelKey { get; }
        protected abstract string TotalLabelKey { get; }
        protected abstract string Verb { get; }

        public abstract bool TryGetUnitPrice(ItemDefinition item, out int unitPrice);

        /// <summary>
        /// The largest quantity the dialog may offer for this slot at this price. Anything below 1
        /// cancels the click.
        /// </summary>
        protected abstract int ResolveMaximum(Inventory.ItemSlot slot, int unitPrice);

        protected abstract void Execute(int slotIndex, int quantity);

        /// <summary>
        /// Null whenever GlobalManager has no instance, so the code here checks it before acting.
        /// </summary>
        protected static MarketManager Market
        {
            get { return GlobalManager.Instance != null ? GlobalManager.MarketManager : null; }
        }

        /// <summary>
        /// The funds the total price is spent from, or null when no budget line
        /// applies.
        /// </summary>
        protected virtual int? Budget
        {
            get { return null; }
        }

        /// <summary>
        /// Every machine surface is a shop, acting on a left click.
        /// </summary>
        public UnityEngine.EventSystems.PointerEventData.InputButton TriggerButton
        {
            // Reports the left button as the trigger for slot clicks.
            get { return PointerEventData.InputButton.Left; }
        }

        public void OnSlotClicked(int slotIndex)
        {
            MarketManager market = Market;
            ItemContainer container = Container;
            if (market == null || container == null)
            {
                Debug.LogWarning("MARKET : "
                    + GetType().Name + " has no market or container to act on.", this);
                return;
            }

            // An out-of-range index, such as -1 or SlotCount itself, returns silently without a
            // log.
            if (slotIndex < 0 || slotIndex >= container.SlotCount)
            {
                return;
            }

            ItemSlot slot = container.GetSlot(slotIndex);
            if (slot.IsEmpty)
            {
                return;
            }

            ItemDefinition definition = slot.Stack.definition;
            int unitPrice;
            // An item with no price ends the click with a plain log rather than a warning.
            if (!TryGetUnitPrice(definition, out unitPrice))
            {
                Debug.Log("MARKET : Cannot " + Verb + " " + definition.name + ", it has no price.", this);
                return;
            }

            // A cap of 0 ends the click here, while a cap of 3 opens the dialog with Max set to 3.
            int maximum = ResolveMaximum(slot, unitPrice);
            if (maximum < 1)
            {
                Debug.Log(
                    "MARKET : Cannot " + Verb + " " + definition.name + ", nothing can be offered (unit price "
                    + unitPrice + ").",
                    this
                );
                return;
            }

            QuantityDialogController dialog = GlobalManager.QuantityDialogController;
            if (dialog == null)
            {
                Debug.LogWarning("MARKET : No quantity dialog wired on GlobalManager.", this);
                return;
            }

            // The OnConfirm lambda captures this click's slotIndex, so confirming passes that
            // index and the chosen quantity to the subclass's Execute.
            dialog.Open(new QuantityDialogRequest
            {
                Icon = IconOf(definition),
                ItemName = NameOf(definition),
                UnitPrice = unitPrice,
                Max = maximum,
                ConfirmLabelKey = ConfirmLabelKey,
                TotalLabelKey = TotalLabelKey,
                CurrencyIcon = market.CurrencyIcon,
                Budget = Budget,
                OnConfirm = quantity => Execute(slotIndex, quantity)
            });
        }

        private static Sprite IconOf(ItemDefinition definition)
        {
            // With no game entity reference, the dialog gets no icon.
            if (definition.GameEntityReference == null)
            {
                return null;
            }
            return definition.GameEntityReference.InventoryIconIllustration;
        }

        private static string NameOf(ItemDefinition definition)
        {
            if (definition.GameEntityReference == null)
            {
                // Without a reference, the asset's raw name is shown uncolored.
                return definition.name;
            }

            // Otherwise the entity's Name is looked up through the localization manager, then
            // colored according to the item's quality.
            return Helpers.ItemQualityHelper.ColorName(
                GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(
                    definition.GameEntityReference.Name),
                definition);
        }
    }
}
