/*
 * Turns UDP telemetry datagrams from racing games into one common TelemetryInfo record, and passes
 * every accepted datagram on unchanged to a list of forward addresses. The constructor only
 * prepares state; StartUp binds a loopback listener and builds the forward list, ShutDown closes
 * both sockets, and a settings change runs the two in that order. Each Poll calls PollData, which
 * refreshes the game label from the running process, reads at most one datagram, and picks a
 * decoder by the datagram's length or its leading format year before writing into the working
 * record newInfo. Poll publishes a copy as Info whenever PollData returns true. The WRC and legacy
 * decoders share the stored angles and game clock used for spin rates, so a packet of either kind
 * is differenced against the last one of both.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using PlatformCommon.ProcessMemory;
using PlatformCommon.Interface;
using System.Net.Sockets;
using System.Net;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;

using PlatformCommon;

/*
  This module supports the Obdato games F1 2013, F1 2014, GRiD, DiRT3, DiRT Rally 1, DiRT 4, DiRT 5, F1 2015, F1 2016, F1 2017, F1 2018, F1 2019, F1 2020 and WRC
 */
namespace Obdato
{
    /// <summary>
    /// Holds one listening socket, one sending socket, the last decoded struct of each packet kind
    /// and two TelemetryInfo records: newInfo is changed field by field as packets arrive, and info
    /// is the snapshot that Poll hands out.
    /// </summary>
    public class Telemetry
    {
        /// <summary>
        /// Only a label: CheckGameVariant maps the process file name to one of these and writes its
        /// name into newInfo.Variant; None is the starting value before any known process has been
        /// seen.
        /// </summary>
        public enum GameVariant
        {
            None,
            GRID,       // GRid 1 & 2, AutoSport
            DIRT,       // DiRT 2, DiRT 3, DiRT Rally 1, DiRT Rally 2, WRC (not F1 2020)
            F1,          // F1 2013, F1 2014, F1 2015, F1 2016, F1 2017, F1 2018, F1 2019, F1 2020
        }
        object lockObj = new object();
        /// <summary>
        /// Set once the dirt3_game search has run for the current process, whether or not the
        /// pattern was found, and cleared by CheckGameVariant whenever no process is running.
        /// </summary>
        bool gamePatched;

        /// <summary>
        /// F1 suspension values are multiplied by this and then shifted by the offset below.
        /// </summary>
        const double suspensionScaleF1 = 0.005;
        /// <summary>
        /// Applied after the scale in every F1 branch from format 2018 on; a raw position of 0
        /// comes out as -0.18, and a raw 36 comes out as 0.
        /// </summary>
        const double suspensionOffsetF1 = -0.18;

        /// <summary>
        /// Becomes true only after every forward address parsed and both sockets were created;
        /// PollData itself tests udpClient for null rather than this flag.
        /// </summary>
        bool isInitialized;

        /// <summary>
        /// Supplies the WindowClass list that CheckGameVariant walks while no game process is
        /// running.
        /// </summary>
        IModule module;
        /// <summary>
        /// The snapshot returned by Info; Poll replaces the reference rather than changing the
        /// object, so a caller holding an earlier Info keeps its values.
        /// </summary>
        TelemetryInfo info;
        /// <summary>
        /// The working record every decoder writes into; a packet sets only its own fields, so
        /// values from other packet kinds stay until overwritten or until the idle branch calls
        /// Reset after a second without packets.
        /// </summary>
        TelemetryInfo newInfo;

        /// <summary>
        /// The SettingsChanged handler is attached only to the instance created in the constructor,
        /// so assigning a different Options object here would leave its changes without effect on
        /// the sockets.
        /// </summary>
        public Options Options;

        public bool IsInitialized
        {
            get
            {
                return this.isInitialized;
            }
        }

        /// <summary>
        /// Each read may return a different object after a publishing Poll, so callers that need
        /// consistent fields should read them from one fetched reference.
        /// </summary>
        public TelemetryInfo Info
        {
            get
            {
                return this.info;
            }
        }
        /// <summary>
        /// Returns the working object itself, not a copy, so its fields can change under the caller
        /// during the next PollData.
        /// </summary>
        public TelemetryInfo NewInfo
        {
            get
            {
                return this.newInfo;
            }
        }



        /// <summary>
        /// The names come back in declaration order: None, GRID, DIRT, F1.
        /// </summary>
        public string[] Variants
        {
            get
            {
                return Enum.GetNames(typeof(GameVariant));
            }
        }

        /// <summary>
        /// Angles from the last WRC or legacy packet, in radians, which the next such packet
        /// subtracts from its own to get a spin rate.
        /// </summary>
        double pitch;
        double roll;
        double yaw;
        /// <summary>
        /// Vertical velocity from the last legacy packet, kept so the next legacy packet can derive
        /// vertical g by differencing.
        /// </summary>
        double velocityZ;

        /// <summary>
        /// Started in the constructor and restarted on each accepted packet, so its elapsed time is
        /// the silence since the last one, which PollData compares with one second.
        /// </summary>
        Stopwatch watch;

        Thread netThread;
        bool netRunning;
        /// <summary>
        /// Bound to listenEndPoint by StartUp and set to null by ShutDown; a null value makes
        /// PollData return false without touching the record.
        /// </summary>
        UdpClient udpClient;
        /// <summary>
        /// Not bound to a port; it is used only to send the forwarded copies.
        /// </summary>
        UdpClient udpForward;
        /// <summary>
        /// Loopback address plus Options.ListenPort; it also seeds the receive endpoint and is
        /// compared against each forward endpoint so a packet is not sent back to this listener.
        /// </summary>
        IPEndPoint listenEndPoint;

        /// <summary>
        /// Holds the sender of the most recent datagram after each Receive fills it.
        /// </summary>
        IPEndPoint remoteEndPoint;
        /// <summary>
        /// Rebuilt from Options.ForwardAddresses on every StartUp; an empty list means packets are
        /// decoded but not passed on.
        /// </summary>
        List<IPEndPoint> forwardEndPoints;


        /// <summary>
        /// Each struct holds the last packet of its kind, so fields not in the current packet keep
        /// earlier values.
        /// </summary>
        LegacyCarInfo legacyCarInfo;
        /// <summary>
        /// Its marshalled size doubles as the signature of WRC packets: PollData compares each
        /// datagram's length with Marshal.SizeOf of this field, which works even before the first
        /// packet since the struct has a fixed size.
        /// </summary>
        WRCCarMotionData2023 wrcCarInfo;

        /// <summary>
        /// Header, motion and player car telemetry structs for format 2018; the 2019 to 2022 groups
        /// below follow the same pattern with their own layouts.
        /// </summary>
        PacketHeader2018 packetHeader2018;
        PacketMotionData2018 packetMotionData2018;
        CarTelemetryData2018 carTelemetryData2018;
        PacketCarStatusData2018 packetCarStatusData2018;

        PacketHeader2019 packetHeader2019;
        PacketMotionData2019 packetMotionData2019;
        CarTelemetryData2019 carTelemetryData2019;
        PacketCarStatusData2019 packetCarStatusData2019;


        PacketHeader2020 packetHeader2020;
        PacketMotionData2020 packetMotionData2020;
        CarTelemetryData2020 carTelemetryData2020;
        PacketCarStatusData2020 packetCarStatusData2020;

        PacketHeader2021 packetHeader2021;
        PacketMotionData2021 packetMotionData2021;
        CarTelemetryData2021 carTelemetryData2021;
        PacketCarStatusData2021 packetCarStatusData2021;

        PacketHeader2022 packetHeader2022;
        PacketMotionData2022 packetMotionData2022;
        CarTelemetryData2022 carTelemetryData2022;
        PacketCarStatusData2022 packetCarStatusData2022;

        /// <summary>
        /// From format 2023 on each year adds an extended motion struct, because spins, suspension
        /// and wheel speeds arrive in a packet separate from the per-car motion data.
        /// </summary>
        PacketHeader2023 packetHeader2023;
        PacketMotionData2023 packetMotionData2023;
        CarTelemetryData2023 carTelemetryData2023;
        PacketCarStatusData2023 packetCarStatusData2023;
        PacketMotionExData2023 packetMotionDataEx2023;

        PacketHeader2024 packetHeader2024;
        PacketMotionData2024 packetMotionData2024;
        CarTelemetryData2024 carTelemetryData2024;
        PacketCarStatusData2024 packetCarStatusData2024;
        PacketMotionExData2024 packetMotionDataEx2024;

        PacketHeader2025 packetHeader2025;
        PacketMotionData2025 packetMotionData2025;
        CarTelemetryData2025 carTelemetryData2025;
        PacketCarStatusData2025 packetCarStatusData2025;
        PacketMotionExData2025 packetMotionDataEx2025;


        /// <summary>
        /// Starts as None and changes only when the running process name matches a case; it is not
        /// reset when the game exits, so the label keeps the last recognized variant.
        /// </summary>
        GameVariant curVariant;


        /// <summary>
        /// Game time of the last WRC or legacy packet, shared by both so spin rates can be
        /// differenced.
        /// </summary>
        float lastPacketTime;
        long lastTime;

        /// <summary>
        /// Only prepares the records, the timer and the options; no socket exists until StartUp is
        /// called, so PollData returns false before that. The same key is passed to both
        /// TelemetryInfo records.
        /// </summary>
        public Telemetry(IModule module, string key)
        {
            this.module = module;
            this.info = new TelemetryInfo(key);
            this.newInfo = new TelemetryInfo(key);

            this.watch = new Stopwatch();

            this.Options = new Options();
            // Subscribed before any socket exists, so a settings change made before the first
            // StartUp still opens the sockets through the handler.
            this.Options.SettingsChanged += Options_SettingsChanged;

            // Starting the watch here means the idle reset can fire one second after construction
            // if no packet has arrived yet.
            this.watch.Start();
        }

