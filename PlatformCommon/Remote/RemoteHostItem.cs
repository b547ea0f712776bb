/*
 * Connects one saved host address through a RemoteClientSocket and turns its byte stream into
 * newline-terminated text commands that update HostName and Message. Open must come first, because
 * it creates the decoder and line buffer that the handlers use. Both handlers run on the socket's
 * background thread.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace PlatformCommon.Remote
{
    /// <summary>
    /// A ForceControl host the remote watches: its address and port (saved), and while the remote
    /// runs its connection state, its name and the message it shows (see RemoteServerManager).
    /// </summary>
    [Serializable]
    public class RemoteHostItem
    {
        public string Address;
        public int Port;

        [NonSerialized] RemoteClientSocket socket;
        [NonSerialized] Decoder decoder;
        [NonSerialized] string pending;

        [XmlIgnore] public bool IsConnected { get { return socket != null && socket.IsConnected; } }
        [XmlIgnore] public string HostName { get; set; }
        [XmlIgnore] public string Message { get; set; }
        [XmlIgnore] public string LastError { get; set; }

        internal void Open()
        {
            // Each Open builds a new socket and decoder without closing any earlier socket, so
            // Close should come before reopening.
            socket = new RemoteClientSocket(Address, Port);
            socket.DataReceived += Socket_DataReceived;
            socket.Error += Socket_Error;
            // The decoder keeps state, so a UTF-8 sequence split across two chunks is held until
            // its remaining bytes arrive.
            decoder = Encoding.UTF8.GetDecoder();
            pending = "";
            socket.Open();
        }

        internal void Close()
        {
            socket?.Close();
            // HostName and LastError are kept after Close; only Message is cleared.
            socket = null;
            Message = null;
        }

        void Socket_Error(RemoteClientSocket client, string message)
        {
            LastError = message;
            Message = null;
            // Discards a partial line from the lost connection so it cannot join the next
            // connection's first line. The decoder itself is not reset.
            pending = "";
        }

        void Socket_DataReceived(RemoteClientSocket client, byte[] data)
        {
            char[] chars = new char[decoder.GetCharCount(data, 0, data.Length)];
            decoder.GetChars(data, 0, data.Length, chars, 0);
            pending += new string(chars);
            int end;
            // Handles every complete line and leaves any trailing partial line in pending. For
            // example, the chunks "MESSAGE Hi\nNA" and "ME A\n" set Message to Hi, keep NA, then
            // set HostName to A.
            while ((end = pending.IndexOf('\n')) >= 0)
            {
                string line = pending.Substring(0, end);
                pending = pending.Substring(end + 1);
                // Commands are case-sensitive prefixes, a trailing carriage return stays in the
                // text, and unknown lines are ignored.
                if (line.StartsWith("NAME "))
                    HostName = line.Substring(5);
                else if (line.StartsWith("MESSAGE "))
                    Message = line.Substring(8);
                else if (line == "DISMISS")
                    Message = null;
            }
        }
    }
}
