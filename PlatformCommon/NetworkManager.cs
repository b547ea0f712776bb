using System.Threading;

namespace PlatformCommon
{
    public delegate void NetworkRequestEventHandler();
    public delegate void ConnectCompleteEventHandler(ConnectResult result);

    /// <summary>
    /// The platform's connection to its drives as a state: Connect, Disconnect and Close raise
    /// requests the platform answers by running NetworkSequence in the CONNECT or DISCONNECT state;
    /// it reports the end through OnConnectComplete and OnDisconnectComplete.
    /// </summary>
    public class NetworkManager
    {
        public event NetworkRequestEventHandler BrowseRequest;
        public event NetworkRequestEventHandler ConnectRequest;
        public event NetworkRequestEventHandler DisconnectRequest;
        public event NetworkRequestEventHandler CloseRequest;
        public event ConnectCompleteEventHandler ConnectComplete;
        public event NetworkRequestEventHandler DisconnectComplete;

        public NetworkState State { get; set; } = NetworkState.IDLE;
        public string ConnectionInfo { get; set; }
        public Sequence NetworkSequence { get; } = new Sequence();
        public Sequence WatchSequence { get; } = new Sequence();
        public int RetryCount { get; set; }
        public int MaxRetryCount { get; set; } = 3;

        public string TerminalCommand { get; set; }
        public string TerminalResponse { get; set; }
        public EventWaitHandle TerminalResponseEvent { get; } = new AutoResetEvent(false);

        public bool IsConnecting
        {
            get { return State == NetworkState.CONNECT && !NetworkSequence.IsComplete; }
        }

        public bool IsDisconnecting
        {
            get { return State == NetworkState.DISCONNECT && !NetworkSequence.IsComplete; }
        }

        public void Connect()
        {
            ConnectRequest?.Invoke();
        }

        public void Disconnect()
        {
            DisconnectRequest?.Invoke();
        }

        public void Close()
        {
            CloseRequest?.Invoke();
        }

        public void ClearConnectComplete()
        {
            ConnectComplete = null;
        }

        public void ClearDisconnectComplete()
        {
            DisconnectComplete = null;
        }

        public void OnConnectComplete(ConnectResult result)
        {
            ConnectComplete?.Invoke(result);
        }

        public void OnDisconnectComplete()
        {
            DisconnectComplete?.Invoke();
        }

        /// <summary>
        /// The drives were resynchronised after a late command; the platform counts it in its
        /// statistics and cueing, nothing else listens.
        /// </summary>
        public void OnSyncEvent()
        {
        }
    }
}
