/*
 * Describes a three-axis platform variant built on the PlatformK01 base. It supplies fixed
 * description and key values and changes two inherited setup steps. Each setup override runs the
 * base setup first and then changes the result: the configuration gets a narrower set of
 * geometries, and the servo list loses the one named "ROTATION".
 */
using System;
using System.Collections.Generic;
using Platforms.Base;
using Platforms.Base.K01;
using PlatformCommon;

namespace Platforms.Variant.Quabetix
{
    public class Platform : PlatformK01
    {
        /// <summary>
        /// A new description object is built on every read, so changes a caller makes to one copy
        /// do not show up in later reads.
        /// </summary>
        public override PlatformDescription Description
        {
            get
            {
                return new PlatformDescription()
                {
                    Type = "301",
                    Variant = "301 (Series 6)",
                    Base = "K01",
                    Description = "Series 6 301 3DOF with No Limits",
                    Caps = "Pitch, Roll, Heave",
                    HardwareRevision = "K"
                };
            }
        }
        public override string Key
        {
            get
            {
                return "K301";
            }
        }

        #region Methods

        /// <summary>
        /// Setup platform limits and application of limits currently used
        /// </summary>
        public override void SetupConfiguration()
        {
            // The base runs first so that the assignment below wins over any HasGeometry value the
            // base sets.
            base.SetupConfiguration();

            // This assignment replaces any geometry flags set earlier rather than adding to them;
            // the three flags are combined with bitwise OR.
            Configuration.HasGeometry = ProfileGeometry.gTablet | ProfileGeometry.gSeat | ProfileGeometry.gSixPosn;
        }

        /// <summary>
        /// Setup hydraulic platform servos
        /// </summary>
        public override void SetupServos()
        {
            //  Get the standard servos
            base.SetupServos();

            //  Remove the ROTATION servo
            Servo.Items.Remove(Servo.Get("ROTATION"));
        }
        #endregion
    }
}
