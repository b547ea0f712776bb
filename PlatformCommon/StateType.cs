namespace PlatformCommon
{
    /// <summary>
    /// The platform states. Park keeps its other names (Parked, Recovery, RECOVER), as the state
    /// is shown and logged under one of them (Recovery).
    /// </summary>
    public enum StateType
    {
        CLOSED,
        CONNECT,
        Disable,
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
        Active,
        NotActive,
        Sync,
        Calibrate,
        Test,
        Settle
    }
}
