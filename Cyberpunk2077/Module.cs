/*
 * Adapts the telemetry reader to the host's IModule contract. The constructor creates one
 * Telemetry tagged with this module's key, and Init, Poll and Close forward to it. Info, NewInfo
 * and IsInitialized read straight through to that instance. GetObject hands it an Options object,
 * which receives the status text built on each poll.
 */
using PlatformCommon;
using PlatformCommon.Interface;
using System;

namespace Cyberpunk2077 {

    internal class Module : IModule {
        #region Private Fields

        private Telemetry telemetry;

        #endregion Private Fields

        #region Public Constructors

        public Module() {
            telemetry = new Telemetry(this, Key);
        }

        #endregion Public Constructors

        #region Public Properties

        public string Key => "CYBERPUNK2077";

        public string Name => "Cyberpunk 2077";

        public string Description => @"==Supported Games==

Cyberpunk 2077 v1.3 and v2.13+

==Instructions==

No special instructions.

";

        public string[] ProcessName { get { return new[] { "Cyberpunk2077" }; } }

        /// <summary>
        /// Window class and title are null, so the process name is the only identifier given here.
        /// </summary>
        public string[] WindowClass { get { return null; } }

        public string[] WindowTitle { get { return null; } }

        public TelemetryInfo Info => telemetry.Info;

        public TelemetryInfo NewInfo => telemetry.NewInfo;

        public bool IsInitialized => telemetry.IsInitialized;

        #endregion Public Properties

        #region Public Methods

        public void Init(IntPtr m_hWnd) {
            telemetry.StartUp();
        }

        public void Close() {
            telemetry.ShutDown();
        }

        public void Poll() {
            telemetry.Poll();
        }

        /// <summary>
        /// Each "OPTIONS" request builds a new Options and replaces the one the telemetry writes
        /// to; any other string yields null.
        /// </summary>
        public object GetObject(string strObject) {

            if (strObject == "OPTIONS") {
                telemetry.Options = new Options();
                return telemetry.Options;
            }

            return null;
        }

        #endregion Public Methods
    }

}
