using System;
using Game;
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
        private const string DEFAULT_CONFIRM_LABEL = "ui_confirm";
        private const string DEFAULT_CANCEL_LABEL = "ui_cancel";

        [Tooltip("Root of the dialog, stretched full-screen with the raycast blocker: activating it makes the dialog modal.")]
        [SerializeField] private GameObject _dialogRoot;
        [SerializeField] private TMP_Text _questionText;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private TMP_Text _confirmLabel;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private TMP_Text _cancelLabel;

        private Action _onConfirm;
        private Action _onCancel;
        private bool _isOpen;
        private GameContext _heldInteraction;

        public bool IsOpen
        {
            get { return _isOpen; }
        }

        private void Awake()
        {
            if (!_dialogRoot || !_questionText || !_confirmButton || !_confirmLabel || !_cancelButton || !_cancelLabel)
            {
                Debug.LogError("CONFIRMATION DIALOG : Missing references on " + name, this);
                return;
            }

            _confirmButton.onClick.AddListener(() => Close(true));
            _cancelButton.onClick.AddListener(() => Close(false));

            _dialogRoot.SetActive(false);
        }

        /// <summary>
        /// Asks the question. At most one question is outstanding: a second open while the first is
        /// unanswered is refused.
        /// </summary>
        public void Open(string questionKey, Action onConfirm, Action onCancel = null, string confirmKey = null, string cancelKey = null)
        {
            if (_isOpen)
            {
                Debug.LogWarning("CONFIRMATION DIALOG : Refused '" + questionKey + "', still waiting on an answer", this);
                return;
            }

            _onConfirm = onConfirm;
            _onCancel = onCancel;

            _questionText.text = Localize(questionKey);
            _confirmLabel.text = Localize(confirmKey ?? DEFAULT_CONFIRM_LABEL);
            _cancelLabel.text = Localize(cancelKey ?? DEFAULT_CANCEL_LABEL);

            _isOpen = true;
            GameContext context = GlobalManager.GameContext;
            if (context != null && _heldInteraction == null)
            {
                context.DisableInteraction();
                _heldInteraction = context;
            }

            _dialogRoot.transform.SetAsLastSibling();
            _dialogRoot.SetActive(true);
        }

        /// <summary>Escape (ui_cancel): answers Cancel, once per press.</summary>
        public void OnCancel(InputAction.CallbackContext context)
        {
            if (!context.started || !_isOpen)
                return;

            Close(false);
        }

        private void Close(bool confirmed)
        {
            Action onConfirm = _onConfirm;
            Action onCancel = _onCancel;
            _onConfirm = null;
            _onCancel = null;
            _isOpen = false;

            ReleaseInteraction();
            _dialogRoot.SetActive(false);

            // Runs after the dialog is hidden, so a callback may ask a follow-up question.
            if (confirmed)
                onConfirm?.Invoke();
            else
                onCancel?.Invoke();
        }

        private void ReleaseInteraction()
        {
            if (_heldInteraction != null) _heldInteraction.EnableInteraction();
            _heldInteraction = null;
        }

        private void OnDestroy()
        {
            ReleaseInteraction();
        }

        private static string Localize(string key)
        {
            LocalizationManager localization = GlobalManager.LocalizationManager;
            return localization != null ? localization.GetLocalizedStringOrDefault(key) : key;
        }
    }
}
