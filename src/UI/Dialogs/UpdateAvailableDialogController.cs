using Managers;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using TMPro;
using UnityEngine.UI;
using VersionCheck;

namespace UI.Dialogs
{
    /// <summary>
    ///     Modal notice that a newer client version exists, with a link to the download page.
    ///
    ///     A raycast Blocker stretches over the FULL screen and Close only ever disables
    ///     the root, which is what makes the notice modal.
    ///
    ///     Escape reaches the dialog through OnCancel. ConsumedCancelThisFrame tells
    ///     other Escape handlers that the current frame's Escape was already used here,
    ///     same as TextInputDialogController::ConsumedCancelThisFrame.
    ///
    ///     The dialog takes no game-lock; its own blocker is the only input lockout.
    ///
    ///     Download starts the in-game update through the ClientSelfUpdater when one is
    ///     assigned and supported; otherwise it opens the download page. Progress sits in
    ///     a bar that appears only while an update runs.
    /// </summary>
    public class UpdateAvailableDialogController : MonoBehaviour, IClientUpdateView
    {
        private const string TITLE_LABEL = "ui_update_title";
        private const string TEXT_LABEL = "ui_update_text";
        private const string LATEST_VERSION_LABEL = "ui_update_latest_version";
        private const string CURRENT_VERSION_LABEL = "ui_update_current_version";
        private const string DOWNLOAD_LABEL = "ui_update_download";
        private const string LATER_LABEL = "ui_update_later";
        private const string CANCEL_LABEL = "ui_update_cancel";

        // Status lines for the in-game update.
        private const string PREPARING_LABEL = "ui_update_preparing";
        private const string DOWNLOADING_LABEL = "ui_update_downloading";
        private const string VERIFYING_LABEL = "ui_update_verifying";
        private const string STARTING_LABEL = "ui_update_starting";
        private const string FAILED_LABEL = "ui_update_failed";

        [Tooltip("Root of the dialog. Stretched full-screen and carrying the transparent "
                 + "raycast blocker.")]
        [SerializeField] private GameObject _dialogRoot;
        [SerializeField] private TMP_Text _titleText;
        [SerializeField] private TMP_Text _bodyText;
        [SerializeField] private TMP_Text _latestVersionText;
        [SerializeField] private TMP_Text _currentVersionText;

        [Tooltip("Shows the download address as text. Only used when Show Link Text is on.")]
        [SerializeField] private TMP_Text _linkText;

        [Tooltip("Off: the address is not written out - the download button is the only sign of "
                 + "the link. On: the address is also shown as text above the buttons.")]
        [SerializeField] private bool _showLinkText;
        [SerializeField] private Button _downloadButton;
        [SerializeField] private TMP_Text _downloadLabel;
        [SerializeField] private Button _laterButton;
        [SerializeField] private TMP_Text _laterLabel;

        [Header("In-game update")]
        [Tooltip("Started by Download where it is supported. Empty: Download always opens the link.")]
        [SerializeField] private ClientSelfUpdater _selfUpdater;

        [Tooltip("The progress bar's root, shown only while an update runs.")]
        [SerializeField] private GameObject _progressRoot;

        [Tooltip("The bar's fill. Driven through anchorMax.x, so any sprite keeps its corners.")]
        [SerializeField] private RectTransform _progressFill;

        [Tooltip("One line: the update's current step, or that it failed.")]
        [SerializeField] private TMP_Text _statusText;

        // The download address of the current open; cleared on Close.
        private string _link;
        private bool _isOpen;

        // The step the update is in, for the progress display.
        private ClientUpdateStep _step;
        // Last values shown, so repeated progress calls do not rewrite the same text.
        private int _shownPercent = -1;
        private long _shownMegabytes = -1L;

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
            // The title, link text and progress parts are not required here; every use of them
            // checks for null.
            if (!_dialogRoot || !_bodyText || !_latestVersionText || !_currentVersionText
                || !_downloadButton || !_downloadLabel || !_laterButton || !_laterLabel)
            {
                Debug.LogError("UPDATE AVAILABLE DIALOG : Missing references on " + name, this);
                return;
            }

