using System;
using TMPro;
using UI.Positioning;
using UnityEngine;

namespace UI.Tooltip
{
    /// <summary>
    /// One tooltip panel: shows one owner's text at a time, and tells listeners whenever the
    /// owner changes (null when it closes).
    /// </summary>
    public class TooltipController : MonoBehaviour
    {
        [SerializeField] private TooltipType _type = TooltipType.Generic;
        [SerializeField] private RectTransform _panel;
        [SerializeField] private TMP_Text _text;

        private TooltipTrigger _owner;

        public event Action<TooltipTrigger> OnOwnerChanged;

        public TooltipType Type => _type;

        public void Show(TooltipTrigger owner, string text, UIAdaptivePositioning positioning)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            _text.text = text;
            _panel.gameObject.SetActive(true);
            _panel.SetAsLastSibling();
            if (positioning != null)
            {
                positioning.Place(_panel);
            }
            SetOwner(owner);
        }

        /// <summary>
        /// Only the current owner closes the panel.
        /// </summary>
        public void Hide(TooltipTrigger owner)
        {
            if (owner != _owner)
            {
                return;
            }
            _panel.gameObject.SetActive(false);
            SetOwner(null);
        }

        private void SetOwner(TooltipTrigger owner)
        {
            if (_owner == owner)
            {
                return;
            }
            _owner = owner;
            OnOwnerChanged?.Invoke(owner);
        }
    }
}
