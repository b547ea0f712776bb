// Stand-in for the web interface of the MPC-HC / MPC-BE video player, which this machine lacks. It
// plays no video: it keeps a player's state for the file named on the command line, with a
// position that advances with the clock while playing, serves it as the status page
// (variables.html) on 127.0.0.1 and takes the player commands (command.html, wm_command) that
// JalteTor's control page sends.
//   MPCWebInterface <video file> [duration s] [port]   (defaults 600 s, 13579)
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace MPCWebInterface
{
    static class Program
    {
        // MPC's state codes: 0 stopped, 1 paused, 2 playing.
        static int state = 2;
        static double startMs;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double durationMs;

        static double Position
        {
            get { return Math.Min(durationMs, state == 2 ? startMs + clock.Elapsed.TotalMilliseconds : startMs); }
        }

        static void Seek(double ms)
        {
            startMs = Math.Max(0, Math.Min(durationMs, ms));
            clock.Restart();
        }

        static void Main(string[] args)
        {
            string file = Path.GetFullPath(args.Length > 0 ? args[0] : "video.mp4");
            durationMs = (args.Length > 1 ? double.Parse(args[1]) : 600) * 1000;
            int port = args.Length > 2 ? int.Parse(args[2]) : 13579;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("MPC web interface stand-in on http://127.0.0.1:" + port + "/ playing " + file);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string page = "";
                if (context.Request.Url.AbsolutePath == "/command.html")
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string command = context.Request.QueryString["wm_command"] ?? System.Web.HttpUtility.ParseQueryString(body)["wm_command"];
                    Command(command);
                }
                else if (context.Request.Url.AbsolutePath == "/variables.html")
                {
                    page = Variables(file);
                }
                else
                {
                    // Any other path gets 404 in this stub, while MPC-HC's own web interface also
                    // serves further pages, such as its controls and file browser pages.
                    context.Response.StatusCode = 404;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(page);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static void Command(string command)
        {
            double position = Position;
            // A wm_command other than these seven changes nothing here and is only logged, whereas
            // MPC-HC itself acts on many more command codes.
            switch (command)
            {
                case "887": Seek(state == 0 ? 0 : position); state = 2; break;
                case "888": Seek(position); state = 1; break;
                case "890": Seek(0); state = 0; break;
                case "899": Seek(position - 10000); break;
                case "900": Seek(position + 10000); break;
                case "903": Seek(position - 20000); break;
                case "904": Seek(position + 20000); break;
            }
            Console.WriteLine("command " + command + ": state " + state + ", position " + (long)Position);
        }

        /// <summary>
        /// This page has only the file, state, position and duration entries; MPC-HC's own
        /// variables page also reports others, such as the volume level and the player version.
        /// </summary>
        static string Variables(string file)
        {
            string[] states = { "Stopped", "Paused", "Playing" };
            StringBuilder page = new StringBuilder("<html><head><title>MPC-HC WebServer - Variables</title></head><body class=\"page-variables\">\n");
            page.AppendLine("<h1>MPC-HC Variables</h1>");
            page.AppendLine("<p id=\"file\">" + Path.GetFileName(file) + "</p>");
            page.AppendLine("<p id=\"filepath\">" + file + "</p>");
            page.AppendLine("<p id=\"filedir\">" + Path.GetDirectoryName(file) + "</p>");
            page.AppendLine("<p id=\"state\">" + state + "</p>");
            page.AppendLine("<p id=\"statestring\">" + states[state] + "</p>");
            page.AppendLine("<p id=\"position\">" + (long)Position + "</p>");
            page.AppendLine("<p id=\"positionstring\">" + TimeSpan.FromMilliseconds(Position).ToString(@"hh\:mm\:ss") + "</p>");
            page.AppendLine("<p id=\"duration\">" + (long)durationMs + "</p>");
            page.AppendLine("<p id=\"durationstring\">" + TimeSpan.FromMilliseconds(durationMs).ToString(@"hh\:mm\:ss") + "</p>");
            page.AppendLine("</body></html>");
            return page.ToString();
        }
    }
}
