using System;
using Game;
using Dungeon;
using Managers;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using TMPro;
using UnityEngine.UI;

namespace UI.Dialogs
{
    /// <summary>
    ///     Reusable modal dialog with one editable text value and confirm/cancel.
    ///
    ///     Every string and action comes in on a TextInputDialogRequest, so any prompt
    ///     (renaming the guild, a hero, ...) can reuse it.
    ///
    ///     While it is up it holds both of GlobalManager's shared game-locks:
    ///     GameContext.DisableInteraction() and DungeonBoardMovement.DisableMovement().
    ///     Both are taken together and released together, on every close path.
    ///
    ///     A raycast Blocker spans the FULL screen and anchoredPosition only moves the
    ///     Panel, so a caller picking a spot never reopens the screen behind it.
    ///
    ///     Escape reaches the dialog through OnCancel. ConsumedCancelThisFrame tells
    ///     other Escape handlers that the current frame's Escape was already used here.
    /// </summary>
    public class TextInputDialogController : MonoBehaviour
    {
        /// <summary>
        /// Used when a request leaves ConfirmLabelKey or CancelLabelKey null.
        /// </summary>
        private const string DEFAULT_CONFIRM_LABEL = "ui_confirm";
        private const string DEFAULT_CANCEL_LABEL = "ui_cancel";

        [Tooltip("Root of the dialog: stretched full-screen and carrying the transparent "
                 + "raycast blocker, so activating it is what makes the dialog modal and "
                 + "deactivating it can never leave the blocker behind.")]
        [SerializeField] private GameObject _dialogRoot;
        [Tooltip("The panel inside the blocker. This is what Open repositions - the "
                 + "blocker itself has to stay full-screen.")]
        [SerializeField] private RectTransform _panelRect;
        [SerializeField] private TMP_Text _titleText;
        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private TMP_Text _confirmLabel;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private TMP_Text _cancelLabel;

        [Tooltip("Optional. Greyed-out hint inside the field while it is empty.")]
        [SerializeField] private TMP_Text _placeholderText;

        private Vector2 _defaultAnchoredPosition;
        private int _authoredCharacterLimit;

        // What Open was asked to do, parked until Confirm or Cancel answers it.
        private Action<string> _onConfirm;
        private Action _onCancel;
        private string _pendingTitleKey;
        private bool _isOpen;

        // The game-locks this dialog is currently holding, so a close releases exactly
        // what it owns and a second take cannot double-disable.
        private GameContext _heldInteraction;
        private DungeonBoardMovement _heldBoardMovement;

        // An optional acceptance check: when set, confirm stays off until the
        // value passes it.
        private Func<string, bool> _accepts;

        // Frame of the Escape this dialog consumed. -1 = none.
        // See ConsumedCancelThisFrame.
        private int _cancelConsumedFrame = -1;

        public bool IsOpen
        {
            get { return _isOpen; }
        }

        /// <summary>
        ///     True while the current frame's Escape belongs to this dialog, so an Escape
        ///     that closes the dialog cannot also close what lies behind it.
        /// </summary>
        public bool ConsumedCancelThisFrame
        {
            get { return _cancelConsumedFrame == Time.frameCount; }
        }

        private void Awake()
        {
            // Any missing reference returns before a listener is wired or the root is hidden, so
            // the dialog stays as authored.
            if (!_dialogRoot || !_panelRect || !_titleText || !_inputField
                || !_confirmButton || !_confirmLabel || !_cancelButton || !_cancelLabel)
            {
                Debug.LogError("TEXT INPUT DIALOG : Missing references on " + name, this);
                return;
            }

            // Captured once so a request without a position falls back to the authored spot, not
            // to where the previous caller put it.
            _defaultAnchoredPosition = _panelRect.anchoredPosition;
            // Captured once so a request with MaxLength 0 restores the prefab's limit rather than
            // keeping the previous request's limit.
            _authoredCharacterLimit = _inputField.characterLimit;

            // Confirm availability follows every edit.
            _inputField.onValueChanged.AddListener(_ => RefreshConfirmAvailability());

            // Submitting the field confirms, same as pressing Confirm, but only with a
            // valid answer.
            _inputField.onSubmit.AddListener(_ =>
            {
                // onSubmit ignores the confirm button's interactable state, so this repeats its
                // check; Enter on an empty or rejected value leaves the dialog open.
                if (HasAnswer()) Close(true);
            });

            // Only reachable while the button is interactable, that is while HasAnswer holds.
            _confirmButton.onClick.AddListener(() => Close(true));
            _cancelButton.onClick.AddListener(() => Close(false));

            _dialogRoot.SetActive(false);
        }

