/*
 * Reads HydroSim's telemetry record from a named shared memory block and converts it into the
 * platform's TelemetryInfo form. StartUp opens the mapping, Poll fills newInfo through PollData
 * and then copies it into info, and ShutDown releases the mapping. While no view is open, and
 * whenever a read throws, each poll yields a reset, off-track snapshot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using PlatformCommon;

namespace HydroSim
{
    public class Telemetry
    {
        private bool isInitialized;
        private TelemetryInfo info, newInfo;
        private Stopwatch watch;
        private MemoryMappedFile fileMap = null;
        private MemoryMappedViewAccessor fileMapView = null;

        private double lastTime, lastVelocity;
        
        public bool IsInitialized { get { return isInitialized; } }
        public TelemetryInfo Info { get { return info; } }
        public TelemetryInfo NewInfo { get { return newInfo; } }

        private List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();
        private Stopwatch intervalWatch = Stopwatch.StartNew();
        private Stopwatch packetWatch = Stopwatch.StartNew();

        private HydroSim.TelemetryIPC pHydroSimTelemetry = new HydroSim.TelemetryIPC();

        public Telemetry(String key)
        {
            isInitialized = false;
            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);
            watch = new Stopwatch();
            watch.Start();
        }

        /// <summary>
        /// If the named mapping does not exist yet, OpenExisting throws and isInitialized stays
        /// false; polling never reopens it, so StartUp must be called again to retry.
        /// </summary>
        public void StartUp()
        {
            try
            {                
                fileMap = MemoryMappedFile.OpenExisting(HydroSim.MAP_OBJECT_NAME);
                fileMapView = fileMap.CreateViewAccessor();

                isInitialized = true;
            }
            catch (Exception)
            {              
                isInitialized = false;
            }
        }

        public void PollData()
        {
            try
            {

                if (fileMapView != null)
                {
                    // Pack = 1 leaves no padding, so exactly one whole record is read from offset
                    // 0.
                    int size = Marshal.SizeOf(pHydroSimTelemetry);
                    byte[] buffer = new byte[size];
                    fileMapView.ReadArray(0, buffer, 0, buffer.Length);

                    // The bytes are staged in unmanaged memory because PtrToStructure reads from a
                    // pointer, not a managed array; the block is freed right after the copy.
                    IntPtr pBuffer = Marshal.AllocHGlobal(buffer.Length);
                    Marshal.Copy(buffer, 0, pBuffer, buffer.Length);
                    pHydroSimTelemetry = (HydroSim.TelemetryIPC)Marshal.PtrToStructure(pBuffer, typeof(HydroSim.TelemetryIPC));
                    Marshal.FreeHGlobal(pBuffer);

                    newInfo.IsOnTrack = true;

                    // Scales the game's update counter by 30, e.g. update 100 gives PacketTime
                    // 3000.
                    newInfo.PacketTime = (long)(pHydroSimTelemetry.update * 30.0);
                    newInfo.Pitch = TelemetryUtilities.DegToRad(TelemetryUtilities.SubtractDegree(pHydroSimTelemetry.rotation.X, 0));
                    newInfo.Yaw = TelemetryUtilities.DegToRad(TelemetryUtilities.SubtractDegree(pHydroSimTelemetry.rotation.Y, 180));
                    newInfo.Roll = TelemetryUtilities.DegToRad(TelemetryUtilities.SubtractDegree(pHydroSimTelemetry.rotation.Z, 0));
                    // Accelerations are converted from m/s² to g, and the vertical axis has its
                    // sign flipped.
                    newInfo.Lateral = TelemetryUtilities.MS2ToGee(pHydroSimTelemetry.localAcceleration.X);
                    newInfo.Vertical = -TelemetryUtilities.MS2ToGee(pHydroSimTelemetry.localAcceleration.Y);
                    newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(pHydroSimTelemetry.localAcceleration.Z);

                    // The game's Y and Z axes are swapped here and for velocity, so PositionY
                    // takes the game's Z and PositionZ its Y.
                    newInfo.PositionX = pHydroSimTelemetry.position.X;
                    newInfo.PositionY = pHydroSimTelemetry.position.Z;
                    newInfo.PositionZ = pHydroSimTelemetry.position.Y;

                    newInfo.VelocityX = pHydroSimTelemetry.velocity.X;
                    newInfo.VelocityY = pHydroSimTelemetry.velocity.Z;
                    newInfo.VelocityZ = pHydroSimTelemetry.velocity.Y;

                    newInfo.SpinX = pHydroSimTelemetry.angularVelocity.X;
                    newInfo.SpinY = pHydroSimTelemetry.angularVelocity.Z;
                    // Spin Z also takes the game's Y axis, but with its sign flipped.
                    newInfo.SpinZ = -pHydroSimTelemetry.angularVelocity.Y;

                    // The record has no brake or gear field, so canard is reported as Brake and
                    // Gear below is fixed at 2.
                    newInfo.Brake = pHydroSimTelemetry.canard;
                    newInfo.Throttle = pHydroSimTelemetry.throttle;
                    newInfo.Clutch = 0;
                    newInfo.Steering = pHydroSimTelemetry.rudder;
                    newInfo.RPM = pHydroSimTelemetry.rpm;
                    newInfo.Speed = pHydroSimTelemetry.speed;

                    newInfo.Gear = 2;
                    double vel_x = newInfo.VelocityX;
                    double vel_y = newInfo.VelocityY;
                    double vel_z = newInfo.VelocityZ;
                    double vel_val = Math.Sqrt(vel_x * vel_x + vel_y * vel_y + vel_z * vel_z);

                    // At zero speed these divisions give NaN, but the speed check below then sets
                    // SlipAngle to 0.
                    double vx_norm = vel_x / vel_val;
                    double vy_norm = vel_y / vel_val;
                    double vz_norm = vel_z / vel_val;

                    // Fades the slip angle in at low speed: a speed of 5 gives 0.5, and 10 or more
                    // gives 1.
                    double factor = Math.Min(1.0, vel_val * 0.1);

                    // Slip angle is the difference between the heading from negated yaw and the
                    // direction of travel given by Atan2 of the normalized X and Y velocity.
                    double slip_angle = TelemetryUtilities.SubractRadian(-newInfo.Yaw, Math.Atan2(-vx_norm, -vy_norm));

                    // Only reported above speed 1 and within ±90°, so reversing or near-stationary
                    // motion gives 0.
                    if (vel_val > 1.0 && Math.Abs(slip_angle) < Math.PI / 2.0)
                        newInfo.SlipAngle = slip_angle * factor;
                    else
                        newInfo.SlipAngle = 0.0;
                }
                else
                {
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

            // assign the new info to the info object (this should be an atomic operation)
            info = new TelemetryInfo(newInfo);
        }

        public void ShutDown()
        {
            // StartUp must run again before data returns.
            fileMapView?.Dispose();
            fileMap?.Dispose();
            fileMap = null;
            fileMapView = null;
            isInitialized = false;
        }
    }
}