            _downloadButton.onClick.AddListener(Download);
            _laterButton.onClick.AddListener(Close);

            _dialogRoot.SetActive(false);
        }

        /// <summary>
        ///     Shows the notice, or refuses while an earlier open has not been closed.
        ///     Returns whether the dialog was actually shown.
        /// </summary>
        public bool Open(string latestVersion, string currentVersion, string link)
        {
            // Refuses when Awake found no root; the other required references are not checked
            // again here.
            if (_dialogRoot == null)
                return false;

            if (_isOpen)
            {
                Debug.LogWarning("UPDATE AVAILABLE DIALOG : Refused to open, already open", this);
                return false;
            }

            // Kept for Download and ShowFailed; both do nothing with the link when it is null or
            // empty.
            _link = link;
            bool hasLink = !string.IsNullOrEmpty(link);

            SetText(_titleText, TITLE_LABEL);
            SetText(_bodyText, TEXT_LABEL);
            SetText(_downloadLabel, DOWNLOAD_LABEL);
            SetText(_laterLabel, LATER_LABEL);

            // Shown as the localized label, a space, then the caller's version string unchanged.
            _latestVersionText.text = Localize(LATEST_VERSION_LABEL) + " " + latestVersion;
            _currentVersionText.text = Localize(CURRENT_VERSION_LABEL) + " " + currentVersion;

            if (_linkText != null)
            {
                // Written out only when a link exists and Show Link Text is on; otherwise the text
                // object is hidden.
                bool showLink = hasLink && _showLinkText;
                _linkText.text = showLink ? link : string.Empty;
                _linkText.gameObject.SetActive(showLink);
            }

            // No download button without a link - the dialog can then only be left
            // with Later.
            _downloadButton.gameObject.SetActive(hasLink);

            // A fresh open shows no progress bar or status from an earlier one.
            SetProgressVisible(false);
            SetStatus(null);

            _isOpen = true;
            // Drawn above siblings opened earlier.
            _dialogRoot.transform.SetAsLastSibling();
            _dialogRoot.SetActive(true);

            return true;
        }

        /// <summary>
        ///     Escape (ui_cancel). Only runs with the dialog open, and only on `started`,
        ///     so one press closes the dialog once.
        /// </summary>
        public void OnCancel(InputAction.CallbackContext context)
        {
            if (!context.started || !_isOpen)
                return;

            // Set before Close so other Escape handlers running this frame see it as consumed.
            _cancelConsumedFrame = Time.frameCount;
            Close();
        }

        /// <summary>
        ///     Starts the in-game update where it is supported. Otherwise - no updater, an
        ///     unsupported runtime, an update already running - closes the dialog and opens
        ///     the link.
        /// </summary>
        public void Download()
        {
            if (!_isOpen || string.IsNullOrEmpty(_link))
                return;

            // Begin is called only when the updater is supported and idle. If Begin returns false,
            // the code falls through to opening the link.
            bool inGame = _selfUpdater != null && _selfUpdater.IsSupported && !_selfUpdater.IsRunning
                          && _selfUpdater.Begin(this);

            if (inGame)
            {
                // 'Later' becomes 'Cancel' while the update runs: closing the dialog
                // cancels the update.
                _downloadButton.gameObject.SetActive(false);

                // Relabelled only if the updater reports running after Begin; otherwise the button
                // keeps reading Later.
                if (_selfUpdater.IsRunning)
                    SetText(_laterLabel, CANCEL_LABEL);
                return;
            }

            // Captured first: Close() clears the field.
            string link = _link;
            Close();
            // Opened after Close, so the dialog is already hidden when the browser takes over.
            Application.OpenURL(link);
        }

        private void Close()
        {
            // Closing the dialog cancels a running update too.
            if (_selfUpdater != null && _selfUpdater.IsRunning)
                _selfUpdater.Cancel();

            _link = null;

            _isOpen = false;
            _dialogRoot.SetActive(false);
        }

