/*
 * Defines a platform variant that keeps the X01 base behaviour, identifies itself by key "401",
 * and enables tether and extended IO center support in its configuration.
 */
using PlatformCommon;
using Platforms.Base.X01;

namespace Platforms.Variant.Standard401
{
    public class Platform:PlatformX01
    {
        public override string Key => "401";

        public override PlatformDescription Description => new PlatformDescription
        {
            Type = "401",
            Variant = "401 (Series 5)",
            Base = "X01",
            Description = "Series 5 401 4DOF with Safety Relay, Limited Rotation",
            Caps = "Pitch, Roll, Yaw, Heave",
            HardwareRevision = "N/A"
        };

        public override void SetupConfiguration()
        {
            // The base setup runs first, so the two flags set below override whatever values it
            // assigns.
            base.SetupConfiguration();

            Configuration.HasTether = true;
            Configuration.HasExtendedIOCenter = true;
        }

        public override void SetupProfile()
        {
            base.SetupProfile();
        }
    }
}
