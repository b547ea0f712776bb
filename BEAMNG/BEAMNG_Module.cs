/*
 * Listens for BeamNG vehicle telemetry on UDP port 32002 and turns each datagram into
 * TelemetryInfo values. Module implements IModule and passes Init, Poll and Close to a single
 * Telemetry instance. StartUp must open the socket before Poll has anything to read. Each Poll
 * reads at most one queued datagram without blocking, unmarshals it into RTCarInfo, maps its
 * fields into newInfo, then builds info from newInfo. If no packet has arrived for over a second,
 * newInfo is reset and marked off track; an exception also clears the initialized flag.
 */
using PlatformCommon;
using PlatformCommon.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BEAMNG
{
    public class UdpState
    {
        public System.Net.IPEndPoint e;
        public System.Net.Sockets.UdpClient u;
    }

    class Telemetry
    {
        #region Dash Lights Flags
        /// <summary>
        /// Each light is its own bit, so several lights can be set in one value and tested
        /// separately with HasFlag.
        /// </summary>
        [Flags]
        public enum Dash : uint
        {
            DL_SHIFT = 1, DL_FULLBEAM = 2, DL_HANDBRAKE = 4, DL_PITSPEED = 8, DL_TC = 16, DL_SIGNAL_L = 32, DL_SIGNAL_R = 64, DL_SIGNAL_ANY = 128, DL_OILWARN = 256, DL_BATTERY = 512, DL_ABS = 1024, DL_SPARE = 2048, DL_NUM = 4096
        }

        #endregion

        #region RTCarInfo

        /// <summary>
        /// Fields are unmarshaled in declaration order from the raw datagram bytes, so the order
        /// and sizes here must match the packet layout byte for byte; Marshal.SizeOf of this struct
        /// sets the minimum buffer size in PollNetwork.
        /// </summary>
        public struct RTCarInfo
        {
            #region Telemetry Items

            public int time;
            public float spn_x;
            public float spn_y;
            public float spn_z;
            public float rot_x;
            public float rot_y;
            public float rot_z;
            public float acc_x;
            public float acc_y;
            public float acc_z;
            public float spd_x;
            public float spd_y;
            public float spd_z;
            public float pos_x;
            public float pos_y;
            public float pos_z;
            public float suspension_fl;
            public float suspension_fr;
            public float suspension_rl;
            public float suspension_rr;
            public float wheelspeed_fl;
            public float wheelspeed_fr;
            public float wheelspeed_rl;
            public float wheelspeed_rr;

            #endregion

            #region Dashboard
            /// <summary>
            /// Unmarshaled as exactly 4 inline bytes; changing SizeConst shifts the offset of every
            /// field after it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Car;
            public short Flags;
            public byte Gear;
            public byte PLID;

            public float Speed;
            public float RPM;
            public float Turbo;
            public float EngTemp;
            public float Fuel;
            public float OilPressure;
            public float OilTemp;
            /// <summary>
            /// ABS is reported only when DL_ABS is set in both DashLights and ShowLights.
            /// </summary>
            public Dash DashLights;
            public Dash ShowLights;


            public float Throttle;
            public float Brake;
            public float Clutch;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Display1;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Display2;

            #endregion
        }
        #endregion

        #region Member Variables

        bool isInitialized;

        /// <summary>
        /// info is the snapshot rebuilt on each Poll; newInfo is the working copy that PollNetwork
        /// writes into.
        /// </summary>
        TelemetryInfo info;
        TelemetryInfo newInfo;

        /// <summary>
        /// Restarted on every parsed packet and started in the constructor, so the one-second
        /// timeout also applies before the first packet arrives.
        /// </summary>
        Stopwatch timeoutWatch;

        private List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();
        public Options Options;
        private RTCarInfo carInfo;

        public System.Net.Sockets.UdpClient udpClient;
        public System.Net.IPEndPoint endPoint;

        #endregion

        #region Properties

        public bool IsInitialized { get { return isInitialized; } }
        public TelemetryInfo Info { get { return info; } }
        public TelemetryInfo NewInfo { get { return newInfo; } }

        int lastDelta = 0;

        #endregion

        #region Startup / Shutdown

        public Telemetry(string key)
        {
            isInitialized = false;

            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);

            timeoutWatch = new Stopwatch();
            timeoutWatch.Start();
        }

        // Try to open the UDP listener
        public void StartUp()
        {
            try
            {
                // Binds to port 32002 on all interfaces; if the port is already taken, the
                // UdpClient constructor throws and the catch leaves the module uninitialized.
                endPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 32002);
                udpClient = new System.Net.Sockets.UdpClient(endPoint);
                // Non-blocking mode, together with the Available check in PollNetwork, keeps Poll
                // from waiting for a datagram.
                udpClient.Client.Blocking = false;
                udpClient.Client.ReceiveBufferSize = 1;
                isInitialized = true;
            }
            catch (Exception)
            {
                // udpClient is still null here if its constructor was the call that threw.
                if (udpClient != null)
                    udpClient.Close();
                isInitialized = false;
            }
        }

        #endregion

        #region Polling


        // Update vehicle telemetry
        public void PollNetwork()
        {
            int packetSize = 0;

            try
            {
                // If StartUp never ran, udpClient is null, and the resulting exception lands in
                // the catch below, which resets the data.
                if (udpClient.Available > 0)
                {
                    packetSize = Marshal.SizeOf(carInfo);

                    IntPtr pointer;
                    var receiveBytes = udpClient.Receive(ref endPoint);
                    // The buffer is at least the struct size, so a short datagram is zero-padded
                    // and its missing trailing fields read as 0, while any bytes beyond the struct
                    // are ignored.
                    var packetBuffer = new Byte[Math.Max(packetSize, receiveBytes.Length)];
                    Buffer.BlockCopy(receiveBytes, 0, packetBuffer, 0, receiveBytes.Length);
                    // PtrToStructure reads from unmanaged memory, so the bytes are copied there
                    // first; the finally frees the block even if unmarshaling throws.
                    pointer = Marshal.AllocHGlobal(packetBuffer.Length);
                    try
                    {
                        Marshal.Copy(packetBuffer, 0, pointer, packetBuffer.Length);
                        carInfo = (RTCarInfo)Marshal.PtrToStructure(pointer, typeof(RTCarInfo));
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(pointer);
                    }

                    #region Rotation

                    // Game axes are remapped: rot_y becomes pitch, rot_z roll and rot_x yaw.
                    newInfo.Pitch = carInfo.rot_y;
                    newInfo.Roll = carInfo.rot_z;
                    newInfo.Yaw = carInfo.rot_x;

                    #endregion

                    #region Acceleration

                    // Multiplying by the reciprocal expresses acceleration in multiples of
                    // gravity; if Gravity were 9.81, an acc_x of 19.62 would give a Lateral of 2.
                    // Longitudinal is negated to flip the forward sign.
                    double G = 1 / TelemetryUtilities.Gravity;

                    newInfo.Lateral = carInfo.acc_x * G;
                    newInfo.Longitudinal = -carInfo.acc_y * G;
                    newInfo.Vertical = carInfo.acc_z * G;

                    #endregion

                    #region Rotational speed

                    newInfo.SpinX = carInfo.spn_x;
                    newInfo.SpinY = carInfo.spn_y;
                    newInfo.SpinZ = carInfo.spn_z;

                    #endregion

                    #region Speed

                    newInfo.VelocityX = carInfo.spd_x;
                    newInfo.VelocityY = carInfo.spd_y;
                    newInfo.VelocityZ = carInfo.spd_z;

                    #endregion

                    #region Position

                    newInfo.PositionX = carInfo.pos_x;
                    newInfo.PositionY = carInfo.pos_y;
                    newInfo.PositionZ = carInfo.pos_z;

                    #endregion

                    #region Wheels

                    // suspension rate
                    double suspensionScale = 1;
                    // With a scale of 1 the values pass through unchanged; changing it scales all
                    // four corners alike.
                    newInfo.SuspensionFL = carInfo.suspension_fl * suspensionScale;
                    newInfo.SuspensionFR = carInfo.suspension_fr * suspensionScale;
                    newInfo.SuspensionRL = carInfo.suspension_rl * suspensionScale;
                    newInfo.SuspensionRR = carInfo.suspension_rr * suspensionScale;

                    // wheel speed rate
                    newInfo.WheelSpeedFL = carInfo.wheelspeed_fl;
                    newInfo.WheelSpeedFR = carInfo.wheelspeed_fr;
                    newInfo.WheelSpeedRL = carInfo.wheelspeed_rl;
                    newInfo.WheelSpeedRR = carInfo.wheelspeed_rr;

                    #endregion

                    #region Slip Angle

                    // At zero speed the divisions give 0/0 = NaN, but the speed > 1 test below
                    // then fails, so SlipAngle falls back to 0.
                    var speed = Math.Sqrt(newInfo.VelocityX * newInfo.VelocityX + newInfo.VelocityY * newInfo.VelocityY + newInfo.VelocityZ * newInfo.VelocityZ);
                    var normVelocityX = newInfo.VelocityX / speed;
                    var normVelocityY = newInfo.VelocityY / speed;
                    var normVelocityZ = newInfo.VelocityZ / speed;

                    // Ramps the slip angle in over low speeds: speed 5 gives 0.5, and any speed of
                    // 10 or more gives 1.
                    var factor = Math.Min(1.0f, speed * 0.1);
                    // Compares the negated yaw with the heading of the velocity vector, both in
                    // radians, to get the angle between where the car points and where it moves.
                    double slipAngle = TelemetryUtilities.SubractRadian(-newInfo.Yaw, Math.Atan2(-normVelocityX, -normVelocityY));

                    // Kept only above speed 1 and under 90 degrees; for example, speed 5 with a
                    // raw angle of 0.4 gives 0.4 × 0.5 = 0.2.
                    if (speed > 1.0f && Math.Abs(slipAngle) < Math.PI / 2)
                    {
                        newInfo.SlipAngle = slipAngle * factor;
                    }
                    else
                    {
                        newInfo.SlipAngle = 0.0;
                    }

                    #endregion

                    #region Other

                    // Any successfully parsed packet counts as the car being on track.
                    newInfo.IsOnTrack = true;
                    newInfo.PacketTime = carInfo.time;
                    newInfo.Speed = carInfo.Speed;
                    newInfo.Throttle = carInfo.Throttle;
                    newInfo.Brake = carInfo.Brake;
                    newInfo.Clutch = carInfo.Clutch;
                    newInfo.Gear = carInfo.Gear;
                    newInfo.RPM = carInfo.RPM;

                    if (carInfo.DashLights.HasFlag(Dash.DL_ABS) && carInfo.ShowLights.HasFlag(Dash.DL_ABS))
                    {
                        newInfo.ABS = 1;
                    }
                    else
                    {
                        newInfo.ABS = 0;
                    }

                    // Restarting here means the timeout branch fires only after a full second with
                    // no datagram.
                    timeoutWatch.Restart();

                    #endregion
                }
                else if (timeoutWatch.Elapsed > TimeSpan.FromSeconds(1))
                {
                    newInfo.Reset();
                    newInfo.IsOnTrack = false;
                }
            }
            catch (Exception)
            {
                // Any failure while reading or parsing clears the data and sets IsInitialized to
                // false.
                newInfo.Reset();
                newInfo.IsOnTrack = false;
                isInitialized = false;
            }
        }

        public void Poll()
        {
            // Poll from network
            PollNetwork();

            // Poll runs PollNetwork first, so info reflects the packet just parsed or the reset
            // just applied.
            info = new TelemetryInfo(newInfo);
        }

        public void ShutDown()
        {
            // udpClient is null if StartUp was never called.
            if (udpClient != null)
                udpClient.Close();

            isInitialized = false;
        }

        #endregion
    }

    class Module : IModule
    {
        private Telemetry telemetry;

        /// <summary>
        /// Also passed to the Telemetry constructor, which uses it to build both TelemetryInfo
        /// objects.
        /// </summary>
        public string Key { get => "BEAMNG"; }

        public string Name { get => "BeamNG"; }

        public string Description { get => "==Supported Games==\r\n\r\nBeamNG.drive \r\n\r\n==Instructions==\r\n\r\nRequires supplied script files from 'BeamNG_Plugin' folder\r\n\r\n=Automatic Method=\r\n\r\nUse Install BeamNG Plugin button below\r\n\r\n=Manual Method=\r\n\r\nInstall supplied script files (outsimfd.lua, auto\\outsimfd.lua) into '[gamepath]\\lua\\vehicle\\extensions' folder\r\n\r\n"; }

        public string[] ProcessName { get => null; }

        /// <summary>
        /// ProcessName and WindowTitle return null, so the window class is the only identifier this
        /// module supplies.
        /// </summary>
        public string[] WindowClass { get => new string[] { "GameEngineMainWindow" }; }

        public string[] WindowTitle { get => null; }

        public TelemetryInfo Info { get => telemetry.Info; }

        public TelemetryInfo NewInfo { get => telemetry.NewInfo; }

        public bool IsInitialized { get => telemetry.IsInitialized; }

        public Module()
        {
            telemetry = new Telemetry(Key);
        }

        /// <summary>
        /// The window handle is not used; Init only opens the UDP listener.
        /// </summary>
        public void Init(IntPtr m_hWnd)
        {
            telemetry.StartUp();
        }

        public void Close()
        {
            telemetry.ShutDown();
        }

        public void Poll()
        {
            telemetry.Poll();
        }

        public object GetObject(string strObject)
        {
            // Each "OPTIONS" request creates a new Options and replaces the one held by telemetry;
            // any other string returns null.
            if (strObject == "OPTIONS")
            {
                telemetry.Options = new Options();
                return telemetry.Options;
            }

            return null;
        }
    }
}
