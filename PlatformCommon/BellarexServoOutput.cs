namespace PlatformCommon
{
    /// <summary>
    /// What a servo's drive last reported. Position, Velocity and FollowingError are in counts;
    /// RefError is the following error in inches (degrees).
    /// </summary>
    public class BellarexServoOutput
    {
        public int StatusWord;
        public long Position;
        public long Velocity;
        public long FollowingError;
        public long DigitalInputs;
        public long DigitalOutputs;
        public long StatusFlags;
        public long UserFlags;
        public double DriveTemp;
        public double DriveIIt;
        public long ErrorCode;
        public double RefError;
        double distance;

        /// <summary>Inches (degrees) travelled since Distance was last read.</summary>
        public double Distance
        {
            get
            {
                double d = distance;
                distance = 0;
                return d;
            }
        }

        internal void AddDistance(double units)
        {
            distance += units;
        }
    }
}
