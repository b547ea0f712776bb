/*
 * Adapts the truck-simulator telemetry reader to the host's IModule contract by forwarding
 * start-up, shutdown, polling and state queries to one Telemetry instance. Because the Telemetry
 * is created in the constructor, Info and NewInfo can be read before Init, while IsInitialized
 * reports whether the shared mapping opened.
 */
using System;
using System.Linq;
using PlatformCommon;
using PlatformCommon.Interface;

namespace SCS
{
    class Module : IModule
    {
        private Telemetry telemetry;

        public string Key { get { return "ETS2"; } }
        public string Name { get { return "Truck Simulator"; } }
        public string Description { get { return "==Supported Games==\r\n\r\nEuro Truck Simulator 2, American Truck Simulator\r\n\r\n==Instructions==\r\n\r\nRequires supplied plugin files from 'EuroTruckSimulator2_Plugin' folder.\r\n\r\n=Automatic Method=\r\n\r\nUse Install SCS Plugin button below.\r\n\r\n==Manual Method==\r\n\r\nInstall supplied folders (win_x64, win_x86) into '[gamepath]' folder.\r\n\r\n"; } }
        public string[] ProcessName { get { return null; } }
        /// <summary>
        /// Only the window class is given for detection, while ProcessName and WindowTitle return
        /// null.
        /// </summary>
        public string[] WindowClass { get { return new[] { "prism3d" }; } }
        public string[] WindowTitle { get { return null; } }

        public TelemetryInfo Info { get { return telemetry.Info; } }
        public TelemetryInfo NewInfo { get { return telemetry.NewInfo; } }
        public bool IsInitialized { get { return telemetry.IsInitialized; } }

        public Module()
        {
            // Key is passed so that both TelemetryInfo objects inside Telemetry are built with
            // this module's key.
            telemetry = new Telemetry(Key);
        }

        /// <summary>
        /// The window handle is ignored, and the outcome of opening the mapping shows up only
        /// through IsInitialized.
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

        /// <summary>
        /// Each "OPTIONS" request builds a fresh Options and replaces the one held by Telemetry.
        /// Any other string returns null.
        /// </summary>
        public object GetObject(string strObject)
        {
            switch (strObject)
            {
                case "OPTIONS":
                    telemetry.Options = new Options();
                    return telemetry.Options;
            }

            return null;
        }
    }
}
