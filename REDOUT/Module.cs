/*
 * Adapts a Telemetry instance to the IModule interface, forwarding startup, shutdown, polling and
 * telemetry data to it while supplying fixed strings that identify the game and its process.
 */
using PlatformCommon.Interface;
using System;

namespace REDOUT
{
    using System.Reflection;
    using PlatformCommon;

    internal class Module : IModule
    {
        private Telemetry telemetry;

        public Module()
        {
            // The module's Key is handed to Telemetry at construction, so it exists before Init is
            // called.
            telemetry = new Telemetry(Key);
        }

        public string Key => "REDOUT";

        public string Name => "Redout";

        public string Description => "==Supported Games==\r\n\r\nRedout Steam\r\n\r\n==Instructions==\r\n\r\nNo special instructions.\r\n\r\n";

        public string[] ProcessName => new string[] { "redout-Win64-Shipping" };

        public string[] WindowClass => null;

        public string[] WindowTitle => null;

        public TelemetryInfo Info => telemetry.Info;

        public TelemetryInfo NewInfo => telemetry.NewInfo;

        public bool IsInitialized => telemetry.IsInitialized;

        /// <summary>
        /// The window handle is ignored.
        /// </summary>
        public void Init(IntPtr m_hWnd) => telemetry.StartUp();

        public void Close() => telemetry.ShutDown();

        public void Poll() => telemetry.Poll();

        public object GetObject(string strObject)
        {
            return null;
        }
    }
}