        /// <summary>
        ///     IClientUpdateView::ShowStep. Shows the progress bar and the step's status line.
        ///     Preparing starts the bar empty; steps after Downloading show it full.
        /// </summary>
        public void ShowStep(ClientUpdateStep step)
        {
            _step = step;
            // Reset so the first progress call of a new step always writes its text.
            _shownPercent = -1;
            _shownMegabytes = -1L;

            SetProgressVisible(true);

            // Downloading leaves the fill alone; ShowProgress drives it from there.
            if (step == ClientUpdateStep.Preparing)
                SetFill(0f);
            else if (step != ClientUpdateStep.Downloading)
                SetFill(1f);

            SetStatus(Localize(StepLabel(step)));
        }

        /// <summary>
        ///     IClientUpdateView::ShowProgress. Whole percent only; without a known total
        ///     (negative fraction), the whole megabytes received.
        /// </summary>
        public void ShowProgress(float fraction, long receivedBytes)
        {
            // Progress that arrives outside the Downloading step is ignored.
            if (_step != ClientUpdateStep.Downloading)
                return;

            if (fraction >= 0f)
            {
                // The fill follows every call, but the text changes only when the whole percent
                // changes.
                SetFill(fraction);

                // Floored, so 0.999 shows 99% and 100% appears only at a fraction of 1.
                int percent = Mathf.FloorToInt(fraction * 100f);
                if (percent == _shownPercent)
                    return;
                _shownPercent = percent;
                SetStatus(Localize(DOWNLOADING_LABEL) + " " + percent + "%");
                return;
            }

            // No total size known: show the amount received so far.
            SetFill(0f);

            // Integer division into whole MiB: 1,572,864 bytes shows 1 MB.
            long megabytes = receivedBytes / (1024L * 1024L);
            if (megabytes == _shownMegabytes)
                return;
            _shownMegabytes = megabytes;
            SetStatus(Localize(DOWNLOADING_LABEL) + " " + megabytes + " MB");
        }

        /// <summary>
        ///     IClientUpdateView::ShowFailed. Reports the failure and falls back to opening
        ///     the download page.
        /// </summary>
        public void ShowFailed()
        {
            // The dialog stays open with only Later left; the download button is hidden so the
            // update cannot be restarted from here.
            SetProgressVisible(false);
            SetStatus(Localize(FAILED_LABEL));

            // Nothing runs any more, so the button reads Later again.
            SetText(_laterLabel, LATER_LABEL);
            _downloadButton.gameObject.SetActive(false);

            if (!string.IsNullOrEmpty(_link))
                Application.OpenURL(_link);
        }

        private static string StepLabel(ClientUpdateStep step)
        {
            // Preparing, and any step not listed, shows the preparing line.
            switch (step)
            {
                case ClientUpdateStep.Downloading:
                    return DOWNLOADING_LABEL;
                case ClientUpdateStep.Verifying:
                    return VERIFYING_LABEL;
                case ClientUpdateStep.Starting:
                    return STARTING_LABEL;
            }

            return PREPARING_LABEL;
        }

        private void SetProgressVisible(bool visible)
        {
            if (_progressRoot != null)
                _progressRoot.SetActive(visible);
        }

        /// <summary>
        ///     Fill through anchorMax.x, so the bar's sprite keeps its corners.
        /// </summary>
        private void SetFill(float fraction)
        {
            if (_progressFill == null)
                return;

            Vector2 max = _progressFill.anchorMax;
            // Clamped so an overshoot such as 1.2 fills exactly to the end.
            max.x = Mathf.Clamp01(fraction);
            _progressFill.anchorMax = max;
        }

        private void SetStatus(string text)
        {
            if (_statusText == null)
                return;

            // Null or empty hides the status object instead of leaving an empty line.
            bool written = !string.IsNullOrEmpty(text);
            _statusText.text = written ? text : string.Empty;
            _statusText.gameObject.SetActive(written);
        }

        private static void SetText(TMP_Text target, string label)
        {
            if (target != null)
                target.text = Localize(label);
        }

        private static string Localize(string label)
        {
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(label);
        }
    }
}
