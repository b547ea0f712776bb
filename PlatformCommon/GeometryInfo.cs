namespace PlatformCommon
{
    /// <summary>
    /// A pose of the platform: pitch (nose up positive), roll (right side down positive) and yaw in
    /// degrees, heave (up positive) in inches from the centre.
    /// </summary>
    public class GeometryInfo
    {
        public double PitchDegrees { get; set; }
        public double RollDegrees { get; set; }
        public double YawDegrees { get; set; }
        public double HeaveInches { get; set; }
    }
}
