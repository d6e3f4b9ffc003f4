// Stand-in of UnityEngine.Networking's UnityWebRequest for this game's console player: real HTTP to this machine only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        public virtual string text => null;

        internal abstract void Receive(byte[] buffer, int count);
        internal virtual void Complete(bool aborted) { }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream m_Stream = new MemoryStream();

        public override string text => Encoding.UTF8.GetString(m_Stream.ToArray());

        internal override void Receive(byte[] buffer, int count) => m_Stream.Write(buffer, 0, count);
    }

    /// <summary>Writes the body to a file as it arrives.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string m_Path;
        private FileStream m_File;

        public DownloadHandlerFile(string path) { m_Path = path; }

        public bool removeFileOnAbort { get; set; }

        internal override void Receive(byte[] buffer, int count)
        {
            if (m_File == null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_Path)));
                m_File = new FileStream(m_Path, FileMode.Create, FileAccess.Write);
            }
            m_File.Write(buffer, 0, count);
        }

        internal override void Complete(bool aborted)
        {
            if (m_File == null && !aborted) Receive(new byte[0], 0);
            m_File?.Dispose();
            m_File = null;
            if (aborted && removeFileOnAbort && File.Exists(m_Path)) File.Delete(m_Path);
        }

        public override void Dispose() => m_File?.Dispose();
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Done()
        {
            progress = 1f;
            isDone = true;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";

        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = Timeout.InfiniteTimeSpan };
        private static int s_InFlight;

        private readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> m_ResponseHeaders;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation m_Operation;
        private long m_Downloaded;
        private volatile bool m_Aborted;
        private volatile bool m_Done;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        public string url { get; }
        public string method { get; }
        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public bool isDone => m_Done;
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref m_Downloaded);

        /// <summary>
        /// Nothing is checked in this stub: an empty name or a null value is stored as given, and a
        /// null name fails only inside the dictionary. Unity throws ArgumentException for a null or
        /// empty name.
        /// </summary>
        public void SetRequestHeader(string name, string value) => m_RequestHeaders[name] = value;

        public string GetResponseHeader(string name)
        {
            var headers = m_ResponseHeaders;
            return headers != null && headers.TryGetValue(name, out string v) ? v : null;
        }

        /// <summary>
        /// Calling this again in this stub starts a second run on the same request, while Unity
        /// throws InvalidOperationException once a request has been sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Operation = new UnityWebRequestAsyncOperation();
            Interlocked.Increment(ref s_InFlight);
            Task.Run(Run);
            return m_Operation;
        }

        private async Task Run()
        {
            bool aborted = false;
            try
            {
                if (timeout > 0) m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                using (HttpResponseMessage response = await Send(new Uri(url)))
                {
                    responseCode = (long)response.StatusCode;
                    m_ResponseHeaders = response.Headers.Concat(response.Content.Headers)
                        .ToDictionary(h => h.Key, h => string.Join(", ", h.Value), StringComparer.OrdinalIgnoreCase);
                    using (Stream body = await response.Content.ReadAsStreamAsync(m_Cancel.Token))
                    {
                        var buffer = new byte[81920];
                        int n;
                        while ((n = await body.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0)
                        {
                            downloadHandler?.Receive(buffer, n);
                            Interlocked.Add(ref m_Downloaded, n);
                        }
                    }
                    result = (int)response.StatusCode >= 400 ? Result.ProtocolError : Result.Success;
                }
            }
            catch (Exception e)
            {
                // Refused, unreachable, timed out or aborted: a connection error, as in Unity.
                aborted = true;
                result = e is OperationCanceledException || e is HttpRequestException || m_Aborted ? Result.ConnectionError : Result.DataProcessingError;
            }
            try { downloadHandler?.Complete(aborted); }
            catch (Exception) { }
            m_Done = true;
            m_Operation.Done();
            Interlocked.Decrement(ref s_InFlight);
        }

        /// <summary>Follows up to 32 redirects, as Unity does; only this machine is reached (other hosts fail to resolve).</summary>
        private async Task<HttpResponseMessage> Send(Uri uri)
        {
            for (int hop = 0; ; hop++)
            {
                if (!uri.IsLoopback) throw new HttpRequestException("Cannot resolve destination host " + uri.Host);
                var message = new HttpRequestMessage(new HttpMethod(method), uri);
                foreach (var h in m_RequestHeaders) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                HttpResponseMessage response = await s_Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token);
                int code = (int)response.StatusCode;
                if (code < 300 || code >= 400 || response.Headers.Location == null || hop >= 32) return response;
                uri = new Uri(uri, response.Headers.Location);
                response.Dispose();
            }
        }

        /// <summary>True while a request is in flight (a frame then lasts up to its real 1/60 s: StandIn.World).</summary>
        internal static bool Busy => Volatile.Read(ref s_InFlight) > 0;

        public void Abort()
        {
            if (m_Done) return;
            m_Aborted = true;
            m_Cancel.Cancel();
        }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
        }
    }
}
