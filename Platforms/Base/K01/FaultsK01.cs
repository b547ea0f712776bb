/*
 * Defines the K01 fault set as an enum, with values 0 through 7 in declaration order, and gives
 * each member display text, an abbreviation and a description through FaultAttributes. The first
 * three members set Safety to true. The last four servo faults set AutoClear to false, and the
 * rest leave it unset.
 */
using System.Linq;

using PlatformCommon;

namespace Platforms.Base.K01
{
    /// <summary>
    /// Faults for the K01 platform. Add faults in numerical order, do not skip a number.
    /// </summary>
    public enum FaultsK01
    {
        [FaultAttributes(DisplayName = "Soft E-Stop", Abbreviation = "SWESTP", Description = "Software E-Stop switch is activated", Safety = true)]
        SoftwareEStop,

        [FaultAttributes(DisplayName = "E-Stop", Abbreviation = "ESTP", Description = "E-Stop switch is activated", Safety = true)]
        EStop,

        [FaultAttributes(DisplayName = "Door && Belt", Abbreviation = "DRBLT", Description = "Door open or Seat Belt not latched", Safety = true)]
        DoorBelt,

        [FaultAttributes(DisplayName = "Servo Data", Abbreviation = "DATA", Description = "Data from servo was interrupted")]
        Data,

        /// <summary>
        /// Every member from here to the end sets AutoClear = false. A new member goes after
        /// Thermal so that no existing value shifts.
        /// </summary>
        [FaultAttributes(DisplayName = "Servo E-Stop", Abbreviation = "LATCH", Description = "E-Stop latched activated", AutoClear = false)]
        EStopLatch,

        [FaultAttributes(DisplayName = "Servo Status", Abbreviation = "STATUS", Description = "Servo drive enable status mismatch or following position exceeded", AutoClear = false)]
        Status,

        [FaultAttributes(DisplayName = "Servo Fault", Abbreviation = "FAULT", Description = "Servo drive encountered a fault", AutoClear = false)]
        Fault,

        [FaultAttributes(DisplayName = "Servo Thermal", Abbreviation = "THERM", Description = "Servo drive resistors overheated", AutoClear = false)]
        Thermal,
    }
}
