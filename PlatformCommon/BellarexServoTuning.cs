namespace PlatformCommon
{
    /// <summary>
    /// A set of position-loop gains for the drives, chosen by key (the Linear/RotationServoTuningKey settings).
    /// </summary>
    public class BellarexServoTuning
    {
        public string Key;
        public long PositionGain;
        public long VelocityGain;
        public long IntegralGain;

        public BellarexServoTuning(string key, long positionGain, long velocityGain, long integralGain)
        {
            Key = key;
            PositionGain = positionGain;
            VelocityGain = velocityGain;
            IntegralGain = integralGain;
        }
    }
}
