// Stand-in for the drive server's client library (ICSC): one connection to the server. A server
// that is not there fails the connection with a COMException, as the server's COM interface does;
// a reply that does not come in time throws TimeoutException("Timeout").
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace ICSC
{
    public class Client : IDisposable
    {
        readonly TcpClient tcp = new TcpClient();
        readonly StreamReader reader;
        readonly StreamWriter writer;
        readonly object sync = new object();

        public int DeviceCount { get; private set; }
        public string Info { get; private set; }
        public bool IsOpen { get { return tcp.Connected; } }

        public Client(string host = "127.0.0.1", int port = Server.DefaultPort, int timeoutMs = 1000)
        {
            try
            {
                if (!tcp.ConnectAsync(host, port).Wait(timeoutMs))
                    throw new TimeoutException("Timeout");
            }
            catch (Exception ex)
            {
                tcp.Close();
                // RPC_S_SERVER_UNAVAILABLE, what a COM server that is not running gives.
                throw new COMException("The drive server at " + host + ":" + port + " is not available (" + (ex.GetBaseException().Message) + ")", unchecked((int)0x800706BA));
            }
            tcp.NoDelay = true;
            tcp.ReceiveTimeout = timeoutMs;
            var stream = tcp.GetStream();
            reader = new StreamReader(stream);
            writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
            string info = Request("INFO");
            DeviceCount = int.Parse(info.Split(' ')[0]);
            Info = info.Substring(info.IndexOf(' ') + 1);
        }

        public string Request(string line)
        {
            lock (sync)
            {
                string reply;
                try
                {
                    writer.WriteLine(line);
                    reply = reader.ReadLine();
                }
                catch (IOException ex) when (ex.InnerException is SocketException s && (s.SocketErrorCode == SocketError.TimedOut || s.SocketErrorCode == SocketError.WouldBlock))
                {
                    Dispose();
                    throw new TimeoutException("Timeout");
                }
                if (reply == null)
                    throw new IOException("Error");
                if (reply.StartsWith("ERR"))
                    throw new InvalidOperationException(reply.Substring(3).Trim());
                return reply.Substring(2).Trim();
            }
        }

        /// <summary>The values of every key on every device, device by device.</summary>
        public long[] Read(int[] devices, int[] keys)
        {
            return Request("R " + string.Join(",", devices) + " " + string.Join(",", keys.Select(k => k.ToString("X"))))
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
        }

        public void Write(int key, int[] devices, long[] values)
        {
            Request("W " + key.ToString("X") + " " + string.Join(" ", devices.Select((d, i) => d + "=" + values[i])));
        }

        public int ReadEEPROM(int device, int id)
        {
            return int.Parse(Request("EER " + device + " " + id));
        }

        public void WriteEEPROM(int device, int id, int value)
        {
            Request("EEW " + device + " " + id + " " + value);
        }

        public void StoreEEPROM(int device)
        {
            Request("EES " + device);
        }

        public void Reboot()
        {
            Request("REBOOT");
        }

        public void Dispose()
        {
            tcp.Close();
        }
    }
}
