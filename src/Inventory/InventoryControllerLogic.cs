/*
 * Mirrors an ItemContainer into a grid of button slots. Setting a container subscribes Refresh to
 * its Changed event. Refresh then grows the pool of slot buttons to the container's slot count and
 * rewrites their labels, and each button forwards its index to an optional click handler. Only one
 * container is listened to at a time: the old one is unsubscribed before the new one is hooked.
 */
using System.Collections.Generic;
using Managers;
using TMPro;
using UI.Inventory;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Inventory
{
    /// <summary>
    /// A slot grid over an item container: one slot object per container slot, showing the
    /// item's name, quantity and, with a price provider, its unit price. A click goes to the
    /// click handler.
    /// </summary>
    public class InventoryControllerLogic : MonoBehaviour
    {
        [SerializeField] private int _slotCount = 12;
        [SerializeField] private RectTransform _slotArea;
        [Tooltip("A Button with a TMP_Text child, one per slot.")]
        [SerializeField] private Button _slotPrefab;
        [Tooltip("A component implementing IInventorySlotClickHandler; optional.")]
        [SerializeField] private MonoBehaviour _clickHandler;
        [Tooltip("A component implementing IInventorySlotPriceProvider; optional.")]
        [SerializeField] private MonoBehaviour _priceProvider;

        private readonly List<Button> _slotViews = new List<Button>();
        private ItemContainer _itemContainer;

        /// <summary>
        /// The container shown; a new one of the authored slot count until another is set.
        /// </summary>
        public ItemContainer ItemContainer
        {
            get
            {
                // Reading this property is what creates a default container; Refresh alone does
                // nothing while none is set.
                if (_itemContainer == null)
                {
                    SetContainer(new ItemContainer(_slotCount));
                }
                return _itemContainer;
            }
        }

        public void SetContainer(ItemContainer container)
        {
            if (_itemContainer != null)
            {
                _itemContainer.Changed -= Refresh;
            }
            _itemContainer = container;
            if (_itemContainer != null)
            {
                _itemContainer.Changed += Refresh;
            }
            // Refresh runs right away so the grid reflects the new container; when null is passed
            // it returns early and the old labels stay.
            Refresh();
        }

        private void OnEnable()
        {
            Refresh();
        }

        private void OnDestroy()
        {
            // Unhooks so the container's event no longer calls into a destroyed component.
            if (_itemContainer != null)
            {
                _itemContainer.Changed -= Refresh;
            }
        }

        /// <summary>
        /// Rewrites every slot object; slots are made on first need and never destroyed.
        /// </summary>
        public void Refresh()
        {
            if (_slotArea == null || _slotPrefab == null || _itemContainer == null)
            {
                return;
            }

            // Buttons are only ever added: if the container has 4 slots after having had 12, the
            // last 8 are hidden by the loop below rather than destroyed.
            while (_slotViews.Count < _itemContainer.SlotCount)
            {
                // The index is copied into a local per button, so each click listener calls Click
                // with its own slot number.
                int index = _slotViews.Count;
                Button view = Instantiate(_slotPrefab, _slotArea);
                view.name = $"Slot{index + 1}";
                view.onClick.AddListener(() => Click(index));
                _slotViews.Add(view);
            }

            for (int i = 0; i < _slotViews.Count; i++)
            {
                bool used = i < _itemContainer.SlotCount;
                _slotViews[i].gameObject.SetActive(used);
                if (used)
                {
                    _slotViews[i].GetComponentInChildren<TMP_Text>(true).text = Describe(_itemContainer.GetSlot(i));
                }
            }
        }

        private string Describe(ItemSlot slot)
        {
            if (slot.IsEmpty)
            {
                return string.Empty;
            }

            ItemDefinition definition = slot.Stack.definition;
            string itemName = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(definition.GameEntityReference.Name);
            string text = $"{itemName} x{slot.Stack.quantity}";
            if (_priceProvider is IInventorySlotPriceProvider prices && prices.TryGetUnitPrice(definition, out int unitPrice))
            {
                text += $" ({unitPrice})";
            }
            return text;
        }

        private void Click(int index)
        {
            // Clicks reach the handler only when its TriggerButton is the left button; otherwise
            // they are dropped.
            if (_clickHandler is IInventorySlotClickHandler handler
                && handler.TriggerButton == PointerEventData.InputButton.Left)
            {
                handler.OnSlotClicked(index);
            }
        }
    }
}
