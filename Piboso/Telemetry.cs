/*
 * Reads car state that a game-side plugin writes into a named shared memory mapping and turns it
 * into TelemetryInfo values. StartUp opens the mapping. Poll fills NewInfo through PollData and
 * then builds a new Info object from it. ShutDown disposes the view and the mapping. If the
 * mapping is not open or a read throws, NewInfo is reset and marked off track rather than letting
 * the error escape.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using PlatformCommon;
using System.Diagnostics;

namespace Piboso
{
    public class Telemetry
    {
        /// <summary>
        /// Set to true only after both the mapping and its view have opened.
        /// </summary>
        bool isInitialized;

        TelemetryInfo info;
        public TelemetryInfo Info { get { return info; } }
        TelemetryInfo newInfo;
        public TelemetryInfo NewInfo { get { return newInfo; } }

        List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();
        public bool IsInitialized { get { return isInitialized; } }

        Stopwatch watch;
        Stopwatch intervalWatch = Stopwatch.StartNew();
        Stopwatch packetWatch = Stopwatch.StartNew();

        public Options Options;

        public Telemetry(string key)
        {
            isInitialized = false;

            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);
            watch = new Stopwatch();
            watch.Start();
        }

        public void StartUp()
        {
            try
            {
                // OpenExisting throws if no process has created the mapping. The catch then leaves
                // fileMapView null, so PollData takes its reset branch.
                fileMap = MemoryMappedFile.OpenExisting("KRProExportData");
                fileMapView = fileMap.CreateViewAccessor();

                isInitialized = true;
            }
            catch (Exception)
            {
                isInitialized = false;
            }
        }

        /// <summary>
        /// Field order and types must match the bytes the plugin writes, because the struct is
        /// unmarshalled straight from offset 0. With the default sequential layout, padding follows
        /// the leading byte so that the first float starts at offset 4.
        /// </summary>
        public struct PibosoData
        {
            public byte IsOnTrack;

            public float AccelerationX;
            public float AccelerationY;
            public float AccelerationZ;
            public float Pitch;
            public float Roll;
            public float Yaw;
            public float PitchVelocity;
            public float RollVelocity;
            public float YawVelocity;
            public float PositionX;
            public float PositionY;
            public float PositionZ;
            public float VelocityX;
            public float VelocityY;
            public float VelocityZ;
            public float WheelSpeedFL;
            public float WheelSpeedFR;
            public float WheelSpeedRL;
            public float WheelSpeedRR;
            public float RPM;
            public float Speed;
            public int Gear;
            public float Throttle;
            public float Brake;
            public float Clutch;
            public float Steering;
            public float PacketTime;
        }

        MemoryMappedFile fileMap;
        MemoryMappedViewAccessor fileMapView;
        PibosoData carInfo;

        public void PollData()
        {
            try
            {
                if (fileMapView != null)
                {
                    // The read length comes from the marshalled struct size, padding included, so
                    // the byte count matches what PtrToStructure expects.
                    int size = Marshal.SizeOf(carInfo);
                    byte[] bytes = new byte[size];

                    fileMapView.ReadArray(0, bytes, 0, size);
                    // PtrToStructure needs an unmanaged pointer, so the bytes are copied into a
                    // temporary buffer that is freed once the struct is built.
                    IntPtr ptr = Marshal.AllocHGlobal(size);
                    Marshal.Copy(bytes, 0, ptr, size);
                    carInfo = (PibosoData)Marshal.PtrToStructure(ptr, typeof(PibosoData));
                    Marshal.FreeHGlobal(ptr);

                    newInfo.Gear = carInfo.Gear;
                    newInfo.RPM = carInfo.RPM;
                    newInfo.Speed = carInfo.Speed;
                    // Remaps the game's axes. X and Y accelerations are negated to give lateral
                    // and vertical, and Z is taken as longitudinal.
                    newInfo.Lateral = -carInfo.AccelerationX;
                    newInfo.Longitudinal = carInfo.AccelerationZ;
                    newInfo.Vertical = -carInfo.AccelerationY;

                    // The game's angles are in degrees; they are turned into radians and their
                    // sign is flipped.
                    newInfo.Pitch = -TelemetryUtilities.DegToRad(carInfo.Pitch);
                    newInfo.Roll = -TelemetryUtilities.DegToRad(carInfo.Roll);
                    newInfo.Yaw = -TelemetryUtilities.DegToRad(carInfo.Yaw);

                    newInfo.VelocityX = carInfo.VelocityX;
                    // Y and Z are swapped for both velocity and position, so the output's Y is the
                    // game's Z.
                    newInfo.VelocityY = carInfo.VelocityZ;
                    newInfo.VelocityZ = carInfo.VelocityY;

                    newInfo.PositionX = carInfo.PositionX;
                    newInfo.PositionY = carInfo.PositionZ;
                    newInfo.PositionZ = carInfo.PositionY;

                    // Pitch, roll and yaw rates map to SpinX, SpinY and SpinZ, converted to
                    // radians and negated like the angles.
                    newInfo.SpinX = -TelemetryUtilities.DegToRad(carInfo.PitchVelocity);
                    newInfo.SpinY = -TelemetryUtilities.DegToRad(carInfo.RollVelocity);
                    newInfo.SpinZ = -TelemetryUtilities.DegToRad(carInfo.YawVelocity);

                    newInfo.WheelSpeedFL = carInfo.WheelSpeedFL;
                    newInfo.WheelSpeedFR = carInfo.WheelSpeedFR;
                    newInfo.WheelSpeedRL = carInfo.WheelSpeedRL;
                    newInfo.WheelSpeedRR = carInfo.WheelSpeedRR;

                    newInfo.Throttle = carInfo.Throttle;
                    newInfo.Brake = carInfo.Brake;
                    newInfo.Clutch = carInfo.Clutch;
                    newInfo.Steering = carInfo.Steering;

                    // Speed comes from the velocity magnitude. At zero speed the normalized
                    // components are NaN, but the speed > 1.0 test below then sets SlipAngle to 0.
                    double speed = Math.Sqrt(newInfo.VelocityX * newInfo.VelocityX + newInfo.VelocityY * newInfo.VelocityY + newInfo.VelocityZ * newInfo.VelocityZ);

                    var normalizedVelocityX = newInfo.VelocityX / speed;
                    var normalizedVelocityY = newInfo.VelocityY / speed;
                    var normalizedVelocityZ = newInfo.VelocityZ / speed;

                    // Slip fades in with speed: a speed of 5 gives a factor of 0.5, and from 10 on it
                    // is 1. An angle of a quarter turn or more, such as when rolling backwards,
                    // reports no slip.
                    var slipAngleRamp = Math.Min(1.0, speed * 0.1);
                    // Atan2(x, z) gives the heading of travel, and the slip is the yaw minus that
                    // heading. For example, moving straight along +Z gives Atan2(0, 1) = 0, so the
                    // delta equals the yaw.
                    var angleDelta = TelemetryUtilities.SubractRadian(newInfo.Yaw, Math.Atan2(normalizedVelocityX, normalizedVelocityZ));

                    if (speed > 1.0 && Math.Abs(angleDelta) < Math.PI / 2)
                    {
                        // For example, a delta of 0.2 rad at speed 3 gives 0.2 × 0.3 = 0.06.
                        newInfo.SlipAngle = angleDelta * slipAngleRamp;
                    }
                    else
                    {
                        newInfo.SlipAngle = 0.0;
                    }


                    // Any nonzero byte counts as on track.
                    newInfo.IsOnTrack = Convert.ToBoolean(carInfo.IsOnTrack);
                    // PacketTime is scaled by 1000 and truncated, so 12.3456 becomes 12345.
                    newInfo.PacketTime = (long)(carInfo.PacketTime * 1000);
                }
                else
                {
                    // No view means StartUp failed or ShutDown has run, so every poll clears the
                    // values.
                    newInfo.Reset();
                    newInfo.IsOnTrack = false;
                }
            }
            catch (Exception)
            {
                newInfo.Reset();
                newInfo.IsOnTrack = false;
            }
        }

        public void Poll()
        {
            PollData();
            // Info becomes a new object on every poll, so a reference taken earlier still points
            // to the previous object.
            info = new TelemetryInfo(newInfo);
        }

        public void ShutDown()
        {
            // The null checks let ShutDown run after a failed StartUp or a second ShutDown.
            // Afterwards PollData resets, and StartUp can open the mapping again.
            fileMapView?.Dispose();
            fileMap?.Dispose();
            fileMap = null;
            fileMapView = null;

            isInitialized = false;
        }
    }
}
