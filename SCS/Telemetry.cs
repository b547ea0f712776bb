/*
 * Reads vehicle telemetry from a named memory-mapped file and turns it into TelemetryInfo values.
 * StartUp opens the mapping, and ShutDown disposes of it. Each Poll first runs PollData, which
 * marshals the bytes at offset 0 into RTCarInfo and converts them into newInfo. Poll then replaces
 * info with a new TelemetryInfo built from newInfo. When the mapping is absent, or reading it
 * throws, newInfo is reset and marked off track instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using PlatformCommon;

namespace SCS
{
    public class Telemetry
    {
        #region Structs
        /// <summary>
        /// The field order and sizes define the byte layout read from the start of the mapping. The
        /// marshalled size of this struct sets how many bytes PollData reads.
        /// </summary>
        public struct RTCarInfo {
            public long timestamp;
            public long raw_rendering_timestamp;
            public long raw_simulation_timestamp;
            public long raw_paused_simulation_timestamp;
            public bool orientation_available;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mOrientation; // Euler angles
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mVelocity; // world velocity
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mAngularVelocity; // relative velocity
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mAcceleration; // acceleration
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public float[] mTyreRPS; // rotational velocity of wheels
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] mTerrain; // terrain the wheels are on
            public float mSpeed;
            public float mRpm;
            public float mSteering;
            public float mThrottle;
            public float mBrake;
            public float mClutch;
            public int mGear;
        }

        /// <summary>
        /// A second layout packed to 4 bytes. PollData in this class marshals only RTCarInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
        public struct RTCarInfoNew
        {
            public byte running;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public double[] mWorldPosition;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mOrientation;
            public int mPadding;
            public float mSpeed;
            public float mRpm;
            public int mGear;
            public float mSteering;
            public float mThrottle;
            public float mBrake;
            public float mClutch;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mVelocity; // world velocity
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mAngularVelocity; // relative velocity
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mAcceleration; // acceleration
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mAngularAcceleration;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mCabinAngularVelocity;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public float[] mCabinAngularAcceleration;
            public int mWheelCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] mWheelDeflections;
        }
        #endregion



        /// <summary>
        /// Assigned by Module.GetObject when "OPTIONS" is requested.
        /// </summary>
        public Options Options;

        private bool isInitialized;
        private TelemetryInfo info;
        /// <summary>
        /// Updated in place by every PollData call, so position keeps accumulating across polls
        /// until a reset.
        /// </summary>
        private TelemetryInfo newInfo;
        public bool IsInitialized { get { return isInitialized; } }
        public TelemetryInfo Info { get { return info; } }
        public TelemetryInfo NewInfo { get { return newInfo; } }

        private List<TelemetryInfo> lastInfo = new List<TelemetryInfo>();

        /// <summary>
        /// This stopwatch is not started here. Its first Restart happens at the end of the first
        /// successful PollData.
        /// </summary>
        private Stopwatch watch;
        private Stopwatch intervalWatch = Stopwatch.StartNew();
        private Stopwatch packetWatch = Stopwatch.StartNew();

        private MemoryMappedFile fileMap;
        private MemoryMappedViewAccessor fileMapView;

        public Telemetry(string key)
        {
            isInitialized = false;

            // The name passed to MemoryMappedFile.OpenExisting in StartUp.
            gameMap = "ETS2ExportData";

            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);

            watch = new Stopwatch();
        }

        string gameMap;
        /// <summary>
        /// Holds the last decoded struct. Marshal.SizeOf on it gives the number of bytes to read.
        /// </summary>
        RTCarInfo mCarInfo;
        /// <summary>
        /// OpenExisting throws when no mapping of that name exists. Any exception leaves
        /// isInitialized false, and PollData then resets newInfo while fileMapView is null.
        /// </summary>
        public void StartUp()
        {
            try
            {
                fileMap = MemoryMappedFile.OpenExisting(gameMap);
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
                    int size = Marshal.SizeOf(mCarInfo);
                    byte[] bytes = new byte[size];
                    fileMapView.ReadArray(0, bytes, 0, bytes.Length);
                    // The bytes go through an unmanaged buffer because PtrToStructure needs a
                    // pointer. The buffer is freed right after marshalling.
                    IntPtr ptr = Marshal.AllocHGlobal(bytes.Length);
                    Marshal.Copy(bytes, 0, ptr, bytes.Length);
                    mCarInfo = (RTCarInfo)Marshal.PtrToStructure(ptr, typeof(RTCarInfo));
                    Marshal.FreeHGlobal(ptr);

                    // Angles are taken as degrees and converted to radians. For example,
                    // mOrientation[0] = 90 gives -(180 - 90) * π/180 = -π/2.
                    newInfo.Yaw = -(180 - mCarInfo.mOrientation[0]) * (Math.PI / 180.0);
                    newInfo.Pitch = mCarInfo.mOrientation[1] * (Math.PI / 180.0);
                    newInfo.Roll = -mCarInfo.mOrientation[2] * (Math.PI / 180.0);

                    // Rotates the world X/Z velocity by yaw. At yaw 0, VelocityX = mVelocity[0]
                    // and VelocityY = mVelocity[2], and index 1 becomes VelocityZ.
                    newInfo.VelocityX = -(Math.Sin(newInfo.Yaw) * mCarInfo.mVelocity[2]) + Math.Cos(newInfo.Yaw) * mCarInfo.mVelocity[0];
                    newInfo.VelocityY = (Math.Cos(newInfo.Yaw) * mCarInfo.mVelocity[2]) + Math.Sin(newInfo.Yaw) * mCarInfo.mVelocity[0];
                    newInfo.VelocityZ = mCarInfo.mVelocity[1];

                    // Integrates position from velocity over the time since the last poll. A 20 ms
                    // gap gives hertz = 50, so each axis moves by velocity * 0.02. On the first
                    // call the stopwatch reads 0, hertz is infinite, and position is unchanged.
                    var hertz = 1000.0 / watch.ElapsedMilliseconds;
                    newInfo.PositionX += newInfo.VelocityX / hertz;
                    newInfo.PositionY += newInfo.VelocityY / hertz;
                    newInfo.PositionZ += newInfo.VelocityZ / hertz;
                    watch.Restart();

                    // Each acceleration axis is scaled by the same fixed factor, and lateral and
                    // longitudinal are negated.
                    newInfo.Lateral = -mCarInfo.mAcceleration[0] * 0.1019367991845056;
                    newInfo.Vertical = mCarInfo.mAcceleration[1] * 0.1019367991845056;
                    newInfo.Longitudinal = -mCarInfo.mAcceleration[2] * 0.1019367991845056;

                    // Index 1 feeds SpinZ, and index 2 is negated into SpinY.
                    newInfo.SpinX = mCarInfo.mAngularVelocity[0] * (Math.PI * 2.0);
                    newInfo.SpinZ = mCarInfo.mAngularVelocity[1] * (Math.PI * 2.0);
                    newInfo.SpinY = -mCarInfo.mAngularVelocity[2] * (Math.PI * 2.0);

                    newInfo.Brake = mCarInfo.mBrake;
                    newInfo.Throttle = mCarInfo.mThrottle;
                    newInfo.Clutch = mCarInfo.mClutch;
                    newInfo.Steering = mCarInfo.mSteering;

                    newInfo.RPM = mCarInfo.mRpm;
                    newInfo.Speed = mCarInfo.mSpeed;
                    newInfo.Gear = mCarInfo.mGear;

                    // slipMul ramps with speed, so vel = 5 gives 0.5 and any vel of 10 or more
                    // gives 1. At vel = 0 the normalised components are NaN, but the vel > 1 test
                    // still sends slip to 0.
                    double vel = Math.Sqrt(newInfo.VelocityX * newInfo.VelocityX + newInfo.VelocityY * newInfo.VelocityY + newInfo.VelocityZ * newInfo.VelocityZ);
                    double normVelX = newInfo.VelocityX / vel;
                    double normVelY = newInfo.VelocityY / vel;
                    double normVelZ = newInfo.VelocityZ / vel;
                    double slipMul = Math.Min(1.0, vel * 0.1);
                    var diffRad = TelemetryUtilities.SubractRadian(-newInfo.Yaw, Math.Atan2(-normVelX, -normVelY));
                    // Slip is kept only when moving faster than 1 and heading within ±90° of the
                    // velocity direction. Otherwise it is zero.
                    if (vel > 1f && Math.Abs(diffRad) < Math.PI / 2.0)
                        newInfo.SlipAngle = diffRad * slipMul;
                    else
                        newInfo.SlipAngle = 0.0f;

                    // Check if player is in game
                    if (mCarInfo.mRpm < 30f)
                        newInfo.IsOnTrack = false;
                    else
                        newInfo.IsOnTrack = true;

                    // Uses long integer division, so a timestamp of 123456 becomes 123.
                    newInfo.PacketTime = mCarInfo.raw_simulation_timestamp / 1000;
                }
                else
                {
                    // Reached before StartUp succeeds or after ShutDown.
                    newInfo.Reset();
                    newInfo.IsOnTrack = false;
                }
            }
            catch (Exception)
            {
                // Any exception during the read or conversion leaves newInfo reset instead of
                // partly updated.
                newInfo.Reset();
                newInfo.IsOnTrack = false;
            }
        }

        /// <summary>
        /// PollData must run first so that info is built from this poll's values.
        /// </summary>
        public void Poll()
        {
            PollData();
            info = new TelemetryInfo(newInfo);
        }

        /// <summary>
        /// Later PollData calls take the reset path until StartUp runs again.
        /// </summary>
        public void ShutDown()
        {
            // The view is disposed before the mapping it came from. The null-conditional calls let
            // ShutDown run even when StartUp failed or never ran.
            fileMapView?.Dispose();
            fileMap?.Dispose();
            fileMap = null;
            fileMapView = null;
            isInitialized = false;
        }
    }
}
