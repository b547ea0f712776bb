/*
 * Turns the vehicle frames gathered by Sim into the host's TelemetryInfo values. StartUp loads the
 * SimConnect managed assembly from a 3rdParty folder next to the entry program when present, then
 * StartSim connects, registers the vehicle request and starts the receive thread. Each Poll runs
 * PollData while initialized, which maps vehInfo into newInfo with sign flips, axis swaps and unit
 * conversion, then publishes a fresh Info built from newInfo. Connection status and errors go as
 * text to Options when the host has provided one.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.IO;
using System.Runtime.CompilerServices;

using System.Collections.Generic;
using Microsoft.FlightSimulator.SimConnect;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;

namespace MSFS2020
{
    public class Telemetry
    {
        private bool isInitialized;

        private PlatformCommon.TelemetryInfo info;
        private Stopwatch watch;
        private Stopwatch intervalWatch = Stopwatch.StartNew();

        public Options Options;
        private PlatformCommon.TelemetryInfo newInfo;
        private Sim sim;
        private List<PlatformCommon.TelemetryInfo> lastInfos = new List<PlatformCommon.TelemetryInfo>();
        private object lockObject = new object();

        private MemoryMappedFile fileMap;
        private MemoryMappedViewAccessor fileMapView;
        private bool assemblyLoaded = false;

        public string mGameMap;

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MSFSVehInfo
        {
            public double Pitch;
            public double Roll;
            public double Yaw;
            public double Lat;
            public double Long;
            public double Altitude;
            public double AccelX;
            public double AccelY;
            public double AccelZ;
            public double VelX;
            public double VelY;
            public double VelZ;
            public double SpinX;
            public double SpinY;
            public double SpinZ;
            public double Time;
            public double VerticalSpeed;
            public double GroundSpeed;
        }

        private MSFSVehInfo vehInfo;

        public bool IsInitialized
        {
            get
            {
                return isInitialized;
            }
        }

        public PlatformCommon.TelemetryInfo Info
        {
            get
            {
                return info;
            }
        }

        public PlatformCommon.TelemetryInfo NewInfo
        {
            get
            {
                return newInfo;
            }
        }

        /// <summary>
        /// Both snapshots exist from construction, so Info and NewInfo are never null, even before
        /// StartUp.
        /// </summary>
        public Telemetry(string key)
        {
            isInitialized = false;

            info = new PlatformCommon.TelemetryInfo(key);
            newInfo = new PlatformCommon.TelemetryInfo(key);
            watch = new Stopwatch();
            watch.Start();
       
        }

        /// <summary>
        /// Any failure, such as an unloadable SimConnect library or a failed connection, leaves
        /// isInitialized false and reports the message to Options.
        /// </summary>
        public void StartUp(IntPtr hWnd)
        {
            // get the path to the dependencies assembly
            string AssemPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly()
                        .Location), @"3rdParty\simconnect\Microsoft.FlightSimulator.SimConnect.dll");

            try
            {
                // try loading the depedency at my path
                if (File.Exists(AssemPath))
                {
                    Assembly.LoadFrom(AssemPath);
                    assemblyLoaded = true;                   
                }
                else
                {
                    assemblyLoaded = false;
                }
                StartSim();
            }
            catch (Exception exc)
            {
                // oh noes! cant let that happen message it!
                string updateString = String.Empty;
                updateString += "Status: Disconnected" + Environment.NewLine;
                updateString += $"Error: {exc.Message}" + Environment.NewLine;

                if (this.Options != null)
                    this.Options.UpdateData(updateString);

                isInitialized = false;
            }
        }

        /// <summary>
        /// Apart from StartUp so that, on Mono, a missing SimConnect library throws inside
        /// StartUp's try (Mono loads it when compiling the method that calls into Sim).
        /// </summary>
        private void StartSim()
        {
            // Any previous session is stopped and disposed before a new Sim replaces it.
            this.sim?.Disconnect();
            this.sim = new Sim();

            if (this.sim != null)
            {
                // With IntPtr.Zero no window receives notifications, so data flows only through
                // the receive thread started below.
                this.sim.Connect(IntPtr.Zero);

                sim.AddVehInfoRequest();
                sim.Start();

                isInitialized = true;
                watch.Restart();
            }
        }

        public void PollData()
        {
            string updateString = string.Empty;

            try
            {

                if (sim.bConnected)
                {

                    newInfo.PositionX = sim.vehInfo.Lat;
                    newInfo.PositionY = sim.vehInfo.Long;
                    newInfo.PositionZ = sim.vehInfo.Altitude;
                    // Pitch and roll are negated, and yaw is negated and then shifted by π, e.g. a
                    // raw yaw of 0 becomes π.
                    newInfo.Pitch = -sim.vehInfo.Pitch;
                    newInfo.Roll = -sim.vehInfo.Roll;
                    newInfo.Yaw = -sim.vehInfo.Yaw + (Math.PI);

                    // Body acceleration X, Y and Z map to lateral, vertical and longitudinal, each
                    // converted through MS2ToGee.
                    newInfo.Lateral = PlatformCommon.TelemetryUtilities.MS2ToGee(sim.vehInfo.AccelX);
                    newInfo.Vertical = PlatformCommon.TelemetryUtilities.MS2ToGee(sim.vehInfo.AccelY);
                    newInfo.Longitudinal = PlatformCommon.TelemetryUtilities.MS2ToGee(sim.vehInfo.AccelZ);

                    // The Y and Z axes are swapped for velocity, and for spin with sign flips as
                    // well, e.g. VelZ feeds VelocityY.
                    newInfo.VelocityX = sim.vehInfo.VelX;
                    newInfo.VelocityY = sim.vehInfo.VelZ;
                    newInfo.VelocityZ = sim.vehInfo.VelY;

                    newInfo.SpinX = -sim.vehInfo.SpinX;
                    newInfo.SpinZ = -sim.vehInfo.SpinY;
                    newInfo.SpinY = -sim.vehInfo.SpinZ;

                    // LOCAL TIME in seconds becomes milliseconds, e.g. 3600.25 becomes 3600250.
                    newInfo.PacketTime = (long)(sim.vehInfo.Time * 1000.0);
                    Vector3D velocityVector = new Vector3D(sim.vehInfo.VelX, sim.vehInfo.VelY, sim.vehInfo.VelZ);
                    // Speed is the length of the world velocity vector, e.g. components (3, 4, 0)
                    // give 5.
                    newInfo.Speed = velocityVector.Length;

                    // The watch restarts whenever the timestamp changes, so it measures how long
                    // sim time has been frozen.
                    if (AbsoluteTime != newInfo.PacketTime)
                    {
                        watch.Restart();
                    }
                    // On track only while sim time moved within the last 500 ms and the sim is
                    // running and not paused.
                    newInfo.IsOnTrack = watch.ElapsedMilliseconds < 500 && sim.bSimRunning && !sim.bSimPaused;
                    AbsoluteTime = newInfo.PacketTime;

                    updateString += "Status: Connected" + Environment.NewLine;

                }
                else
                {
                    newInfo.Reset();
                    newInfo.IsOnTrack = false;

                    // After more than 5 s disconnected, polling stops until StartUp runs again,
                    // since only StartSim sets isInitialized back to true.
                    if (watch.ElapsedMilliseconds > 5000)
                    {
                        isInitialized = false;
                        watch.Restart();
                    }

                    updateString += "Status: Disconnected" + Environment.NewLine;
                }
            }
            catch (Exception exc)
            {
                updateString += "Status: Disconnected" + Environment.NewLine;
                updateString += $"Error: {exc.Message}" + Environment.NewLine;

                // An exception clears newInfo like a disconnect, but only the disconnected branch
                // can drop isInitialized.
                newInfo.Reset();
                newInfo.IsOnTrack = false;
            }

            if (this.Options != null)
                this.Options.UpdateData(updateString);
        }
        /// <summary>
        /// PacketTime from the previous poll, compared with the new one to detect frozen sim time.
        /// </summary>
        private long AbsoluteTime = 0;
        public void Poll()
        {
            if (isInitialized)
            {
                PollData();
            }

            // Info is rebuilt from newInfo on every poll, so after initialization drops it keeps
            // publishing the reset values.
            info = new PlatformCommon.TelemetryInfo(newInfo);
        }

        public void ShutDown()
        {
            sim?.Stop();
            sim?.Disconnect();

            isInitialized = false;
        }
    }
}
