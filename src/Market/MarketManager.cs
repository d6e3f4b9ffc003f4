using System;
using System.Collections.Generic;
using Enums;
using Inventory;
using Managers;
using UnityEngine;

namespace Market
{
    /// <summary>
    /// The guild market: a stock of items with their buy prices in gold. Buying spends the
    /// guild's gold coins and puts the items in the vault.
    /// </summary>
    public class MarketManager : MonoBehaviour
    {
        [SerializeField] private List<MarketOffer> _offers = new List<MarketOffer>();
        [SerializeField] private Sprite _currencyIcon;
        [Tooltip("The slot grid showing the stock.")]
        [SerializeField] private InventoryControllerLogic _stockView;

        private ItemContainer _stockContainer;

        public Sprite CurrencyIcon => _currencyIcon;

        /// <summary>
        /// The stock, one slot per offer, filled when first asked for.
        /// </summary>
        public ItemContainer StockContainer
        {
            get
            {
                if (_stockContainer == null)
                {
                    _stockContainer = new ItemContainer(_offers.Count);
                    foreach (MarketOffer offer in _offers)
                    {
                        _stockContainer.AddItem(offer.Item, offer.Quantity);
                    }
                }
                return _stockContainer;
            }
        }

        private void Start()
        {
            _stockView.SetContainer(StockContainer);
        }

        public bool TryGetBuyPrice(ItemDefinition item, out int price)
        {
            int index = _offers.FindIndex(offer => offer.Item == item);
            price = index >= 0 ? _offers[index].BuyPrice : 0;
            return index >= 0;
        }

        /// <summary>
        /// Buys a quantity of a stock slot: refused when the guild has not the gold.
        /// </summary>
        public bool TryBuy(int slotIndex, int quantity)
        {
            ItemDefinition item = StockContainer.GetSlot(slotIndex).Stack.definition;
            TryGetBuyPrice(item, out int price);
            int total = price * quantity;
            if (!GlobalManager.GuildLogic.SpendItem(ItemId.ITEM_GOLD_COIN, total))
            {
                Debug.Log($"MARKET : cannot buy {quantity} x {item.Id} for {total} gold, the guild holds {GlobalManager.GuildLogic.GetItemQuantity(ItemId.ITEM_GOLD_COIN)}.");
                return false;
            }

            StockContainer.RemoveFromSlot(slotIndex, quantity);
            GlobalManager.GuildLogic.AddItem(item.Id, quantity);
            Debug.Log($"MARKET : bought {quantity} x {item.Id} for {total} gold.");
            return true;
        }

        /// <summary>
        /// One item on sale: how many and at what unit price.
        /// </summary>
        [Serializable]
        public struct MarketOffer
        {
            public ItemDefinition Item;
            public int Quantity;
            public int BuyPrice;
        }
    }
}
