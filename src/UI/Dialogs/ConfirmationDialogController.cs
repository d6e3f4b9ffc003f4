using System;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UI.Dialogs
{
    /// <summary>
    /// Reusable modal question with Confirm and Cancel. While it is up it holds the GameContext interaction
    /// lock. Escape reaches it through OnCancel and answers Cancel.
    /// </summary>
    public class ConfirmationDialogController : MonoBehaviour
    {
        private const string DEFAULT_CANCEL_LABEL = "ui_cancel";

        [Tooltip("Root of the dialog, stretched full-screen with the raycast blocker: activating it makes the dialog modal.")]
        [SerializeField] private GameObject _dialogRoot;
        [SerializeField] private TMP_Text _questionText;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private TMP_Text _confirmLabel;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private TMP_Text _cancelLabel;

        private Action _onConfirm;

        public bool IsOpen { get; private set; }

        private void Awake()
        {
            _confirmButton.onClick.AddListener(() => Close(true));
            _cancelButton.onClick.AddListener(() => Close(false));

            _dialogRoot.SetActive(false);
        }

        /// <summary>
        /// Asks the question. At most one question is outstanding: a second open while the first is
        /// unanswered is refused.
        /// </summary>
        public void Open(string questionKey, Action onConfirm, string confirmKey)
        {
            if (IsOpen)
            {
                Debug.LogWarning("CONFIRMATION DIALOG : Refused '" + questionKey + "', still waiting on an answer", this);
                return;
            }

            _onConfirm = onConfirm;

            _questionText.text = Localize(questionKey);
            _confirmLabel.text = Localize(confirmKey);
            _cancelLabel.text = Localize(DEFAULT_CANCEL_LABEL);

            IsOpen = true;
            GlobalManager.GameContext.DisableInteraction();

            _dialogRoot.transform.SetAsLastSibling();
            _dialogRoot.SetActive(true);
        }

        /// <summary>Escape (ui_cancel): answers Cancel, once per press.</summary>
        public void OnCancel(InputAction.CallbackContext context)
        {
            if (!context.started || !IsOpen)
                return;

            Close(false);
        }

        private void Close(bool confirmed)
        {
            Action onConfirm = _onConfirm;
            _onConfirm = null;
            IsOpen = false;

            GlobalManager.GameContext.EnableInteraction();
            _dialogRoot.SetActive(false);

            // Runs after the dialog is hidden, so a callback may ask a follow-up question.
            if (confirmed)
                onConfirm();
        }

        private static string Localize(string key)
        {
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(key);
        }
    }
}
