namespace PlatformCommon
{
    /// <summary>
    /// The axes of a game controller, in the order the device reports them.
    /// </summary>
    public enum DIINPUTID
    {
        X,
        Y,
        Z,
        RX,
        RY,
        RZ,
        SLIDER0,
        SLIDER1,
    }
}
