/*
 * Adapts a game telemetry reader to the host's IModule interface. It reports a fixed key, name,
 * description and the process names to search for, and forwards every lifecycle and data call to
 * one Telemetry object built in the constructor. Init, Poll and Close map to StartUp, Poll and
 * ShutDown, and Info and NewInfo come straight from that object.
 */
using System;
using PlatformCommon.Interface;

namespace Spintires
{
    class Module : IModule
    {
        /// <summary>
        /// Built once in the constructor, so the forwarding members below can use it even before
        /// Init runs.
        /// </summary>
        private Telemetry mTelemetry;

        public string Key
        {
            get
            {
                return "SPINTIRES";
            }
        }

        public string Name
        {
            get
            {
                return "Spintires";
            }
        }

        public string Description
        {
            get
            {
                return "==Supported Games==\r\n\r\nSpinTires\r\nMudRunner\r\nSnowRunner\r\nExpeditions\r\nRoadCraft\r\n\r\n==Instructions==\r\n\r\nNo special instructions.\r\n\r\n";
            }
        }

        public string[] ProcessName
        {
            get
            {
                // PollData tells the games apart by comparing the name in lower case.
                return new string[] { "SpinTires", "MudRunner", "SnowRunner", "Expeditions", "RoadCraft - Retail" };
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
            // Telemetry calls back into this module for ProcessName when it searches for the game.
            mTelemetry = new Telemetry(this, Key);
        }

        public void Init(IntPtr m_hWnd)
        {
            // The window handle is not used; StartUp clears the pointer lock before searching.
            mTelemetry.StartUp();
        }

        public void Close()
        {
            // Only clears the initialized flag; pointers that were already found are kept.
            mTelemetry.ShutDown();
        }

        public void Poll()
        {
            mTelemetry.Poll();
        }

        public object GetObject(string strObject)
        {
            // Each request creates a new Options, which Telemetry then writes its debug text to.
            if (strObject == "OPTIONS")
            {
                mTelemetry.Options = new Options();
                return mTelemetry.Options;
            }

            return null;
        }
    }
}
