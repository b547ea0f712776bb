using System;

namespace PlatformCommon
{
    /// <summary>
    /// The degrees of freedom and seat geometries a platform model offers.
    /// </summary>
    [Flags]
    public enum ProfileGeometry
    {
        None = 0,
        HasPitch = 0x1,
        HasRoll = 0x2,
        HasYaw = 0x4,
        HasHeave = 0x8,
        NoLimits = 0x10,
        gTablet = 0x20,
        gSeat = 0x40,
        gSixPosn = 0x80
    }
}
