/*
 * Reads car telemetry from the game's two shared-memory pages and a local UDP feed and turns it
 * into a TelemetryInfo record. StartUp opens the physics and graphics mappings and a non-blocking
 * UDP socket. Poll then calls PollData, which fills newInfo only when a page's packet id has
 * changed, and afterwards builds info from newInfo. Stopwatches restarted on each page change
 * decide whether the car counts as on track. ShutDown closes and clears every handle, and StartUp
 * also falls back on it when a mapping cannot be opened.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using PlatformCommon;
using System.Runtime.CompilerServices;

namespace AssettoCorsa
{
    class Telemetry
    {
        #region Declarations

        private String key;
        /// <summary>
        /// Set true only after both mappings open; cleared by ShutDown and by PollData when it
        /// finds no physics view.
        /// </summary>
        private bool isInitialized;
        public bool IsInitialized
        {
            get { return isInitialized; }
        }

        #region Telemetry Data
        /// <summary>
        /// Snapshot handed to readers, replaced by a new object built from newInfo at the end of
        /// every Poll.
        /// </summary>
        private TelemetryInfo info;
        public TelemetryInfo Info
        {
            get { return info; }
        }

        /// <summary>
        /// Working record that PollData writes into across polls. The position fields accumulate in
        /// it, so it is not rebuilt on each poll.
        /// </summary>
        private TelemetryInfo newInfo;
        public TelemetryInfo NewInfo
        {
            get { return newInfo; }
        }

        private List<TelemetryInfo> lastInfo = new List<TelemetryInfo>();
        #endregion

        #region Watches
        private Stopwatch deltaWatch = Stopwatch.StartNew();
        private Stopwatch intervalWatch = Stopwatch.StartNew();

        /// <summary>
        /// Time since the physics packet id last changed; beyond 500 ms the car is reported off
        /// track.
        /// </summary>
        private Stopwatch packetWatch = Stopwatch.StartNew();

        /// <summary>
        /// Time since the last UDP handshake was sent; it limits handshakes to one per second on
        /// polls that find no datagram waiting.
        /// </summary>
        private Stopwatch networkWatch = Stopwatch.StartNew();

        /// <summary>
        /// Time since the graphics packet id last changed; beyond 500 ms it forces on-track true
        /// while physics is still fresh.
        /// </summary>
        private Stopwatch gfxWatch = Stopwatch.StartNew();

        private DateTime dateTimeout = DateTime.Now;
        #endregion

        #region Data
        /// <summary>
        /// Both start at 0, so a page whose id is still 0 counts as unchanged and none of its
        /// fields are converted.
        /// </summary>
        private int lastPhysPacketId;
        private int lastGfxPacketId;
        /// <summary>
        /// Packet time in ms of the previous physics update; 0 means none has been seen yet.
        /// </summary>
        private long lastPacketTime = 0;

        /// <summary>
        /// Last decoded copy of each source; Marshal.SizeOf on these gives the number of bytes read
        /// for each.
        /// </summary>
        private RTPhysInfoMem physInfo;
        private RTGFXInfoMem gfxInfo;
        private RTCarInfo carInfo;
        #endregion

        #region Services

        public enum AC_FLAG_TYPE
        {
            AC_NO_FLAG = 0,
            AC_BLUE_FLAG = 1,
            AC_YELLOW_FLAG = 2,
            AC_BLACK_FLAG = 3,
            AC_WHITE_FLAG = 4,
            AC_CHECKERED_FLAG = 5,
            AC_PENALTY_FLAG = 6,
        }

        public enum AC_SESSION_TYPE
        {
            AC_UNKNOWN = -1,
            AC_PRACTICE = 0,
            AC_QUALIFY = 1,
            AC_RACE = 2,
            AC_HOTLAP = 3,
            AC_TIME_ATTACK = 4,
            AC_DRIFT = 5,
            AC_DRAG = 6,
        }

        /// <summary>
        /// Only AC_LIVE makes the graphics page report the car on track; replay and pause both
        /// count as off.
        /// </summary>
        public enum AC_STATUS
        {
            AC_OFF = 0,
            AC_REPLAY = 1,
            AC_LIVE = 2,
            AC_PAUSE = 3,
        }

        /// <summary>
        /// Three floats, 12 bytes, used as fixed arrays of four (one per wheel) in the physics
        /// page.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Coordinates
        {
            public float X;
            public float Y;
            public float Z;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RTLap
        {
            public int carIdentifierNumber;
            public int lap;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public String driverName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public String carName;
            public int time;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 0x4)]
        public struct HandshakeResponse
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public String carName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public String driverName;
            public Int32 identifier;
            public Int32 version;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public String trackName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public String trackConfig;
        }

        /// <summary>
        /// Three Int32 fields, 12 bytes with Pack 4. PollData sends one with version and
        /// operationId set to 1 and identifier left at 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 0x4)]
        public struct Handshake
        {
            public Int32 identifier;
            public Int32 version;
            public Int32 operationId;
        }

        #region RTData

        /// <summary>
        /// Layout of the physics page, read from offset 0. Marshal.PtrToStructure maps bytes purely
        /// by position, so field order, array lengths and Pack must not change. PollData reads the
        /// four-element arrays as FL, FR, RL, RR.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 0x4)]
        public struct RTPhysInfoMem
        {
            public Int32 packetId;
            public Single gas;
            public Single brake;
            public Single fuel;
            public Int32 gear;
            public Int32 rpms;
            public Single steerAngle;
            public Single speedKmh;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[] velocity;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[] accG;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] wheelSlip;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] wheelLoad;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] wheelsPressure;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] wheelAngularSpeed;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] tyreWear;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] tyreDirtyLevel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] tyreCoreTemperature;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] camberRAD;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] suspensionTravel;
            public Int32 drs;
            public Single tc;
            public Single heading;
            public Single pitch;
            public Single roll;
            public Single cgHeight;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            public Single[] carDamage;
            public Int32 numberOfTyresOut;
            public Int32 pitLimiterOn;
            public Single abs;
            public Single KersCharge;
            public Single KersInput;
            public Int32 AutoShifterOn;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Single[] RideHeight;
            public Single TurboBoost;
            public Single Ballast;
            public Single AirDensity;
            public Single AirTemp;
            public Single RoadTemp;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[] LocalAngularVelocity;
            public Single FinalFF;
            public Single PerformanceMeter;
            public Int32 EngineBrake;
            public Int32 ErsRecoveryLevel;
            public Int32 ErsPowerLevel;
            public Int32 ErsHeatCharging;
            public Int32 ErsisCharging;
            public Single KersCurrentKJ;
            public Int32 DrsAvailable;
            public Int32 DrsEnabled;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] BrakeTemp;
            public Single Clutch;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] TyreTempI; // Inner
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] TyreTempM; // Middle
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] TyreTempO; // Outer
            public Int32 IsAIControlled;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Coordinates[] TyreContactPoint;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Coordinates[] TyreContactNormal;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Coordinates[] TyreContactHeading;
            public Single BrakeBias;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[] LocalVelocity;
        }

        /// <summary>
        /// Layout of the graphics page; PollData uses only PacketId and Status from it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0x4)]
        public struct RTGFXInfoMem
        {
            public Int32 PacketId;
            public AC_STATUS Status;
            public AC_SESSION_TYPE Session;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public String CurrentTime;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public String LastTime;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public String BestTime;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public String Split;
            public Int32 CompletedLaps;
            public Int32 Position;
            public Int32 iCurrentTime;
            public Int32 iLastTime;
            public Int32 iBestTime;
            public Single SessionTimeLeft;
            public Single DistanceTraveled;
            public Int32 IsInPit;
            public Int32 CurrentSectorIndex;
            public Int32 LastSectorTime;
            public Int32 NumberOfLaps;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public String TyreCompound;
            public Single ReplayTimeMultiplier;
            public Single NormalizedCarPosition;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[] CarCoordinates;
            public Single PenaltyTime;
            public AC_FLAG_TYPE Flag;
            public Int32 IdealLineOn;
            public Int32 IsInPitLane;
            public Single SurfaceGrip;
            public Int32 MandatoryPitDone;
        }

        /// <summary>
        /// Layout of a UDP datagram. With CharSet.Unicode the leading char takes two bytes, and
        /// Pack 4 pads it so that size starts at offset 4. PollData uses only isAbsInAction.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 0x4)]
        public struct RTCarInfo
        {
            public char identifier;
            public Int32 size;
            public Single speed_Kmh;
            public Single speed_Mph;
            public Single speed_Ms;
            public Byte isAbsEnabled;
            public Byte isAbsInAction;
            public Byte isTcInAction;
            public Byte isTcEnabled;
            public Byte isInPit;
            public Byte isEngineLimiterOn;
            public Single accG_vertical;
            public Single accG_horizontal;
            public Single accG_frontal;
            public Int32 lapTime;
            public Int32 lastLap;
            public Int32 bestLap;
            public Int32 lapCount;
            public Single gas;
            public Single brake;
            public Single clutch;
            public Single engineRPM;
            public Single steer;
            public Int32 gear;
            public Single cgHeight;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] wheelAngularSpeed;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] slipAngle;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] slipAngle_ContactPatch;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] slipRatio;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] tyreSlip;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] ndSlip;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] load;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] Dy;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] Mz;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] tyreDirtyLevel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] camberRAD;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] tyreRadius;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] tyreLoadedRadius;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Single[] suspensionHeight;
            public Single carPositionNormalized;
            public Single carSlope;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[] carCoordinates;
        }

        #endregion
        #endregion

        #region Network and File Mapping Data
        /// <summary>
        /// Each mapping and its view are opened together in StartUp and released in ShutDown;
        /// PollData treats a null physics view as not initialized.
        /// </summary>
        private MemoryMappedFile fileMap = null;
        private MemoryMappedViewAccessor fileMapView = null;
        private MemoryMappedFile fileMapGFX = null;
        private MemoryMappedViewAccessor fileMapViewGFX = null;
        /// <summary>
        /// Starts as loopback port 9996. UdpClient.Receive overwrites it with the sender of each
        /// datagram, and later handshakes are sent there.
        /// </summary>
        public IPEndPoint endPoint;
        private UdpClient udpClient = null;
        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// Both records start empty with the module key; nothing is opened until StartUp.
        /// </summary>
        public Telemetry(String key)
        {
            this.isInitialized = false;

            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);
        }
        #endregion

        #region Methods

        #region Utilities
        /// <summary>
        /// Returns BinaryFormatter's serialized bytes of source, which requires the object's type
        /// to be marked serializable.
        /// </summary>
        public byte[] ToByteArray(object source)
        {
            BinaryFormatter formatter = new BinaryFormatter();

            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);

                return stream.ToArray();
            }
        }
        #endregion

        #region Memory Mapped File Methods
        /// <summary>
        /// The UDP client is created first and made non-blocking so reads in PollData never wait.
        /// MemoryMappedFile.OpenExisting throws when no mapping with that name exists, which sends
        /// control to the catch with isInitialized left false.
        /// </summary>
        public void StartUp()
        {
            try
            {
                endPoint = new IPEndPoint(IPAddress.Loopback, 9996);
                udpClient = new UdpClient();
                udpClient.Client.Blocking = false;
                udpClient.Client.ReceiveBufferSize = 1;

                fileMap = MemoryMappedFile.OpenExisting("Local\\acpmf_physics");
                fileMapView = fileMap.CreateViewAccessor();

                fileMapGFX = MemoryMappedFile.OpenExisting("Local\\acpmf_graphics");
                fileMapViewGFX = fileMapGFX.CreateViewAccessor();

                isInitialized = true;
            }
            catch (Exception)
            {
                // Releases the socket and any mapping opened before the one that failed.
                ShutDown();

                isInitialized = false;
            }
        }
        #endregion

        #region Parse Methods
        /// <summary>
        /// Runs the physics page, the graphics page and the on-track decision inside one try, then
        /// the UDP socket inside another. A failure in shared memory therefore still lets the
        /// network stage run.
        /// </summary>
        public void PollData()
        {
            int size = 0;

            IntPtr buffer;
            byte[] data = new byte[0];

            try
            {
                if (fileMapView != null)
                {
                    // Reads exactly the struct's marshalled size from offset 0 into a managed
                    // array, copies it to unmanaged memory, and lets PtrToStructure rebuild the
                    // struct including its fixed arrays.
                    size = Marshal.SizeOf(physInfo);

                    data = new byte[size];
                    fileMapView.ReadArray<byte>(0, data, 0, size);
                    buffer = Marshal.AllocHGlobal(size);

                    Marshal.Copy(data, 0, buffer, size);
                    physInfo = (RTPhysInfoMem)Marshal.PtrToStructure(buffer, typeof(RTPhysInfoMem));

                    Marshal.FreeHGlobal(buffer);

                    // Fields are converted only when the game has written a new packet, so polling
                    // faster than the game changes nothing here.
                    if (physInfo.packetId != lastPhysPacketId)
                    {
                        lastPhysPacketId = physInfo.packetId;

                        // Id 1000 gives a packet time of 3000. A gap of two ids between reads
                        // gives 6 ms and a rate of about 166.7.
                        newInfo.PacketTime = (long)(physInfo.packetId * 3.0);
                        // The first packet counts as one step, not as all the time since id 0.
                        if (lastPacketTime == 0)
                            lastPacketTime = newInfo.PacketTime - 3;

                        // Packets per second: a step of one id is 3 ms, giving 1000 / 3 ≈ 333.3.
                        double packetRate = 1000.0 / (newInfo.PacketTime - lastPacketTime);
                        lastPacketTime = newInfo.PacketTime;

                        // Accelerations and pitch pass straight through, while roll and heading
                        // change sign.
                        newInfo.Lateral = physInfo.accG[0];
                        newInfo.Vertical = physInfo.accG[1];
                        newInfo.Longitudinal = physInfo.accG[2];

                        newInfo.Pitch = physInfo.pitch;
                        newInfo.Roll = -physInfo.roll;
                        newInfo.Yaw = -physInfo.heading;

                        // Indices 1 and 2 swap, so the game's second axis becomes Z and its third
                        // becomes Y; spin is remapped the same way.
                        newInfo.VelocityX = physInfo.velocity[0];
                        newInfo.VelocityY = physInfo.velocity[2];
                        newInfo.VelocityZ = physInfo.velocity[1];

                        newInfo.SpinX = physInfo.LocalAngularVelocity[0];
                        newInfo.SpinY = physInfo.LocalAngularVelocity[2];
                        newInfo.SpinZ = physInfo.LocalAngularVelocity[1];

                        // Position is dead-reckoned by adding velocity over one packet interval:
                        // at 333.3 packets per second and a VelocityX of 10, PositionX grows by
                        // 0.03 per packet.
                        newInfo.PositionX += newInfo.VelocityX / packetRate;
                        newInfo.PositionY += newInfo.VelocityY / packetRate;
                        newInfo.PositionZ += newInfo.VelocityZ / packetRate;

                        newInfo.WheelSpeedFL = physInfo.wheelAngularSpeed[0];
                        newInfo.WheelSpeedFR = physInfo.wheelAngularSpeed[1];
                        newInfo.WheelSpeedRL = physInfo.wheelAngularSpeed[2];
                        newInfo.WheelSpeedRR = physInfo.wheelAngularSpeed[3];

                        newInfo.SuspensionFL = -physInfo.suspensionTravel[0];
                        newInfo.SuspensionFR = -physInfo.suspensionTravel[1];
                        newInfo.SuspensionRL = -physInfo.suspensionTravel[2];
                        newInfo.SuspensionRR = -physInfo.suspensionTravel[3];

                        newInfo.Speed = TelemetryUtilities.KMHToMS2(physInfo.speedKmh);

                        newInfo.RPM = physInfo.rpms;

                        newInfo.Gear = physInfo.gear;

                        newInfo.Throttle = physInfo.gas;
                        newInfo.Brake = physInfo.brake;

                        newInfo.Steering = physInfo.steerAngle;

                        newInfo.ABS = physInfo.abs;

                        // Slip is scaled down at low speed. The factor is speed divided by 10,
                        // capped at 1, so an average wheel slip of 20 at 5 km/h gives 20 × 0.01 ×
                        // 0.5 = 0.1, and from 10 km/h up the factor stays 1.
                        var factor = Math.Min(1, physInfo.speedKmh * 0.1);
                        newInfo.SlipAngle = physInfo.wheelSlip.Average() * 0.01 * factor;

                        // Restarting here ties the 500 ms timeout to new physics data rather than
                        // to polls.
                        packetWatch.Restart();
                    }

                    // The graphics page is read only while the physics view exists, because this
                    // block sits inside the physics branch.
                    if (fileMapViewGFX != null)
                    {
                        size = Marshal.SizeOf(gfxInfo);

                        data = new byte[size];
                        fileMapViewGFX.ReadArray<byte>(0, data, 0, size);
                        buffer = Marshal.AllocHGlobal(size);

                        Marshal.Copy(data, 0, buffer, size);
                        gfxInfo = (RTGFXInfoMem)Marshal.PtrToStructure(buffer, typeof(RTGFXInfoMem));

                        Marshal.FreeHGlobal(buffer);

                        if (gfxInfo.PacketId != lastGfxPacketId)
                        {
                            lastGfxPacketId = gfxInfo.PacketId;

                            // This value can still be overridden below by the two staleness
                            // checks.
                            newInfo.IsOnTrack = gfxInfo.Status.Equals(AC_STATUS.AC_LIVE);

                            gfxWatch.Restart();
                        }
                    }

                    // Physics is checked first: with no new physics packet for 500 ms the car is
                    // off track, whatever the graphics page says.
                    if (packetWatch.ElapsedMilliseconds > 500)
                        newInfo.IsOnTrack = false;
                    else
                    {
                        // If physics is fresh but graphics has not changed for 500 ms, on-track is
                        // forced true and roll takes the game's sign, the inverse of the one above.
                        if (gfxWatch.ElapsedMilliseconds > 500)
                        {
                            newInfo.IsOnTrack = true;
                            newInfo.Roll = physInfo.roll;
                        }
                    }
                }
                else
                {
                    // With no physics view the record is emptied and the object marks itself not
                    // initialized.
                    newInfo.Reset();
                    newInfo.IsOnTrack = false;

                    isInitialized = false;
                }
            }
            catch
            {
                // A failure while reading or converting empties newInfo but leaves isInitialized
                // and the mappings as they were.
                newInfo.Reset();
                newInfo.IsOnTrack = false;
            }

            #region Network
            try
            {
                // Only one datagram is read per poll. A datagram shorter than the RTCarInfo size
                // is dropped before any buffer is taken for it.
                if (udpClient.Available > 0)
                {
                    // The minimum length comes from RTCarInfo's marshalled layout, so adding
                    // fields to it raises the size a datagram must reach.
                    size = Marshal.SizeOf(carInfo);

                    data = udpClient.Receive(ref endPoint);
                    if (data.Length < size)
                        return;

                    // Only the first RTCarInfo-sized bytes are used; anything beyond them in a
                    // longer datagram is ignored.
                    buffer = Marshal.AllocHGlobal(size);

                    Marshal.Copy(data, 0, buffer, size);
                    carInfo = (RTCarInfo)Marshal.PtrToStructure(buffer, typeof(RTCarInfo));

                    Marshal.FreeHGlobal(buffer);

                    // This overrides the ABS value from the physics page until the next new
                    // physics packet writes it again.
                    newInfo.ABS = carInfo.isAbsInAction;
                }
                else if (networkWatch.Elapsed.TotalSeconds > 1)
                {
                    // Reached only when no datagram is waiting and more than a second has passed
                    // since the last handshake, so none is sent on a poll that finds data.
                    Handshake handshake = new Handshake();

                    handshake.version = 1;
                    handshake.operationId = 1;

                    size = Marshal.SizeOf(handshake);

                    data = new byte[size];

                    buffer = Marshal.AllocHGlobal(size);

                    // The struct is marshalled into unmanaged memory and copied back out to get
                    // its 12 raw bytes in layout order.
                    Marshal.StructureToPtr(handshake, buffer, true);
                    Marshal.Copy(buffer, data, 0, size);

                    Marshal.FreeHGlobal(buffer);

                    udpClient.Send(data, size, endPoint);

                    networkWatch.Restart();
                }
            }
            catch
            {

            }
            #endregion
        }
        #endregion

        #region Poll Methods
        /// <summary>
        /// newInfo is written first and info is rebuilt from it afterwards, so Info changes once
        /// per poll, as a whole.
        /// </summary>
        public void Poll()
        {
            PollData();

            this.info = new TelemetryInfo(newInfo);
        }
        #endregion

        #region ShutDown Methods
        /// <summary>
        /// Works on a partly opened object, as in StartUp's catch, because each field is checked
        /// for null before disposal and set to null afterwards.
        /// </summary>
        public void ShutDown()
        {
            try
            {
                this.isInitialized = false;

                if (udpClient != null)
                    udpClient.Close();
                udpClient = null;

                if (fileMap != null)
                    fileMap.Dispose();
                fileMap = null;

                if (fileMapView != null)
                    fileMapView.Dispose();
                fileMapView = null;

                if (fileMapGFX != null)
                    fileMapGFX.Dispose();
                fileMapGFX = null;

                if (fileMapViewGFX != null)
                    fileMapViewGFX.Dispose();
                fileMapViewGFX = null;
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #endregion
    }
}
