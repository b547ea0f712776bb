/*
 * Defines a platform variant on the X01 base that reports its key and description and, after the
 * base configuration runs, turns on tether, extended IO center and inverted limits.
 */
using System;
using Platforms;
using Platforms.Variant;
using Platforms.Base.X01;
using PlatformCommon;

namespace Platforms.Variant.Standard401IL
{
    public class Platform : PlatformX01
    {
        public override string Key => "401IL";

        /// <summary>
        /// Each read builds a new description object, so changes made to a returned instance are
        /// not kept.
        /// </summary>
        public override PlatformDescription Description => new PlatformDescription()
        {
            Type = "401",
            Variant = "401 (Series 5 IL)",
            Base = "X01",
            Description = "Series 5 401 4DOF with Limited Rotation, Inverted Limits, 500M Belts",
            Caps = "Pitch, Roll, Yaw, Heave",
            HardwareRevision = "N/A"
        };

        public override void SetupConfiguration()
        {
            base.SetupConfiguration();

            // Set after the base call so these values override anything the base configuration
            // assigned.
            Configuration.HasTether = true;
            Configuration.HasExtendedIOCenter = true;
            Configuration.HasInvertedLimits = true;
        }

        public override void SetupProfile()
        {
            base.SetupProfile();
        }
    }
}
