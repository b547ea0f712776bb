/*
 * Adapts the host's IModule interface to a single Telemetry instance created in the constructor.
 * The identity properties are fixed values, and ProcessName supplies the names Telemetry searches
 * for while the game is not running. Init, Close and Poll forward straight to StartUp, ShutDown
 * and Poll. GetObject recognises only "OPTIONS" and returns null for any other key.
 */
using PlatformCommon;
using System;
using PlatformCommon.Interface;

namespace NFSSE
{
    internal class Module : IModule
    {
        private Telemetry telemetry;

        public string Key
        {
            get { return "NFSSE"; }
        }

        public string Name
        {
            get { return "Need For Speed SE"; }
        }

        public string Description
        {
            get
            {
                return 
@"==Supported Games==

Need For Speed: Special Edition - DOSBox

==Instructions==

No special instructions.

";
            }
        }

        public string[] ProcessName
        {
            // Each call returns a new array; Telemetry.PollData passes it to ProcessMemory.Find
            // while no matching process is running.
            get { return new string[] { "DOSBox", "dosbox-74-3-debug" }; }
        }

        public string[] WindowClass
        {
            get { return new string[] { }; }
        }

        public string[] WindowTitle
        {
            get { return null; }
        }

        public TelemetryInfo Info
        {
            // Info is the snapshot replaced on every Telemetry.Poll, while NewInfo is the object
            // PollData writes field by field.
            get { return telemetry.Info; }
        }

        public TelemetryInfo NewInfo
        {
            get { return telemetry.NewInfo; }
        }

        public bool IsInitialized
        {
            get { return telemetry.IsInitialized; }
        }

        public Module()
        {
            telemetry = new Telemetry(this, Key);
        }

        /// <summary>
        /// The window handle is not used; StartUp only sets the initialized flag.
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
            if (strObject == "OPTIONS")
            {
                // Each request builds a fresh Options control and replaces the one the telemetry
                // holds.
                telemetry.Options = new Options();
                return telemetry.Options;
            }

            return null;
        }
    }
}
