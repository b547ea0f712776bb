namespace PlatformCommon
{
    /// <summary>
    /// Which network sequence the platform's poll runs: none, the connect steps or the disconnect steps.
    /// </summary>
    public enum NetworkState
    {
        IDLE,
        CONNECT,
        DISCONNECT,
    }
}