        /// <summary>
        /// Any settings change rebuilds both sockets and the forward list from the new options.
        /// </summary>
        private void Options_SettingsChanged()
        {
            // ShutDown must come first: it closes the socket holding the listen port, and binding
            // that port again while the old client is still open would throw and leave
            // IsInitialized false.
            this.ShutDown();
            this.StartUp();
        }

        /// <summary>
        /// A bad forward address or a busy port leaves IsInitialized false; forward addresses must
        /// be "address:port", and listening is only on the loopback address.
        /// </summary>
        public void StartUp()
        {
            try
            {
                // A new list each call, so addresses removed from Options do not linger from an
                // earlier start.
                this.forwardEndPoints = new List<IPEndPoint>();
                foreach (var s in this.Options.ForwardAddresses)
                {
                    var t = s.Split(':');
                    // IPAddress.Parse and int.Parse throw on text that is not an address or a
                    // number, which also ends in the catch and stops the remaining entries from
                    // being read.
                    this.forwardEndPoints.Add(new IPEndPoint(IPAddress.Parse(t[0]), int.Parse(t[1])));
                }
                // ListenPort is used as given; the IPEndPoint constructor throws for a port
                // outside 0 to 65535, which ends in the catch as well.
                this.listenEndPoint = new IPEndPoint(IPAddress.Loopback, this.Options.ListenPort);

                // Binding throws a SocketException when another socket already holds the port,
                // which is the busy-port case that leaves IsInitialized false.
                this.udpClient = new UdpClient(this.listenEndPoint);
                // A plain client without a local endpoint; the system picks its source port on the
                // first send.
                this.udpForward = new UdpClient();

                // Reached only when every forward entry parsed and both sockets were created.
                this.isInitialized = true;
            }
            catch (Exception)
            {
                // The exception is not rethrown, so callers learn of a failed start only through
                // IsInitialized.
                this.isInitialized = false;
            }
        }

        /// <summary>
        /// Closing both sockets makes PollData return false at once until StartUp runs again.
        /// </summary>
        public void ShutDown()
        {
            try

            {
                // Each socket is checked on its own, so ShutDown can run before StartUp, after a
                // failed StartUp, or twice in a row without error.
                if (this.udpClient != null)
                {
                    this.udpClient.Close();
                    // Nulling the field is what PollData tests, so reading stops on the next poll.
                    this.udpClient = null;
                }

                if (this.udpForward != null)
                {
                    this.udpForward.Close();
                    this.udpForward = null;
                }

                // Cleared together with the sockets so IsInitialized reports false until a later
                // StartUp succeeds.
                this.isInitialized = false;
            }
            catch (Exception)
            {

            }

        }


        /// <summary>
        /// Search key used only by the dirt3_game case of CheckGameVariant; its length fixes where
        /// the write begins.
        /// </summary>
        byte[] patchPattern = new byte[] 
        {
              0x5E, 0xc3, 0x8b, 0x88, 0x0c, 0x01, 0x00, 0x00, 0x51
        };



        /// <summary>
        /// Bytes written by the dirt3_game case; their count is passed as the write length.
        /// </summary>
        byte[] nopData = new byte[] 
        {
              0x90, 0x90, 0x90, 0x90, 0x90, 0x90, 0x90,  
        };


        /// <summary>
        /// The variant is only a label copied into the output; packet decoding in PollData is
        /// chosen by packet size and format, not by this value.
        /// </summary>
        public void CheckGameVariant()
        {
            // While the game process is running its file name picks the variant; otherwise the
            // code clears the patch flag and looks for a game window.
            if (ProcessMemory.IsRunning)
            {
                // A string switch compares exactly and is case-sensitive, so a name with other
                // capitals, or one not listed, leaves curVariant unchanged.
                switch (ProcessMemory.ProcessFileName)
                {
                    case "f1_2013":
                    case "f1_2014":
                    case "f1_2015":
                    case "f1_2016":
                    case "f1_2017":
                    case "f1_2018":
                    case "f1_2019":
                    case "f1_2020":
                    case "f1_2021":
                    case "f1_2020_dx12":
                    case "f1_2021_dx12":
                    case "f1_22":
                    case "f1_23":
                    case "f1_24":
                    case "f1_25":
                        // The DirectX 12 builds share the F1 label with the other F1 executables.
                        curVariant = GameVariant.F1;
                        break;

                    case "grid":
                    case "grid2_avx":
                    case "gridautosport_avx":
                    case "gridlegends":
                        curVariant = GameVariant.GRID;
                        break;

                    case "dirt4":
                    case "dirt5":
                    case "dirt":
                    case "dirtrally":
                    case "dirt2_game":
                    case "dirtrally2":
                    case "wrc":
                        curVariant = GameVariant.DIRT;
                        break;

                    // For this game a byte pattern is searched in the running process once;
                    // writing begins at the pattern's last byte, and the flag is set even when
                    // nothing was found so the scan is not repeated each poll.
                    case "dirt3_game":
                        // The label is set before the patch check, so it is right even when the
                        // patch step is skipped.
                        curVariant = GameVariant.DIRT;
                        // After the first attempt for this process, later polls only set the
                        // label.
                        if (gamePatched)
                            break;
                        // AOB scan for the instruction that writes the extra variables
                        long addr = ProcessMemory.FindKey(patchPattern, -1);
                        // A result of zero or less is taken as not found, and nothing is written.
                        if (addr > 0)
                        {
                            // With the nine-byte pattern the write starts at addr + 8 and covers
                            // addr + 8 through addr + 14, so six of the seven bytes lie past the
                            // end of the matched bytes.
                            ProcessMemory.SetBytes(addr + patchPattern.Length - 1, nopData, nopData.Length);
                        }
                        // Set after the attempt whether or not the search matched.
                        gamePatched = true;
                        break;
                }
            }
            else
            {
                // Clearing the flag once the process is gone lets the patch be applied again on
                // the next launch.
                gamePatched = false;
                // inefficient, but who cares
                for (int i = 0; i < module.WindowClass.Length; i++)
                {
                    // The loop stops at the first class for which Find returns true, so earlier
                    // entries in WindowClass take priority; if none does, the next call tries the
                    // whole list again.
                    if (ProcessMemory.Find(module.WindowClass[i], null))
                    {
                        break;
                    }
                }
            }
            // Written on every call, running or not, so the label reaches newInfo even when no
            // packet arrives; after an F1 process has been seen it reads "F1" until another match
            // changes it.
            this.newInfo.Variant = this.curVariant.ToString();
        }




