/*
 * Defines the 401CRIL variant of the X01 platform, changing only its key, description and the
 * inverted-limits setting.
 */
using Platforms.Base.X01;
using PlatformCommon;

namespace Platforms.Variant.Standard401CRIL
{
    public class Platform : PlatformX01
    {
        public override string Key => "401CRIL";

        public override PlatformDescription Description => new PlatformDescription
        {
            Type = "401CR",
            Variant = "401CR (Series 5 IL)",
            Base = "X01",
            Description = "Series 5 401CR 4DOF with Unlimited Rotation and Inverted Limits, 500M Belts",
            Caps = "Pitch, Roll, Yaw, Heave",
            HardwareRevision = "J",
        };

        public override void SetupConfiguration()
        {
            base.SetupConfiguration();
            // Set after the base setup so it overrides any value that setup gives this flag.
            Configuration.HasInvertedLimits = true;
        }
    }
}
