using System.Windows.Media.Media3D;
using PlatformCommon;

namespace Platforms.Variant.Flight401CRNL
{
    /// <summary>
    /// Four-axis variant of the X01 base.
    /// </summary>
    public class Platform : Base.X01.PlatformX01
    {
        /// <summary>
        /// Each read builds a new PlatformDescription, so callers never share one instance.
        /// </summary>
        public override PlatformDescription Description
        {
            get
            {
                return new PlatformDescription()
                {
                    Type = "401CR",
                    Variant = "401CR (Series 5 NL Flight)",
                    Base = "X01",
                    Description = "Series 5 4DOF with Safety Relay, Unlimited Rotation, No Limits, Flight Rudder",
                    Caps = "Pitch, Roll, Yaw, Heave",
                    HardwareRevision = "J"
                };
            }
        }

        public override string Key
        {
            get
            {
                return "F401CRNL";
            }
        }

        public override void SetupGeometry()
        {
            // Order is important here!
            // 1. Call base method to fetch default values
            // 2. Override settings specific to this platform
            // 3. Initialize geometry, dependent on the above settings
            base.SetupGeometry();

            // Assign these after base.SetupGeometry, which would otherwise reset them, and before
            // the GeometryManager below reads Configuration.GeometryBase.
            Configuration.GeometryBase.BaseNosePoint = new Vector3D(0, 1.5, -36);
            Configuration.GeometryBase.PlatformNosePoint = new Vector3D(0, -33.5, -52);

            // Now that we're done setting the values, initialize geometry and assign it globally
            Geometry = new GeometryManager(new GeometryConfiguration(Configuration.GeometryBase), true);
        }

        public override void SetupConfiguration()
        {
            // Base defaults load first so the settings below override them.
            base.SetupConfiguration();

            // Ensure no limits
            Configuration.HasLimits = false;

            Configuration.HasFixedCalibration = true;
            Configuration.SetDefaultRange(16.5);
        }

        public override void SetupServosBase()
        {
            // Called first so the linear actuator values below replace the base ones.
            base.SetupServosBase();


            // Heave will be uncapped and use the default limits
            Configuration.ServoLinearBase.InchesForwardLimit = 0;
            Configuration.ServoLinearBase.InchesReverseLimit = 0;
            Configuration.ServoLinearBase.HasForwardLimit = false;
            Configuration.ServoLinearBase.HasReverseLimit = false;
        }
    }
}
