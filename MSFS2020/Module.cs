/*
 * Adapts the SimConnect telemetry source to the host's IModule plugin contract. Identity strings
 * and target process names are fixed. Init, Poll, Close and both telemetry snapshots are forwarded
 * to one Telemetry instance keyed by the module's Key. GetObject is how the host obtains the
 * options object that Telemetry writes its status text into.
 */
using System;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using PlatformCommon.Interface;
using PlatformCommon;

namespace MSFS2020
{
    class Module : IModule
    {
        private Telemetry mTelemetry;

        public Module()
        {
            // Uses the same constant as the Key property, so Telemetry's snapshots carry the
            // module key.
            this.mTelemetry = new Telemetry(this.Key);
        }

        public string Key
        {
            get
            {
                return "MSFS2020";
            }
        }

        public string Name
        {
            get
            {
                return "MS Flight Simulator 2020";
            }
        }

        public string Description
        {
            get
            {
                return
                @"==Supported Games==

Microsoft Flight Simulator 2020,
Microsoft Flight Simulator 2024

==Instructions==

No Special Instructions
";
            }
        }

        public string[] ProcessName
        {
            get
            {
                return new string[] { @"FlightSimulator", @"FlightSimulator2024" };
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

        public TelemetryInfo Info
        {
            get
            {
                return this.mTelemetry.Info;
            }
        }

        public TelemetryInfo NewInfo
        {
            get
            {
                return this.mTelemetry.NewInfo;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return this.mTelemetry.IsInitialized;
            }
        }

        public void Init(IntPtr hWnd)
        {
            this.mTelemetry.StartUp(hWnd);
        }

        public void Close()
        {
            this.mTelemetry.ShutDown();
        }

        public void Poll()
        {
            this.mTelemetry.Poll();
        }

        public object GetObject(string strObject)
        {
            if (strObject == "OPTIONS")
            {
                // Each request replaces Telemetry's Options with a new instance, so status text
                // goes only to the most recently handed-out object.
                this.mTelemetry.Options = new Options();
                return this.mTelemetry.Options;
            }

            return null;
        }
    }

}
