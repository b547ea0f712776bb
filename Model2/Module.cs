/*
 * Exposes the Daytona USA telemetry source to the host through IModule. It returns fixed identity
 * strings and the process names to look for. Init, Poll and Close and the Info, NewInfo and
 * IsInitialized properties are all passed on to the one Telemetry instance made in the
 * constructor.
 */
using PlatformCommon.Interface;
using System;

namespace Model2 {
    class Module: IModule {
        private Telemetry telemetry;
        public string Key {
            get {
                return "MODEL2";
            }
        }
        public string Name {
            get {
                return "SEGA Model2";
            }
        }
        public string Description {
            get {
                return "" +
                    "==Supported Games==" + Environment.NewLine + Environment.NewLine +
                    "Daytona USA" + Environment.NewLine + Environment.NewLine +
                    "==Instructions==" + Environment.NewLine + Environment.NewLine +
                    "No special instructions." + Environment.NewLine + Environment.NewLine +
                    "";
            }
        }
        /// <summary>
        /// Telemetry hands both executable names to ProcessMemory.Find, at start-up and again when
        /// it retries after losing the process.
        /// </summary>
        public string[] ProcessName {
            get {
                return new string[] { "emulator", "emulator_multicpu" };
            }
        }
        public string[] WindowClass {
            get {
                return null;
            }
        }
        public string[] WindowTitle {
            get {
                return null;
            }
        }
        public PlatformCommon.TelemetryInfo Info {
            get {
                return telemetry.Info;
            }
        }
        public PlatformCommon.TelemetryInfo NewInfo {
            get {
                return telemetry.NewInfo;
            }
        }
        public bool IsInitialized {
            get {
                return telemetry.IsInitialized;
            }
        }

        public Module() {
            //Constuctor
            telemetry = new Telemetry(this, Key);
        }
        /// <summary>
        /// The window handle is ignored; start-up only searches for the emulator process.
        /// </summary>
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
        /// Each "OPTIONS" request builds a new Options and attaches it to the telemetry, which then
        /// pushes status text to it on every poll. Any other name gives null.
        /// </summary>
        public object GetObject(string strObject) {
            if (strObject == "OPTIONS") {
                telemetry.Options = new Options();
                return telemetry.Options;
            }
            return null;
        }
    }
}
