/*
 * Receives fixed-layout binary car packets over UDP and maps them into TelemetryInfo for the
 * platform. StartUp binds a non-blocking UdpClient on Options.ListenPort. Each Poll writes a
 * status line to Options, calls PollNetwork to read at most one datagram into newInfo, and then
 * rebuilds info from newInfo. A settings change runs ShutDown and then StartUp to rebind the
 * socket. Two stopwatches, one timing packet arrival and one timing changes in the packet's Time
 * field, decide when data is reset and when IsOnTrack drops.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using PlatformCommon;


namespace DSPACE
{
    /// <summary>
    /// Pairs an endpoint with a client; both start null.
    /// </summary>
    public class UdpState
    {
        public IPEndPoint e = null;
        public UdpClient u = null;
    }

    class Telemetry
    {
        /// <summary>
        /// One double property per channel, except Gear, which is an int; the names echo
        /// RTCarInfo's fields, though in a different order.
        /// </summary>
        public class WebSocketMessage
        {
            public double PosX { get; set; }
            public double PosY { get; set; }
            public double PosZ { get; set; }
            public double AngRoll { get; set; }
            public double AngPitch { get; set; }
            public double AngYaw { get; set; }
            public double VelPitch { get; set; }
            public double VelRoll { get; set; }
            public double VelYaw { get; set; }
            public double AccX { get; set; }
            public double AccY { get; set; }
            public double AccZ { get; set; }
            public double VelX { get; set; }
            public double VelY { get; set; }
            public double VelZ { get; set; }
            public double WheelSpeedFL { get; set; }
            public double WheelSpeedFR { get; set; }
            public double WheelSpeedRL { get; set; }
            public double WheelSpeedRR { get; set; }
            public double SuspensionFL { get; set; }
            public double SuspensionFR { get; set; }
            public double SuspensionRL { get; set; }
            public double SuspensionRR { get; set; }
            public double Speed { get; set; }
            public double RPM { get; set; }
            public double Steering { get; set; }
            public double Throttle { get; set; }
            public double Brake { get; set; }
            public double Clutch { get; set; }
            public int Gear { get; set; }
        }
        /// <summary>
        /// Wire layout of one packet: 31 packed floats, 124 bytes, read in declaration order, so
        /// reordering or retyping a field shifts every later value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RTCarInfo
        {
            public float Ang_Roll;
            public float Ang_Pitch;
            public float Ang_Yaw;
            public float AngVel_Roll;
            public float AngVel_Pitch;
            public float AngVel_Yaw;
            public float Pos_X;
            public float Pos_Y;
            public float Pos_Z;
            public float Acc_X;
            public float Acc_Y;
            public float Acc_Z;
            public float Vel_X;
            public float Vel_Y;
            public float Vel_Z;
            public float WheelSpeed_FL;
            public float WheelSpeed_FR;
            public float WheelSpeed_RL;
            public float WheelSpeed_RR;
            public float Suspension_FL;
            public float Suspension_FR;
            public float Suspension_RL;
            public float Suspension_RR;
            public float Speed;
            public float RPM;
            public float Steer;
            public float Throttle;
            public float Brake;
            public float Clutch;
            public float Gear;
            public float Time;
        }


        /// <summary>
        /// Set true only after the socket binds; cleared by a failed StartUp, by ShutDown and by
        /// any exception in PollNetwork.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// PollNetwork writes newInfo; info is rebuilt from newInfo once per Poll.
        /// </summary>
        private TelemetryInfo info, newInfo;
        /// <summary>
        /// packetWatch times the gap since the last accepted datagram; timeoutWatch times the gap
        /// since carInfo.Time last changed.
        /// </summary>
        private Stopwatch packetWatch, timeoutWatch;
        public Options Options;
        private RTCarInfo carInfo;
        public UdpClient udpClient;
        public IPEndPoint endPoint;

        private List<TelemetryInfo> lastInfos = new List<TelemetryInfo>();
        /// <summary>
        /// Previous packet's Pos_Z and Time, used to estimate vertical velocity by finite
        /// difference; both start at zero, so the first packet is differenced against zero.
        /// </summary>
        private float prevZPos = 0.0f;
        private float prevTime = 0.0f;
        private bool _running = true;
        private Thread listenerThread;


        /// <summary>
        /// Nothing in this class changes it, so VelocityZ always comes from the position estimate,
        /// not from Vel_Z.
        /// </summary>
        private bool estimateZVel = true;
        /// <summary>
        /// Last Time value seen, compared with each packet to detect a running simulation.
        /// </summary>
        private float lastTime = 0.0f;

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


        /// <summary>
        /// Both stopwatches start here, so elapsed times count from construction until the first
        /// packet restarts them.
        /// </summary>
        public Telemetry(String key)
        {
            isInitialized = false;

            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);

            Options = new Options();
            Options.SettingsChanged += Options_SettingsChanged;


            packetWatch = new Stopwatch();
            packetWatch.Start();

            timeoutWatch = new Stopwatch();
            timeoutWatch.Start();



        }

        /// <summary>
        /// Rebinds so a new ListenPort takes effect; ShutDown comes first because binding the same
        /// port while the old client is still open would fail.
        /// </summary>
        private void Options_SettingsChanged()
        {
            ShutDown();
            StartUp();
        }

        /// <summary>
        /// Listens on every local interface. Non-blocking mode is safe because PollNetwork calls
        /// Receive only when Available reports queued data.
        /// </summary>
        public void StartUp()
        {

            try
            {
                endPoint = new IPEndPoint(IPAddress.Any, Options.ListenPort);
                udpClient = new UdpClient(endPoint);
                udpClient.Client.Blocking = false;
                udpClient.Client.ReceiveBufferSize = 1;
                isInitialized = true;
            }
            catch (Exception e)
            {
                // Failures are swallowed: the partly built client is closed and callers learn of
                // the failure only through IsInitialized.
                if (udpClient != null)
                {
                    udpClient.Close();
                }

                isInitialized = false;



            }

        }
        public void PollNetwork()
        {

            int receiveSize = 0;
            try
            {
                if (udpClient.Available > 0)
                {
                    // 124 bytes, the minimum accepted datagram size.
                    receiveSize = Marshal.SizeOf(carInfo);

                    IntPtr pnt;

                    //Get UDP Data
                    byte[] udp_read = udpClient.Receive(ref endPoint);
                    // Short datagrams are dropped without touching newInfo; longer ones are
                    // accepted and the bytes past the struct are ignored.
                    if (udp_read == null || udp_read.Length < receiveSize)
                    {
                        return;
                    }
                    // PtrToStructure needs unmanaged memory, so the bytes are copied to an HGlobal
                    // block that is freed straight after.
                    pnt = Marshal.AllocHGlobal(udp_read.Length);
                    Marshal.Copy(udp_read, 0, pnt, udp_read.Length);

                    // Deserialize packet into RTCarInfo
                    carInfo = (RTCarInfo)Marshal.PtrToStructure(pnt, typeof(RTCarInfo));
                    Marshal.FreeHGlobal(pnt);
                    
                    // Pitch is negated; yaw goes through SubtractDegree with 180 before DegToRad.
                    newInfo.Pitch = -TelemetryUtilities.DegToRad(carInfo.Ang_Pitch);
                    newInfo.Roll = TelemetryUtilities.DegToRad(carInfo.Ang_Roll);
                    newInfo.Yaw = TelemetryUtilities.DegToRad(TelemetryUtilities.SubtractDegree(180, carInfo.Ang_Yaw));

                    // Acc_Y feeds Lateral and Acc_X feeds Longitudinal.
                    newInfo.Lateral = TelemetryUtilities.MS2ToGee(carInfo.Acc_Y);
                    newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(carInfo.Acc_X);
                    newInfo.Vertical = TelemetryUtilities.MS2ToGee(carInfo.Acc_Z);

                    // Pitch rate feeds SpinX, roll rate SpinY, yaw rate SpinZ.
                    newInfo.SpinX = TelemetryUtilities.DegToRad(carInfo.AngVel_Pitch);
                    newInfo.SpinY = TelemetryUtilities.DegToRad(carInfo.AngVel_Roll);
                    newInfo.SpinZ = TelemetryUtilities.DegToRad(carInfo.AngVel_Yaw);

                    // X and Y velocity are sign-flipped.
                    newInfo.VelocityX = -TelemetryUtilities.KMHToMS2(carInfo.Vel_X);
                    newInfo.VelocityY = -TelemetryUtilities.KMHToMS2(carInfo.Vel_Y);

                    // Example: Time 2.00 to 2.05 and Pos_Z 1.00 to 1.10 give 0.10 / 0.05 = 2.0.
                    // When Time repeats or goes back, VelocityZ keeps its last value, but prevZPos
                    // still advances.
                    if (estimateZVel)
                    {
                        // Velocity
                        float deltaTime = carInfo.Time - prevTime;
                        prevTime = carInfo.Time;

                        float deltaPosZ = carInfo.Pos_Z - prevZPos;
                        prevZPos = carInfo.Pos_Z;

                        if (deltaTime > 0)
                        {
                            newInfo.VelocityZ = deltaPosZ / deltaTime;

                        }
                    }
                    else
                    {
                        newInfo.VelocityZ = -TelemetryUtilities.KMHToMS2(carInfo.Vel_Z);
                    }


                    newInfo.PositionX = carInfo.Pos_X;
                    newInfo.PositionY = carInfo.Pos_Y;
                    newInfo.PositionZ = carInfo.Pos_Z;



                    // A scale of 1 leaves suspension values unchanged; change it to rescale all
                    // four corners together.
                    double Units = 1;

                    newInfo.SuspensionFL = carInfo.Suspension_FL * Units;
                    newInfo.SuspensionFR = carInfo.Suspension_FR * Units;
                    newInfo.SuspensionRL = carInfo.Suspension_RL * Units;
                    newInfo.SuspensionRR = carInfo.Suspension_RR * Units;

                    newInfo.WheelSpeedFL = carInfo.WheelSpeed_FL;
                    newInfo.WheelSpeedFR = carInfo.WheelSpeed_FR;
                    newInfo.WheelSpeedRL = carInfo.WheelSpeed_RL;
                    newInfo.WheelSpeedRR = carInfo.WheelSpeed_RR;

                    // Speed comes from the packet's own Speed field, not from the velocity
                    // magnitude computed below.
                    newInfo.Speed = TelemetryUtilities.KMHToMS2(carInfo.Speed);

                    // Calculate slip


                    double speedMs = Math.Sqrt(newInfo.VelocityX * newInfo.VelocityX +
                                newInfo.VelocityY * newInfo.VelocityY +
                                newInfo.VelocityZ * newInfo.VelocityZ);
                    double normalizedVelocityX = newInfo.VelocityX / speedMs;
                    double normalizedVelocityY = newInfo.VelocityY / speedMs;
                    double normalizedVelocityZ = newInfo.VelocityZ / speedMs;
                    // Ramps slip in linearly: 0 at rest, 0.5 at 5, full from 10 up.
                    double speedCutoffScale = Math.Min(1.0, speedMs * 0.1);

                    // Angle between the heading (negated Yaw) and the travel direction; scaling
                    // the components to unit length does not change Atan2's result.
                    double carAngle = TelemetryUtilities.SubractRadian(-newInfo.Yaw,
                        Math.Atan2(normalizedVelocityX, normalizedVelocityY));

                    // Slip is kept only above speed 1 and within ±90°, so reversing and
                    // near-stationary cases give 0; at zero speed the normalized components are
                    // not finite, but the speed test sends that case to 0. Example: speed 4, angle
                    // 0.2 rad gives 0.2 × 0.4 = 0.08.
                    if (speedMs > 1.0 && Math.Abs(carAngle) < Math.PI / 2.0)
                    {
                        newInfo.SlipAngle = carAngle * speedCutoffScale;
                    }
                    else
                    {
                        newInfo.SlipAngle = 0;
                    }

                    // Scaled by 0.01, so 75 becomes 0.75; Clutch and Gear are not mapped.
                    newInfo.Throttle = carInfo.Throttle * 0.01;
                    newInfo.Brake = carInfo.Brake * 0.01;

                    // Example: Steer 90 gives -0.25.
                    newInfo.Steering = -carInfo.Steer * (1.0 / 360.0);

                    // Seconds to milliseconds: 12.345 becomes 12345.
                    newInfo.PacketTime = (long)(carInfo.Time * 1000.0);

                    // A changed Time marks the car on track; a repeated Time clears IsOnTrack only
                    // after 500 ms without change, checked only when a packet arrives.
                    if (lastTime != carInfo.Time)
                    {
                        newInfo.IsOnTrack = true;
                        timeoutWatch.Restart();
                        lastTime = carInfo.Time;
                    }
                    else
                    {
                        if (timeoutWatch.ElapsedMilliseconds > 500)
                        {
                            newInfo.IsOnTrack = false;
                        }

                    }

                    // Restarted for every accepted packet, even one whose Time did not change.
                    packetWatch.Restart();
                }
                else
                {
                    // Reset Data
                    if (packetWatch.Elapsed > TimeSpan.FromSeconds(1))
                    {
                        // After a second with no data the values are cleared; packetWatch is not
                        // restarted here, so this repeats on every poll while the link stays
                        // silent.
                        newInfo.Reset();
                        newInfo.IsOnTrack = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Any read or parse error clears the data and marks the module uninitialized; the
                // socket is not reopened here.
                newInfo.Reset();
                newInfo.IsOnTrack = false;
                isInitialized = false;
            }
        }

        /// <summary>
        /// The status text reflects packetWatch before this call's read, so it lags one poll behind
        /// the data.
        /// </summary>
        public void Poll()
        {

            if (packetWatch.ElapsedMilliseconds > 1000)
            {
                if (Options != null)
                {
                    Options.UpdateData("Connection: Waiting...");
                }
            }
            else
            {
                if (Options != null)
                {
                    Options.UpdateData($"Connection: Receiving...{Environment.NewLine}IsOnTrack: {newInfo.IsOnTrack}");
                }
            }

            PollNetwork();
            // info changes only here, once per Poll, as a new TelemetryInfo built from newInfo.
            info = new TelemetryInfo(newInfo);
        }

        /// <summary>
        /// Stops the listener thread if it is running, closes the socket and clears isInitialized;
        /// the udpClient reference stays until StartUp replaces it.
        /// </summary>
        public void ShutDown()
        {
            if (listenerThread != null && listenerThread.IsAlive)
            {
                _running = false;
                listenerThread.Join();
            }

            if (udpClient != null)
            {
                udpClient.Close();
            }
            

            isInitialized = false;
        }
    }
}
