using System;
using PlatformCommon;

namespace DSPACE
{
    // Module Extension Delgation Member
    public delegate void DSPACESettingsChanged();

    class Module : PlatformCommon.Interface.IModule
    {
        Telemetry telemetry;


        // Basic Information

        // Return the string name of your platform
        public string Key { get => "DSPACE"; }

        // Return the description of this platform
        public string Name { get => "dSPACE"; }
        /// <summary>
        /// Text shown to the user as the platform description; \r\n line breaks keep the section
        /// layout.
        /// </summary>
        public string Description
        {
            get =>
                "==Supported Games==\r\n" +
                "\r\n" +
                "dSPACE\r\n" +
                "\r\n" +
                "==Instructions==\r\n" +
                "\r\n" +
                "Requires specific ASM model and program\r\n" +
                "\r\n";
        }

        // Checks to see if the process is running
        // If the window is specifed only that window must exist or have a matching title
        public string[] ProcessName { get => new string[] { "SRS-Win64-Shipping" }; }
        /// <summary>
        /// Null means no window class or title check; the process name alone is enough.
        /// </summary>
        public string[] WindowClass { get => null; }
        public string[] WindowTitle { get => null; }

        // Expose telemetry's data variable
        public TelemetryInfo Info { get => telemetry.Info; }
        public TelemetryInfo NewInfo { get => telemetry.NewInfo; }
        public bool IsInitialized { get => telemetry.IsInitialized; }

        // Return the options object, otherwise null
        public object GetObject(string strObject)
        {
            // Only the exact key "OPTIONS" returns the settings object; any other request gives
            // null.
            if (strObject == "OPTIONS")
            {
                return telemetry.Options;
            }
            else
            {
                return null;
            }
        }

        // Constructor
        public Module()
        {
            // Telemetry is built here with the platform key so both TelemetryInfo objects carry it
            // before Init binds the socket.
            telemetry = new Telemetry(Key);
        }

        // Called when the platform is being commissioned
        // Calls Telemetry StartUp to connect to game
        public void Init(IntPtr m_hWnd)
        {
            telemetry.StartUp();
        }

        // Called when platform is being decommissioned
        public void Close()
        {
            telemetry.ShutDown();
        }

        // Called periodically to recieve new data
        // Calls Telemetry Poll to update data and recieve if it exists
        public void Poll()
        {
            // Each call checks for one datagram and republishes Info, so the update rate is tied
            // to how often the host polls.
            telemetry.Poll();
        }
    }
}
