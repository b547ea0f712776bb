/*
 * Adapts the HydroSim telemetry reader to the platform's IModule contract, forwarding lifecycle
 * calls and exposing its snapshots. One Telemetry instance, created with the module key, is
 * started by Init, read by Poll and released by Close.
 */
using System;

namespace HydroSim
{
    using System.ComponentModel;
    using PlatformCommon;
    using PlatformCommon.Interface;
    using static Telemetry;

    internal class Module : IModule
    {
        Telemetry telemetry;

        public string Key { get { return "HYDROSIM"; } }
        public string Name { get { return "HydroSim"; } }
        public string Description
        {
            get
            {
                return @"==Supported Games==

HydroSim

==Instructions==

Enable SharedMemroy in game options



 
";
            }
        }
        public string[] ProcessName { get { return null; } }
        /// <summary>
        /// Only a window class is given for identifying the game; process name and window title are
        /// left null.
        /// </summary>
        public string[] WindowClass { get { return new string[]{"HydroSim"}; } }
        public string[] WindowTitle { get { return null; } }

        public TelemetryInfo Info { get { return telemetry.Info; } }
        public TelemetryInfo NewInfo { get { return telemetry.NewInfo; } }

        public bool IsInitialized { get { return telemetry.IsInitialized; } }

        public Module(): base()
        {
            telemetry = new Telemetry(Key);
        }

        /// <summary>
        /// The window handle is not used; Init only opens the shared memory.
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
            return null;
        }
    }
}
