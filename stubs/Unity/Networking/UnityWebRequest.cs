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
        private static readonly List<Task> s_InFlight = new List<Task>();
        private static bool s_Hooked;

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

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => m_Done;
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref m_Downloaded);

        public void SetRequestHeader(string name, string value) => m_RequestHeaders[name] = value;

        public string GetResponseHeader(string name)
        {
            var headers = m_ResponseHeaders;
            return headers != null && headers.TryGetValue(name, out string v) ? v : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its properties cannot be changed");
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                throw new ArgumentException("Cannot connect to destination host: " + url);
            m_Operation = new UnityWebRequestAsyncOperation();
            Task task = Task.Run(Run);
            lock (s_InFlight)
            {
                s_InFlight.Add(task);
                if (!s_Hooked)
                {
                    s_Hooked = true;
                    StandIn.FrameHooks.Tweens += HoldFrame;
                }
            }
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
                    if ((int)response.StatusCode >= 400)
                    {
                        result = Result.ProtocolError;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                    else
                    {
                        result = Result.Success;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                aborted = true;
                result = Result.ConnectionError;
                error = m_Aborted ? "Request aborted" : "Request timeout";
            }
            catch (HttpRequestException e)
            {
                aborted = true;
                result = Result.ConnectionError;
                error = e.Message.StartsWith("Cannot resolve") ? e.Message : "Cannot connect to destination host (" + e.Message + ")";
            }
            catch (Exception e)
            {
                aborted = true;
                result = m_Aborted ? Result.ConnectionError : Result.DataProcessingError;
                error = m_Aborted ? "Request aborted" : e.Message;
            }
            try { downloadHandler?.Complete(aborted); }
            catch (Exception) { }
            m_Done = true;
            m_Operation.Done();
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

        /// <summary>While requests are in flight, a frame waits for them up to 1/60 s of real time (a real frame's length).</summary>
        private static void HoldFrame()
        {
            Task[] tasks;
            lock (s_InFlight)
            {
                s_InFlight.RemoveAll(t => t.IsCompleted);
                tasks = s_InFlight.ToArray();
            }
            if (tasks.Length > 0) Task.WaitAll(tasks, 17);
        }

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
