/*
 * Adapts the Live For Speed telemetry reader to the platform's IModule interface. The constructor
 * creates one Telemetry instance, and every status property and every lifecycle call is forwarded
 * to it. Of the three lists used to identify the game, only the window-class list is filled. The
 * options panel is built and handed out only when it is requested by name.
 */
using System;
using System.Windows.Forms;
using PlatformCommon.Interface;

namespace LFS
{
    internal class Module : IModule
    {
        #region IModule Properties

        /// <summary>
        /// The same key is passed to Telemetry, which stamps it on both of its TelemetryInfo
        /// objects.
        /// </summary>
        public string Key
        {
            get { return "LFS"; }
        }

        public string Name
        {
            get { return "Live For Speed"; }
        }

        /// <summary>
        /// The ports listed here, 32002 and 32003, are the ones Telemetry.StartUp binds. The values
        /// match what Options.UpdateCFG writes.
        /// </summary>
        public string Description
        {
            get { return "==Supported Games==\r\n\r\nLive For Speed\r\n\r\n" +
                         "==Instructions==\r\n\r\n" +
                         "Requires edit of configuration file with NOTEPAD:\r\n'[gamepath]\\cfg.txt'\r\n\r\n" +
                         "=Automatic Method=\r\n\r\n" +
                         "Use Auto Configuration button below\r\n\r\n" +
                         "=Manual Method=\r\n\r\n" +
                         "Find and update these entries:\r\n\r\n" +
                         "OutSim Mode 2\r\n" +
                         "OutSim Delay 1\r\n" +
                         "OutSim IP 127.0.0.1\r\n" +
                         "OutSim Port 32002\r\n" +
                         "OutSim ID 0\r\n" +
                         "OutGauge Mode 2\r\n" +
                         "OutGauge Delay 1\r\n" +
                         "OutGauge IP 127.0.0.1\r\n" +
                         "OutGauge Port 32003\r\n" +
                         "OutGauge ID 0\r\n\r\n"; }
        }

        public string[] ProcessName
        {
            get { return null; }
        }

        public string[] WindowClass
        {
            get { return new string[] { "LFS" }; }
        }

        public string[] WindowTitle
        {
            get { return null; }
        }

        /// <summary>
        /// This is the snapshot copied at the end of each Poll, not the object being filled by the
        /// network reads.
        /// </summary>
        public PlatformCommon.TelemetryInfo Info
        {
            get { return handler.Info; }
        }

        public PlatformCommon.TelemetryInfo NewInfo
        {
            get { return handler.NewInfo; }
        }

        private Telemetry handler;

        public bool IsInitialized
        {
            get { return handler.IsInitialized; }
        }

        #endregion IModule Properties

        public Module()
        {
            // The handler is created here, so the forwarding getters never touch a null handler,
            // even before Init.
            handler = new Telemetry(Key);
        }

        #region IModule Functions

        /// <summary>
        /// The window handle is ignored. Whether binding the sockets worked is reported through
        /// IsInitialized, not by an exception.
        /// </summary>
        public void Init(IntPtr m_hWnd)
        {
            handler.StartUp();
        }

        public void Close()
        {
            handler.ShutDown();
        }

        public void Poll()
        {
            handler.Poll();
        }

        public object GetObject(string strObject)
        {
            // The comparison is case-sensitive. Each call builds a fresh Options control and
            // replaces the one stored on the handler.
            if(strObject == "OPTIONS")
            {
                handler.Options = new Options();
                return handler.Options;
            }

            return null;
        }

        #endregion IModule Functions
    }
}
