/*
 * Adapts the DCS telemetry reader to the host's IModule contract by forwarding lifecycle calls and
 * data properties to one Telemetry instance created in the constructor. The host calls Init to
 * open the UDP listener, Poll to take a fresh snapshot, and Close to release the socket. GetObject
 * hands out an Options control that is created on first request and stored on the Telemetry
 * object, so the options page and the install notification share the same instance.
 */
using PlatformCommon.Interface;
using System;

namespace DCS
{
    class Module : IModule
    {
        /// <summary>
        /// Created once per module and never replaced, so Info, NewInfo and IsInitialized always
        /// read from the same receiver.
        /// </summary>
        private Telemetry telemetry;

        public string Key
        {
            get
            {
                return "DCS";
            }
        }

        public string Name
        {
            get
            {
                return "DCS Series";
            }
        }

        public string Description
        {
            get
            {
                return
@"==Supported Games==

DCS World
DCS Flaming Cliffs 3
Other DCS Games

==Instructions==

Requires supplied script files from 'DCS_Plugin' folder.

==Automatic Method==

Use Install DCS Plugin button below.

==Manual Method==

Install supplied script file (export.lua) into 
'C:\Users\[username]\Saved Games\DCS\Scripts' folder.

";
            }
        }

        public string[] ProcessName
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Of the three identification lists, only the window class carries a value; the process
        /// name and window title lists are null.
        /// </summary>
        public string[] WindowClass
        {
            get
            {
                return new string[] { "DCS" };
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
            get
            {
                return telemetry.Info;
            }
        }

        public PlatformCommon.TelemetryInfo NewInfo
        {
            get
            {
                return telemetry.NewInfo;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return telemetry.IsInitialized;
            }
        }

        /// <summary>
        /// The module key is also the key given to both TelemetryInfo objects inside Telemetry.
        /// </summary>
        public Module()
        {
            telemetry = new Telemetry(Key);
        }

        /// <summary>
        /// The window handle is not used; startup only binds the UDP listener.
        /// </summary>
        public void Init(IntPtr m_hWnd)
        {
            telemetry.StartUp();
        }

        public void Close()
        {
            telemetry.ShutDown();
        }

        /// <summary>
        /// Each call reads at most one datagram and then replaces Info with a snapshot of NewInfo.
        /// </summary>
        public void Poll()
        {
            telemetry.Poll();
        }

        /// <summary>
        /// Returns the options control for "OPTIONS", a notification for "NOTIFICATION" only while
        /// the plugin is not installed, and null for any other key or once the plugin is installed.
        /// </summary>
        public object GetObject(string strObject)
        {
            if (strObject == "OPTIONS")
            {
                // Lazy creation means whichever key is requested first builds the Options control,
                // and later requests reuse it.
                if (telemetry.Options == null)
                {
                    telemetry.Options = new Options();
                }
                if (telemetry.Options != null)
                {
                    return telemetry.Options;
                }
            }
            else if (strObject == "NOTIFICATION")
            {
                if (telemetry.Options == null)
                {
                    telemetry.Options = new Options();
                }
                // The notification's button calls InstallPlugin on the shared Options instance, so
                // installing from the notification and from the options page go through the same
                // code.
                if (telemetry.Options != null &&
                    !telemetry.Options.IsPluginInstalled)
                {
                    return new PlatformCommon.Controls.NotificationItem("DCS requires additional plugins installed. Do it now.",
                        "Do it now.",
                        new PlatformCommon.Controls.Notification.Callback(telemetry.Options.InstallPlugin));
                }

            }

            return null;
        }
    }
}
