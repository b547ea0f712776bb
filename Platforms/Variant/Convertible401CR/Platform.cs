/*
 * Describes the 401CR convertible variant and builds its geometry from the X01 base setup with its
 * own nose points.
 */
using System.Windows.Media.Media3D;
using PlatformCommon;
using Platforms.Base.X01;

namespace Platforms.Variant.Convertible401CR
{
    public class Platform : PlatformX01
    {
        public override PlatformDescription Description => new PlatformDescription
        {
            Type = "401CR",
            Variant = "401CR (Series 5 Convertible)",
            Base = "X01",
            Description = "Series 5 4DOF with Unlimited Rotation and Flight/Driving Convertibilty",
            Caps = "Pitch, Roll, Yaw, Heave",
            HardwareRevision = "N/A"
        };

        public override string Key => "C401CR";

        public override void SetupGeometry()
        {
            // Runs before the overrides below so these nose points are the values in effect
            // afterward.
            base.SetupGeometry();
            Configuration.GeometryBase.BaseNosePoint = new Vector3D(0, 1.5, -36);
            Configuration.GeometryBase.PlatformNosePoint = new Vector3D(0, -33.5, -52);
            // Built only after both nose points change so the geometry uses them, replacing
            // whatever Geometry held before.
            Geometry = new GeometryManager(new GeometryConfiguration(Configuration.GeometryBase), true);
        }
    }
}
