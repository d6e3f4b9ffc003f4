/*
 * Turns clicks on a card's child object into CardEvents.CardClicked calls carrying the parent
 * CardUI's id and the pressed mouse button. Hover toggles a highlight object.
 */
using Cards;
using Enums;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Hero
{
    public class CardUIHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject _hoverHighlight;

        public void OnPointerClick(PointerEventData eventData)
        {
            // The CardUI must be on the direct parent.
            CardEvents.CardClicked(transform.parent.GetComponent<CardUI>().CardId, eventData.button);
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
