/*
 * Receives comma-separated flight data from DCS over UDP and turns it into the host's
 * TelemetryInfo. StartUp binds a non-blocking listener on port 8080, and each Poll reads at most
 * one datagram, parses twenty fields into gameInfo, and remaps them into newInfo. After parsing,
 * Poll replaces Info with a fresh TelemetryInfo built from newInfo, so callers see a snapshot that
 * only changes once per poll. A one-second stopwatch marks the aircraft as off track when
 * datagrams stop. Any exception while polling resets the data and clears IsInitialized. ShutDown
 * closes the socket.
 */
using PlatformCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Media.Media3D;

namespace DCS
{
    public class UdpState
    {
        public IPEndPoint e;
        public UdpClient u;
    }
    
    class Telemetry
    {
        /// <summary>
        /// Set by Module.GetObject on first request; Telemetry itself only holds the reference.
        /// </summary>
        public Options Options = null;

        public bool IsInitialized
        {
            get
            {
                return isInitialized;
            }
        }

        private bool isInitialized = false;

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
        /// info is the snapshot handed out to callers, and newInfo is the working copy that
        /// PollData writes into.
        /// </summary>
        private TelemetryInfo info;
        private TelemetryInfo newInfo;

        List<TelemetryInfo> lastInfo = new List<TelemetryInfo>();

        Stopwatch intervalWatch = Stopwatch.StartNew();
        Stopwatch packetWatch = Stopwatch.StartNew();
        /// <summary>
        /// Restarted on every received datagram; PollData treats more than one second since the
        /// last restart as loss of data.
        /// </summary>
        Stopwatch watch;

        /// <summary>
        /// Kept across polls, so a field that fails to parse in one packet keeps its value from the
        /// last packet that parsed.
        /// </summary>
        RTCarInfo gameInfo;

        public Telemetry(string key)
        {
            isInitialized = false; 
            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);

            watch = new Stopwatch();
            watch.Start();
        }

        ///////////////////////////////////////////
        // UDP Receiver
        /// <summary>
        /// Receiver references
        /// </summary>
        public UdpClient udpClient;
        /// <summary>
        /// Starts as the local bind address and is overwritten by each Receive with the sender's
        /// address.
        /// </summary>
        public IPEndPoint endPoint;

        /// <summary>
        /// Field order matches the packet's field order, index 0 (time) through 19 (trueairspeed).
        /// </summary>
        public struct RTCarInfo
        {
            public double time;
            public double altRad;
            public double altBar;
            public double pos_x;
            public double pos_y;
            public double pos_z;
            public double pitch;
            public double bank;
            public double yaw;
            public double acc_x;
            public double acc_y;
            public double acc_z;
            public double vel_x;
            public double vel_y;
            public double vel_z;
            public double spin_x;
            public double spin_y;
            public double spin_z;
            public double altVel;
            public double trueairspeed;
        }
        /// <summary>
        /// UDP connection
        /// </summary>
        public void StartUp()
        {//get data from dcs
           try
            {
                 // Listens on every local interface at port 8080, which is the port the DCS export
                 // script is expected to send to.
                 endPoint = new IPEndPoint(IPAddress.Any, 8080);
                 udpClient = new UdpClient(endPoint);
                 // Non-blocking mode is why PollData checks Available before calling Receive, so
                 // polling never waits for a packet.
                 udpClient.Client.Blocking = false;
                 udpClient.Client.ReceiveBufferSize = 1;
                 isInitialized = true;

            }
            catch (Exception)
            {
                // If the UdpClient constructor threw, udpClient is still null and only the flag is
                // cleared.
                if (udpClient != null)
                {
                    udpClient.Close();
                }
                isInitialized = false; 
            }
        }


