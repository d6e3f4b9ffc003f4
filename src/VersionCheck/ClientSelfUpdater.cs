using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using UI.Dialogs;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace VersionCheck
{
    /// <summary>
    /// The download-and-run leg of the update alert, for the Windows client.
    ///
    /// Once <see cref="VersionCheckManager"/> knows a newer build exists, this fetches a three-line
    /// manifest (version, address, SHA256), downloads the installer, verifies it, starts it with
    /// /SILENT /CLOSEAPPLICATIONS and quits.
    ///
    /// Since a downloaded executable is the riskiest thing a client ever does:
    /// - the manifest and the installer come over https (http only in the Editor and development
    ///   builds);
    /// - the installer starts only when its SHA256 matches the manifest's; a mismatch deletes the
    ///   file and hands Download over to the view's fallback;
    /// - it runs through UseShellExecute, so Windows shows its own prompts for it;
    /// - the downloads folder is Application.temporaryCachePath/Updates, cleaned before each
    ///   download and at every start;
    /// - the file name carries the manifest's version, never an address segment, and nothing from
    ///   remote content reaches a process argument;
    /// - once an installer starts the game quits.
    ///
    /// Anywhere the in-game route cannot be taken - a build that is not a Windows player, an
    /// unusable or unreadable manifest, a download or a verification that fails - the view's
    /// fallback is used, and a failure is never a warning a player has to acknowledge.
    /// </summary>
    public class ClientSelfUpdater : MonoBehaviour
    {
        // A manifest is three lines - a version, an address and a hash. A larger answer can only
        // be the wrong file.
        private const int MaxManifestBytes = 4096;

        // The name every downloaded installer is saved under: <prefix><version>.exe.
        private const string FileNamePrefix = "DungeonPact_Update_";

        // The installer's silent-install switches, closing the running client.
        private const string InstallerArguments = "/SILENT /CLOSEAPPLICATIONS";

        // Read size used when hashing the downloaded file.
        private const int HashBufferSize = 1024 * 1024;

        /// <summary>
        /// The config is checked for null in IsSupported, so Begin never starts Run without one,
        /// and Run and its helpers read it without checking again.
        /// </summary>
        [SerializeField]
        private VersionCheckConfig _config;

        /// <summary>
        /// The flow's one live flag. Begin sets it before StartCoroutine, and only Release clears
        /// it; every exit of Run reaches Release, directly or through Fail.
        /// </summary>
        private bool _running;
        private Coroutine _routine;
        /// <summary>
        /// The one request in flight, shared by FetchManifest and Download. ReleaseRequest aborts
        /// and disposes it, so a Cancel during either fetch leaves no request running.
        /// </summary>
        private UnityWebRequest _request;
        /// <summary>
        /// Created only for the hash pass. Release cancels it, so a Cancel during Verifying stops
        /// the background read at the next buffer.
        /// </summary>
        private CancellationTokenSource _hashCancellation;

        // The one payload this run put on disk - removed by Release on cancel and failure, until
        // an installer has started and owns it.
        private string _downloadPath;

        public bool IsRunning => _running;

        /// <summary>
        /// Whether the in-game route is taken at all: the config is there and the build can run an
        /// installer. Anywhere else Download stays the old open-the-link path.
        /// </summary>
        public bool IsSupported
        {
            get
            {
                if (_config == null)
                {
                    return false;
                }

                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    return true;
                }

                // The Editor exercises the whole download and the verification - everything short
                // of the launch - when the config's SelfUpdateInEditor asks for it.
                return Application.isEditor && _config.SelfUpdateInEditor;
            }
        }

        // Whether this build itself may start an installer: only a Windows player does, the Editor
        // stops after the verification.
        private static bool CanStartInstaller => Application.platform == RuntimePlatform.WindowsPlayer;

        /// <summary>
        /// Starts the fetch-download-verify-run flow behind the alert.
        ///
        /// Returns whether it took the flow on. False - no view, an update already running, the
        /// route not supported or the host disabled - takes nothing, so the caller can fall back to
        /// the link. <see cref="Cancel"/> stops a running flow, and disabling the host calls it.
        /// </summary>
        public bool Begin(IClientUpdateView view)
        {
            // An inactive host would not run the coroutine. OnDisable cancels the flow, so a run
            // on such a host could never be stopped.
            if (view == null || IsRunning || !IsSupported || !isActiveAndEnabled)
            {
                return false;
            }

            // Set before StartCoroutine, since Run may reach Release, which clears it, before
            // StartCoroutine returns.
            _running = true;
            var routine = StartCoroutine(Run(view));

            // Run executes up to its first yield inside StartCoroutine and may already have
            // finished; keeping its handle then would leave the finished run looking alive.
            if (_running)
            {
                _routine = routine;
            }
            return true;
        }

        public void Cancel()
        {
            if (!IsRunning)
            {
                return;
            }

            Log("cancelled");
            if (_routine != null)
            {
                // Stopping the coroutine skips everything after its current yield. That is why
                // Release, not Run, undoes the request, the hash task and the partial file.
                StopCoroutine(_routine);
            }

            Release();
        }

        private void OnDisable()
        {
            // Disabling or destroying the host ends the flow. The coroutine would stop anyway, but
            // the request, the hash task and the file would not.
            Cancel();
        }

        // A malformed manifest, an address that is not usable, a download that fails, a hash that
        // does not match, an installer that does not start: every one of these ends the flow on
        // the view's fallback. Nothing escalates and no exception reaches the console.
        private IEnumerator Run(IClientUpdateView view)
        {
            view.ShowStep(ClientUpdateStep.Preparing);

            var manifestUrl = _config.InstallerManifestUrl;
            if (!VersionCheckConfig.UrlIsUsable(manifestUrl))
            {
                Fail(view, "no usable manifest address is configured");
                yield break;
            }

            var manifestFile = new ManifestText();
            // FetchManifest reports through ManifestText because an iterator can neither return a
            // value nor take out parameters.
            yield return FetchManifest(manifestUrl, manifestFile);
            if (!manifestFile.Retrieved)
            {
                Fail(view, $"could not read {manifestUrl}");
                yield break;
            }

            if (!InstallerManifest.TryParse(manifestFile.Text, out var manifest))
            {
                Fail(view, "the manifest is not three lines of version, address and SHA256");
                yield break;
            }

            var runningText = _config.RunningVersionText();
            if (!GameVersion.TryParse(runningText, out var running))
            {
                Fail(view, $"this build's own version '{runningText}' is not readable");
                yield break;
            }

            // The alert already compared versions, but the check is repeated here: a downgrade
            // must never rely on one fetch having been honest.
            if (manifest.Version.CompareTo(running) <= 0)
            {
                Fail(view, $"the manifest names {manifest.Version}, not newer than the running {running}");
                yield break;
            }

            // The same sweep as at launch, repeated just before the download, so anything an
            // earlier installer left behind is removed with it.
            string folder;
            try
            {
                // The sweep runs before _downloadPath is set, so a failure here leaves Release
                // nothing of this run's to delete.
                UpdateCacheCleaner.Clean();
                folder = UpdateCacheCleaner.Folder;
                Directory.CreateDirectory(folder);
            }
            catch (Exception exception)
            {
                Fail(view, $"could not prepare the update folder ({exception.Message})");
                yield break;
            }

            _downloadPath = Path.Combine(folder, FileNamePrefix + manifest.Version + ".exe");

            view.ShowStep(ClientUpdateStep.Downloading);
            // Resets the bar for this download, since Download only reports from inside its loop.
            view.ShowProgress(0f, 0);

            var downloaded = false;
            // The lambda writes the local because the result has to leave the iterator some other
            // way than a return value.
            yield return Download(manifest.Url, view, state => downloaded = state);
            if (!downloaded)
            {
                Fail(view, $"could not download {manifest.Url}");
                yield break;
            }

            view.ShowStep(ClientUpdateStep.Verifying);
            // Kept on the field so that Release, from Cancel or Fail, can stop the pass.
            _hashCancellation = new CancellationTokenSource();
            var token = _hashCancellation.Token;
            // Copied to a local so the task never reads _downloadPath, which Release sets to null
            // on the main thread.
            var path = _downloadPath;
            // Giving the token to Task.Run as well means a cancel before the task starts leaves it
            // Canceled without opening the file.
            Task<string> hashTask = Task.Run(() => ComputeSha256(path, token), token);
            // Polled once a frame, so the main thread keeps rendering while the file is hashed.
            while (!hashTask.IsCompleted)
            {
                yield return null;
            }

            // Both Faulted and Canceled end here. Exception is null for Canceled, hence the
            // null-conditional.
            if (hashTask.Status != TaskStatus.RanToCompletion)
            {
                Fail(view, $"could not compute the SHA256 ({hashTask.Exception?.GetBaseException().Message})");
                yield break;
            }

            // ComputeSha256 returns lowercase hex and HashMatches ignores case, so any casing in
            // the manifest compares alike.
            if (!manifest.HashMatches(hashTask.Result))
            {
                // Nothing below is permitted to start this file.
                Fail(view, $"the SHA256 {hashTask.Result} does not match the manifest's {manifest.Sha256}");
                yield break;
            }

            view.ShowStep(ClientUpdateStep.Starting);

            if (!CanStartInstaller)
            {
                // The download and its hash work end to end in the Editor, so Download is exercised
                // through to the last line. Nothing is started on the developer's machine: the file
                // stays where the next start's sweep cleans it.
                Debug.Log(
                    $"VERSION CHECK : self-update verified {path} ({manifest.Version}) - a Windows player " +
                    $"would now start it with {InstallerArguments} and quit. Nothing was started.");
                // Cleared first, so Release leaves the verified file on disk instead of deleting
                // it.
                _downloadPath = null;
                Release();
                yield break;
            }

            Process process = null;
            try
            {
                // Only the verified file and the fixed arguments, run from the update folder.
                process = Process.Start(new ProcessStartInfo(path, InstallerArguments)
                {
                    UseShellExecute = true,
                    WorkingDirectory = folder
                });
            }
            catch (Exception exception)
            {
                Log($"could not start the installer ({exception.Message})");
            }

            // A throw leaves process null, and Process.Start with UseShellExecute can also return
            // null without throwing. Both cases reach this one fallback.
            if (process == null)
            {
                Fail(view, "the installer did not start");
                yield break;
            }

            // The file is the running installer's now: nothing on this side may delete it.
            Log($"started the installer for {manifest.Version} - quitting");
            // Without this, Release would delete the file the installer is running from.
            _downloadPath = null;

            Release();
            Application.Quit();
        }

        private void Fail(IClientUpdateView view, string reason)
        {
            Log($"failed: {reason} - falling back to the browser");
            // Release comes before ShowFailed, so a view that calls Begin again from its fallback
            // finds the flow no longer running.
            Release();
            view.ShowFailed();
        }

        private void Release()
        {
            // The request goes first, so an in-flight download is aborted and removeFileOnAbort
            // drops its partial file before the path itself is deleted.
            ReleaseRequest();

            if (_hashCancellation != null)
            {
                // Cancel before Dispose: the running task holds the token, and a disposed source
                // can no longer be cancelled.
                _hashCancellation.Cancel();
                _hashCancellation.Dispose();
                _hashCancellation = null;
            }

            if (_downloadPath != null)
            {
                // _downloadPath is null once an installer has started or the Editor run has
                // verified the file, so neither file is deleted here.
                UpdateCacheCleaner.TryDelete(_downloadPath);
                _downloadPath = null;
            }

            // The handle is dropped without being stopped. Cancel has already stopped it, and when
            // Release is called from inside Run the coroutine is ending anyway.
            _routine = null;
            _running = false;
        }

        // The small text file: whole, or not at all. Anything that cannot be read as one is
        // logged where verbose logging is on and never shown as a warning.
        private IEnumerator FetchManifest(string url, ManifestText file)
        {
            try
            {
                // Kept on the field rather than in a local, so Cancel can abort a manifest fetch
                // in flight.
                _request = UnityWebRequest.Get(url);
                _request.timeout = _config.TimeoutSeconds;
                _request.SetRequestHeader("Cache-Control", "no-cache");
            }
            catch (Exception exception)
            {
                Log($"could not build the request for {url} ({exception.Message})");
                ReleaseRequest();
                yield break;
            }

            UnityWebRequestAsyncOperation operation = null;
            try
            {
                operation = _request.SendWebRequest();
            }
            catch (Exception exception)
            {
                Log($"could not start the request for {url} ({exception.Message})");
            }

            if (operation == null)
            {
                ReleaseRequest();
                yield break;
            }

            yield return operation;

            // A 3xx that was not followed, or a 4xx or 5xx body, is never read as a manifest, even
            // when the transport itself succeeded.
            if (_request.result != UnityWebRequest.Result.Success
                || _request.responseCode < 200
                || _request.responseCode >= 300)
            {
                Log($"could not retrieve {url} ({_request.result}, {_request.responseCode})");
            }
            else if (_request.downloadedBytes > MaxManifestBytes)
            {
                Log($"{url} answered with {_request.downloadedBytes} bytes - not the file expected");
            }
            else
            {
                file.Text = _request.downloadHandler.text;
                file.Retrieved = true;
            }

            // Released on every path, so Run's next request never finds this one still in
            // _request.
            ReleaseRequest();
        }

        // The installer itself goes straight to disk, never into memory: it can run to hundreds of
        // megabytes. There is no overall timeout; a download that receives no byte for the stall
        // time is aborted below.
        private IEnumerator Download(string url, IClientUpdateView view, Action<bool> done)
        {
            try
            {
                // Run sets _downloadPath before calling this, and DownloadHandlerFile writes to
                // that path as the bytes arrive.
                _request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET)
                {
                    downloadHandler = new DownloadHandlerFile(_downloadPath)
                    {
                        // A cancelled or aborted file is dropped, so a half-written installer
                        // never outlives the flow that needed it.
                        removeFileOnAbort = true
                    },

                    // An installer outlives any fixed response budget; the stall check below
                    // bounds the wait instead.
                    timeout = 0
                };
                _request.SetRequestHeader("Cache-Control", "no-cache");
            }
            catch (Exception exception)
            {
                Log($"could not build the request for {url} ({exception.Message})");
                ReleaseRequest();
                done(false);
                yield break;
            }

            UnityWebRequestAsyncOperation operation = null;
            try
            {
                operation = _request.SendWebRequest();
            }
            catch (Exception exception)
            {
                Log($"could not start the request for {url} ({exception.Message})");
            }

            if (operation == null)
            {
                ReleaseRequest();
                done(false);
                yield break;
            }

            var stallSeconds = _config.DownloadStallSeconds;
            // realtimeSinceStartup rather than Time.time, so a paused or scaled timeScale neither
            // stretches nor shrinks the stall window.
            var lastByteTime = Time.realtimeSinceStartup;
            // Starts at 0, so the stall window opens at the send. With 20 s configured, a server
            // that sends nothing for 20 s after the request is given up on.
            ulong lastBytes = 0;
            // -1 means the length is unknown. ContentLength never returns 0, so a zero-length
            // header also keeps the bar indeterminate.
            var length = -1L;

            // downloadedBytes ticks between frames, which is what makes the bar move at all.
            while (!operation.isDone)
            {
                var received = _request.downloadedBytes;
                if (received != lastBytes)
                {
                    lastBytes = received;
                    lastByteTime = Time.realtimeSinceStartup;
                }
                else if (Time.realtimeSinceStartup - lastByteTime > stallSeconds)
                {
                    // Aborting the request lets removeFileOnAbort drop the partial file, and Run's
                    // Fail then deletes the path as well.
                    Log($"no byte for {stallSeconds} s after {received} bytes - giving up");
                    ReleaseRequest();
                    done(false);
                    yield break;
                }

                // The header arrives with the body rather than at the send: until then it is
                // simply absent, and the bar stays indeterminate.
                if (length < 0)
                {
                    length = ContentLength(_request);
                }

                // For example, 150 MB of a 300 MB body gives 0.5. The division is done in double
                // so that large byte counts keep their precision, and Clamp01 holds the bar at 1
                // when more arrives than the header announced.
                var progress = length > 0 ? Mathf.Clamp01((float) ((double) received / length)) : -1f;
                view.ShowProgress(progress, (long) received);

                yield return null;
            }

            // The loop ends on any completion, so success is judged here. A failed response can
            // still leave a file behind, and Run's Fail deletes it.
            var succeeded = _request.result == UnityWebRequest.Result.Success
                            && _request.responseCode >= 200
                            && _request.responseCode < 300;
            if (!succeeded)
            {
                Log($"could not retrieve {url} ({_request.result}, {_request.responseCode})");
            }
            else
            {
                view.ShowProgress(1f, (long) _request.downloadedBytes);
            }

            ReleaseRequest();
            done(succeeded);
        }

        private void ReleaseRequest()
        {
            if (_request == null)
            {
                return;
            }

            try
            {
                // Only a request that is still running is aborted; Dispose then runs either way.
                if (!_request.isDone)
                {
                    _request.Abort();
                }
            }
            catch (Exception)
            {
                // Abort on a request already failing is expected noise.
            }

            _request.Dispose();
            _request = null;
        }

        private static long ContentLength(UnityWebRequest request)
        {
            // A header that is missing, unparseable, zero or negative all read as -1, unknown.
            return long.TryParse(request.GetResponseHeader("Content-Length"), out var length) && length > 0
                ? length
                : -1;
        }

        // Runs on the task pool off the main thread, over the file as it lies on disk, so the
        // installer never has to fit in memory. Cancelling stops the pass between buffers rather
        // than letting a cancelled flow keep reading in the background.
        private static string ComputeSha256(string path, CancellationToken token)
        {
            using var hash = SHA256.Create();
            using var stream = new FileStream(
                path,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read | FileShare.Delete,
                HashBufferSize);

            var buffer = new byte[HashBufferSize];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                // Checked once per buffer, so a cancel stops the read within one 1 MiB block.
                token.ThrowIfCancellationRequested();
                hash.TransformBlock(buffer, 0, read, null, 0);
            }
            // The empty final block only finalises the hash; every byte has already gone through
            // TransformBlock.
            hash.TransformFinalBlock(Array.Empty<byte>(), 0, 0);

            var builder = new System.Text.StringBuilder(64);
            foreach (var value in hash.Hash)
            {
                // x2 writes two lowercase digits per byte, so the 32 bytes become the 64
                // characters HashMatches compares.
                builder.Append(value.ToString("x2"));
            }

            return builder.ToString();
        }

        private void Log(string message)
        {
            if (_config != null && _config.VerboseLog)
            {
                Debug.Log($"VERSION CHECK : self-update {message}");
            }
        }

        /// <summary>
        /// Holds FetchManifest's result. When Retrieved is false, Text is not to be read.
        /// </summary>
        private sealed class ManifestText
        {
            public bool Retrieved;
            public string Text;
        }
    }
}
