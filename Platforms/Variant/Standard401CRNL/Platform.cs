/*
 * Describes a platform variant built on the X01 base, supplying its key and descriptor and
 * overriding two setup hooks. Each hook calls the base first and then turns off travel limits, so
 * these settings replace the base defaults.
 */
using PlatformCommon;

namespace Platforms.Variant.Standard401CRNL
{
    public class Platform : Base.X01.PlatformX01
    {
        public override string Key
        {
            get { return "401CRNL"; }
        }

        public override PlatformDescription Description
        {
            get
            {
                // A new descriptor object is built on every read of this property.
                return new PlatformDescription
                {
                    Type = "401CR",
                    Variant = "401CR (Series 5 NL)",
                    Base = "X01",
                    Description = "Series 5 401CR 4DOF with Unlimited Rotation, No Limits, 500M Belts",
                    Caps = "Pitch, Roll, Yaw, Heave",
                    HardwareRevision = "J"
                };
            }
        }
        
        public override void SetupConfiguration()
        {
            base.SetupConfiguration();

            // These run after base setup, so they override whatever the X01 base assigned.
            Configuration.HasLimits = false;
            Configuration.HasFixedCalibration = true;
            Configuration.SetDefaultRange(16.5);
        }

        public override void SetupServosBase()
        {
            base.SetupServosBase();

            // Both limit distances are zeroed together with the limit flags below, so no base
            // limit value remains.
            Configuration.ServoLinearBase.InchesForwardLimit = 0;
            Configuration.ServoLinearBase.InchesReverseLimit = 0;

            Configuration.ServoLinearBase.HasForwardLimit = false;
            Configuration.ServoLinearBase.HasReverseLimit = false;
        }
    }
}
