/*
 * Exposes the game's telemetry to the host as an IModule. Its identification properties tell the
 * host which process to look for. Init, Poll and Close, and the Info, NewInfo and IsInitialized
 * properties, are all forwarded to one Telemetry instance built in the constructor.
 */
using System;
using PlatformCommon.Interface;

namespace JDM
{
    internal class Module : IModule
    {
        #region IModule Members

        public string Key => "JDM";
        public string Name => "JDM: Japanese Drift Master";
        public string Description => "==Supported Games==\r\n\r\nJDM: Japanese Drift Master\r\n\r\n==Instructions==\r\n\r\nNo special instructions.\r\n\r\n\r\n\r\n";
        /// <summary>
        /// Telemetry passes these names to ProcessMemory.Find when it searches for the game; window
        /// class and title matching are left null.
        /// </summary>
        public string[] ProcessName => new string[] { "JDM-Win64-Shipping" };
        public string[] WindowClass => null;
        public string[] WindowTitle => null;

        public PlatformCommon.TelemetryInfo Info => mTelemetry.Info;
        public PlatformCommon.TelemetryInfo NewInfo => mTelemetry.NewInfo;
        public bool IsInitialized => mTelemetry.IsInitialized;

        #endregion

        #region Private Members

        private Telemetry mTelemetry;

        #endregion

        public Module()
        {
            // Passes itself so Telemetry can read ProcessName when it searches. Key labels both
            // TelemetryInfo snapshots.
            mTelemetry = new Telemetry(this, this.Key);
        }

        #region Plugin Exports

        public void Init(IntPtr m_hWnd) { mTelemetry.StartUp(); }
        public void Close() { mTelemetry.ShutDown(); }
        public void Poll() { mTelemetry.Poll(); }
        /// <summary>
        /// Each "OPTIONS" request builds a fresh Options and attaches it to the telemetry, which
        /// then pushes status text into it on every poll. Any other name yields null.
        /// </summary>
        public object GetObject(string strObject)
        {
            if (strObject == "OPTIONS")
            {
                mTelemetry.Options = new Options();
                return mTelemetry.Options;
            }
            else
                return null;
        }

        #endregion
    }
}
