using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Wheel;

namespace Platforms.Base.TurnBox
{
    /// <summary>
    /// The connection to the wheel: opens it, writes settings, profiles and firmware to it as
    /// output reports ([report id][config type][payload length][payload], 64 bytes) and reads its
    /// state report (laid out as DeviceStateLegacy; Reserved0 carries the firmware version and
    /// Reserved1 the G27 mode).
    /// </summary>
    public class DeviceManager
    {
        public class FeedbackState
        {
            public byte Message;
            public int Version;
        }

        public class DeviceState
        {
            public FeedbackState Feedback = new FeedbackState();
        }

        public class ReportFDState
        {
            public int X, Y, Z, RZ;
            public byte Buttons;
        }

        public class DeviceStateG27
        {
            public ReportFDState ReportFD = new ReportFDState();
        }

        const int ReportSize = 64;
        const int RetryMS = 500;

        readonly object sync = new object();
        WheelDevice device;
        bool closed;
        readonly Stopwatch retryWatch = new Stopwatch();
        readonly Stopwatch reportWatch = new Stopwatch();
        /// <summary>Writes not sent at once: the latest of each kind goes out on the next Poll.</summary>
        readonly Dictionary<int, byte[]> pending = new Dictionary<int, byte[]>();

        public DeviceState State = new DeviceState();
        public DeviceStateG27 StateG27 = new DeviceStateG27();

        public bool IsConnected { get { return device != null; } }
        public bool IsG27Mode { get; private set; }
        public bool FirmwareUpdating { get; set; }

        /// <summary>
        /// Opens the wheel when it is not connected, at most every RetryMS; never after Disconnect.
        /// </summary>
        public void TryConnect()
        {
            lock (sync)
            {
                if (device != null || closed || (retryWatch.IsRunning && retryWatch.ElapsedMilliseconds < RetryMS))
                    return;
                retryWatch.Restart();
                device = WheelDevice.Open();
                reportWatch.Restart();
            }
        }

        /// <summary>
        /// Sends what is pending and reads the wheel's state (with wait, up to timeoutMS for a
        /// report). A wheel that fails or sends nothing for timeoutMS counts as gone.
        /// </summary>
        public void Poll(bool wait, int timeoutMS)
        {
            lock (sync)
            {
                if (device == null)
                    return;
                try
                {
                    foreach (byte[] report in pending.Values)
                        device.Write(report);
                    pending.Clear();
                    byte[] state = device.Read(wait ? timeoutMS : 0);
                    if (state != null)
                    {
                        Parse(state);
                        reportWatch.Restart();
                    }
                    else if (reportWatch.ElapsedMilliseconds > timeoutMS)
                        OnDisconnect();
                }
                catch (IOException)
                {
                    OnDisconnect();
                }
            }
        }

        void Parse(byte[] report)
        {
            GCHandle handle = GCHandle.Alloc(report, GCHandleType.Pinned);
            DeviceStateLegacy state = (DeviceStateLegacy)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(DeviceStateLegacy));
            handle.Free();
            State.Feedback.Message = state.Message;
            State.Feedback.Version = state.Reserved0;
            IsG27Mode = state.Reserved1 != 0;
            // The pedal bytes are spread over the signed axis range of X.
            StateG27.ReportFD.X = state.X;
            StateG27.ReportFD.Y = state.Y * 257 - 32767;
            StateG27.ReportFD.Z = state.Z * 257 - 32767;
            StateG27.ReportFD.RZ = state.RZ * 257 - 32767;
            StateG27.ReportFD.Buttons = state.Buttons;
        }

        /// <summary>
        /// Sends a config; with immediate it is written now, otherwise the latest of its type goes
        /// out on the next Poll (for what is sent on every pass).
        /// </summary>
        public void SetConfig(ConfigType type, byte[] data, bool immediate = false)
        {
            Send(ReportType.REPORT_SETCONFIG, (byte)type, data, immediate);
        }

        public void SetProfile(ConfigPacket packet, bool immediate = false)
        {
            byte[] data = new byte[Marshal.SizeOf(packet)];
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            Marshal.StructureToPtr(packet, handle.AddrOfPinnedObject(), false);
            handle.Free();
            Send(ReportType.REPORT_SETCONFIGCUSTOM, 0, data, immediate);
        }

        void Send(ReportType id, byte type, byte[] data, bool immediate)
        {
            byte[] report = new byte[ReportSize];
            report[0] = (byte)id;
            report[1] = type;
            report[2] = (byte)data.Length;
            Array.Copy(data, 0, report, 3, data.Length);
            lock (sync)
            {
                if (device == null)
                    return;
                if (!immediate)
                {
                    pending[report[0] << 8 | type] = report;
                    return;
                }
                try
                {
                    device.Write(report);
                }
                catch (IOException)
                {
                    OnDisconnect();
                }
            }
        }

        /// <summary>
        /// Closes the wheel for good (the platform is closing).
        /// </summary>
        public void Disconnect()
        {
            lock (sync)
            {
                closed = true;
                OnDisconnect();
            }
        }

        /// <summary>
        /// The wheel is gone (restarted, unplugged): the handle is dropped and TryConnect opens it
        /// again once it is back.
        /// </summary>
        public void OnDisconnect()
        {
            lock (sync)
            {
                device?.Close();
                device = null;
                pending.Clear();
                State.Feedback.Message = (byte)StateType.Disconnect;
                retryWatch.Restart();
            }
        }
    }
}
