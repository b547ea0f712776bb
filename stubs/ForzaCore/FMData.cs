// Stand-in for ForzaCore's FMData: reads each field of a Forza "Data Out" packet (little endian) at its
// published offset. The "sled" part (bytes 0-231) is the same in every game; the "dash" part starts at
// byte 232, or 12 bytes later (BufferOffset) in the Forza Horizon 4/5 packet.
using System;

namespace ForzaCore
{
    public static class FMData
    {
        /// <summary>Added to the offset of every dash field.</summary>
        public static int BufferOffset = 0;

        static float F(byte[] p, int offset) { return BitConverter.ToSingle(p, offset); }
        static int I(byte[] p, int offset) { return BitConverter.ToInt32(p, offset); }
        static float D(byte[] p, int offset) { return BitConverter.ToSingle(p, offset + BufferOffset); }
        static byte B(byte[] p, int offset) { return p[offset + BufferOffset]; }

        public static bool IsRaceOn(byte[] p) => I(p, 0) != 0;
        public static uint TimestampMs(byte[] p) => BitConverter.ToUInt32(p, 4);
        public static float EngineMaxRpm(byte[] p) => F(p, 8);
        public static float EngineIdleRpm(byte[] p) => F(p, 12);
        public static float CurrentEngineRpm(byte[] p) => F(p, 16);
        public static float AccelerationX(byte[] p) => F(p, 20);
        public static float AccelerationY(byte[] p) => F(p, 24);
        public static float AccelerationZ(byte[] p) => F(p, 28);
        public static float VelocityX(byte[] p) => F(p, 32);
        public static float VelocityY(byte[] p) => F(p, 36);
        public static float VelocityZ(byte[] p) => F(p, 40);
        public static float AngularVelocityX(byte[] p) => F(p, 44);
        public static float AngularVelocityY(byte[] p) => F(p, 48);
        public static float AngularVelocityZ(byte[] p) => F(p, 52);
        public static float Yaw(byte[] p) => F(p, 56);
        public static float Pitch(byte[] p) => F(p, 60);
        public static float Roll(byte[] p) => F(p, 64);
        public static float NormSuspensionTravelFl(byte[] p) => F(p, 68);
        public static float NormSuspensionTravelFr(byte[] p) => F(p, 72);
        public static float NormSuspensionTravelRl(byte[] p) => F(p, 76);
        public static float NormSuspensionTravelRr(byte[] p) => F(p, 80);
        public static float TireSlipRatioFl(byte[] p) => F(p, 84);
        public static float TireSlipRatioFr(byte[] p) => F(p, 88);
        public static float TireSlipRatioRl(byte[] p) => F(p, 92);
        public static float TireSlipRatioRr(byte[] p) => F(p, 96);
        public static float WheelRotationSpeedFl(byte[] p) => F(p, 100);
        public static float WheelRotationSpeedFr(byte[] p) => F(p, 104);
        public static float WheelRotationSpeedRl(byte[] p) => F(p, 108);
        public static float WheelRotationSpeedRr(byte[] p) => F(p, 112);
        public static bool WheelOnRumbleStripFl(byte[] p) => I(p, 116) != 0;
        public static bool WheelOnRumbleStripFr(byte[] p) => I(p, 120) != 0;
        public static bool WheelOnRumbleStripRl(byte[] p) => I(p, 124) != 0;
        public static bool WheelOnRumbleStripRr(byte[] p) => I(p, 128) != 0;
        public static float WheelInPuddleFl(byte[] p) => F(p, 132);
        public static float WheelInPuddleFr(byte[] p) => F(p, 136);
        public static float WheelInPuddleRl(byte[] p) => F(p, 140);
        public static float WheelInPuddleRr(byte[] p) => F(p, 144);
        public static float SurfaceRumbleFl(byte[] p) => F(p, 148);
        public static float SurfaceRumbleFr(byte[] p) => F(p, 152);
        public static float SurfaceRumbleRl(byte[] p) => F(p, 156);
        public static float SurfaceRumbleRr(byte[] p) => F(p, 160);
        public static float TireSlipAngleFl(byte[] p) => F(p, 164);
        public static float TireSlipAngleFr(byte[] p) => F(p, 168);
        public static float TireSlipAngleRl(byte[] p) => F(p, 172);
        public static float TireSlipAngleRr(byte[] p) => F(p, 176);
        public static float TireCombinedSlipFl(byte[] p) => F(p, 180);
        public static float TireCombinedSlipFr(byte[] p) => F(p, 184);
        public static float TireCombinedSlipRl(byte[] p) => F(p, 188);
        public static float TireCombinedSlipRr(byte[] p) => F(p, 192);
        public static float SuspensionTravelMetersFl(byte[] p) => F(p, 196);
        public static float SuspensionTravelMetersFr(byte[] p) => F(p, 200);
        public static float SuspensionTravelMetersRl(byte[] p) => F(p, 204);
        public static float SuspensionTravelMetersRr(byte[] p) => F(p, 208);
        public static int CarOrdinal(byte[] p) => I(p, 212);
        public static int CarClass(byte[] p) => I(p, 216);
        public static int CarPerformanceIndex(byte[] p) => I(p, 220);
        public static int DriveTrain(byte[] p) => I(p, 224);
        public static int NumCylinders(byte[] p) => I(p, 228);

        public static float PositionX(byte[] p) => D(p, 232);
        public static float PositionY(byte[] p) => D(p, 236);
        public static float PositionZ(byte[] p) => D(p, 240);
        public static float Speed(byte[] p) => D(p, 244);
        public static float Power(byte[] p) => D(p, 248);
        public static float Torque(byte[] p) => D(p, 252);
        public static float TireTempFl(byte[] p) => D(p, 256);
        public static float TireTempFr(byte[] p) => D(p, 260);
        public static float TireTempRl(byte[] p) => D(p, 264);
        public static float TireTempRr(byte[] p) => D(p, 268);
        public static float Boost(byte[] p) => D(p, 272);
        public static float Fuel(byte[] p) => D(p, 276);
        public static float Distance(byte[] p) => D(p, 280);
        public static float BestLapTime(byte[] p) => D(p, 284);
        public static float LastLapTime(byte[] p) => D(p, 288);
        public static float CurrentLapTime(byte[] p) => D(p, 292);
        public static float CurrentRaceTime(byte[] p) => D(p, 296);
        public static ushort Lap(byte[] p) => BitConverter.ToUInt16(p, 300 + BufferOffset);
        public static byte RacePosition(byte[] p) => B(p, 302);
        public static byte Accelerator(byte[] p) => B(p, 303);
        public static byte Brake(byte[] p) => B(p, 304);
        public static byte Clutch(byte[] p) => B(p, 305);
        public static byte Handbrake(byte[] p) => B(p, 306);
        public static byte Gear(byte[] p) => B(p, 307);
        public static sbyte Steer(byte[] p) => (sbyte)B(p, 308);
        public static sbyte NormalDrivingLine(byte[] p) => (sbyte)B(p, 309);
        public static sbyte NormalAiBrakeDifference(byte[] p) => (sbyte)B(p, 310);
    }
}
