/*
 * Adapts the module interface onto a Telemetry object created in the constructor, so Init, Poll
 * and Close forward to its start-up, poll and shut-down calls. Info, NewInfo and IsInitialized
 * read straight through to that object.
 */
using System;

using PlatformCommon.Interface;
using PlatformCommon;

namespace JalteTor
{
    class Module : IModule
    {
        public string Key { get { return "JALTETOR"; } }
        public string Name { get { return "Video Player"; } }
        public string Description { get { return "==Supported Software==\r\n\r\nJalteTor VR Player 3.0\r\nSteamVR Media Player\r\nMAGIX VR-X Player\r\nMPC-HC or MPC-BE\r\n\r\n==Instructions==\r\n\r\nJalteTor VR Player 3.0:\r\nUnder Preferences put a check on 'Primary' with UDP port 7755\r\n\r\nSteamVR Media Player:\r\nNo Special Instructions\r\n\r\nMAGIX VR-X Player:\r\nNo Special Instructions\r\n \r\nMPC-HC or MPC-BE:\r\nEnable the Web Interface in Player->Web Interface on default port 13579\r\n\r\n"; } }
        /// <summary>
        /// Detection relies on process names alone, since the window class and title lists are
        /// null.
        /// </summary>
        public string[] ProcessName { get { return ["steamvr_media_player", "VR-X Player", "VRPLAYER64"]; } }
        public string[] WindowClass { get { return null; } }
        public string[] WindowTitle { get { return null; } }

        public PlatformCommon.TelemetryInfo Info { get { return telemetry.Info; } }
        public PlatformCommon.TelemetryInfo NewInfo { get { return telemetry.NewInfo; } }
        Telemetry telemetry;

        public bool IsInitialized { get { return telemetry.IsInitialized; } }
        public Module()
        {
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
            if (strObject == "OPTIONS")
            {
                return telemetry.Options;
            }
            else if (strObject == "COMMAND")
            {
                string temp = telemetry.Command;
                // Reading COMMAND consumes it, so a second call before a new command returns an
                // empty string rather than repeating the last one.
                telemetry.Command = "";
                return temp;
            }

            // Any other name, including null, yields null.
            return null;
        }
    }
}
