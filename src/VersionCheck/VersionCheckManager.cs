using System;
using System.Collections;
using Events;
using Managers;
using UI.Dialogs;
using UI.GuildLibrary;
using UI.SettingsPage;
using UnityEngine;
using UnityEngine.Networking;
using Game;

namespace VersionCheck
{
    /// <summary>
    /// Reads, once per launch, the text file holding the latest published version and offers an
    /// upgrade when it is newer than the one running.
    ///
    /// The check starts once localization has loaded. When an update is found, the link file is
    /// read for the address the alert's Download button opens, and the alert is held until no run
    /// is on screen and no other dialog is open. Every failure is silent: logged only where
    /// verbose logging is on.
    /// </summary>
    public class VersionCheckManager : MonoBehaviour
    {
        // A version worth offering is always a small file: this cap only has to be comfortably
        // bigger than that, so a web server's error page or a login redirect can never be read
        // as one.
        private const int MaxResponseBytes = 4096;

        // A link is a URL - this cap only has to be comfortably above a real download page. Longer
        // than this cannot be one, so a hosting's error page or a login redirect fails here: the
        // scheme check is not enough on its own, since an error page is https:// with a long body.
        private const int MaxLinkLength = 512;

        /// <summary>
        /// Both references are checked in Awake and again before the check starts. A missing one
        /// stops the check; it never throws.
        /// </summary>
        [SerializeField] VersionCheckConfig _config;

        // The alert this check opens.
        [SerializeField]
        private UpdateAvailableDialogController _dialog;

        private static bool _started;

        /// <summary>
        /// Re-read on every call, so this is decided when the check starts, not at Awake.
        /// </summary>
        private bool IsEnabledForThisBuild
        {
            get
            {
                if (_config == null)
                {
                    return false;
                }

                // An empty (or all-whitespace) address is just another way to ask for no check at
                // all - still no request and never an invalid one - and a plain http:// address
                // stays refused outside the Editor and development builds.
                if (Application.isEditor)
                {
                    return _config.EnableInEditor && VersionCheckConfig.UrlIsUsable(_config.LatestVersionUrl);
                }

                return VersionCheckConfig.UrlIsUsable(_config.LatestVersionUrl);
            }
        }

        private void Awake()
        {
            // An empty reference turns the check off for the whole session and nothing else says
            // so, so the one line pointing at the fix is here.
            if (_config == null || _dialog == null)
            {
                Debug.LogWarning($"VERSION CHECK : Not wired on {name} (config: {_config != null}, dialog: {_dialog != null}) - " +
                                 "run Tools/Claude/Legacy/Version Check/Rebuild Scene Objects. No check will be made.", this);
            }

            // Subscribed even when unwired, so that StartCheck makes the decision. OnDestroy's
            // unsubscribe keeps the static event from holding a destroyed object.
            GameEventDispatcher.OnLocalizationLoaded += OnLocalizationLoaded;
        }

        private void OnDestroy()
        {
            GameEventDispatcher.OnLocalizationLoaded -= OnLocalizationLoaded;
        }

        // Started by the loaded localization rather than an earlier moment because the alert text
        // comes from localization. The _started flag keeps it to one check per session: a
        // reloaded localization does not start a second one.
        private void OnLocalizationLoaded(LocalizationLoadedEvent eventData)
        {
            if (_started)
            {
                return;
            }

            // Set before StartCheck, so a disabled or unwired host also spends its one check, and
            // a later reload does not retry it.
            _started = true;
            StartCheck();
        }

        private void StartCheck()
        {
            // An inactive host would not run the coroutine, so the check is skipped for the
            // session.
            if (!IsEnabledForThisBuild || _dialog == null || !isActiveAndEnabled)
            {
                return;
            }

            StartCoroutine(Check());
        }

        private IEnumerator Check()
        {
            var versionFile = new TextFile();
            // Fetch has already logged any failure and leaves Retrieved false, hence no log here.
            yield return Fetch(_config.LatestVersionUrl, versionFile);
            if (!versionFile.Retrieved)
            {
                yield break;
            }

            if (!GameVersion.TryParse(versionFile.Text, out var latest))
            {
                Log("the version file does not hold a version - nothing to compare");
                yield break;
            }

            var runningText = RunningVersionText();
            if (!GameVersion.TryParse(runningText, out var running))
            {
                // A build version that is not plain numbers leaves nothing to compare.
                Log($"this build's own version '{runningText}' is not readable - nothing to compare");
                yield break;
            }

            if (latest.CompareTo(running) <= 0)
            {
                Log($"up to date (running {running}, published {latest})");
                yield break;
            }

            Log($"update found (running {running}, published {latest})");

            // The link file's first line is the address the alert's Download button opens.
            string link = null;
            if (VersionCheckConfig.UrlIsUsable(_config.DownloadLinkUrl))
            {
                var linkFile = new TextFile();
                yield return Fetch(_config.DownloadLinkUrl, linkFile);
                // A failed fetch has already been logged by Fetch, so only a retrieved file that
                // holds no link is logged here.
                if (linkFile.Retrieved && !TryReadLink(linkFile.Text, out link))
                {
                    Log("the link file does not hold a web address - the alert is shown without a link");
                }
            }
            else
            {
                Log("no usable link address is configured - the alert is shown without a link");
            }

            // Held for a quiet moment, not dropped: no alert while a run is on screen or another
            // dialog is open.
            if (!CanShowAlert())
            {
                Log("holding the alert until no run is on screen and no dialog is open");
            }

            // Polled every frame with no limit, so the alert waits as long as the game stays busy.
            // Deactivating the host's object ends the wait together with the coroutine.
            while (!CanShowAlert())
            {
                yield return null;
            }

            // The dialog receives dotted groups, so a build id of 0.7+71 is shown as 0.7.71.
            _dialog.Open(latest.ToString(), running.ToString(), link);
        }

