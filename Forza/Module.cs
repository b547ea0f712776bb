/*
 * Adapts the Forza telemetry reader to IModule: the constructor builds one Telemetry with this
 * module and its Key, and the lifecycle calls and status properties are forwarded to it, so Init
 * (StartUp) comes before Poll and Close (ShutDown) ends it. GetObject exposes only the options
 * object.
 */
using System;
using PlatformCommon;
using PlatformCommon.Interface;

namespace Forza
{
    class Module : IModule
    {
        private Telemetry telemetry;

        public string Key { get => "FORZA"; }

        public string Name { get => "Forza"; }

        public string Description { get => "==Supported Games==\r\n\r\nForza Motorsport 6 Apex, Forza Motorsport 7, Forza Motorsport (2023)\r\n\r\nForza Horizon 3, Forza Horizon 4, Forza Horizon 5\r\n\r\n==Instructions==\r\n\r\n=UDP Method=\r\n\r\nIn the game's HUD and Gameplay settings set 'Data Out' to On, 'Data Out IP Address' to 127.0.0.1 and 'Data Out IP Port' to the Listen Port below\r\n\r\n=Memory Method=\r\n\r\nSet Listen Mode below to Memory\r\n\r\n"; }

        // The executables of the games; Telemetry tells the game version by the same names
        public string[] ProcessName { get => new string[] { "ForzaMotorsportApex", "ForzaMotorsport7", "forza_gaming.desktop.x64_release_final", "forza_x64_release_final", "ForzaHorizon4", "ForzaHorizon4Demo", "ForzaHorizon5" }; }

        public string[] WindowClass { get => null; }

        public string[] WindowTitle { get => null; }

        public TelemetryInfo Info { get => telemetry.Info; }

        public TelemetryInfo NewInfo { get => telemetry.NewInfo; }

        public bool IsInitialized { get => telemetry.IsInitialized; }

        public Module()
        {
            // Telemetry is built here rather than in Init, so Info, NewInfo, IsInitialized and the
            // OPTIONS object can be read before Init runs.
            telemetry = new Telemetry(this, Key);
        }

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
            // The name is matched exactly and case-sensitively; any other string, including other
            // casing, yields null.
            if (strObject == "OPTIONS")
            {
                return telemetry.Options;
            }

            return null;
        }
    }
}
