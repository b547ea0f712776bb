using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PlatformCommon.Remote
{
    /// <summary>
    /// The remote server of ForceControl. Remotes connect over TCP and are sent plain text lines:
    /// "NAME host name" on connecting, "MESSAGE text" when a prompt shows (also on connecting while
    /// one shows) and "DISMISS" when it goes.
    /// </summary>
    public static class RemoteServerManager
    {
        static readonly object sync = new object();
        static readonly List<TcpClient> clients = new List<TcpClient>();
        static TcpListener listener;
        static string hostName = "";

        /// <summary>The prompt shown to the remotes, or null.</summary>
        public static string Message { get; private set; }

        /// <summary>The port listened on, 0 when stopped.</summary>
        public static int Port { get { lock (sync) return listener == null ? 0 : ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>Listens on the loopback at port (0 takes a free one) under name.</summary>
        public static void Start(string name, int port)
        {
            Stop();
            lock (sync)
            {
                hostName = name;
                TcpListener started = new TcpListener(IPAddress.Loopback, port);
                started.Start();
                listener = started;
                new Thread(() => AcceptLoop(started)) { IsBackground = true, Name = "RemoteServer" }.Start();
            }
        }

        public static void Stop()
        {
            lock (sync)
            {
                listener?.Stop();
                listener = null;
                foreach (TcpClient client in clients)
                    client.Close();
                clients.Clear();
            }
        }

        public static void ShowMessage(string text)
        {
            lock (sync)
            {
                Message = text;
                SendAll("MESSAGE " + text);
            }
        }

        public static void DismissMessage()
        {
            lock (sync)
            {
                if (Message == null)
                    return;
                Message = null;
                SendAll("DISMISS");
            }
        }

        static void AcceptLoop(TcpListener server)
        {
            try
            {
                while (true)
                {
                    TcpClient client = server.AcceptTcpClient();
                    client.SendTimeout = 1000;
                    lock (sync)
                    {
                        clients.Add(client);
                        Send(client, "NAME " + hostName);
                        if (Message != null)
                            Send(client, "MESSAGE " + Message);
                    }
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        static void SendAll(string line)
        {
            foreach (TcpClient client in clients.ToArray())
                Send(client, line);
        }

        static void Send(TcpClient client, string line)
        {
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(line.Replace('\r', ' ').Replace('\n', ' ') + "\n");
                client.GetStream().Write(data, 0, data.Length);
            }
            catch (Exception)
            {
                clients.Remove(client);
                client.Close();
            }
        }
    }
}
