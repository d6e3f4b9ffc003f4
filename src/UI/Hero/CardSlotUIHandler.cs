/*
 * Shows a highlight while the pointer is over the object. On a right-click only, it reports the
 * CardId of the CardSlotUI on its parent through CardEvents.CardSlotClicked.
 */
using Cards;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Hero 
{
    /// <summary>
    /// Receives interaction for a card surface and forwards intent through CardEvents.
    /// </summary>
    public class CardSlotUIHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject _hoverHighlight;

        public void OnPointerClick(PointerEventData eventData)
        {
            if(eventData.button != PointerEventData.InputButton.Right)
            {
                return;
            }

            // Requires a CardSlotUI on the parent object.
            CardEvents.CardSlotClicked( transform.parent.GetComponent<CardSlotUI>().CardId );
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _hoverHighlight.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _hoverHighlight.SetActive(false);
        }
    }
}
