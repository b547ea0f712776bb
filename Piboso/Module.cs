/*
 * Adapts the telemetry reader to the IModule interface. Each member forwards to one Telemetry
 * instance built in the constructor. Init opens the game's shared memory, Poll refreshes Info and
 * NewInfo, and Close releases it. GetObject returns a settings control for the "OPTIONS" name and
 * null for any other name.
 */
using System;
using System.Linq;

using PlatformCommon.Interface;

using PlatformCommon;


namespace Piboso
{
    class Module : IModule
    {
        Telemetry mTelemetry;

        public string Key { get { return "PIBOSO"; } }
        public string Name { get { return "PiBoSo"; } }
        public string Description
        {
            get
            {
                return
                    "==Supported Games==\r\n\r\nKart Racing Pro\r\nWorld Racing Series\r\n\r\n==Instructions==\r\n\r\nRequires supplied plugin files from 'PiBoSo_Plugins' folder.\r\n\r\nInstall supplied plugin into \r\n\r\nWorld Racing Series:\r\n\r\n'[gamepath]\\wrs\\plugins'\r\n\r\nKart Racing Pro:\r\n\r\n'[gamepath]\\plugins'\r\n \r\n";
            }
        }

        public string[] ProcessName { get { return null; } }
        /// <summary>
        /// Only a window class is given; ProcessName and WindowTitle return null.
        /// </summary>
        public string[] WindowClass { get { return new string[] { "Core Window Class" }; } }
        public string[] WindowTitle { get { return null; } }

        public TelemetryInfo Info { get { return mTelemetry.Info; } }
        public TelemetryInfo NewInfo { get { return mTelemetry.NewInfo; } }

        public bool IsInitialized { get { return mTelemetry.IsInitialized; } }

        public Module()
        {
            mTelemetry = new Telemetry(Key);
        }

        /// <summary>
        /// The window handle is not used. If the shared memory cannot be opened, IsInitialized
        /// stays false.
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
            switch (strObject)
            {
                default:
                    return null;
                case "OPTIONS":
                    {
                        // Each request builds a new control and replaces any earlier one stored on
                        // the Telemetry.
                        mTelemetry.Options = new Options();
                        return mTelemetry.Options;
                    }
            }
        }
    }
}
