// Stand-in of the game's download site: starts a FolderServer on the folder named on the command line.
using System;
using System.IO;
using System.Threading;

namespace UpdateServer
{
    /// <summary>
    /// `UpdateServer FOLDER [--port N] [--rate BYTES_PER_SECOND]`: serves FOLDER at http://127.0.0.1:N (N 0 or
    /// missing: a free port) and prints the base URL as its first line, then one line per request, until killed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = null;
            var port = 0;
            var rate = 0;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
                {
                    i++;
                }
                else if (args[i] == "--rate" && i + 1 < args.Length && int.TryParse(args[i + 1], out rate))
                {
                    i++;
                }
                else if (folder == null && !args[i].StartsWith("--"))
                {
                    folder = args[i];
                }
                else
                {
                    folder = null;
                    break;
                }
            }

            if (folder == null || !Directory.Exists(folder))
            {
                Console.Error.WriteLine("usage: UpdateServer FOLDER [--port N] [--rate BYTES_PER_SECOND]   (N 0 = a free port)");
                return 2;
            }

            var server = new FolderServer(folder, port, Console.Out, rate);
            Console.WriteLine(server.BaseUrl);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
