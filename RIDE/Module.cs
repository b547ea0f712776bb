/*
 * Presents the RIDE plugin to the host through IModule. It supplies fixed identity strings and the
 * executable names to search for, and forwards startup, shutdown and polling to the one Telemetry
 * instance built in its constructor. Info, NewInfo and IsInitialized are read straight from that
 * instance, so the host sees whatever the latest Poll left there.
 */
using System;
using PlatformCommon.Interface;

namespace RIDE
{
    class Module : IModule
    {
        private Telemetry mTelemetry;

        public string Key
        {
            get
            {
                return "RIDE";
            }
        }

        public string Name
        {
            get
            {
                return "RIDE";
            }
        }

        public string Description
        {
            get
            {
                return "==Supported Games==\r\n\r\nRIDE 4\r\n\r\n==Instructions==\r\n\r\nNo special instructions.\r\n\r\n\r\n\r\n";
            }
        }

        public string[] ProcessName
        {
            get
            {
                // Telemetry passes both names to ProcessMemory.Find, and later matches the found
                // file name against lower-case forms of them to pick the game version.
                return new string[] { "ride4-Win64-Shipping", "ride5-Win64-Shipping" };  
            }
        }

        public string[] WindowClass
        {
            get
            {
                return null;
            }
        }

        public string[] WindowTitle
        {
            get
            {
                return null;
            }
        }

        public PlatformCommon.TelemetryInfo Info
        {
            get { return mTelemetry.Info; }
        }

        public PlatformCommon.TelemetryInfo NewInfo
        {
            get { return mTelemetry.NewInfo; }
        }

        public bool IsInitialized
        {
            get { return mTelemetry.IsInitialized; }
        }

        public Module()
        {
            // Key is handed on so that both TelemetryInfo snapshots that Telemetry creates carry
            // this module's key.
            mTelemetry = new Telemetry(this, Key);
        }

        /// <summary>
        /// The window handle is ignored, because startup only searches for a process by name.
        /// </summary>
        public void Init(IntPtr m_hWnd)
        {
            mTelemetry.StartUp();
        }

        public void Close()
        {
            mTelemetry.ShutDown();
        }

        public void Poll()
        {
            mTelemetry.Poll();
        }

        public object GetObject(string strObject)
        {
            // Each "OPTIONS" request builds a new Options and gives it to Telemetry, replacing any
            // earlier one, so debug text goes to the most recent instance. Any other name returns
            // null.
            if (strObject == "OPTIONS")
            {
                mTelemetry.Options = new Options();
                return mTelemetry.Options;
            }

            return null;
        }
    }
}
