/*
 * Adapts a Telemetry object to the platform's IModule contract for the games listed in
 * Description. The constructor builds Telemetry with this module and its key, Init starts it, Poll
 * forwards each poll, and Close shuts it down. The Info, NewInfo and IsInitialized properties read
 * straight through to that same object.
 */
using System;
using System.Windows.Forms;

namespace Obdato
{
    // Raised by Options when the listen port or the forward list changes
    public delegate void ObdatoSettingsChanged();

    class Module : PlatformCommon.Interface.IModule
    {
        /// <summary>
        /// Created in the constructor, so every member below can use it without a null check.
        /// </summary>
        private Telemetry telemetry;

        public string Key { get {return "OBDATO";} }
        public string Name { get {return "Obdatos";} }
        public string Description { get {return "==Supported Games==\r\n\r\nDIRT, GRID, F1, etc..\r\n\r\nEA SPORTS WRC (2023)\r\n\r\n==Instructions==\r\n\r\nRequires modification to config XML file.\r\n\r\n(Some games may require V-Sync enabled for correct acceleration output)\r\n\r\n=Automatic Method=\r\n\r\nUse Auto Configure button below.\r\n\r\n=Manual Method=\r\n\r\nRequires edit of configuration file with WORDPAD:\r\n'C:\\Users\\[user]\\Documents\\My Games\\[gametitle]\\hardwaresettings\\hardware_settings_config.xml'\r\n\r\nDIRT Rally and newer:\r\n\r\nFind and update this entry:\r\n<udp enabled=\"true\" ip=\"127.0.0.1\" port=\"20777\" delay=\"1\" extradata=\"1\"/>\r\n\r\nOlder Obdatos Titles:\r\n\r\nFind and update this entry:\r\n<motion enabled=\"true\" ip=\"127.0.0.1\" port=\"20777\" delay=\"1\" extradata=\"1\"/>\r\n\r\n\r\n\r\n"; } }
        public string[] ProcessName { get {return new string[] {"WRC"}; } }
        public string[] WindowClass { get { return new string[] { "NeonClass_41", "EGO_WindowClass" }; } }
        public string[] WindowTitle { get { return null; } }

        public PlatformCommon.TelemetryInfo Info { get { return telemetry.Info; } }
        public PlatformCommon.TelemetryInfo NewInfo { get { return telemetry.NewInfo; } }
        public bool IsInitialized { get { return telemetry.IsInitialized; } }

        public Module()
        {
            // Key returns a constant, so it can be read here before any other setup.
            telemetry = new Telemetry(this, Key);
        }

        public void Init(IntPtr m_hWnd)
        {
            this.telemetry.StartUp();
        }

        public void Close()
        {
            this.telemetry.ShutDown();
        }

        public void Poll()
        {
            telemetry.Poll();
        }

        /// <summary>
        /// Looks up a named object exposed by the telemetry.
        /// </summary>
        public object GetObject(string name)
        {
            // A switch on a null string matches no case, so a null name falls through to the null
            // return instead of throwing.
            switch (name)
            {
                case "OPTIONS": return this.telemetry.Options;
                case "VARIANTS": return this.telemetry.Variants;
            }

            return null;
        }
    }
}
