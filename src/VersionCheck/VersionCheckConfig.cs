using UnityEngine;

namespace VersionCheck
{
    /// <summary>
    /// Where the latest published version, the download link and the installer manifest are
    /// published and how long to wait on them, held as data rather than code.
    ///
    /// Clearing the version address is the way to switch the check off on a build that should
    /// not phone home. The link file is only requested when an update is found.
    /// </summary>
    [CreateAssetMenu(menuName = "DcgAssets/Version Check Config")]
    public class VersionCheckConfig : ScriptableObject
    {
        [Tooltip("Address of the public text file holding the latest published version, e.g. 0.7.70.310. " +
                 "Empty: the check is off - no request, no alert. Must be https://, or http:// in the Editor " +
                 "and development builds only.")]
        [SerializeField] private string _latestVersionUrl = "https://downloads.example/latest.ver";

        [Tooltip("Address of the public text file holding the download link the alert shows. Requested " +
                 "only when an update is found. Empty: the alert is shown without a link.")]
        [SerializeField] private string _downloadLinkUrl = "https://downloads.example/latest.link";

        [Tooltip("Seconds before a request is given up on. A check that cannot be completed shows nothing.")]
        [SerializeField] private int _timeoutSeconds = 5;

        [Header("In-game update (Windows players)")]
        [Tooltip("Address of the public three-line manifest naming the installer: its version, its " +
                 "https address and its SHA256. Read only when the player presses Download in the update " +
                 "alert. Empty or unusable: Download opens the link in the browser, as before. Deleting the " +
                 "file on the server does the same for every client.")]
        [SerializeField] private string _installerManifestUrl = "https://downloads.example/latest.installer";

        [Tooltip("A download that receives no byte for this many seconds is given up on and the browser " +
                 "is opened instead. Not a limit on the whole download, which a slow line may need.")]
        [SerializeField] private int _downloadStallSeconds = 20;

        [Tooltip("Editor only: lets Download read the manifest, download and verify the installer in Play " +
                 "mode, stopping with a log line before the installer would be started. Off: the Editor " +
                 "opens the link in the browser, as every non-Windows player does.")]
        [SerializeField] private bool _selfUpdateInEditor;

        public string LatestVersionUrl => _latestVersionUrl;

        public string InstallerManifestUrl => _installerManifestUrl;

        // The floor under a hand-edited or code-built config; the asset's own default (20) is
        // already comfortably above it.
        public int DownloadStallSeconds => Mathf.Max(5, _downloadStallSeconds);

        public bool SelfUpdateInEditor => _selfUpdateInEditor;

        public string DownloadLinkUrl => _downloadLinkUrl;

        // The floor under a hand-edited asset: a zero or negative count asks UnityWebRequest
        // for no timeout at all, which is not what anyone authoring "0" meant.
        public int TimeoutSeconds => Mathf.Max(1, _timeoutSeconds);

        // Editor-only switch: the startup check runs in the Editor only when this is on.
        [Tooltip("The Editor does not check unless this is set.")]
        [SerializeField] private bool _enableInEditor;

        [Tooltip("Log every step and every failure. Failures are never warnings or errors: an unreachable " +
                 "file is the normal state of every offline launch.")]
        [SerializeField] private bool _verboseLog;

        [Tooltip("Editor and development builds only: stands in for the build's own version in the " +
                 "comparison, so an update can be simulated (e.g. 0.1.0). Empty: the real version. A release " +
                 "build ignores it.")]
        [SerializeField] private string _debugRunningVersion;

        public bool EnableInEditor => _enableInEditor;

        public bool VerboseLog => _verboseLog;

        /// <summary>
        /// The version this build reports: <see cref="Application.version"/>, or the debug running
        /// version in the Editor and development builds when one is set.
        /// </summary>
        public string RunningVersionText()
        {
            // Both the manager and the updater read the running version here, so their two
            // comparisons always agree.
            return (Application.isEditor || Debug.isDebugBuild) && !string.IsNullOrWhiteSpace(_debugRunningVersion)
                ? _debugRunningVersion
                : Application.version;
        }

        /// <summary>
        /// What the fetches insist on before a request is built: a non-empty, not all-whitespace
        /// address, https on every build and http only in the Editor or a development build.
        /// </summary>
        public static bool UrlIsUsable(string url)
        {
            // An address made only of whitespace counts as empty.
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            if (url.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Debug.isDebugBuild is also true in the Editor and in development builds, so a
            // release player accepts https only.
            return (Application.isEditor || Debug.isDebugBuild) &&
                   url.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
