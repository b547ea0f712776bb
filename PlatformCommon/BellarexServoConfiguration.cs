namespace PlatformCommon
{
    /// <summary>
    /// The drive settings a servo is built from. Positions are in inches (degrees for a rotation
    /// servo), speeds in inches (degrees) per minute, accelerations in inches (degrees) per second
    /// squared, OffsetHome and the following errors in counts.
    /// </summary>
    public class BellarexServoConfiguration
    {
        public BellarexServoType Type;
        public double CountsPerInch = 10000;
        public double CountsPerDegree = 1000;
        public double OffsetHome;
        public double SpeedHome = 75;
        public double SpeedSafe = 75;
        public double AccelDecelSafe = 5;
        public double MaxFollowingError = 20000;
        public double MaxComFollowingError = 20000;
        public double InchesMin;
        public double InchesMax = 12;
        public double InchesCenter = 6;
        /// <summary>Limits of travel inside the strut's range, where the hardware has them.</summary>
        public double InchesForwardLimit;
        public double InchesReverseLimit;
        public bool HasForwardLimit;
        public bool HasReverseLimit;

        public BellarexServoConfiguration(BellarexServoType type = BellarexServoType.Linear)
        {
            Type = type;
        }
    }
}