        // What this build reports as its own version (VersionCheckConfig).
        private string RunningVersionText()
        {
            return _config.RunningVersionText();
        }

        // No alert while a run is on screen, while a dialog that must be answered is open, while
        // the developer console is open or while a settings choice list is open - stacking
        // notices on top of each other is what this avoids.
        private static bool CanShowAlert()
        {
            // Without GlobalManager the state of the screen is unknown, so the alert waits.
            if (GlobalManager.Instance == null)
            {
                return false;
            }

            var game = GlobalManager.GameManager;
            if (game != null && game.RunIsOnScreen)
            {
                return false;
            }

            var confirmation = GlobalManager.ConfirmationDialogController;
            if (confirmation != null && confirmation.IsOpen)
            {
                return false;
            }

            var quantity = GlobalManager.QuantityDialogController;
            if (quantity != null && quantity.IsOpen)
            {
                return false;
            }

            var textInput = GlobalManager.TextInputDialogController;
            if (textInput != null && textInput.IsOpen)
            {
                return false;
            }

            var testSnapshots = GlobalManager.TestSnapshotListDialogController;
            if (testSnapshots != null && testSnapshots.IsOpen)
            {
                return false;
            }

            var libraryCard = GlobalManager.LibraryCardDiscoveredDialogController;
            if (libraryCard != null && libraryCard.IsOpen)
            {
                return false;
            }

            var telemetryConsent = GlobalManager.TelemetryConsentDialogController;
            if (telemetryConsent != null && telemetryConsent.IsOpen)
            {
                return false;
            }

            if (Helpers.SystemConsoleState.IsOpen)
            {
                return false;
            }

            if (SettingChoiceList.IsOpen)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads a download link: the first line, after trimming a leading BOM and surrounding
        /// whitespace, when it is an absolute http or https address no longer than
        /// <see cref="MaxLinkLength"/>.
        /// </summary>
        public static bool TryReadLink(string text, out string link)
        {
            link = null;

            // FirstLine ignores the link file's BOM, its blank edges and any later lines.
            var first = GameVersion.FirstLine(text);
            // For example, a 600-character first line fails here, before any Uri parsing.
            if (first.Length == 0 || first.Length > MaxLinkLength)
            {
                return false;
            }

            if (!Uri.TryCreate(first, UriKind.Absolute, out var uri))
            {
                return false;
            }

            // file:, ftp: and other absolute schemes parse successfully but are refused here.
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return false;
            }

            // AbsoluteUri is the normalised form, so a host written in upper case comes back in
            // lower case.
            link = uri.AbsoluteUri;
            return true;
        }

        private IEnumerator Fetch(string url, TextFile file)
        {
            UnityWebRequest request = null;
            try
            {
                request = UnityWebRequest.Get(url);
                request.timeout = _config.TimeoutSeconds;
                request.SetRequestHeader("Cache-Control", "no-cache");
            }
            catch (Exception exception)
            {
                // A request that cannot be built is a silent failure like any other.
                Log($"could not build the request for {url} ({exception.Message})");
                // The request may be built and then throw on the timeout or the header, hence the
                // Dispose here.
                request?.Dispose();
                request = null;
            }

            if (request == null)
            {
                yield break;
            }

            // using disposes the request on every yield break below as well as at the normal end.
            using (request)
            {
                UnityWebRequestAsyncOperation operation = null;
                try
                {
                    operation = request.SendWebRequest();
                }
                catch (Exception exception)
                {
                    // UnityWebRequest rejects some addresses by throwing rather than failing the
                    // request, so this follows the same silent-failure policy as every other way
                    // this fetch fails.
                    Log($"could not start the request for {url} ({exception.Message})");
                }

                if (operation == null)
                {
                    yield break;
                }

                yield return operation;

                if (request.result != UnityWebRequest.Result.Success || request.responseCode < 200 ||
                    request.responseCode >= 300)
                {
                    Log($"could not retrieve {url} ({request.result}, {request.responseCode})");
                    yield break;
                }

                // Checked after the body has arrived, so a 30 KB error page served with status 200
                // fails here.
                if (request.downloadedBytes > MaxResponseBytes)
                {
                    Log($"{url} answered with {request.downloadedBytes} bytes - not the file expected");
                    yield break;
                }

                file.Text = request.downloadHandler.text;
                file.Retrieved = true;
                Log($"retrieved {url}");
            }
        }

        private void Log(string message)
        {
            if (_config != null && _config.VerboseLog)
            {
                Debug.Log($"VERSION CHECK : {message}");
            }
        }

        /// <summary>
        /// Holds Fetch's result, since an iterator cannot return one. When Retrieved is false, Text
        /// is not to be read.
        /// </summary>
        private sealed class TextFile
        {
            public bool Retrieved;
            public string Text;
        }
    }
}
