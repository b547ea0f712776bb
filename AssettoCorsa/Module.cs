/*
 * Connects the Assetto Corsa telemetry reader to the host's IModule contract. Fixed identity
 * strings describe the module, and every lifecycle and data member forwards to one Telemetry
 * instance made in the constructor with the module key. Init opens the readers, Poll refreshes
 * Info, and Close releases them.
 */
using System;
using System.Reflection;
using PlatformCommon;
using PlatformCommon.Interface;

namespace AssettoCorsa
{
    class Module : IModule
    {
        /// <summary>
        /// Created once in the constructor, so Info, NewInfo and IsInitialized can be read before
        /// Init.
        /// </summary>
        private Telemetry telemetry;

        public string Key
        {
            get { return "ASSETTOCORSA"; }
        }
        public string Name
        {
            get { return "Assetto Corsa"; }
        }
        public string Description
        {
            get { return "==Supported Games==\r\n\r\nAssetto Corsa \r\nAssetto Corsa Competizione\r\nAssetto Corsa EVO\r\n\r\n==Instructions==\r\n\r\nNo special instructions.\r\n \r\n"; }
        }
        public string[] ProcessName
        {
            get { return new string[] { "AssettoCorsaEVO", "AssettoCorsa", "acs", "acs_x86", "acc" }; }
        }
        public string[] WindowClass
        {
            get { return null; }
        }
        public string[] WindowTitle
        {
            get { return null; }
        }
        public TelemetryInfo Info
        {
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
            telemetry = new Telemetry(Key);
        }

        /// <summary>
        /// The window handle is not used. StartUp handles its own failures, so IsInitialized is the
        /// only sign that the mappings opened.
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

        /// <summary>
        /// No named objects are exposed; every name yields null.
        /// </summary>
        public Object GetObject(String strObject)
        {
            return null;
        }
    }
}
