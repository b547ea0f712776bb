using System.Windows.Media.Media3D;

namespace PlatformCommon
{
    /// <summary>
    /// The platform's kinematic model, in inches and degrees. Y is up and the nose points along -Z,
    /// +X to the right. Each strut runs from its base joint (base frame) to its platform joint
    /// (platform frame, whose origin sits LegHeightInches above the base's at the centre pose).
    /// StrutCenterInches is the struts' stroke at the centre pose; the usable stroke runs from
    /// StrutMinInches + StrutBottomLimitInches to the calibrated top less StrutTopLimitInches,
    /// narrowed around the centre to StrutUsagePercentage. The fudges add degrees to a tilt in
    /// their direction. With HasNoseIntersection the platform's nose point may not go below the
    /// base's nose point.
    /// </summary>
    public class GeometryConfiguration
    {
        public int StrutCount;
        public double StrutMinInches;
        public double StrutMaxInches;
        public double StrutCenterInches;
        public double StrutCalibrationInches;
        public double StrutBottomLimitInches;
        public double StrutTopLimitInches;
        public double StrutUsagePercentage = 100;
        public double LegHeightInches;
        public double PitchMinDegrees;
        public double PitchMaxDegrees;
        public double RollMinDegrees;
        public double RollMaxDegrees;
        public double HeaveMinInches;
        public double HeaveMaxInches;
        public Vector3D[] BaseJointPoints = new Vector3D[0];
        public Vector3D[] PlatformJointPoints = new Vector3D[0];
        public bool HasNoseIntersection;
        public Vector3D BaseNosePoint;
        public Vector3D PlatformNosePoint;
        public double FudgeRollLeft;
        public double FudgeRollRight;
        public double FudgePitchDown;
        public double FudgePitchUp;
        public double Period_ms;

        public GeometryConfiguration()
        {
        }

        public GeometryConfiguration(GeometryConfiguration other)
        {
            foreach (var field in typeof(GeometryConfiguration).GetFields())
                field.SetValue(this, field.GetValue(other));
            BaseJointPoints = (Vector3D[])other.BaseJointPoints?.Clone();
            PlatformJointPoints = (Vector3D[])other.PlatformJointPoints?.Clone();
        }
    }
}
