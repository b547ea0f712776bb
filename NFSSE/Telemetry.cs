/*
 * Reads car state out of the running game's memory and turns it into TelemetryInfo values. Poll
 * drives everything: at most once every 10 ms it calls PollData, then publishes a new Info built
 * from newInfo. PollData acts as a small state machine. While the process is absent it retries the
 * process search once per second. Once the process is found, a scan resolves the car structure's
 * address, and later polls read and scale RTCarInfo plus a few extra integers. Out-of-range rpm or
 * gear values, or ShutDown, send it back to scanning.
 */
using PlatformCommon;
using PlatformCommon.Filter;
using PlatformCommon.Interface;
using PlatformCommon.ProcessMemory;
using PlatformCommon.ProcessMemory.Native;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Windows.Forms;
using System.Windows.Media.Media3D;

namespace NFSSE
{
    public class Telemetry
    {
        #region Class Variables

        private IModule _module;
        private bool isInitialized;

        /// <summary>
        /// Throttles ProcessMemory.Find to one attempt per second while the process is absent.
        /// </summary>
        private Stopwatch findWatch = Stopwatch.StartNew();
        private Stopwatch intervalWatch = Stopwatch.StartNew();
        /// <summary>
        /// Never restarted in this class, so PacketTime is milliseconds since construction.
        /// </summary>
        private Stopwatch packetWatch = Stopwatch.StartNew();
        /// <summary>
        /// Gates Poll so PollData runs no more often than every 10 ms.
        /// </summary>
        private Stopwatch afterWatch = Stopwatch.StartNew();
        private List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();

        private TelemetryInfo info;
        private TelemetryInfo newInfo;

        private WeightedAverage liveFilter = new WeightedAverage(10, 0.9);
        /// <summary>
        /// Address of the car structure; it is meaningful only while scanSuccess is true.
        /// </summary>
        private long scanPointer;
        private bool scanSuccess;

        private WeightedAverage positionXFilter = new WeightedAverage(10, 0.9);
        private WeightedAverage positionYFilter = new WeightedAverage(10, 0.9);
        private WeightedAverage positionZFilter = new WeightedAverage(10, 0.9);
        private WeightedAverage velocityXFilter = new WeightedAverage(10, 0.95);
        private WeightedAverage velocityYFilter = new WeightedAverage(10, 0.95);
        private WeightedAverage velocityZFilter = new WeightedAverage(10, 0.95);
        private WeightedAverage lateralFilter = new WeightedAverage(10, 0.95);
        private WeightedAverage longitudinalFilter = new WeightedAverage(10, 0.95);
        private WeightedAverage verticalFilter = new WeightedAverage(10, 0.95);
        private WeightedAverage yawFilter = new WeightedAverage(10, 0.95);

        private RTCarInfo carInfo;

        /// <summary>
        /// Filtered velocity estimates from the previous read; their difference from the current
        /// estimates gives the per-poll change used for acceleration.
        /// </summary>
        private double velocityXLast;
        private double velocityYLast;
        private double velocityZLast;

        private double velocityXEst;
        private double velocityYEst;
        private double velocityZEst;

        private double lateralEst;
        private double longitudinalEst;
        private double verticalEst;

        private Matrix3D matrix;

        private const double weightLive = 0.9;

        /// <summary>
        /// Measures the time between PollData calls for deltaScale. It is started here, so the
        /// first interval runs from construction.
        /// </summary>
        private Stopwatch watch;

        // Need to store a reference to plugin's options object
        public Options Options;

        #endregion

        #region Class Properties

        public bool IsInitialized
        {
            get { return isInitialized; }
        }

        public TelemetryInfo Info
        {
            get { return info; }
        }

        public TelemetryInfo NewInfo
        {
            get { return newInfo; }
        }

        #endregion

        /// <summary>
        /// info and newInfo are separate objects keyed by the module key, so Poll can publish one
        /// while PollData fills the other.
        /// </summary>
        public Telemetry(IModule module, string key)
        {
            _module = module;
            isInitialized = false;

            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);

