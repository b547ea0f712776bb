/*
 * Lists report kinds whose values run from 0 upward in declaration order, so inserting or
 * reordering any member shifts every later number.
 */
using PlatformCommon;

namespace Platforms.Base.TurnBox
{
    public enum ReportTypeG27
    {
        G27_DOWNLOAD = 0,
        G27_DOWNLOADANDPLAY,
        G27_PLAY,
        G27_STOP,
        G27_SPRINGON,
        G27_SPRINGOFF,
        G27_RESERVED1,
        G27_RESERVED2,
        G27_NORMALON,
        G27_LED,
        G27_WATCHDOG,
        G27_RAW,
        G27_REFRESH,
        G27_FIXEDTIME,
        G27_SPRING,
        G27_DEADBAND,
        G27_EXTENDED,
    }
}
