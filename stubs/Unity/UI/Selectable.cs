// Stand-in of UnityEngine.UI's Selectable and Button for this game's console player.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>interactable, and no enabled CanvasGroup above turns interaction off.</summary>
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(gameObject, false);

        /// <summary>Makes this the selected object (what a submit key goes to).</summary>
        public virtual void Select() => StandIn.UiInput.Selected = gameObject;
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        private void Press()
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }
}