            watch = new Stopwatch();
            watch.Start();
        }

        #region File Management

        private MemoryMappedFile fileMap;
        private MemoryMappedViewAccessor fileMapView;

        #endregion

        #region Management

        /*
        ** Main initialization point in code
        */
        public void StartUp()
        {
            // Only the flag is set here; memory reading begins lazily in PollData.
            try
            {
                isInitialized = true;
            }
            catch (Exception)
            {
                isInitialized = false;
            }
        }

        /// <summary>
        /// Makes the next acceleration estimate measure change from the current estimates instead
        /// of older stored values.
        /// </summary>
        private void ResetVelocityFilter()
        {
            velocityXLast = velocityXEst;
            velocityYLast = velocityYEst;
            velocityZLast = velocityZEst;
        }

        #region Polling

        public void PollData()
        {
            if (ProcessMemory.IsRunning)
            {
                try
                {
                    // Converts the elapsed time to polls per second, e.g. 20 ms gives 50.
                    // Multiplying a per-poll velocity change by it yields a per-second rate.
                    double deltaScale = 1000 / watch.Elapsed.TotalMilliseconds;
                    watch.Restart();

                    if (!scanSuccess)
                    {
                        newInfo.IsOnTrack = false;
                        // Searches for a committed, private, read-write region with these
                        // arguments; a result of zero or less leaves scanSuccess false, so the
                        // search repeats next poll.
                        long mainPointer = ProcessMemory.FindFirstRegion(0x1000000, 0, AllocationProtectEnum.PAGE_READWRITE, TypeEnum.MEM_PRIVATE, StateEnum.MEM_COMMIT);
                        if (mainPointer > 0)
                        {
                            // The car address is the region base plus a 32-bit value stored inside
                            // the region plus 0x10, e.g. base 0x1000000 and stored 0x2000 give
                            // 0x1002010.
                            scanPointer = mainPointer + ProcessMemory.GetUInt(mainPointer + 0x26C120) + 0x10;
                            scanSuccess = true;
                            // The filters feeding the estimates get SetInitial each time a new
                            // address is found, before the first reading from it.
                            longitudinalFilter.SetInitial();
                            lateralFilter.SetInitial();
                            verticalFilter.SetInitial();
                            velocityXFilter.SetInitial();
                            velocityYFilter.SetInitial();
                            velocityZFilter.SetInitial();
                        }
                    }
                    else
                    {
                        long pointer = scanPointer;

                        carInfo = ProcessMemory.Get<RTCarInfo>(pointer);
                        const double rpmScale = 256;
                        const double rpmOffset = 0;
                        // The raw value is divided by 256, so a raw 768000 gives 3000.
                        double rpm = ((ProcessMemory.GetInt(pointer + 0x3c0) / rpmScale) + rpmOffset);
                        const double gearOffset = 2;
                        // A signed byte shifted by 2, so raw -1 gives 1 and raw 0 gives 2.
                        double gear = ((ProcessMemory.GetSByte(pointer + 0x419)) + gearOffset);

                        // Out-of-range values are taken to mean the address no longer points at
                        // car data, so the next poll rescans. The early return leaves the other
                        // newInfo fields at their previous values.
                        if (rpm < 10 || rpm > 14000 || gear < 0 || gear > 10)
                        {
                            scanSuccess = false;
                            newInfo.IsOnTrack = false;
                            return;
                        }

                        const double positionXScale = 65536;
                        const double positionYScale = 65536;
                        const double positionZScale = 65536;

                        // The game's Y and Z axes are swapped into PositionZ and PositionY. Each
                        // is divided by 65536, so a raw 196608 gives 3.0.
                        newInfo.PositionX = carInfo.posX / positionXScale;
                        newInfo.PositionY = carInfo.posZ / positionZScale;
                        newInfo.PositionZ = carInfo.posY / positionYScale;

                        const double orientScaleDeg = 46603.37777777778;

                        // Raw angles are divided by the constant to get degrees, then converted to
                        // radians. Pitch and roll are negated, and yaw is reflected as pi minus
                        // the angle.
                        newInfo.Pitch = -TelemetryUtilities.DegToRad(carInfo.Pitch / orientScaleDeg);
                        newInfo.Yaw = Math.PI - TelemetryUtilities.DegToRad(carInfo.Yaw / orientScaleDeg);
                        newInfo.Roll = -TelemetryUtilities.DegToRad(carInfo.Roll / orientScaleDeg);

                        const double velocityScale = 65536;
                        // The same Y/Z swap as for position applies to velocity.
                        newInfo.VelocityX = carInfo.VelocityX / velocityScale;
                        newInfo.VelocityY = carInfo.VelocityZ / velocityScale;
                        newInfo.VelocityZ = carInfo.VelocityY / velocityScale;

                        const double angularScale = 65536;
                        newInfo.SpinZ = TelemetryUtilities.DegToRad(carInfo.SpinZ / angularScale);

                        const double speedScale = 65536;
                        newInfo.Speed = carInfo.Speed / speedScale;

                        const double steeringScale = 65536;
                        newInfo.Steering = carInfo.Steer / steeringScale;

                        const double inputScale = 65536;
                        // Throttle and brake come from offsets past the end of RTCarInfo, scaled
                        // so that a raw 65536 gives 1.0.
                        newInfo.Throttle = ProcessMemory.GetInt(pointer + 0x3b0) / inputScale;
                        newInfo.Brake = ProcessMemory.GetInt(pointer + 0x3b8) / inputScale;

                        newInfo.Gear = gear;
                        newInfo.RPM = rpm;

                        newInfo.IsOnTrack = true;

                        // The nine m fields are scaled like positions; the translation row and M44
                        // are zero.
                        matrix = new Matrix3D(
                            carInfo.m11 / positionXScale,
                            carInfo.m12 / positionXScale,
                            carInfo.m13 / positionXScale,
                            0,
                            carInfo.m21 / positionXScale,
                            carInfo.m22 / positionXScale,
                            carInfo.m23 / positionXScale,
                            0,
                            carInfo.m31 / positionXScale,
                            carInfo.m32 / positionXScale,
                            carInfo.m33 / positionXScale,
                            0,
                            0,
                            0,
                            0,
                            0);

                        // Translating by the unswapped velocity and then rotating by pitch, yaw
                        // and roll (in degrees, as AxisAngleRotation3D expects) gives the rotated
                        // velocity in the OffsetY and OffsetZ of the composed Value.
                        var transform = new Transform3DGroup();

                        var ppitch = new AxisAngleRotation3D(new Vector3D(1, 0, 0), carInfo.Pitch / orientScaleDeg);
                        var pyaw = new AxisAngleRotation3D(new Vector3D(0, 1, 0), carInfo.Yaw / orientScaleDeg);
                        var proll = new AxisAngleRotation3D(new Vector3D(0, 0, 1), carInfo.Roll / orientScaleDeg);
                        var velo = new Vector3D(carInfo.VelocityX / velocityScale, carInfo.VelocityY / velocityScale, carInfo.VelocityZ / velocityScale);

                        transform.Children.Clear();
                        transform.Children.Add(new TranslateTransform3D(velo));
                        transform.Children.Add(new RotateTransform3D(ppitch));
                        transform.Children.Add(new RotateTransform3D(pyaw));
                        transform.Children.Add(new RotateTransform3D(proll));

                        // The X estimate uses unk4 instead of the transform, scaled by 8/65536, so
                        // a raw 65536 gives 8.
                        velocityXEst = velocityXFilter.Add((carInfo.unk4 / velocityScale) * 8);
                        velocityYEst = velocityYFilter.Add(transform.Value.OffsetY);
                        velocityZEst = velocityZFilter.Add(transform.Value.OffsetZ);

                        // Acceleration is the change in filtered velocity times polls per second,
                        // e.g. a 0.1 change at 50 polls per second gives 5.
                        lateralEst = (velocityXEst - velocityXLast) * deltaScale;
                        verticalEst = (velocityYEst - velocityYLast) * deltaScale;
                        longitudinalEst = (velocityZEst - velocityZLast) * deltaScale;

                        // Lateral is read directly: the integer at 0x364 is divided by 65536 and
                        // then by 75, converted to g and negated. A raw 4915200 gives 1.0 before
                        // conversion.
                        newInfo.Lateral = -TelemetryUtilities.MS2ToGee((ProcessMemory.GetInt(pointer + 0x364) / speedScale) / 75);
                        // Longitudinal comes from the Z estimate and vertical from the Y estimate,
                        // each filtered a second time before conversion to g.
                        newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(longitudinalFilter.Add(longitudinalEst));
                        newInfo.Vertical = TelemetryUtilities.MS2ToGee(verticalFilter.Add(verticalEst));

                        // Stored only after the accelerations are computed, so the next poll
                        // differences against this read.
                        velocityXLast = velocityXEst;
                        velocityYLast = velocityYEst;
                        velocityZLast = velocityZEst;

                        newInfo.PacketTime = packetWatch.ElapsedMilliseconds;
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Retries the process search at most once per second.
                if (findWatch.Elapsed.TotalSeconds > 1)
                {
                    ProcessMemory.Find(_module.ProcessName);
                    findWatch.Restart();
                }

                // Clearing scanSuccess forces a fresh address scan once the process reappears.
                newInfo.Reset();
                newInfo.IsOnTrack = false;
                scanSuccess = false;
            }
        }

        /// <summary>
        /// afterWatch restarts after PollData returns, so the 10 ms gap counts from the end of the
        /// previous read. A new Info is built from newInfo on every call, even when PollData is
        /// skipped.
        /// </summary>
        public void Poll()
        {
            if (afterWatch.Elapsed.TotalMilliseconds >= 10)
            {
                PollData();
                afterWatch.Restart();
            }

            info = new TelemetryInfo(newInfo);
        }

        #endregion

        #region Shutdown

        /// <summary>
        /// Only references and flags are cleared. Setting scanSuccess false makes the next PollData
        /// rescan rather than reuse the old address.
        /// </summary>
        public void ShutDown()
        {
            fileMap = null;
            fileMapView = null;
            isInitialized = false;
            scanSuccess = false;
        }

        #endregion

        #endregion

        #region Structures

		/// <summary>
		/// ProcessMemory.Get reads this struct at scanPointer. The 30 Int32 fields sit in
		/// declaration order at the offsets noted, so reordering or inserting a field shifts every
		/// later offset.
		/// </summary>
		public struct RTCarInfo
		{
			public Int32 posX;             // 0x00
			public Int32 posY;             // 0x04
			public Int32 posZ;             // 0x08
            public Int32 Pitch;            // 0x0c
			public Int32 Yaw;              // 0x10
			public Int32 Roll;             // 0x14
			public Int32 Steer;            // 0x18
			public Int32 unk1;             // 0x1c
			public Int32 unk2;             // 0x20
			public Int32 m11;       // 0x24
			public Int32 m12;               // 0x28
			public Int32 m13;               // 0x2c
			public Int32 m21;               // 0x30
			public Int32 m22;               // 0x34
			public Int32 m23;               // 0x38
			public Int32 m31;               // 0x3c
			public Int32 m32;               // 0x40
			public Int32 m33;       // 0x44
			public Int32 Distance1;  // 0x48
			public Int32 Distance2;  // 0x4c
			public Int32 Laps;  // 0x50
			public Int32 VelocityX;  // 0x54
			public Int32 VelocityY;  // 0x58
			public Int32 VelocityZ;  // 0x5c
			public Int32 unk4;  // 0x60
			public Int32 unk5;  // 0x64
			public Int32 unk6;  // 0x68
			public Int32 Speed; // 0x6c
			public Int32 RPM;  // 0x70
			public Int32 SpinZ;     // 0x74
		}

        #endregion
    }
}