        /// <summary>
        ///     Shows the dialog with a prefilled value. At most one request can be
        ///     outstanding: a second open while the first is unanswered is refused
        ///     rather than left with two callbacks waiting on one answer.
        ///
        ///     anchoredPosition lets a caller put the panel next to whatever it edits.
        ///     Because the blocker still covers the screen, the dialog stays modal.
        /// </summary>
        public void Open(TextInputDialogRequest request, Vector2? anchoredPosition = null)
        {
            if (request == null)
            {
                Debug.LogWarning("TEXT INPUT DIALOG : Refused a null request", this);
                return;
            }

            // _isOpen is cleared in Close before the callbacks run, so a callback may open a
            // follow-up request without being refused here.
            if (_isOpen)
            {
                Debug.LogWarning("TEXT INPUT DIALOG : Refused '" + request.TitleKey
                                 + "', still waiting on an answer for '" + _pendingTitleKey + "'", this);
                return;
            }

            _onConfirm = request.OnConfirm;
            _onCancel = request.OnCancel;
            _pendingTitleKey = request.TitleKey;
            // Must be assigned before the text is set below: setting the text raises
            // onValueChanged, which already checks against this request's Accepts.
            _accepts = request.Accepts;

            _panelRect.anchoredPosition = anchoredPosition ?? _defaultAnchoredPosition;

            // Texts are set at open, not cached at Awake, so they follow the current language.
            _titleText.text = Localize(request.TitleKey);
            _confirmLabel.text = Localize(request.ConfirmLabelKey ?? DEFAULT_CONFIRM_LABEL);
            _cancelLabel.text = Localize(request.CancelLabelKey ?? DEFAULT_CANCEL_LABEL);

            if (_placeholderText != null)
                _placeholderText.text = request.PlaceholderKey != null
                    ? Localize(request.PlaceholderKey)
                    : string.Empty;

            // 0 (not set by the caller) means: keep what the prefab ships with.
            _inputField.characterLimit = request.MaxLength > 0
                ? request.MaxLength
                : _authoredCharacterLimit;
            // Null InitialValue opens with an empty field.
            _inputField.text = request.InitialValue ?? string.Empty;

            _isOpen = true;
            // Taken once per open; TakeGameLock skips any lock this dialog already holds.
            TakeGameLock();

            // A sibling opened earlier could otherwise draw over the modal.
            _dialogRoot.transform.SetAsLastSibling();
            _dialogRoot.SetActive(true);

            // Explicit refresh, because setting the text raises no onValueChanged when the value
            // did not change (empty to empty, for example).
            RefreshConfirmAvailability();

            // Focus the field so the player can type immediately.
            _inputField.Select();
            _inputField.ActivateInputField();
        }

        /// <summary>
        ///     Escape (ui_cancel). Only runs with the dialog open, and only on `started`,
        ///     so one press closes the dialog once.
        /// </summary>
        public void OnCancel(InputAction.CallbackContext context)
        {
            // performed and canceled phases of the same press are ignored.
            if (!context.started || !_isOpen)
                return;

            // Before Close: Close runs the caller's OnCancel.
            _cancelConsumedFrame = Time.frameCount;
            Close(false);
        }

        private bool HasAnswer()
        {
            // Whitespace-only text never counts. Accepts sees the trimmed value, the same one
            // onConfirm gets: "  Foo " is checked and delivered as "Foo".
            return !string.IsNullOrWhiteSpace(_inputField.text) && (_accepts == null || _accepts(_inputField.text.Trim()));
        }

