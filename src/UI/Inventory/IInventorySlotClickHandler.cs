using UnityEngine.EventSystems;

namespace UI.Inventory
{
    /// <summary>
    /// What a slot grid calls when one of its slots is clicked with the handler's button.
    /// </summary>
    public interface IInventorySlotClickHandler
    {
        PointerEventData.InputButton TriggerButton { get; }

        void OnSlotClicked(int slotIndex);
    }
}
