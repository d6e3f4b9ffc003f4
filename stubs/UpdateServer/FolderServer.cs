// Stand-in of the game's download site: answers HTTP GET requests with the files of one folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UpdateServer
{
    /// <summary>
    /// Listens on 127.0.0.1 and serves the files of a folder: GET /name answers the file's bytes
    /// (200, with Content-Length), a missing file 404, any other method 405. One request per
    /// connection.
    /// </summary>
    public sealed class FolderServer : IDisposable
    {
        private const int MaxHeadBytes = 8192;

        private readonly string _root;
        private readonly TcpListener _listener;
        private readonly TextWriter _log;
        private readonly int _bytesPerSecond;

        /// <summary>
        /// Starts listening at once; port 0 takes a free one. A rate above 0 sends bodies at about that many bytes
        /// a second, as a slow line would.
        /// </summary>
        public FolderServer(string folder, int port, TextWriter log = null, int bytesPerSecond = 0)
        {
            _root = Path.GetFullPath(folder);
            _log = log;
            _bytesPerSecond = bytesPerSecond;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint) _listener.LocalEndpoint).Port;
            _ = AcceptLoop();
        }

        public int Port { get; }

        /// <summary>
        /// Where the folder is served, without a trailing slash: http://127.0.0.1:PORT
        /// </summary>
        public string BaseUrl => "http://127.0.0.1:" + Port;

        public void Dispose()
        {
            _listener.Stop();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var head = ReadHead(stream);
                    var parts = head?.Split('\r', '\n')[0].Split(' ');
                    if (parts == null || parts.Length != 3)
                    {
                        Answer(stream, 400, "Bad Request", null);
                        return;
                    }

                    var path = parts[1];
                    var file = parts[0] == "GET" ? FileFor(path) : null;
                    var status = parts[0] != "GET" ? 405 : file == null ? 404 : 200;
                    lock (this)
                    {
                        _log?.WriteLine($"{parts[0]} {path} {status}");
                        _log?.Flush();
                    }

                    Answer(stream, status, status == 200 ? "OK" : status == 404 ? "Not Found" : "Method Not Allowed", file);
                }
                catch (IOException)
                {
                    // The client went away; nothing to answer.
                }
            }
        }

        // The request line and headers, up to the blank line; null when the client closes first.
        private static string ReadHead(Stream stream)
        {
            var bytes = new MemoryStream();
            while (bytes.Length < MaxHeadBytes)
            {
                var value = stream.ReadByte();
                if (value < 0)
                {
                    return null;
                }

                bytes.WriteByte((byte) value);
                var length = bytes.Length;
                var buffer = bytes.GetBuffer();
                if (length >= 4 && buffer[length - 4] == '\r' && buffer[length - 3] == '\n'
                    && buffer[length - 2] == '\r' && buffer[length - 1] == '\n')
                {
                    return Encoding.ASCII.GetString(buffer, 0, (int) length);
                }
            }

            return null;
        }

        // The file a request path names inside the folder, or null (missing, a folder, or outside it).
        private string FileFor(string path)
        {
            var query = path.IndexOfAny(new[] {'?', '#'});
            if (query >= 0)
            {
                path = path.Substring(0, query);
            }

            var relative = Uri.UnescapeDataString(path).TrimStart('/');
            if (relative.Length == 0)
            {
                return null;
            }

            var full = Path.GetFullPath(Path.Combine(_root, relative));
            var inside = full.StartsWith(_root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            return inside && File.Exists(full) ? full : null;
        }

        private void Answer(Stream stream, int status, string reason, string file)
        {
            using var body = file != null ? (Stream) File.OpenRead(file) : new MemoryStream(Encoding.ASCII.GetBytes(reason + "\n"));
            var head = $"HTTP/1.1 {status} {reason}\r\n" +
                       $"Content-Length: {body.Length}\r\n" +
                       "Content-Type: " + (file != null ? "application/octet-stream" : "text/plain") + "\r\n" +
                       (status == 405 ? "Allow: GET\r\n" : "") +
                       "Connection: close\r\n\r\n";
            var headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            var buffer = new byte[16384];
            int read;
            while ((read = body.Read(buffer, 0, buffer.Length)) > 0)
            {
                stream.Write(buffer, 0, read);
                if (_bytesPerSecond > 0)
                {
                    Thread.Sleep((int) (1000L * read / _bytesPerSecond));
                }
            }

            stream.Flush();
        }
    }
}