        /// <summary>
        /// Handles at most one packet per call. Returns false when there is no socket, or when a
        /// WRC or legacy packet is not newer than the last, and true when data or an idle reset
        /// should be published.
        /// </summary>
        public bool PollData()
        {
            // Runs before the socket check, so the variant label and any dirt3_game patch are
            // handled even while no socket is open.
            CheckGameVariant();
            // Stays false for an F1 packet that is not a motion packet, so the values those
            // packets write wait in newInfo until the next motion packet or idle pass publishes
            // them.
            bool hasData = false;

            try
            {
                if (this.udpClient == null)
                    return false;


                // Check for network data
                if (this.udpClient.Available > 0)
                {
                    // The receive call overwrites this endpoint with the sender's address; it is
                    // seeded only to give the reference a value.
                    this.remoteEndPoint = this.listenEndPoint;
                    // Available > 0 means a datagram is queued, so Receive returns at once with
                    // one whole datagram instead of blocking; any further datagrams wait for later
                    // polls.
                    byte[] bytes = this.udpClient.Receive(ref this.remoteEndPoint);

                    // Packets whose length equals the WRC motion struct size are taken as WRC data
                    // before any format check, so an F1 packet of exactly that length would be
                    // read as WRC.
                    if (bytes.Length == Marshal.SizeOf(wrcCarInfo))
                    {
                        // The length already matches the struct, so it is filled from the whole
                        // datagram starting at byte 0.
                        wrcCarInfo = Utilities.ByteToStruct<WRCCarMotionData2023>(bytes, 0);

                        // Orientation rates are derived by finite differences, so the game clock
                        // is the time base; a repeated or older packet gives a zero or negative
                        // delta and is dropped before the divide.
                        float deltatime = wrcCarInfo.game_total_time - lastPacketTime;
                        // Stored before the check, so a rejected packet still becomes the new
                        // reference; times 5.0 then 4.0 give a delta of -1 and are rejected, and a
                        // following 4.05 then gives a delta of 0.05.
                        lastPacketTime = wrcCarInfo.game_total_time;
                        // Returning here also skips the forwarding loop, so a dropped packet is
                        // not passed on either.
                        if (deltatime <= 0)
                            return false;

                        // Rows are the car's left, forward and up axes in world space; the Euler
                        // sequence below depends on this row order.
                        ProcessMath.Matrix3x3f localToWorld = new ProcessMath.Matrix3x3f();
                        localToWorld.m11 = wrcCarInfo.vehicle_left_direction_x;
                        localToWorld.m12 = wrcCarInfo.vehicle_left_direction_y;
                        localToWorld.m13 = wrcCarInfo.vehicle_left_direction_z;
                        localToWorld.m21 = wrcCarInfo.vehicle_forward_direction_x;
                        localToWorld.m22 = wrcCarInfo.vehicle_forward_direction_y;
                        localToWorld.m23 = wrcCarInfo.vehicle_forward_direction_z;
                        localToWorld.m31 = wrcCarInfo.vehicle_up_direction_x;
                        localToWorld.m32 = wrcCarInfo.vehicle_up_direction_y;
                        localToWorld.m33 = wrcCarInfo.vehicle_up_direction_z;

                        ProcessMath.Vector3f euler = new ProcessMath.Vector3f();
                        // matrix2Euler fills euler through its ref parameter; the same matrix is
                        // used again below to move the acceleration into car axes.
                        ProcessMath.matrix2Euler(localToWorld, ref euler, ProcessMath.RotSeq.myYZX);

                        // The Euler components come back in the order of the rotation sequence, so
                        // Z is pitch, Y roll and X yaw here, not a direct axis match.
                        this.newInfo.Pitch = euler.Z;
                        this.newInfo.Roll = euler.Y;
                        this.newInfo.Yaw = euler.X;

                        // The previous angle is subtracted through the radian helper so a wrap
                        // across the angle range does not show up as a huge spin; the result is
                        // radians per second of game time.
                        this.newInfo.SpinX = TelemetryUtilities.SubractRadian(this.pitch, this.newInfo.Pitch) / deltatime;
                        this.newInfo.SpinY = TelemetryUtilities.SubractRadian(this.roll, this.newInfo.Roll) / deltatime;
                        this.newInfo.SpinZ = TelemetryUtilities.SubractRadian(this.yaw, this.newInfo.Yaw) / deltatime;

                        // The stored angles must be updated after the spin is computed, since the
                        // next packet's spin is measured against them.
                        this.pitch = this.newInfo.Pitch;
                        this.roll = this.newInfo.Roll;
                        this.yaw = this.newInfo.Yaw;

                        // Game Y and Z are swapped on the way into the output, as in every other
                        // branch, so the output uses its own up axis.
                        this.newInfo.PositionX = wrcCarInfo.vehicle_position_x;
                        this.newInfo.PositionY = wrcCarInfo.vehicle_position_z;
                        this.newInfo.PositionZ = wrcCarInfo.vehicle_position_y;


                        // The acceleration vector is assembled as (z, x, y) before the transform;
                        // the lateral, longitudinal and vertical picks below rely on this
                        // ordering.
                        ProcessMath.Vector3f acceleration = new ProcessMath.Vector3f(wrcCarInfo.vehicle_acceleration_z, wrcCarInfo.vehicle_acceleration_x, wrcCarInfo.vehicle_acceleration_y);
                        // The acceleration is turned by the same left, forward and up matrix that
                        // gave the angles, so it comes out relative to the car rather than the
                        // world.
                        ProcessMath.Vector3f localAcceleration = ProcessMath.matrixTransformf(localToWorld, acceleration);

                        // MS2ToGee turns the metres per second squared of this packet into g, the
                        // unit the F1 branches already receive from the game.
                        this.newInfo.Lateral = TelemetryUtilities.MS2ToGee(localAcceleration.Z);
                        this.newInfo.Longitudinal = TelemetryUtilities.MS2ToGee(localAcceleration.X);
                        this.newInfo.Vertical = TelemetryUtilities.MS2ToGee(localAcceleration.Y);
                        

                        // Velocity gets the same Y and Z swap as position, so both vectors share
                        // the output's axes.
                        this.newInfo.VelocityX = wrcCarInfo.vehicle_velocity_x;
                        this.newInfo.VelocityY = wrcCarInfo.vehicle_velocity_z;
                        this.newInfo.VelocityZ = wrcCarInfo.vehicle_velocity_y;

                        // vehicle_cp_forward_speed_bl and vehicle_cp_forward_speed_br fill the
                        // rear-left and rear-right outputs; no scaling is applied to any wheel.
                        this.newInfo.WheelSpeedFL = wrcCarInfo.vehicle_cp_forward_speed_fl;
                        this.newInfo.WheelSpeedFR = wrcCarInfo.vehicle_cp_forward_speed_fr;
                        this.newInfo.WheelSpeedRL = wrcCarInfo.vehicle_cp_forward_speed_bl;
                        this.newInfo.WheelSpeedRR = wrcCarInfo.vehicle_cp_forward_speed_br;

                        // Hub positions are copied as they come, without the scale and offset used
                        // for F1 suspension values.
                        this.newInfo.SuspensionFL = wrcCarInfo.vehicle_hub_position_fl;
                        this.newInfo.SuspensionFR = wrcCarInfo.vehicle_hub_position_fr;
                        this.newInfo.SuspensionRL = wrcCarInfo.vehicle_hub_position_bl;
                        this.newInfo.SuspensionRR = wrcCarInfo.vehicle_hub_position_br;

                        // The game's gear index is shifted by one so that the output scale matches
                        // the F1 branches, which also add one; reverse and neutral are then
                        // overwritten with the game's own index markers.
                        this.newInfo.Gear = wrcCarInfo.vehicle_gear_index + 1;
                        // With a raw index of 3 the output is 4; a raw index equal to the reverse
                        // marker gives 0 and one equal to the neutral marker gives 1, whatever
                        // their raw values are.
                        if (wrcCarInfo.vehicle_gear_index == wrcCarInfo.vehicle_gear_index_reverse)
                            this.newInfo.Gear = 0;
                        else if (wrcCarInfo.vehicle_gear_index == wrcCarInfo.vehicle_gear_index_neutral)
                            this.newInfo.Gear = 1;

                        this.newInfo.RPM = wrcCarInfo.vehicle_engine_rpm_current;
                        this.newInfo.Steering = wrcCarInfo.vehicle_steering;
                        this.newInfo.Throttle = wrcCarInfo.vehicle_throttle;
                        this.newInfo.Brake = wrcCarInfo.vehicle_brake;
                        this.newInfo.Clutch = wrcCarInfo.vehicle_clutch;

                        // Speed is copied without conversion, unlike the F1 branches, which pass
                        // km/h through KMHToMS2.
                        this.newInfo.Speed = wrcCarInfo.vehicle_speed;

                        // Game time is in seconds and the output is in whole milliseconds; 12.3456
                        // s becomes 12346.
                        this.newInfo.PacketTime = Convert.ToInt64(wrcCarInfo.game_total_time*1000);
                        // Every accepted WRC packet marks the car on track; only the idle reset or
                        // an exception clears the flag again.
                        this.newInfo.IsOnTrack = true;

                        // Every accepted packet restarts the watch; the idle branch uses it to
                        // clear the data after one second without packets.
                        this.watch.Restart();
                    }
                    else
                    {
                        // Process game specific packets
                        short packetFormat = BitConverter.ToInt16(bytes, 0);
                        // Every modern F1 packet starts with its format year as a little-endian
                        // 16-bit value, which picks the struct layout; anything not matched falls
                        // through to the legacy layout.
                        if (packetFormat == 2025) // 2025 F1 game
                        {
                            // The header is read from byte 0 for every 2025 packet, before its id
                            // is known.
                            this.packetHeader2025 = Utilities.ByteToStruct<PacketHeader2025>(bytes, 0);
                            // The id is cast without a range check; a value outside the enum
                            // matches no case below and only updates time and state.
                            var packetId = (PacketTypes2025)this.packetHeader2025.m_packetId;

                            // Session time and the on-track flag are set from the header for every
                            // packet id, including ones that are not decoded below.
                            this.newInfo.PacketTime = Convert.ToInt64(this.packetHeader2025.m_sessionTime * 1000);
                            this.newInfo.IsOnTrack = true;

                            // Restarted for every packet id, so even packets that are not decoded
                            // keep the idle reset from firing.
                            this.watch.Restart();

                            // Three ids are decoded; any other id updates the time and on-track
                            // flag and leaves hasData false.
                            switch (packetId)
                            {
                                // The player's entry is found by offset: with player index 3 it
                                // starts at the header size plus three times the telemetry struct
                                // size.
                                case PacketTypes2025.CarTelemetry:
                                    // Packet bodies start right after the header; the player's
                                    // entry follows those of the cars before it.
                                    this.carTelemetryData2025 = Utilities.ByteToStruct<CarTelemetryData2025>(bytes, Marshal.SizeOf(typeof(PacketHeader2025)) + this.packetHeader2025.m_playerCarIndex * Marshal.SizeOf(typeof(CarTelemetryData2025)));

                                    // The game reports km/h; the conversion turns it into the
                                    // output's speed unit.
                                    this.newInfo.Speed = TelemetryUtilities.KMHToMS2(this.carTelemetryData2025.m_speed);
                                    // Adding one matches the shifted gear scale used in the WRC
                                    // branch.
                                    this.newInfo.Gear = this.carTelemetryData2025.m_gear + 1;
                                    // RPM, steering, throttle and brake are copied without
                                    // scaling; only clutch is converted below.
                                    this.newInfo.RPM = this.carTelemetryData2025.m_engineRPM;
                                    this.newInfo.Steering = this.carTelemetryData2025.m_steer;
                                    this.newInfo.Throttle = this.carTelemetryData2025.m_throttle;
                                    this.newInfo.Brake = this.carTelemetryData2025.m_brake;
                                    // Clutch arrives as a byte, so dividing by 255 gives 0..1; a
                                    // raw 128 gives about 0.502.
                                    this.newInfo.Clutch = this.carTelemetryData2025.m_clutch / 255.0;
                                    // No hasData here, so speed, gear and pedal values are
                                    // published with the next motion packet or idle pass.
                                    break;
                                // The motion array is read starting right after the header, then
                                // indexed by the player's car index from this packet's header.
                                case PacketTypes2025.Motion:
                                    // The motion packet holds every car; only the entry at the
                                    // player's index is read.
                                    this.packetMotionData2025 = Utilities.ByteToStruct<PacketMotionData2025>(bytes, Marshal.SizeOf(typeof(PacketHeader2025)));
                                    {
                                        // The player index comes from the header of this same
                                        // packet, read just above.
                                        var motionData = this.packetMotionData2025.m_carMotionData[this.packetHeader2025.m_playerCarIndex];

                                        this.newInfo.PositionX = motionData.m_worldPositionX;
                                        this.newInfo.PositionY = motionData.m_worldPositionZ;
                                        this.newInfo.PositionZ = motionData.m_worldPositionY;

                                        this.newInfo.VelocityX = motionData.m_worldVelocityX;
                                        this.newInfo.VelocityY = motionData.m_worldVelocityZ;
                                        this.newInfo.VelocityZ = motionData.m_worldVelocityY;

                                        // F1 motion data already carries g-forces, so no
                                        // conversion is applied, unlike the WRC branch.
                                        this.newInfo.Lateral = motionData.m_gForceLateral;
                                        this.newInfo.Longitudinal = motionData.m_gForceLongitudinal;
                                        this.newInfo.Vertical = motionData.m_gForceVertical;

                                        this.newInfo.Roll = motionData.m_roll;
                                        this.newInfo.Pitch = motionData.m_pitch;
                                        this.newInfo.Yaw = motionData.m_yaw;

                                        // Only the motion case sets hasData, so in every F1 branch
                                        // from 2018 on, motion packets set how often Poll
                                        // publishes.
                                        hasData = true;
                                    }
                                    break;

                                // The extended packet fills spins, suspension and wheel speeds,
                                // which from format 2023 on are not in the main motion packet.
                                case PacketTypes2025.MotionEx:
                                    // Read at the header offset with no player index, unlike the
                                    // per-car motion array.
                                    this.packetMotionDataEx2025 = Utilities.ByteToStruct<PacketMotionExData2025>(bytes, Marshal.SizeOf(typeof(PacketHeader2025)));

                                    // Angular velocity Y and Z are swapped like the positions so
                                    // spins follow the output axes.
                                    this.newInfo.SpinX = this.packetMotionDataEx2025.m_angularVelocityX;
                                    this.newInfo.SpinY = this.packetMotionDataEx2025.m_angularVelocityZ;
                                    this.newInfo.SpinZ = this.packetMotionDataEx2025.m_angularVelocityY;

                                    // Array order is rear-left, rear-right, front-left,
                                    // front-right. Each raw value is scaled then offset; a raw 100
                                    // gives 100 * 0.005 - 0.18 = 0.32.
                                    this.newInfo.SuspensionRL = this.packetMotionDataEx2025.m_suspensionPosition[0] * suspensionScaleF1;
                                    this.newInfo.SuspensionRR = this.packetMotionDataEx2025.m_suspensionPosition[1] * suspensionScaleF1;
                                    this.newInfo.SuspensionFL = this.packetMotionDataEx2025.m_suspensionPosition[2] * suspensionScaleF1;
                                    this.newInfo.SuspensionFR = this.packetMotionDataEx2025.m_suspensionPosition[3] * suspensionScaleF1;

                                    this.newInfo.SuspensionRL += suspensionOffsetF1;
                                    this.newInfo.SuspensionRR += suspensionOffsetF1;
                                    this.newInfo.SuspensionFL += suspensionOffsetF1;
                                    this.newInfo.SuspensionFR += suspensionOffsetF1;

                                    // Wheel speeds use the same rear-first order as the suspension
                                    // array.
                                    this.newInfo.WheelSpeedRL = this.packetMotionDataEx2025.m_wheelSpeed[0];
                                    this.newInfo.WheelSpeedRR = this.packetMotionDataEx2025.m_wheelSpeed[1];
                                    this.newInfo.WheelSpeedFL = this.packetMotionDataEx2025.m_wheelSpeed[2];
                                    this.newInfo.WheelSpeedFR = this.packetMotionDataEx2025.m_wheelSpeed[3];
                                    // Like the telemetry case, this one leaves hasData false, so
                                    // its values wait for the next motion packet.
                                    break;
                            }
                        }
                        else if (packetFormat == 2024) // F1 2024
                        {
                            // Same layout and handling as the 2025 branch, with the 2024 structs.
                            this.packetHeader2024 = Utilities.ByteToStruct<PacketHeader2024>(bytes, 0);
                            // The id is read through the 2024 enum, so the three decoded cases are
                            // those of the 2024 layout.
                            var packetId = (PacketTypes2024)this.packetHeader2024.m_packetId;

                            this.newInfo.PacketTime = Convert.ToInt64(this.packetHeader2024.m_sessionTime * 1000);
                            this.newInfo.IsOnTrack = true;

                            // As in 2025, every 2024 packet restarts the watch, decoded or not.
                            this.watch.Restart();

                            switch (packetId)
                            {
                                case PacketTypes2024.CarTelemetry:
                                    // Offset rule as in 2025: header size plus player index times
                                    // the size of the 2024 telemetry struct.
                                    this.carTelemetryData2024 = Utilities.ByteToStruct<CarTelemetryData2024>(bytes, Marshal.SizeOf(typeof(PacketHeader2024)) + this.packetHeader2024.m_playerCarIndex * Marshal.SizeOf(typeof(CarTelemetryData2024)));

                                    this.newInfo.Speed = TelemetryUtilities.KMHToMS2(this.carTelemetryData2024.m_speed);
                                    this.newInfo.Gear = this.carTelemetryData2024.m_gear + 1;
                                    this.newInfo.RPM = this.carTelemetryData2024.m_engineRPM;
                                    this.newInfo.Steering = this.carTelemetryData2024.m_steer;
                                    this.newInfo.Throttle = this.carTelemetryData2024.m_throttle;
                                    this.newInfo.Brake = this.carTelemetryData2024.m_brake;
                                    this.newInfo.Clutch = this.carTelemetryData2024.m_clutch / 255.0;
                                    break;
                                case PacketTypes2024.Motion:
                                    this.packetMotionData2024 = Utilities.ByteToStruct<PacketMotionData2024>(bytes, Marshal.SizeOf(typeof(PacketHeader2024)));
                                    {
                                        // Indexed by the player index from this packet's own 2024
                                        // header.
                                        var motionData = this.packetMotionData2024.m_carMotionData[this.packetHeader2024.m_playerCarIndex];

                                        this.newInfo.PositionX = motionData.m_worldPositionX;
                                        this.newInfo.PositionY = motionData.m_worldPositionZ;
                                        this.newInfo.PositionZ = motionData.m_worldPositionY;

                                        this.newInfo.VelocityX = motionData.m_worldVelocityX;
                                        this.newInfo.VelocityY = motionData.m_worldVelocityZ;
                                        this.newInfo.VelocityZ = motionData.m_worldVelocityY;

                                        this.newInfo.Lateral = motionData.m_gForceLateral;
                                        this.newInfo.Longitudinal = motionData.m_gForceLongitudinal;
                                        this.newInfo.Vertical = motionData.m_gForceVertical;

                                        this.newInfo.Roll = motionData.m_roll;
                                        this.newInfo.Pitch = motionData.m_pitch;
                                        this.newInfo.Yaw = motionData.m_yaw;

                                        hasData = true;
                                    }
                                    break;

                                // Same extended motion handling as 2025, with the same rear-first
                                // order for suspension and wheel speeds.
                                case PacketTypes2024.MotionEx:
                                    // Read at the 2024 header offset, with no player index.
                                    this.packetMotionDataEx2024 = Utilities.ByteToStruct<PacketMotionExData2024>(bytes, Marshal.SizeOf(typeof(PacketHeader2024)));

                                    this.newInfo.SpinX = this.packetMotionDataEx2024.m_angularVelocityX;
                                    this.newInfo.SpinY = this.packetMotionDataEx2024.m_angularVelocityZ;
                                    this.newInfo.SpinZ = this.packetMotionDataEx2024.m_angularVelocityY;

                                    this.newInfo.SuspensionRL = this.packetMotionDataEx2024.m_suspensionPosition[0] * suspensionScaleF1;
                                    this.newInfo.SuspensionRR = this.packetMotionDataEx2024.m_suspensionPosition[1] * suspensionScaleF1;
                                    this.newInfo.SuspensionFL = this.packetMotionDataEx2024.m_suspensionPosition[2] * suspensionScaleF1;
                                    this.newInfo.SuspensionFR = this.packetMotionDataEx2024.m_suspensionPosition[3] * suspensionScaleF1;

                                    this.newInfo.SuspensionRL += suspensionOffsetF1;
                                    this.newInfo.SuspensionRR += suspensionOffsetF1;
                                    this.newInfo.SuspensionFL += suspensionOffsetF1;
                                    this.newInfo.SuspensionFR += suspensionOffsetF1;

                                    this.newInfo.WheelSpeedRL = this.packetMotionDataEx2024.m_wheelSpeed[0];
                                    this.newInfo.WheelSpeedRR = this.packetMotionDataEx2024.m_wheelSpeed[1];
                                    this.newInfo.WheelSpeedFL = this.packetMotionDataEx2024.m_wheelSpeed[2];
                                    this.newInfo.WheelSpeedFR = this.packetMotionDataEx2024.m_wheelSpeed[3];
                                    break;
                            }
                        }
                        else if (packetFormat == 2023) // F1 2023
                        {
                            // Same layout and handling as the 2025 branch, with the 2023 structs.
                            this.packetHeader2023 = Utilities.ByteToStruct<PacketHeader2023>(bytes, 0);
                            // The id is read through the 2023 enum; other ids only update time and
                            // on-track state.
                            var packetId = (PacketTypes2023)this.packetHeader2023.m_packetId;

                            this.newInfo.PacketTime = Convert.ToInt64(this.packetHeader2023.m_sessionTime * 1000);
                            this.newInfo.IsOnTrack = true;

                            this.watch.Restart();

                            switch (packetId)
                            {
                                case PacketTypes2023.CarTelemetry:
                                    // Offset is header size plus player index times the size of
                                    // the 2023 telemetry struct.
                                    this.carTelemetryData2023 = Utilities.ByteToStruct<CarTelemetryData2023>(bytes, Marshal.SizeOf(typeof(PacketHeader2023)) + this.packetHeader2023.m_playerCarIndex * Marshal.SizeOf(typeof(CarTelemetryData2023)));

                                    this.newInfo.Speed = TelemetryUtilities.KMHToMS2(this.carTelemetryData2023.m_speed);
                                    this.newInfo.Gear = this.carTelemetryData2023.m_gear + 1;
                                    this.newInfo.RPM = this.carTelemetryData2023.m_engineRPM;
                                    this.newInfo.Steering = this.carTelemetryData2023.m_steer;
                                    this.newInfo.Throttle = this.carTelemetryData2023.m_throttle;
                                    this.newInfo.Brake = this.carTelemetryData2023.m_brake;
                                    this.newInfo.Clutch = this.carTelemetryData2023.m_clutch / 255.0;
                                    break;
                                case PacketTypes2023.Motion:
                                    this.packetMotionData2023 = Utilities.ByteToStruct<PacketMotionData2023>(bytes, Marshal.SizeOf(typeof(PacketHeader2023)));
                                    {
                                        var motionData = this.packetMotionData2023.m_carMotionData[this.packetHeader2023.m_playerCarIndex];

                                        this.newInfo.PositionX = motionData.m_worldPositionX;
                                        this.newInfo.PositionY = motionData.m_worldPositionZ;
                                        this.newInfo.PositionZ = motionData.m_worldPositionY;

                                        this.newInfo.VelocityX = motionData.m_worldVelocityX;
                                        this.newInfo.VelocityY = motionData.m_worldVelocityZ;
                                        this.newInfo.VelocityZ = motionData.m_worldVelocityY;

                                        this.newInfo.Lateral = motionData.m_gForceLateral;
                                        this.newInfo.Longitudinal = motionData.m_gForceLongitudinal;
                                        this.newInfo.Vertical = motionData.m_gForceVertical;

                                        this.newInfo.Roll = motionData.m_roll;
                                        this.newInfo.Pitch = motionData.m_pitch;
                                        this.newInfo.Yaw = motionData.m_yaw;

                                        hasData = true;
                                    }
                                    break;

                                case PacketTypes2023.MotionEx:
                                    // Format 2023 is the oldest branch that reads spins,
                                    // suspension and wheel speeds from a separate extended packet.
                                    this.packetMotionDataEx2023 = Utilities.ByteToStruct<PacketMotionExData2023>(bytes, Marshal.SizeOf(typeof(PacketHeader2023)));

                                    this.newInfo.SpinX = this.packetMotionDataEx2023.m_angularVelocityX;
                                    this.newInfo.SpinY = this.packetMotionDataEx2023.m_angularVelocityZ;
                                    this.newInfo.SpinZ = this.packetMotionDataEx2023.m_angularVelocityY;

                                    this.newInfo.SuspensionRL = this.packetMotionDataEx2023.m_suspensionPosition[0] * suspensionScaleF1;
                                    this.newInfo.SuspensionRR = this.packetMotionDataEx2023.m_suspensionPosition[1] * suspensionScaleF1;
                                    this.newInfo.SuspensionFL = this.packetMotionDataEx2023.m_suspensionPosition[2] * suspensionScaleF1;
                                    this.newInfo.SuspensionFR = this.packetMotionDataEx2023.m_suspensionPosition[3] * suspensionScaleF1;

                                    this.newInfo.SuspensionRL += suspensionOffsetF1;
                                    this.newInfo.SuspensionRR += suspensionOffsetF1;
                                    this.newInfo.SuspensionFL += suspensionOffsetF1;
                                    this.newInfo.SuspensionFR += suspensionOffsetF1;

                                    this.newInfo.WheelSpeedRL = this.packetMotionDataEx2023.m_wheelSpeed[0];
                                    this.newInfo.WheelSpeedRR = this.packetMotionDataEx2023.m_wheelSpeed[1];
                                    this.newInfo.WheelSpeedFL = this.packetMotionDataEx2023.m_wheelSpeed[2];
                                    this.newInfo.WheelSpeedFR = this.packetMotionDataEx2023.m_wheelSpeed[3];
                                    break;
                            }
                        }
                        else if (packetFormat == 2022) // F1 2022
                        {
                            // From here down, suspension, wheel speed and angular velocity live in
                            // the main motion packet rather than a separate extended packet, so
                            // one motion packet fills everything.
                            this.packetHeader2022 = Utilities.ByteToStruct<PacketHeader2022>(bytes, 0);
                            // From here down each branch decodes two ids, telemetry and motion;
                            // any other id only updates time and on-track state.
                            var packetId = (PacketTypes2022)this.packetHeader2022.m_packetId;

                            this.newInfo.PacketTime = Convert.ToInt64(this.packetHeader2022.m_sessionTime * 1000);
                            this.newInfo.IsOnTrack = true;

                            this.watch.Restart();

                            switch (packetId)
                            {
                                case PacketTypes2022.CarTelemetry:
                                    this.carTelemetryData2022 = Utilities.ByteToStruct<CarTelemetryData2022>(bytes, Marshal.SizeOf(typeof(PacketHeader2022)) + this.packetHeader2022.m_playerCarIndex * Marshal.SizeOf(typeof(CarTelemetryData2022)));

                                    this.newInfo.Speed = TelemetryUtilities.KMHToMS2(this.carTelemetryData2022.m_speed);
                                    this.newInfo.Gear = this.carTelemetryData2022.m_gear + 1;
                                    this.newInfo.RPM = this.carTelemetryData2022.m_engineRPM;
                                    this.newInfo.Steering = this.carTelemetryData2022.m_steer;
                                    this.newInfo.Throttle = this.carTelemetryData2022.m_throttle;
                                    this.newInfo.Brake = this.carTelemetryData2022.m_brake;
                                    this.newInfo.Clutch = this.carTelemetryData2022.m_clutch / 255.0;
                                    break;

                                case PacketTypes2022.Motion:
                                    // One motion packet fills spins, suspension, wheel speeds and
                                    // the player's car entry, then sets hasData, so each 2022
                                    // motion packet publishes everything except the telemetry
                                    // fields.
                                    this.packetMotionData2022 = Utilities.ByteToStruct<PacketMotionData2022>(bytes, Marshal.SizeOf(typeof(PacketHeader2022)));

                                    this.newInfo.SpinX = this.packetMotionData2022.m_angularVelocityX;
                                    this.newInfo.SpinY = this.packetMotionData2022.m_angularVelocityZ;
                                    this.newInfo.SpinZ = this.packetMotionData2022.m_angularVelocityY;

                                    this.newInfo.SuspensionRL = this.packetMotionData2022.m_suspensionPosition[0] * suspensionScaleF1;
                                    this.newInfo.SuspensionRR = this.packetMotionData2022.m_suspensionPosition[1] * suspensionScaleF1;
                                    this.newInfo.SuspensionFL = this.packetMotionData2022.m_suspensionPosition[2] * suspensionScaleF1;
                                    this.newInfo.SuspensionFR = this.packetMotionData2022.m_suspensionPosition[3] * suspensionScaleF1;

                                    this.newInfo.SuspensionRL += suspensionOffsetF1;
                                    this.newInfo.SuspensionRR += suspensionOffsetF1;
                                    this.newInfo.SuspensionFL += suspensionOffsetF1;
                                    this.newInfo.SuspensionFR += suspensionOffsetF1;

                                    this.newInfo.WheelSpeedRL = this.packetMotionData2022.m_wheelSpeed[0];
                                    this.newInfo.WheelSpeedRR = this.packetMotionData2022.m_wheelSpeed[1];
                                    this.newInfo.WheelSpeedFL = this.packetMotionData2022.m_wheelSpeed[2];
                                    this.newInfo.WheelSpeedFR = this.packetMotionData2022.m_wheelSpeed[3];
                                    {
                                        // The per-car array is indexed by the player index from
                                        // the 2022 header read at the start of this branch.
                                        var motionData = this.packetMotionData2022.m_carMotionData[this.packetHeader2022.m_playerCarIndex];

                                        this.newInfo.PositionX = motionData.m_worldPositionX;
                                        this.newInfo.PositionY = motionData.m_worldPositionZ;
                                        this.newInfo.PositionZ = motionData.m_worldPositionY;

                                        this.newInfo.VelocityX = motionData.m_worldVelocityX;
                                        this.newInfo.VelocityY = motionData.m_worldVelocityZ;
                                        this.newInfo.VelocityZ = motionData.m_worldVelocityY;

                                        this.newInfo.Lateral = motionData.m_gForceLateral;
                                        this.newInfo.Longitudinal = motionData.m_gForceLongitudinal;
                                        this.newInfo.Vertical = motionData.m_gForceVertical;

                                        this.newInfo.Roll = motionData.m_roll;
                                        this.newInfo.Pitch = motionData.m_pitch;
                                        this.newInfo.Yaw = motionData.m_yaw;

                                        // Set after all motion fields are written, so a publish
                                        // sees the whole set from this packet.
                                        hasData = true;
                                    }
                                    break;
                            }
                        }
                        else if (packetFormat == 2021) // F1 2021
                        {
                            // Same handling as the 2022 branch, with the 2021 structs.
                            this.packetHeader2021 = Utilities.ByteToStruct<PacketHeader2021>(bytes, 0);
                            // Same two decoded ids as 2022, read through the 2021 enum.
                            var packetId = (PacketTypes2021)this.packetHeader2021.m_packetId;

                            this.newInfo.PacketTime = Convert.ToInt64(this.packetHeader2021.m_sessionTime * 1000);
                            this.newInfo.IsOnTrack = true;

                            this.watch.Restart();

                            switch (packetId)
                            {
                                case PacketTypes2021.CarTelemetry:
                                    this.carTelemetryData2021 = Utilities.ByteToStruct<CarTelemetryData2021>(bytes, Marshal.SizeOf(typeof(PacketHeader2021)) + this.packetHeader2021.m_playerCarIndex * Marshal.SizeOf(typeof(CarTelemetryData2021)));

                                    this.newInfo.Speed = TelemetryUtilities.KMHToMS2(this.carTelemetryData2021.m_speed);
                                    this.newInfo.Gear = this.carTelemetryData2021.m_gear + 1;
                                    this.newInfo.RPM = this.carTelemetryData2021.m_engineRPM;
                                    this.newInfo.Steering = this.carTelemetryData2021.m_steer;
                                    this.newInfo.Throttle = this.carTelemetryData2021.m_throttle;
                                    this.newInfo.Brake = this.carTelemetryData2021.m_brake;
                                    this.newInfo.Clutch = this.carTelemetryData2021.m_clutch / 255.0;

                                    break;
                                case PacketTypes2021.Motion:
                                    // Spins, suspension and wheel speeds come from the same motion
                                    // packet as the per-car entry, as in 2022.
                                    this.packetMotionData2021 = Utilities.ByteToStruct<PacketMotionData2021>(bytes, Marshal.SizeOf(typeof(PacketHeader2021)));

                                    this.newInfo.SpinX = this.packetMotionData2021.m_angularVelocityX;
                                    this.newInfo.SpinY = this.packetMotionData2021.m_angularVelocityZ;
                                    this.newInfo.SpinZ = this.packetMotionData2021.m_angularVelocityY;

                                    this.newInfo.SuspensionRL = this.packetMotionData2021.m_suspensionPosition[0] * suspensionScaleF1;
                                    this.newInfo.SuspensionRR = this.packetMotionData2021.m_suspensionPosition[1] * suspensionScaleF1;
                                    this.newInfo.SuspensionFL = this.packetMotionData2021.m_suspensionPosition[2] * suspensionScaleF1;
                                    this.newInfo.SuspensionFR = this.packetMotionData2021.m_suspensionPosition[3] * suspensionScaleF1;

                                    this.newInfo.SuspensionRL += suspensionOffsetF1;
                                    this.newInfo.SuspensionRR += suspensionOffsetF1;
                                    this.newInfo.SuspensionFL += suspensionOffsetF1;
                                    this.newInfo.SuspensionFR += suspensionOffsetF1;

                                    this.newInfo.WheelSpeedRL = this.packetMotionData2021.m_wheelSpeed[0];
                                    this.newInfo.WheelSpeedRR = this.packetMotionData2021.m_wheelSpeed[1];
                                    this.newInfo.WheelSpeedFL = this.packetMotionData2021.m_wheelSpeed[2];
                                    this.newInfo.WheelSpeedFR = this.packetMotionData2021.m_wheelSpeed[3];
                                    {
                                        var motionData = this.packetMotionData2021.m_carMotionData[this.packetHeader2021.m_playerCarIndex];

                                        this.newInfo.PositionX = motionData.m_worldPositionX;
                                        this.newInfo.PositionY = motionData.m_worldPositionZ;
                                        this.newInfo.PositionZ = motionData.m_worldPositionY;

                                        this.newInfo.VelocityX = motionData.m_worldVelocityX;
                                        this.newInfo.VelocityY = motionData.m_worldVelocityZ;
                                        this.newInfo.VelocityZ = motionData.m_worldVelocityY;

                                        this.newInfo.Lateral = motionData.m_gForceLateral;
                                        this.newInfo.Longitudinal = motionData.m_gForceLongitudinal;
                                        this.newInfo.Vertical = motionData.m_gForceVertical;

                                        this.newInfo.Roll = motionData.m_roll;
                                        this.newInfo.Pitch = motionData.m_pitch;
                                        this.newInfo.Yaw = motionData.m_yaw;

                                        hasData = true;
                                    }
                                    break;
                            }
                        }
                        else if (packetFormat == 2020) // F1 2020
                        {
                            // Same handling as the 2022 branch, with the 2020 structs.
                            this.packetHeader2020 = Utilities.ByteToStruct<PacketHeader2020>(bytes, 0);
                            // Same two decoded ids as 2022, read through the 2020 enum.
                            var packetId = (PacketTypes2020)this.packetHeader2020.m_packetId;

                            this.newInfo.PacketTime = Convert.ToInt64(this.packetHeader2020.m_sessionTime * 1000);
                            this.newInfo.IsOnTrack = true;

                            this.watch.Restart();

                            switch (packetId)
                            {
                                case PacketTypes2020.CarTelemetry:
                                    this.carTelemetryData2020 = Utilities.ByteToStruct<CarTelemetryData2020>(bytes, Marshal.SizeOf(typeof(PacketHeader2020)) + this.packetHeader2020.m_playerCarIndex * Marshal.SizeOf(typeof(CarTelemetryData2020)));

                                    this.newInfo.Speed = TelemetryUtilities.KMHToMS2(this.carTelemetryData2020.m_speed);
                                    this.newInfo.Gear = this.carTelemetryData2020.m_gear + 1;
                                    this.newInfo.RPM = this.carTelemetryData2020.m_engineRPM;
                                    this.newInfo.Steering = this.carTelemetryData2020.m_steer;
                                    this.newInfo.Throttle = this.carTelemetryData2020.m_throttle;
                                    this.newInfo.Brake = this.carTelemetryData2020.m_brake;
                                    this.newInfo.Clutch = this.carTelemetryData2020.m_clutch / 255.0;

                                    break;

                                case PacketTypes2020.Motion:
                                    // As in 2022, one motion packet carries every motion output
                                    // for the player car.
                                    this.packetMotionData2020 = Utilities.ByteToStruct<PacketMotionData2020>(bytes, Marshal.SizeOf(typeof(PacketHeader2020)));

                                    this.newInfo.SpinX = this.packetMotionData2020.m_angularVelocityX;
                                    this.newInfo.SpinY = this.packetMotionData2020.m_angularVelocityZ;
                                    this.newInfo.SpinZ = this.packetMotionData2020.m_angularVelocityY;

                                    this.newInfo.SuspensionRL = this.packetMotionData2020.m_suspensionPosition[0] * suspensionScaleF1;
                                    this.newInfo.SuspensionRR = this.packetMotionData2020.m_suspensionPosition[1] * suspensionScaleF1;
                                    this.newInfo.SuspensionFL = this.packetMotionData2020.m_suspensionPosition[2] * suspensionScaleF1;
                                    this.newInfo.SuspensionFR = this.packetMotionData2020.m_suspensionPosition[3] * suspensionScaleF1;

                                    this.newInfo.SuspensionRL += suspensionOffsetF1;
                                    this.newInfo.SuspensionRR += suspensionOffsetF1;
                                    this.newInfo.SuspensionFL += suspensionOffsetF1;
                                    this.newInfo.SuspensionFR += suspensionOffsetF1;

                                    this.newInfo.WheelSpeedRL = this.packetMotionData2020.m_wheelSpeed[0];
                                    this.newInfo.WheelSpeedRR = this.packetMotionData2020.m_wheelSpeed[1];
                                    this.newInfo.WheelSpeedFL = this.packetMotionData2020.m_wheelSpeed[2];
                                    this.newInfo.WheelSpeedFR = this.packetMotionData2020.m_wheelSpeed[3];
                                    {
                                        var motionData = this.packetMotionData2020.m_carMotionData[this.packetHeader2020.m_playerCarIndex];

                                        this.newInfo.PositionX = motionData.m_worldPositionX;
                                        this.newInfo.PositionY = motionData.m_worldPositionZ;
                                        this.newInfo.PositionZ = motionData.m_worldPositionY;

                                        this.newInfo.VelocityX = motionData.m_worldVelocityX;
                                        this.newInfo.VelocityY = motionData.m_worldVelocityZ;
                                        this.newInfo.VelocityZ = motionData.m_worldVelocityY;

                                        this.newInfo.Lateral = motionData.m_gForceLateral;
                                        this.newInfo.Longitudinal = motionData.m_gForceLongitudinal;
                                        this.newInfo.Vertical = motionData.m_gForceVertical;

                                        this.newInfo.Roll = motionData.m_roll;
                                        this.newInfo.Pitch = motionData.m_pitch;
                                        this.newInfo.Yaw = motionData.m_yaw;

                                        hasData = true;
                                    }
                                    break;
                            }
                        }
                        else if (packetFormat == 2019) // F1 2019
                        {
                            // Same handling as the 2022 branch, with the 2019 structs.
                            this.packetHeader2019 = Utilities.ByteToStruct<PacketHeader2019>(bytes, 0);
                            // Same two decoded ids as 2022, read through the 2019 enum.
                            var packetId = (PacketTypes2019)this.packetHeader2019.m_packetId;

                            this.newInfo.PacketTime = Convert.ToInt64(this.packetHeader2019.m_sessionTime * 1000);
                            this.newInfo.IsOnTrack = true;

                            this.watch.Restart();

                            switch (packetId)
                            {

                                case PacketTypes2019.CarTelemetry:
                                    this.carTelemetryData2019 = Utilities.ByteToStruct<CarTelemetryData2019>(bytes, Marshal.SizeOf(typeof(PacketHeader2019)) + this.packetHeader2019.m_playerCarIndex * Marshal.SizeOf(typeof(CarTelemetryData2019)));

                                    this.newInfo.Speed = TelemetryUtilities.KMHToMS2(this.carTelemetryData2019.m_speed);
                                    this.newInfo.Gear = this.carTelemetryData2019.m_gear + 1;
                                    this.newInfo.RPM = this.carTelemetryData2019.m_engineRPM;
                                    this.newInfo.Steering = this.carTelemetryData2019.m_steer;
                                    this.newInfo.Throttle = this.carTelemetryData2019.m_throttle;
                                    this.newInfo.Brake = this.carTelemetryData2019.m_brake;
                                    this.newInfo.Clutch = this.carTelemetryData2019.m_clutch / 255.0;

                                    break;
                                case PacketTypes2019.Motion:
                                    // As in 2022, one motion packet carries every motion output
                                    // for the player car.
                                    this.packetMotionData2019 = Utilities.ByteToStruct<PacketMotionData2019>(bytes, Marshal.SizeOf(typeof(PacketHeader2019)));

                                    this.newInfo.SpinX = this.packetMotionData2019.m_angularVelocityX;
                                    this.newInfo.SpinY = this.packetMotionData2019.m_angularVelocityZ;
                                    this.newInfo.SpinZ = this.packetMotionData2019.m_angularVelocityY;

                                    this.newInfo.SuspensionRL = this.packetMotionData2019.m_suspensionPosition[0] * suspensionScaleF1;
                                    this.newInfo.SuspensionRR = this.packetMotionData2019.m_suspensionPosition[1] * suspensionScaleF1;
                                    this.newInfo.SuspensionFL = this.packetMotionData2019.m_suspensionPosition[2] * suspensionScaleF1;
                                    this.newInfo.SuspensionFR = this.packetMotionData2019.m_suspensionPosition[3] * suspensionScaleF1;

                                    this.newInfo.SuspensionRL += suspensionOffsetF1;
                                    this.newInfo.SuspensionRR += suspensionOffsetF1;
                                    this.newInfo.SuspensionFL += suspensionOffsetF1;
                                    this.newInfo.SuspensionFR += suspensionOffsetF1;

                                    this.newInfo.WheelSpeedRL = this.packetMotionData2019.m_wheelSpeed[0];
                                    this.newInfo.WheelSpeedRR = this.packetMotionData2019.m_wheelSpeed[1];
                                    this.newInfo.WheelSpeedFL = this.packetMotionData2019.m_wheelSpeed[2];
                                    this.newInfo.WheelSpeedFR = this.packetMotionData2019.m_wheelSpeed[3];

                                    {
                                        var motionData = this.packetMotionData2019.m_carMotionData[this.packetHeader2019.m_playerCarIndex];

                                        this.newInfo.PositionX = motionData.m_worldPositionX;
                                        this.newInfo.PositionY = motionData.m_worldPositionZ;
                                        this.newInfo.PositionZ = motionData.m_worldPositionY;

                                        this.newInfo.VelocityX = motionData.m_worldVelocityX;
                                        this.newInfo.VelocityY = motionData.m_worldVelocityZ;
                                        this.newInfo.VelocityZ = motionData.m_worldVelocityY;

                                        this.newInfo.Lateral = motionData.m_gForceLateral;
                                        this.newInfo.Longitudinal = motionData.m_gForceLongitudinal;
                                        this.newInfo.Vertical = motionData.m_gForceVertical;

                                        this.newInfo.Roll = motionData.m_roll;
                                        this.newInfo.Pitch = motionData.m_pitch;
                                        this.newInfo.Yaw = motionData.m_yaw;

                                        hasData = true;

                                    }
                                    break;
                            }
                        }
                        else if (packetFormat == 2018) // F1 2018
                        {
                            // Same handling as the 2022 branch, with the 2018 structs.
                            this.packetHeader2018 = Utilities.ByteToStruct<PacketHeader2018>(bytes, 0);
                            // The 2018 layout is the oldest with a format header; older packets
                            // reach the legacy branch below.
                            var packetId = (PacketTypes2018)this.packetHeader2018.m_packetId;

                            this.newInfo.PacketTime = Convert.ToInt64(this.packetHeader2018.m_sessionTime * 1000);
                            this.newInfo.IsOnTrack = true;

                            this.watch.Restart();

                            switch (packetId)
                            {
                                case PacketTypes2018.CarTelemetry:
                                    this.carTelemetryData2018 = Utilities.ByteToStruct<CarTelemetryData2018>(bytes, Marshal.SizeOf(typeof(PacketHeader2018)) + this.packetHeader2018.m_playerCarIndex * Marshal.SizeOf(typeof(CarTelemetryData2018)));

                                    this.newInfo.Speed = TelemetryUtilities.KMHToMS2(this.carTelemetryData2018.m_speed);
                                    this.newInfo.Gear = this.carTelemetryData2018.m_gear + 1;
                                    this.newInfo.RPM = this.carTelemetryData2018.m_engineRPM;
                                    this.newInfo.Steering = this.carTelemetryData2018.m_steer;
                                    this.newInfo.Throttle = this.carTelemetryData2018.m_throttle;
                                    this.newInfo.Brake = this.carTelemetryData2018.m_brake;
                                    this.newInfo.Clutch = this.carTelemetryData2018.m_clutch / 255.0;

                                    break;
                                case PacketTypes2018.Motion:
                                    // As in 2022, one motion packet carries every motion output
                                    // for the player car.
                                    this.packetMotionData2018 = Utilities.ByteToStruct<PacketMotionData2018>(bytes, Marshal.SizeOf(typeof(PacketHeader2018)));

                                    this.newInfo.SpinX = this.packetMotionData2018.m_angularVelocityX;
                                    this.newInfo.SpinY = this.packetMotionData2018.m_angularVelocityZ;
                                    this.newInfo.SpinZ = this.packetMotionData2018.m_angularVelocityY;

                                    this.newInfo.SuspensionRL = this.packetMotionData2018.m_suspensionPosition[0] * suspensionScaleF1;
                                    this.newInfo.SuspensionRR = this.packetMotionData2018.m_suspensionPosition[1] * suspensionScaleF1;
                                    this.newInfo.SuspensionFL = this.packetMotionData2018.m_suspensionPosition[2] * suspensionScaleF1;
                                    this.newInfo.SuspensionFR = this.packetMotionData2018.m_suspensionPosition[3] * suspensionScaleF1;

                                    this.newInfo.SuspensionRL += suspensionOffsetF1;
                                    this.newInfo.SuspensionRR += suspensionOffsetF1;
                                    this.newInfo.SuspensionFL += suspensionOffsetF1;
                                    this.newInfo.SuspensionFR += suspensionOffsetF1;

                                    this.newInfo.WheelSpeedRL = this.packetMotionData2018.m_wheelSpeed[0];
                                    this.newInfo.WheelSpeedRR = this.packetMotionData2018.m_wheelSpeed[1];
                                    this.newInfo.WheelSpeedFL = this.packetMotionData2018.m_wheelSpeed[2];
                                    this.newInfo.WheelSpeedFR = this.packetMotionData2018.m_wheelSpeed[3];

                                    {
                                        var motionData = this.packetMotionData2018.m_carMotionData[this.packetHeader2018.m_playerCarIndex];

                                        this.newInfo.PositionX = motionData.m_worldPositionX;
                                        this.newInfo.PositionY = motionData.m_worldPositionZ;
                                        this.newInfo.PositionZ = motionData.m_worldPositionY;

                                        this.newInfo.VelocityX = motionData.m_worldVelocityX;
                                        this.newInfo.VelocityY = motionData.m_worldVelocityZ;
                                        this.newInfo.VelocityZ = motionData.m_worldVelocityY;

                                        this.newInfo.Lateral = motionData.m_gForceLateral;
                                        this.newInfo.Longitudinal = motionData.m_gForceLongitudinal;
                                        this.newInfo.Vertical = motionData.m_gForceVertical;

                                        this.newInfo.Roll = motionData.m_roll;
                                        this.newInfo.Pitch = motionData.m_pitch;
                                        this.newInfo.Yaw = motionData.m_yaw;

                                        hasData = true;
                                    }

                                    break;
                            }
                        }
                        else
                        {
                            // Legacy DiRT, F1 and GRiD games
                            this.legacyCarInfo = Utilities.ByteToStruct<LegacyCarInfo>(bytes, 0);
                            // The legacy layout has no header to check, so any other packet lands
                            // here; the same time-delta guard as the WRC branch rejects repeats
                            // and out-of-order packets.
                            float deltatime = this.legacyCarInfo.PacketTime - this.lastPacketTime;
                            // Shares lastPacketTime with the WRC branch, so switching between a
                            // WRC and a legacy source compares the two games' clocks.
                            this.lastPacketTime = this.legacyCarInfo.PacketTime;
                            // As in the WRC branch, a rejected packet returns before the
                            // forwarding loop and is not passed on.
                            if (deltatime <= 0)
                                return false;

                            // Multiplying by ten turns the packet's scaled value into rpm; a raw
                            // 650 gives 6500.
                            this.newInfo.RPM = this.legacyCarInfo.RPM * 10; // Don't ask me why it uses centi-rpm!
                            // Speed is copied without the km/h conversion used by the F1 branches.
                            this.newInfo.Speed = this.legacyCarInfo.Speed;
                            // Gear is copied as is, without the plus one used in the WRC and F1
                            // branches.
                            this.newInfo.Gear = this.legacyCarInfo.Gear;

                            this.newInfo.VelocityX = this.legacyCarInfo.WorldVelocity[0];
                            this.newInfo.VelocityY = this.legacyCarInfo.WorldVelocity[2];
                            this.newInfo.VelocityZ = this.legacyCarInfo.WorldVelocity[1];

                            // Yaw, pitch and roll come from the two orientation vectors in the
                            // packet; Asin needs components in -1..1.
                            this.newInfo.Yaw = Math.Atan2(this.legacyCarInfo.RollVector[2], this.legacyCarInfo.PitchVector[2]);
                            // In the yaw line above, RollVector[2] = 0 with PitchVector[2] = 1
                            // gives 0, and the two swapped give π/2; here a PitchVector[1] of 0.5
                            // gives a pitch of π/6, about 0.524.
                            this.newInfo.Pitch = Math.Asin(this.legacyCarInfo.PitchVector[1]);
                            // Roll is negated, so a RollVector[1] of 0.5 gives -π/6.
                            this.newInfo.Roll = -Math.Asin(this.legacyCarInfo.RollVector[1]);

                            // Spins are finite differences against the previous legacy packet, in
                            // radians per second of game time.
                            this.newInfo.SpinX = TelemetryUtilities.SubractRadian(this.pitch, this.newInfo.Pitch) / deltatime;
                            // Uses the same stored angles as the WRC branch, which are updated
                            // just below.
                            this.newInfo.SpinY = TelemetryUtilities.SubractRadian(this.roll, this.newInfo.Roll) / deltatime;
                            this.newInfo.SpinZ = TelemetryUtilities.SubractRadian(this.yaw, this.newInfo.Yaw) / deltatime;

                            this.pitch = this.newInfo.Pitch;
                            this.roll = this.newInfo.Roll;
                            this.yaw = this.newInfo.Yaw;

                            // Position gets the same Y and Z swap as velocity.
                            this.newInfo.PositionX = this.legacyCarInfo.WorldPosition[0];
                            this.newInfo.PositionY = this.legacyCarInfo.WorldPosition[2];
                            this.newInfo.PositionZ = this.legacyCarInfo.WorldPosition[1];


                            // The packet has no vertical g-force, so it is derived from the change
                            // in vertical velocity; a drop of 0.5 m/s over 0.05 s gives 10 m/s²,
                            // about 1 g.
                            this.newInfo.Vertical = TelemetryUtilities.MS2ToGee((this.velocityZ - this.newInfo.VelocityZ) / deltatime);
                            // Stored after use so the next packet differences against this one.
                            this.velocityZ = this.newInfo.VelocityZ;

                            // Lateral and longitudinal are copied without MS2ToGee, unlike the
                            // vertical value derived above.
                            this.newInfo.Lateral = this.legacyCarInfo.Lateral;
                            this.newInfo.Longitudinal = this.legacyCarInfo.Longitudinal;

                            // Wheel order is rear-left, rear-right, front-left, front-right, the
                            // same as the F1 arrays.
                            this.newInfo.WheelSpeedRL = this.legacyCarInfo.WheelSpeed[0];
                            this.newInfo.WheelSpeedRR = this.legacyCarInfo.WheelSpeed[1];
                            this.newInfo.WheelSpeedFL = this.legacyCarInfo.WheelSpeed[2];
                            this.newInfo.WheelSpeedFR = this.legacyCarInfo.WheelSpeed[3];

                            // Deflection is divided by 1000; 25 becomes 0.025.
                            const double SUSP_TO_M = 1 / 1000.0;
                            // Suspension follows the same rear-first order as the wheel speeds.
                            this.newInfo.SuspensionRL = this.legacyCarInfo.SuspensionDeflection[0] * SUSP_TO_M;
                            this.newInfo.SuspensionRR = this.legacyCarInfo.SuspensionDeflection[1] * SUSP_TO_M;
                            this.newInfo.SuspensionFL = this.legacyCarInfo.SuspensionDeflection[2] * SUSP_TO_M;
                            this.newInfo.SuspensionFR = this.legacyCarInfo.SuspensionDeflection[3] * SUSP_TO_M;

                            // Pedals and steering are copied unscaled; the clutch is not divided
                            // by 255 as it is in the F1 branches.
                            this.newInfo.Throttle = this.legacyCarInfo.Throttle;
                            this.newInfo.Brake = this.legacyCarInfo.Brake;
                            this.newInfo.Clutch = this.legacyCarInfo.Clutch;
                            this.newInfo.Steering = this.legacyCarInfo.Steering;



                            // Only this branch writes ABS; the other branches leave whatever value
                            // newInfo already holds.
                            this.newInfo.ABS = 0;

                            // Slip angle is the angle between the heading and the direction of
                            // travel, from the normalized velocity.
                            var v = Math.Sqrt(this.newInfo.VelocityX * this.newInfo.VelocityX + this.newInfo.VelocityY * this.newInfo.VelocityY + this.newInfo.VelocityZ * this.newInfo.VelocityZ);
                            // At rest v is 0, so nx and ny become NaN; the v > 1 test below then
                            // sets slip to zero, so the NaN never reaches the output.
                            var nx = this.newInfo.VelocityX / v;
                            var ny = this.newInfo.VelocityY / v;

                            // Blending scales the slip angle from zero at rest to full at 10 units
                            // of speed; at 4 it is 0.4.
                            var blending = Math.Min(1, v * 0.1);

                            // Atan2(nx, ny) is the direction of travel measured from the output Y
                            // axis; moving straight along +Y gives 0, and the difference from the
                            // yaw is the slip.
                            var slipAngle = -TelemetryUtilities.SubractRadian(this.newInfo.Yaw, Math.Atan2(nx, ny));

                            // Below speed 1, or when the car moves more than a quarter turn off
                            // its heading, such as when reversing, slip is forced to zero.
                            if (v > 1 && Math.Abs(slipAngle) < Math.PI / 2)
                                this.newInfo.SlipAngle = slipAngle * blending;
                            else
                                this.newInfo.SlipAngle = 0;

                            // Scaled to whole milliseconds as in the other branches; 3.5 becomes
                            // 3500.
                            this.newInfo.PacketTime = Convert.ToInt64(this.legacyCarInfo.PacketTime * 1000);
                            this.newInfo.IsOnTrack = true;

                            // Restarted only after the time check passed, so repeated or older
                            // packets do not hold off the idle reset.
                            this.watch.Restart();

                            // Every legacy packet that passes the time check publishes.
                            hasData = true;
                        }
                    }

                    // Every received packet is passed on as raw bytes, whatever branch decoded it,
                    // except to an endpoint equal to the listening one, which would loop packets
                    // back.
                    foreach (var endPoint in this.forwardEndPoints)
                    {
                        if (!endPoint.Address.Equals(this.listenEndPoint.Address) || endPoint.Port != this.listenEndPoint.Port)
                            this.udpForward.Send(bytes, bytes.Length, endPoint);
                    }

                }
                else
                {
                    // With no packet waiting, the data is cleared and marked off-track only once a
                    // full second has passed since the last accepted packet, so short gaps keep
                    // the last values.
                    if (this.watch.Elapsed > TimeSpan.FromSeconds(1))
                    {
                        // Runs on every idle poll once the second has passed, not just once, so
                        // the record stays cleared until a packet arrives.
                        this.newInfo.Reset();
                        // Set after Reset, so consumers see false whatever Reset leaves in the
                        // flag.
                        this.newInfo.IsOnTrack = false;
                    }

                    // Returning true here makes Poll publish a copy even when idle, so a reset
                    // reaches the consumer.
                    hasData = true;
                }

            }
            catch (Exception ex)
            {
                // Any parse or socket error marks the car off-track and still publishes, so
                // consumers see the drop instead of stale values.
                Console.WriteLine(ex.Message);
                // Reached for any parse or socket error, such as a datagram shorter than two
                // bytes, for which reading the format word throws; fields a packet wrote before
                // failing keep their new values.
                this.newInfo.IsOnTrack = false;
                hasData = true;
            }

            // True after a motion or legacy packet, an idle pass or an error; false for a closed
            // socket, a rejected WRC or legacy packet, and F1 packets other than motion.
            return hasData;
        }

        /// <summary>
        /// Call once per frame; a fresh snapshot is only taken when PollData reports something to
        /// publish.
        /// </summary>
        public void Poll()
        {
            // PollData runs on every call and reads at most one datagram, so a backlog of queued
            // packets drains one per Poll.
            if (this.PollData())
            {
                // The published Info is a new copy, so later changes to newInfo do not alter a
                // snapshot already handed out.
                this.info = new TelemetryInfo(this.newInfo);
            }
        }
    }
}
