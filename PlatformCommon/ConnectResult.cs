namespace PlatformCommon
{
    /// <summary>
    /// How a connect ended. The platform raises SUCCESS/FAILED and the pages wait for Connected:
    /// each pair is one value.
    /// </summary>
    public enum ConnectResult
    {
        SUCCESS,
        Connected = SUCCESS,
        FAILED,
        Failed = FAILED,
        InstanceDetected,
    }
}
