/*
 * Plugs the attract loop into the host's IModule contract by forwarding lifecycle calls and status
 * properties to one Telemetry object built with this module's key. It names no process, window
 * class or title to match, so it is not tied to a running game, and its settings are reached only
 * through GetObject("OPTIONS").
 */
using System;
using PlatformCommon.Interface;

namespace ATTRACT
{
    class Module : IModule
    {
        private Telemetry telemetry;

        public String Key { get { return "ATTRACT"; } }
        public String Name { get { return "Attract Loop"; } }
        public String Description { get { return "==Supported Games==\r\n\r\nN/A\r\n\r\n==Instructions==\r\n\r\nUse options window\r\n\r\n \r\n"; } }

        public String[] ProcessName { get { return null; } }
        public String[] WindowClass { get { return null; } }
        public String[] WindowTitle { get { return null; } }
        public PlatformCommon.TelemetryInfo Info { get { return telemetry.Info; } }
        public PlatformCommon.TelemetryInfo NewInfo { get { return telemetry.NewInfo; } }
        public bool IsInitialized { get { return telemetry.IsInitialized; } }

        public Module()
        {
            telemetry = new Telemetry(Key);
        }

        /// <summary>
        /// The window handle is not used; startup only marks the telemetry as initialized.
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

        public Object GetObject(String strObject)
        {
            if (strObject == "OPTIONS")
                return telemetry.Options;
            else
                return null;
        }
    }
}
