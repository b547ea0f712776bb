// Stand-in for ForzaCore's DataPacket: one Forza "Data Out" packet, field by field, as FMData reads it.
namespace ForzaCore
{
    public class DataPacket
    {
        public bool IsRaceOn;
        public uint TimestampMS;
        public float EngineMaxRpm, EngineIdleRpm, CurrentEngineRpm;
        public float AccelerationX, AccelerationY, AccelerationZ;
        public float VelocityX, VelocityY, VelocityZ;
        public float AngularVelocityX, AngularVelocityY, AngularVelocityZ;
        public float Yaw, Pitch, Roll;
        public float NormalizedSuspensionTravelFrontLeft, NormalizedSuspensionTravelFrontRight, NormalizedSuspensionTravelRearLeft, NormalizedSuspensionTravelRearRight;
        public float TireSlipRatioFrontLeft, TireSlipRatioFrontRight, TireSlipRatioRearLeft, TireSlipRatioRearRight;
        public float WheelRotationSpeedFrontLeft, WheelRotationSpeedFrontRight, WheelRotationSpeedRearLeft, WheelRotationSpeedRearRight;
        public bool WheelOnRumbleStripFrontLeft, WheelOnRumbleStripFrontRight, WheelOnRumbleStripRearLeft, WheelOnRumbleStripRearRight;
        public float WheelInPuddleDepthFrontLeft, WheelInPuddleDepthFrontRight, WheelInPuddleDepthRearLeft, WheelInPuddleDepthRearRight;
        public float SurfaceRumbleFrontLeft, SurfaceRumbleFrontRight, SurfaceRumbleRearLeft, SurfaceRumbleRearRight;
        public float TireSlipAngleFrontLeft, TireSlipAngleFrontRight, TireSlipAngleRearLeft, TireSlipAngleRearRight;
        public float TireCombinedSlipFrontLeft, TireCombinedSlipFrontRight, TireCombinedSlipRearLeft, TireCombinedSlipRearRight;
        public float SuspensionTravelMetersFrontLeft, SuspensionTravelMetersFrontRight, SuspensionTravelMetersRearLeft, SuspensionTravelMetersRearRight;
        public int CarOrdinal, CarClass, CarPerformanceIndex, DrivetrainType, NumCylinders;

        public float PositionX, PositionY, PositionZ;
        public float Speed, Power, Torque;
        public float TireTempFl, TireTempFr, TireTempRl, TireTempRr;
        public float Boost, Fuel, Distance, BestLapTime, LastLapTime, CurrentLapTime, CurrentRaceTime;
        public ushort Lap;
        public byte RacePosition, Accelerator, Brake, Clutch, Handbrake, Gear;
        public sbyte Steer, NormalDrivingLine, NormalAiBrakeDifference;
    }
}
