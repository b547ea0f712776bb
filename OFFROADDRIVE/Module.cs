/*
 * Connects the Off Road Drive game to the host's module interface. It names the process to look
 * for, and hands start-up, polling and shutdown to one Telemetry instance, whose state it exposes
 * as Info, NewInfo and IsInitialized.
 */
namespace OFFROADDRIVE {
    using PlatformCommon;
    using PlatformCommon.Interface;
    using System;

    internal class Module : IModule {
        private Telemetry mTelemetry;

        public string Key { get { return "OFFROADDRIVE"; } }
        public string Name { get { return "Off Road Drive"; } }
        public string Description { get { return "==Supported Games==\r\n\r\nOff Road Drive\r\n\r\n==Instructions==\r\n\r\nNo special instructions.\r\n\r\n"; } }
        /// <summary>
        /// While the game is not running, Telemetry passes this array to ProcessMemory.Find.
        /// </summary>
        public string[] ProcessName { get { return (new String[] { "ShippingPC-PP3WorkGame" }); } }
        public string[] WindowClass { get { return null; } }
        public string[] WindowTitle { get { return null; } }
        public TelemetryInfo Info { get { return mTelemetry.Info; } }
        public TelemetryInfo NewInfo { get { return mTelemetry.NewInfo; } }
        public bool IsInitialized { get { return mTelemetry.IsInitialized; } }

        public Module() {
            // Telemetry keeps this module so it can read ProcessName later, and tags its
            // TelemetryInfo with Key.
            mTelemetry = new Telemetry(this, this.Key);
        }

        public void Init(IntPtr m_hWnd) {
            mTelemetry.StartUp();
        }

        public void Close() {
            mTelemetry.ShutDown();
        }

        public void Poll() {
            mTelemetry.Poll();
        }

        public Object GetObject(String strObject) {
            return null;
        }
    }
}
