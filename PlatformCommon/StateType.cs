namespace PlatformCommon
{
    /// <summary>
    /// The platform states. The files name some states twice (Park/Parked/Recovery/RECOVER,
    /// Disable/Disabled/DISABLED, Ready/READY, NotActive/PAUSE): each pair is one value.
    /// </summary>
    public enum StateType
    {
        CLOSED,
        CONNECT,
        Disable,
        Disabled = Disable,
        DISABLED = Disable,
        EStop,
        Fault,
        FreeRotate,
        RotationCalibration,
        Park,
        Parked = Park,
        Recovery = Park,
        RECOVER = Park,
        Center,
        Ready,
        READY = Ready,
        Active,
        NotActive,
        PAUSE = NotActive,
        Sync,
        Calibrate,
        Test,
        Settle
    }

    /// <summary>
    /// The names the actions request, cast to StateType: each is the state that runs it.
    /// </summary>
    public enum StateTypeExtended
    {
        Activating = StateType.Calibrate,
        Settling = StateType.Settle,
        FreeRotation = StateType.FreeRotate
    }
}
