/*
 * Routes Unity's pointer events on one object to the drag controller and the board. Every handler
 * first forwards to the proxy target when one is set, and stops there. Only click and begin-drag
 * check whether interaction is allowed; enter, drag and end-drag always run. Drag and end-drag act
 * only when this object is the one the drag controller holds, using the object under the pointer
 * as the hover or drop target.
 */
using Enums;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Interaction
{
    /// <summary>
    /// Takes the pointer on an interactable object (card, encounter, board target) and hands it to
    /// the drag controller or the board. A proxy target receives the events in its place. Nothing
    /// happens while the controller is disabled, its category is not allowed, the interaction lock
    /// is held or a game event inhibits interaction.
    /// </summary>
    public class InteractionController : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private InteractionCategoryEnum _category;

        /// <summary>
        /// When set, every handler hands the event over and returns, so this object's own category
        /// and checks play no part.
        /// </summary>
        private InteractionController _proxyTarget;

        /// <summary>The categories that may be interacted with, e.g. narrowed by a tutorial step.</summary>
        public static InteractionCategoryEnum AllowedCategories = InteractionCategoryEnum.ALL;

        public void SetCategory(InteractionCategoryEnum category)
        {
            _category = category;
        }

        public void SetProxyTarget(InteractionController proxyTarget)
        {
            _proxyTarget = proxyTarget;
        }

        /// <summary>
        /// All four conditions must hold; a NONE category skips the category test, and any other
        /// passes when it shares a flag with AllowedCategories.
        /// </summary>
        private bool CanInteract => isActiveAndEnabled && (_category == InteractionCategoryEnum.NONE || (AllowedCategories & _category) != 0)
            && GlobalManager.GameContext.InteractionEnabled && GlobalManager.GameEventManager.InteractionIsAllowed();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_proxyTarget != null)
            {
                _proxyTarget.OnPointerClick(eventData);
                return;
            }

            if (!CanInteract)
            {
                Debug.Log($"INTERACTION : {name} ignores the click, interaction is not allowed");
                return;
            }

            // Only a left click on an encounter reaches the board; other clicks do nothing even
            // when allowed.
            if (_category == InteractionCategoryEnum.ENCOUNTER && eventData.button == PointerEventData.InputButton.Left)
            {
                GlobalManager.DungeonBoardController.HandleClick(gameObject);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_proxyTarget != null)
            {
                _proxyTarget.OnPointerEnter(eventData);
                return;
            }

            // Not gated by CanInteract, so the last hovered card the rotate key turns is still
            // tracked while interaction is blocked.
            GlobalManager.DragController.Hover(gameObject);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_proxyTarget != null)
            {
                _proxyTarget.OnBeginDrag(eventData);
                return;
            }

            if (!CanInteract)
            {
                Debug.Log($"INTERACTION : {name} cannot be picked up, interaction is not allowed");
                return;
            }

            GlobalManager.DragController.BeginDrag(gameObject);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_proxyTarget != null)
            {
                _proxyTarget.OnDrag(eventData);
                return;
            }

            DragController dragController = GlobalManager.DragController;
            // A null pointerEnter, with nothing under the pointer, is skipped so the preview is
            // not cleared.
            if (dragController.DraggingObject == gameObject && eventData.pointerEnter != null)
            {
                dragController.Hover(eventData.pointerEnter);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_proxyTarget != null)
            {
                _proxyTarget.OnEndDrag(eventData);
                return;
            }

            DragController dragController = GlobalManager.DragController;
            // Not gated by CanInteract, so a drag already begun still ends; a null pointerEnter
            // makes EndDrag send the card back to the hand.
            if (dragController.DraggingObject == gameObject)
            {
                dragController.EndDrag(eventData.pointerEnter);
            }
        }
    }
}