        private void RefreshConfirmAvailability()
        {
            _confirmButton.interactable = HasAnswer();
        }

        private void Close(bool confirmed)
        {
            // Captured first: the fields are cleared below, before the callbacks run.
            string answer = confirmed ? _inputField.text.Trim() : null;
            Action<string> onConfirm = _onConfirm;
            Action onCancel = _onCancel;

            _onConfirm = null;
            _onCancel = null;
            _accepts = null;
            _pendingTitleKey = null;
            // Cleared before the callbacks, so a callback can call Open again for a follow-up
            // request.
            _isOpen = false;

            // Released BEFORE the callback, so the caller's handler runs unlocked.
            ReleaseGameLock();

            _inputField.DeactivateInputField();

            // Cleared so a reopen starts empty and not with the previous answer.
            // Prefilling is the caller's business, per request.
            _inputField.text = string.Empty;

            _dialogRoot.SetActive(false);

            if (confirmed)
            {
                if (onConfirm != null) onConfirm(answer);
            }
            else
            {
                if (onCancel != null) onCancel();
            }
        }

        // --- Modal interaction lock ---------------------------------------------

        /// <summary>
        ///     Only ever DISABLES. The matching enable is ReleaseGameLock, called from
        ///     Close, OnDisable and OnDestroy, so a dialog torn down mid-wait cannot
        ///     leave the game locked.
        /// </summary>
        private void TakeGameLock()
        {
            // Without a GlobalManager nothing is disabled, and ReleaseGameLock then has nothing to
            // undo.
            if (GlobalManager.Instance == null)
                return;

            GameContext context = GlobalManager.GameContext;
            // The null check on the held field keeps a second take from disabling interaction
            // twice.
            if (context != null && _heldInteraction == null)
            {
                context.DisableInteraction();
                _heldInteraction = context;
            }

            DungeonBoardMovement movement = GlobalManager.DungeonBoardMovement;
            if (movement != null && _heldBoardMovement == null)
            {
                movement.DisableMovement();
                _heldBoardMovement = movement;
            }
        }

        private void ReleaseGameLock()
        {
            // Exactly what TakeGameLock disabled, and nothing more.
            if (_heldInteraction != null) _heldInteraction.EnableInteraction();
            // Nulling the fields makes release idempotent: OnDisable or OnDestroy after a Close
            // enables nothing a second time.
            if (_heldBoardMovement != null) _heldBoardMovement.EnableMovement();
            _heldInteraction = null;
            _heldBoardMovement = null;
        }

        private void OnDisable()
        {
            ReleaseGameLock();
        }

        private void OnDestroy()
        {
            ReleaseGameLock();
        }

        private static string Localize(string key)
        {
            // Needs GlobalManager.LocalizationManager at the moment Open runs.
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(key);
        }
    }

    /// <summary>
    ///     What one use of the dialog asks for. Plain data, so a caller can build it
    ///     inline. TitleKey is the Localization Table key shown as the title, and
    ///     doubles as the dialog's "still waiting" label for the refusal warning.
    /// </summary>
    public class TextInputDialogRequest
    {
        public string TitleKey;
        public string InitialValue;
        /// <summary>
        /// Null falls back to the default confirm and cancel keys.
        /// </summary>
        public string ConfirmLabelKey;
        public string CancelLabelKey;
        /// <summary>
        /// Null shows an empty placeholder.
        /// </summary>
        public string PlaceholderKey;
        /// <summary>
        /// 0 or negative keeps the prefab's character limit.
        /// </summary>
        public int MaxLength;
        /// <summary>
        /// Runs after the dialog is hidden and the game-locks released; may be null.
        /// </summary>
        public Action<string> OnConfirm;
        /// <summary>Optional acceptance check: Confirm stays off until the value
        /// passes it. Checked on every edit while the dialog is open. Null: anything non-empty.</summary>
        public Func<string, bool> Accepts;
        /// <summary>
        /// Runs on Cancel and on Escape, after the dialog is hidden; may be null.
        /// </summary>
        public Action OnCancel;
    }
}
