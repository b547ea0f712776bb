/*
 * Listens for the game's UDP telemetry, OutSim motion packets on port 32002 and OutGauge dashboard
 * packets on 32003, and turns them into TelemetryInfo values. StartUp binds both non-blocking
 * sockets. Each Poll calls PollNetwork, which reads at most one datagram from each socket into
 * newInfo, then copies newInfo into info so Info holds a per-poll snapshot. Motion datagrams
 * beginning "LFST" are parsed as OutSimPack2, and all others as OutSimLegacy. A stopwatch resets
 * newInfo after more than a second without motion data. A receive error clears isInitialized,
 * which only StartUp sets again.
 */
using PlatformCommon;
using PlatformCommon.ProcessMemory;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace LFS
{
    /// <summary>
    /// Pairs an endpoint with the UDP client bound to it.
    /// </summary>
    public class UdpState
    {
        public IPEndPoint e;
        public UdpClient u;
    }

    internal class Telemetry
    {
        #region Private Members

        /// <summary>
        /// Set true only when both sockets were bound. ShutDown and any exception in PollNetwork
        /// clear it.
        /// </summary>
        private bool isInitialized;

        private TelemetryInfo info;
        /// <summary>
        /// This is the working copy. Fields not touched by the latest packet keep their earlier
        /// values until a timeout or error calls Reset.
        /// </summary>
        private TelemetryInfo newInfo;

        /// <summary>
        /// It is started in the constructor, so the one-second timeout counts from creation even
        /// before the first packet. It is restarted on every motion datagram.
        /// </summary>
        private Stopwatch timeoutWatch;

        #endregion
        
        #region Public Members

        /// <summary>
        /// Assigned by Module.GetObject each time the options control is requested.
        /// </summary>
        public Options Options;

        #endregion

        #region Public Accessors

        public bool IsInitialized
        {
            get
            {
                return isInitialized;
            }
        }

        public TelemetryInfo Info
        {
            get
            {
                return info;
            }
        }

        public TelemetryInfo NewInfo
        {
            get
            {
                return newInfo;
            }
        }

        #endregion

        #region 'Structs'

        List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();

        #endregion

        #region Sub-Classes

        public Telemetry(string key)
        {
            isInitialized = false;

            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);
            
            timeoutWatch = new Stopwatch();
            timeoutWatch.Start();
        }

        public void StartUp()
        {
            try
            {
                // IPAddress.Any accepts datagrams on this port from any local interface.
                endPoint = new IPEndPoint(IPAddress.Any, 32002);
                udpClient = new UdpClient(endPoint);
                // Non-blocking mode keeps Receive from stalling Poll. PollNetwork checks Available
                // first, because a non-blocking Receive with nothing queued throws.
                udpClient.Client.Blocking = false;
                udpClient.Client.ReceiveBufferSize = 1;

                endPointOG = new IPEndPoint(IPAddress.Any, 32003);
                udpClientOG = new UdpClient(endPointOG);
                udpClientOG.Client.Blocking = false;
                udpClientOG.Client.ReceiveBufferSize = 1;

                isInitialized = true;
            }
            catch (Exception)
            {
                // If the second bind fails, for example because its port is in use, the first
                // socket is closed too, so neither stays open.
                if (udpClient != null)
                    udpClient.Close();
                if (udpClientOG != null)
                    udpClientOG.Close();
                isInitialized = false;
            }
        }

        /// <summary>
        /// Each bit stands for one dashboard light. RTGaugeInfo uses one mask for the lights a car
        /// has and another for the lights currently lit.
        /// </summary>
        [Flags]
        public enum Dash : uint
        {
            DL_SHIFT = (1 << 0), // bit 0 - shift light
            DL_FULLBEAM = (1 << 1), // bit 1 - full beam
            DL_HANDBRAKE = (1 << 2), // bit 2 - handbrake
            DL_PITSPEED = (1 << 3), // bit 3 - pit speed limiter
            DL_TC = (1 << 4), // bit 4 - TC active or switched off
            DL_SIGNAL_L = (1 << 5), // bit 5 - left turn signal
            DL_SIGNAL_R = (1 << 6), // bit 6 - right turn signal
            DL_SIGNAL_ANY = (1 << 7), // bit 7 - shared turn signal
            DL_OILWARN = (1 << 8), // bit 8 - oil pressure warning
            DL_BATTERY = (1 << 9), // bit 9 - battery warning
            DL_ABS = (1 << 10), // bit 10 - ABS active or switched off
            DL_SPARE = (1 << 11), // bit 11 - spare
            DL_NUM = (1 << 12), // bit 12 - NUM (custom display mode)
        }

        /// <summary>
        /// These structs are filled by copying raw datagram bytes from offset 0. Field order and
        /// sizes must therefore match the packet layout exactly.
        /// </summary>
        public struct OutSimInputs
        {
            public float Throttle;
            public float Brake;
            public float InputSteer;
            public float Clutch;
            public float Handbrake;
        }

        /// <summary>
        /// The motion layout without a header, used for every datagram that does not start with
        /// "LFST". Position is fixed-point, and rot_x holds the heading.
        /// </summary>
        public struct OutSimLegacy
        {
            public int time;      // time in milliseconds (to check order)
            public float spn_x;      // angular velocity


            public float spn_y;

            public float spn_z;
            public float rot_x;                      // rotation (heading, pitch, roll)
            public float rot_y;

            public float rot_z;

            public float acc_x;

            public float acc_y;                // acceleration


            public float acc_z;
            public float spd_x;              // speed in direction of car's axis
            public float spd_y;
            public float spd_z;
            public int pos_x;
            public int pos_y;
            public int pos_z;    // position (1m = 65536)
            public int Game;
        };

        public struct OutSimMain
        {
            public ProcessMath.Vector3f AngVel;
            public float Heading;
            public float Pitch;
            public float Roll;
            public ProcessMath.Vector3f Accel;
            public ProcessMath.Vector3f Vel;
            public ProcessMath.Vector3i Pos;
        }

        public struct OutSimWheel
        {
            public float SuspDeflect;
            public float Steer;
            public float XForce;
            public float YForce;
            public float VerticalLoad;
            public float AngVel;
            public float LeanRelToRoad;
            public byte AirTemp;
            public byte SlipFraction;
            public byte Touching;
            public byte Sp3;  // spare 3

            public float SlipRatio;
            public float TanSlipAngle;
        }

        /// <summary>
        /// The four char fields line up with the "LFST" header checked in PollNetwork. OSWheels
        /// always holds four entries, read as rear-left, rear-right, front-left, front-right.
        /// </summary>
        public struct OutSimPack2
        {
            public char L;
            public char F;
            public char S;
            public char T;
            public int ID;
            public uint   Time;
            public OutSimMain OSMain;
            public OutSimInputs OSInputs;
            public byte Gear;
            public byte Sp1;  // spare 1
            public byte Sp2;  // spare 2
            public byte Sp3;  // spare 3
            public float EngineAngVel;
            public float MaxTorqueAtVel;
            public float CurrentLapDist;      // 0 to fraction less than 1
            public float IndexedDistance;     // 0 to lap length (in m)
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public OutSimWheel[] OSWheels;
            public float SteerTorque;
            public float Spare;			//Just to be safe for 64bit align
        };

        /// <summary>
        /// Read through Marshal.PtrToStructure, so the fixed array sizes set the marshaled size
        /// that PollNetwork allocates for. Gear is passed on in its raw encoding.
        /// </summary>
        public struct RTGaugeInfo
        {
            public int Time;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] Car;
            public Int16 Flags;
            public byte Gear;      // P=0 R=1 N=2 0=3 1=4 2=5 ...

            public byte PLID;

            // Speed
            public float Speed;        // m/s

            // RPM
            public float RPM;

            // Turbo BAR
            public float Turbo;

            // Engine
            public float EngTemp;

            // Fuel
            public float Fuel;

            // Oil
            public float OilPressure;
            public float OilTemp;

            // Dash lights available
            public Dash DashLights;

            // Dash lights currently switched on
            public Dash ShowLights;
            public float Throttle;
            public float Brake;
            public float Clutch;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] Display1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] Display2;
            public int ID;
        };

        #endregion

        #region HandleMS

        public UdpClient udpClient;
        public UdpClient udpClientOG;
        /// <summary>
        /// Receive takes these by ref and overwrites them with the sender's address after each
        /// datagram.
        /// </summary>
        public IPEndPoint endPoint;
        public IPEndPoint endPointOG;

        int lastDelta;

        Task networkTask;

        #region Network

        /// <summary>
        /// The two sockets are handled in separate try blocks, so a failure on the motion socket
        /// does not stop the gauge socket from being read in the same call. A motion error resets
        /// newInfo as well as clearing isInitialized. A gauge error only clears isInitialized.
        /// </summary>
        public void PollNetwork()
        {
            int nSize = 0;
            IntPtr ptr;


            try
            {
                if (udpClient.Available > 0)
                {

                    byte[] b = udpClient.Receive(ref endPoint);
                    // The first four bytes are read as ASCII. A datagram shorter than four bytes
                    // makes GetString throw, and that is handled by the catch below.
                    string strHeader = Encoding.ASCII.GetString(b, 0, 4);
                    if (strHeader == "LFST")
                    {
                        packet = Utilities.ByteToStruct<OutSimPack2>(b, 0);
                        #region Movement

                        newInfo.Pitch = packet.OSMain.Pitch;
                        newInfo.Roll = packet.OSMain.Roll;
                        newInfo.Yaw = packet.OSMain.Heading;

                        // G converts m/s² into multiples of gravity. For example, an acceleration
                        // of 9.81 m/s² becomes 1.0.
                        double G = 1 / 9.81;
                        if (carInfo.Game == 31337)
                        {
                            newInfo.Lateral = (packet.OSMain.Accel.X) * G;
                            newInfo.Longitudinal = -(packet.OSMain.Accel.Y) * G;
                            newInfo.Vertical = -(packet.OSMain.Accel.Z) * G;
                        }
                        else
                        {
                            // Rotates world-axis acceleration by the heading h into the car's
                            // frame. Lateral is -(cos h·ax + sin h·ay)·G and longitudinal is (-sin
                            // h·ax + cos h·ay)·G. At h = 0 with ax = 0 and ay = 9.81, lateral is 0
                            // and longitudinal is 1.0.
                            newInfo.Lateral = -(Math.Cos(packet.OSMain.Heading) * packet.OSMain.Accel.X + Math.Sin(packet.OSMain.Heading) * packet.OSMain.Accel.Y) * G;
                            newInfo.Longitudinal = (Math.Sin(packet.OSMain.Heading) * -packet.OSMain.Accel.X + Math.Cos(packet.OSMain.Heading) * packet.OSMain.Accel.Y) * G;
                            newInfo.Vertical = -(packet.OSMain.Accel.Z) * G;
                        }

                        newInfo.SpinX = packet.OSMain.AngVel.X;
                        newInfo.SpinY = packet.OSMain.AngVel.Y;
                        newInfo.SpinZ = packet.OSMain.AngVel.Z;

                        newInfo.VelocityX = packet.OSMain.Vel.X;
                        newInfo.VelocityY = packet.OSMain.Vel.Y;
                        newInfo.VelocityZ = packet.OSMain.Vel.Z;

                        // Positions arrive as fixed-point integers with 65536 per metre, so 131072
                        // becomes 2.0.
                        double S = 1.0 / 65536.0;
                        newInfo.PositionX = packet.OSMain.Pos.X * S;
                        newInfo.PositionY = packet.OSMain.Pos.Y * S;
                        newInfo.PositionZ = packet.OSMain.Pos.Z * S;

                        #endregion

                        #region Wheels
                        // Packet wheel indices 0 to 3 map to rear-left, rear-right, front-left and
                        // front-right.
                        newInfo.WheelSpeedRL = packet.OSWheels[0].AngVel;
                        newInfo.WheelSpeedRR = packet.OSWheels[1].AngVel;
                        newInfo.WheelSpeedFL = packet.OSWheels[2].AngVel;
                        newInfo.WheelSpeedFR = packet.OSWheels[3].AngVel;

                        newInfo.SuspensionRL = packet.OSWheels[0].SuspDeflect;
                        newInfo.SuspensionRR = packet.OSWheels[1].SuspDeflect;
                        newInfo.SuspensionFL = packet.OSWheels[2].SuspDeflect;
                        newInfo.SuspensionFR = packet.OSWheels[3].SuspDeflect;
                        #endregion

                        newInfo.IsOnTrack = true;
                        newInfo.PacketTime = packet.Time;
                    }
                    else
                    {
                        // No header is checked on this path; any datagram without "LFST" is read
                        // as this layout.
                        carInfo = Utilities.ByteToStruct<OutSimLegacy>(b, 0);
                        #region Movement

                        newInfo.Pitch = carInfo.rot_y;
                        newInfo.Roll = carInfo.rot_z;
                        newInfo.Yaw = carInfo.rot_x;

                        double G = 1 / 9.81;
                        if (carInfo.Game == 31337)
                        {
                            newInfo.Lateral = (carInfo.acc_x) * G;
                            newInfo.Longitudinal = -(carInfo.acc_y) * G;
                            newInfo.Vertical = -(carInfo.acc_z) * G;
                        }
                        else
                        {
                            newInfo.Lateral = -(Math.Cos(carInfo.rot_x) * carInfo.acc_x + Math.Sin(carInfo.rot_x) * carInfo.acc_y) * G;
                            newInfo.Longitudinal = (Math.Sin(carInfo.rot_x) * -carInfo.acc_x + Math.Cos(carInfo.rot_x) * carInfo.acc_y) * G;
                            newInfo.Vertical = -(carInfo.acc_z) * G;
                        }

                        newInfo.SpinX = carInfo.spn_x;
                        newInfo.SpinY = carInfo.spn_y;
                        newInfo.SpinZ = carInfo.spn_z;

                        newInfo.VelocityX = carInfo.spd_x;
                        newInfo.VelocityY = carInfo.spd_y;
                        newInfo.VelocityZ = carInfo.spd_z;

                        double S = 1.0 / 65536.0;
                        newInfo.PositionX = carInfo.pos_x * S;
                        newInfo.PositionY = carInfo.pos_y * S;
                        newInfo.PositionZ = carInfo.pos_z * S;
                        #endregion

                        #region TractionLoss

                        // Speed is the magnitude of the velocity vector. At zero speed the
                        // divisions below give NaN, but the speed test further down then sets
                        // SlipAngle to 0.
                        double objectSpeed =
                            Math.Sqrt((newInfo.VelocityX) * (newInfo.VelocityX) + (newInfo.VelocityY * newInfo.VelocityY) +
                                      newInfo.VelocityZ * newInfo.VelocityZ);

                        var normSpeedX = newInfo.VelocityX / objectSpeed;
                        var normSpeedY = newInfo.VelocityY / objectSpeed;
                        var normSpeedZ = newInfo.VelocityZ / objectSpeed;

                        // The factor rises linearly with speed and caps at 1 from 10 m/s. At 5 m/s
                        // it is 0.5.
                        double slipFactor = Math.Min(1, (objectSpeed) * .1);
                        // The angle between the car's heading (the yaw negated) and its direction
                        // of travel, where atan2(x, y) gives the travel direction.
                        var slipAngle = TelemetryUtilities.SubractRadian(-newInfo.Yaw, Math.Atan2(normSpeedX, normSpeedY));

                        // Slip is reported only above 1 m/s and below 90 degrees, so near
                        // standstill or when moving opposite the heading it is 0. For example, 5
                        // m/s with a 0.2 rad angle gives 0.1.
                        if (objectSpeed > 1 && Math.Abs(slipAngle) < Math.PI / 2)
                        {
                            newInfo.SlipAngle = slipAngle * slipFactor;
                        }
                        else
                            newInfo.SlipAngle = 0;
                        #endregion

                        newInfo.IsOnTrack = true;
                        newInfo.PacketTime = carInfo.time;
                    }

                    // Only motion datagrams restart the timeout. Gauge datagrams alone do not keep
                    // the data marked on track.
                    timeoutWatch.Restart();
                }
                else
                {
                    // Once the silence passes one second, the reset repeats on every poll until a
                    // motion datagram arrives.
                    if (timeoutWatch.Elapsed > TimeSpan.FromSeconds(1.0))
                    {
                        // Nothing to receive in > 1 second.
                        // So reset old info and wait

                        newInfo.Reset();
                        newInfo.IsOnTrack = false;
                    }
                }
            }
            catch (Exception e)
            {
                newInfo.Reset();
                newInfo.IsOnTrack = false;
                isInitialized = false;
            }

            try
            {
                if (udpClientOG.Available > 0)
                {
                    // The marshaled size of RTGaugeInfo, measured from the current field value.
                    nSize = Marshal.SizeOf(gaugeInfo);
                    byte[] b = udpClientOG.Receive(ref endPointOG);
                    // The buffer takes the larger of the two sizes, so copying a longer datagram
                    // fits and reading the full struct stays inside the allocation.
                    ptr = Marshal.AllocHGlobal(Math.Max(nSize, b.Length));
                    Marshal.Copy(b, 0, ptr, b.Length);
                    gaugeInfo = (RTGaugeInfo)Marshal.PtrToStructure(ptr, typeof(RTGaugeInfo));
                    // PtrToStructure has already copied the data into the managed struct, so the
                    // unmanaged buffer can be released here.
                    Marshal.FreeHGlobal(ptr);

                    newInfo.Speed = gaugeInfo.Speed;
                    newInfo.Throttle = gaugeInfo.Throttle;
                    newInfo.Brake = gaugeInfo.Brake;
                    newInfo.Clutch = gaugeInfo.Clutch;
                    newInfo.Gear = gaugeInfo.Gear;
                    newInfo.RPM = gaugeInfo.RPM;
                    // ABS is reported as 1 only when the car has the ABS light and that light is
                    // lit, meaning bit 10 is set in both masks.
                    if (gaugeInfo.DashLights.HasFlag(Dash.DL_ABS) && gaugeInfo.ShowLights.HasFlag(Dash.DL_ABS))
                        newInfo.ABS = 1;
                    else
                        newInfo.ABS = 0;
                }
            }
            catch (Exception e)
            {
                isInitialized = false;
            }
        }

        /// <summary>
        /// These are the last decoded packets, kept between polls. The LFST branch also reads the
        /// Game value from the last legacy packet.
        /// </summary>
        private RTGaugeInfo gaugeInfo;

        private OutSimLegacy carInfo;
        private OutSimPack2 packet;

        #endregion

        #endregion HandleMS

        #region Process Input

        /// <summary>
        /// The network is read first, so Info reflects this poll's datagrams. A new TelemetryInfo
        /// is built each time rather than updating the object handed out before.
        /// </summary>
        public void Poll()
        {
            PollNetwork();

            info = new TelemetryInfo(newInfo);
        }

        /// <summary>
        /// Closes whichever sockets were created. The fields keep their references, so only a new
        /// StartUp makes PollNetwork usable again.
        /// </summary>
        public void ShutDown()
        {
            if (udpClient != null)
                udpClient.Close();
            if (udpClientOG != null)
                udpClientOG.Close();
            isInitialized = false;
        }

        #endregion
    }
}