        public void PollData()
        {//Get simulator data

            try
            {
                // If StartUp failed, udpClient is null, so this access throws and control goes to
                // the catch block below.
                if (udpClient.Available > 0)
                {
                    // Only one datagram is consumed per poll; any others stay queued for later
                    // polls.
                    Byte[] receiveBytes = udpClient.Receive(ref endPoint);
                    intervalWatch.Reset();
                    intervalWatch.Start();
                    // RemoveEmptyEntries drops empty fields, so a packet such as "1,,2" yields two
                    // entries rather than three and then fails the count check below.
                    string[] receivedData = Encoding.ASCII.GetString(receiveBytes).Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    // A packet with any count other than exactly twenty fields leaves gameInfo and
                    // the mapped newInfo values untouched.
                    if (receivedData != null && receivedData.Count() == 20)
                    {
                        double intermediateGetterForTryParse;

                        // InvariantCulture makes "." the decimal separator whatever the system
                        // locale is.
                        if (Double.TryParse(receivedData[0], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.time = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.altRad = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.altBar = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[3], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.pos_x = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[4], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.pos_y = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[5], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.pos_z = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[6], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.pitch = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[7], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.bank = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[8], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.yaw = intermediateGetterForTryParse - Math.PI; };
                        if (Double.TryParse(receivedData[9], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.acc_x = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[10], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.acc_y = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[11], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.acc_z = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[12], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.vel_x = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[13], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.vel_y = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[14], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.vel_z = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[15], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.spin_x = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[16], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.spin_y = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[17], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.spin_z = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[18], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.altVel = intermediateGetterForTryParse; };
                        if (Double.TryParse(receivedData[19], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intermediateGetterForTryParse)) { gameInfo.trueairspeed = intermediateGetterForTryParse; };
                                                
                        // Pitch, roll and yaw are passed on in radians; RadToDeg is used only to
                        // build the rotation angles below.
                        newInfo.Pitch = gameInfo.pitch;
                        newInfo.Roll = gameInfo.bank;
                        newInfo.Yaw = -gameInfo.yaw;

                        var transform = new Transform3DGroup();
                        var rotX = new AxisAngleRotation3D(new Vector3D(1, 0, 0), TelemetryUtilities.RadToDeg(gameInfo.bank));
                        var rotY = new AxisAngleRotation3D(new Vector3D(0, 1, 0), TelemetryUtilities.RadToDeg(gameInfo.yaw));
                        var rotZ = new AxisAngleRotation3D(new Vector3D(0, 0, 1), TelemetryUtilities.RadToDeg(gameInfo.pitch));
                        var translation = new Vector3D(0, -1, 0);
                        transform.Children.Clear();
                        transform.Children.Add(new TranslateTransform3D(translation));
                        transform.Children.Add(new RotateTransform3D(rotX));
                        transform.Children.Add(new RotateTransform3D(rotY));
                        transform.Children.Add(new RotateTransform3D(rotZ));                        
                        
                        // Axes are rotated when mapping: the packet's z goes to X, x to Y, and y
                        // to Z; spin and velocity below follow the same remapping.
                        newInfo.PositionX = gameInfo.pos_z;
                        newInfo.PositionY = gameInfo.pos_x;
                        newInfo.PositionZ = gameInfo.pos_y;
                        newInfo.SpinX = gameInfo.spin_z;
                        newInfo.SpinY = gameInfo.spin_x;
                        newInfo.SpinZ = gameInfo.spin_y;
                        // Lateral acceleration takes the negated z component, matching the axis
                        // remap above.
                        newInfo.Lateral = -gameInfo.acc_z;
                        newInfo.Longitudinal = gameInfo.acc_x;
                        // The vertical reading is offset by one, so a packet value of 1 becomes 0
                        // and a value of 2 becomes 1.
                        newInfo.Vertical = gameInfo.acc_y - 1;
                        newInfo.VelocityX = gameInfo.vel_z;
                        newInfo.VelocityY = gameInfo.vel_x;
                        newInfo.VelocityZ = gameInfo.vel_y;
                        newInfo.Speed = gameInfo.trueairspeed;
                    }
                    // These three assignments run for every received datagram, including those
                    // that failed the field count, in which case they use the last parsed
                    // gameInfo.
                    newInfo.SlipAngle = 0;
                    newInfo.IsOnTrack = true;
                    // Seconds become whole milliseconds, truncated toward zero: time 12.3456 gives
                    // 12345.
                    newInfo.PacketTime = (long)(gameInfo.time * 1000);
                    // Restarting only when a datagram arrives lets the else branch measure the gap
                    // since the last one.
                    watch.Restart();
                }
                else
                {
                    // With no datagram waiting for over one second, the data is cleared and the
                    // aircraft is reported off track on every poll until packets resume.
                    if (watch.Elapsed > TimeSpan.FromSeconds(1.0))
                    {
                        newInfo.Reset();
                        newInfo.IsOnTrack = false;

                    }

                }
            }
            catch (Exception)
            {
                // Any failure, including a socket error, resets the data and marks the receiver as
                // not initialized, which Module exposes through IsInitialized.
                newInfo.Reset();
                newInfo.IsOnTrack = false;

                isInitialized = false; 
            }
        }

        /// <summary>
        /// Call this from external to update telemetry data
        /// </summary>
        public void Poll()
        {//Get simulator data
            // PollData must run first so the snapshot reflects the datagram read in this call.
            PollData();
            // Replacing info with a new object built from newInfo gives callers a separate object
            // on each poll, and newInfo keeps being updated independently.
            info = new TelemetryInfo(newInfo);
        }

        /// <summary>
        /// UDP close
        /// </summary>
        public void ShutDown()
        {
            // Safe to call when StartUp never created a client.
            if (udpClient != null)
            {
                udpClient.Close();
            }
        }
    }
}
