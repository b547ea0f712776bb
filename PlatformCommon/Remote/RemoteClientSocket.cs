/*
 * Starts a background thread on Open that connects to a TCP endpoint, passes each received chunk
 * to DataReceived and reports failures through Error. After a failure it waits RetryMs and
 * reconnects, until Close is called. Events are raised on that background thread, and each chunk
 * is whatever one Read returned, not a whole message.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace PlatformCommon.Remote
{
    public delegate void RemoteClientDataEventHandler(RemoteClientSocket client, byte[] data);
    public delegate void RemoteClientErrorEventHandler(RemoteClientSocket client, string message);

    /// <summary>
    /// A TCP client that keeps connecting to address:port (again after RetryMs when it cannot or
    /// loses the connection) and hands on what it receives, until Close.
    /// </summary>
    public class RemoteClientSocket
    {
        /// <summary>
        /// Marked volatile so the loop thread sees Close without locking.
        /// </summary>
        volatile bool closed;
        TcpClient client;

        public RemoteClientSocket(string address, int port)
        {
            Address = address;
            Port = port;
        }

        public string Address { get; private set; }
        public int Port { get; private set; }
        public bool IsConnected { get; private set; }
        /// <summary>
        /// Serves as both the connect timeout and the pause before retrying, so an unreachable host
        /// is retried about every 2 × RetryMs, which is 4000 ms by default.
        /// </summary>
        public int RetryMs = 2000;

        public event RemoteClientDataEventHandler DataReceived;
        public event RemoteClientErrorEventHandler Error;

        public void Open()
        {
            // Each call starts a separate loop thread, and all of them share the client field.
            new Thread(Run) { IsBackground = true, Name = "RemoteClient " + Address + ":" + Port }.Start();
        }

        public void Close()
        {
            closed = true;
            // Closing the client also ends a blocked Read on the loop thread, which then sees
            // closed, exits and raises no Error.
            client?.Close();
        }

        void Run()
        {
            // One buffer is reused for every read, which is why each chunk is copied before it is
            // passed on.
            byte[] buffer = new byte[4096];
            while (!closed)
            {
                try
                {
                    using (client = new TcpClient())
                    {
                        // Wait returns false on timeout. A refused connection makes Wait throw an
                        // AggregateException, whose inner message is reported below.
                        if (!client.ConnectAsync(Address, Port).Wait(RetryMs))
                            throw new TimeoutException("No answer from " + Address + ":" + Port);
                        IsConnected = true;
                        NetworkStream stream = client.GetStream();
                        int count;
                        // Read returns 0 when the peer closes the connection, which ends this
                        // loop.
                        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                            DataReceived?.Invoke(this, buffer.Take(count).ToArray());
                        // Sends a clean close down the same error-and-retry path as a failure.
                        throw new IOException("Connection closed by " + Address + ":" + Port);
                    }
                }
                catch (Exception e)
                {
                    IsConnected = false;
                    if (!closed)
                        Error?.Invoke(this, (e.InnerException ?? e).Message);
                }
                if (!closed)
                    Thread.Sleep(RetryMs);
            }
        }
    }
}
