using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PlatformCommon.Interface;

namespace PlatformCommon
{
    /// <summary>
    /// The platform's servo drives, reached through the drive server (ICSC) on this machine. It
    /// carries the servos' commands (BellarexServoManager, by device index) to the drives and their
    /// reports back. With Virtual set no drive is touched: the commands are kept here and each
    /// drive reports what it was last told (targets reached at once).
    /// </summary>
    public class BellarexManager
    {
        public const int UserFlagShip = 0x1, UserFlagCalibrate = 0x2, UserFlagBlocks = 0x4;

        static readonly BellarexVars[] updateVars =
        {
            BellarexVars.StatusWord, BellarexVars.PositionActual, BellarexVars.VelocityActual, BellarexVars.FollowingErrorActual,
            BellarexVars.DigitalInputs, BellarexVars.DigitalOutputs, BellarexVars.Status_Flags, BellarexVars.User_Flags,
            BellarexVars.Drive_Temp, BellarexVars.Drive_IIt, BellarexVars.Drive_Error
        };

        readonly IPlatform owner;
        ICSC.Client client;
        bool open;
        bool positionsKnown;
        /// <summary>What was last written, by device and object; with Virtual set, the drives themselves.</summary>
        readonly Dictionary<long, long> written = new Dictionary<long, long>();
        readonly Dictionary<int, int> virtualEeprom = new Dictionary<int, int>();
        readonly Dictionary<long, long> lastRead = new Dictionary<long, long>();
        /// <summary>Guards the two dictionaries: the pages read and write from the window's thread.</summary>
        readonly object sync = new object();
        readonly Stopwatch sampleWatch = Stopwatch.StartNew();

        public string Host = "127.0.0.1";
        public int Port = ICSC.Server.DefaultPort;
        public bool Virtual;
        /// <summary>Update paces itself to the server's data monitor at this rate.</summary>
        public ICSC.SampleDataRate SampleRate = ICSC.SampleDataRate.Hz1000;
        public object LockObject = new object();

        public BellarexManager(IPlatform owner)
        {
            this.owner = owner;
        }

        BellarexServoManager Servo
        {
            get { return (BellarexServoManager)owner.GetObject("Servo"); }
        }

        ICSC.Client Client
        {
            get { return client ?? throw new InvalidOperationException("Drives not connected"); }
        }

        public int DeviceCount
        {
            get { return !open ? 0 : Virtual ? Servo.Count : client.DeviceCount; }
        }

        /// <summary>Connects to the drive server; throws (COMException) when it is not there.</summary>
        public void Open()
        {
            Close();
            if (!Virtual)
                client = new ICSC.Client(Host, Port);
            open = true;
            positionsKnown = false;
            lock (sync)
            {
                written.Clear();
                lastRead.Clear();
            }
        }

        public void Close()
        {
            client?.Dispose();
            client = null;
            open = false;
        }

        public bool IsAllOpen()
        {
            return open && (Virtual || client.IsOpen);
        }

        public string GetInfo()
        {
            return Virtual ? "Virtual Drives (" + Servo.Count + ")" : client?.Info;
        }

        /// <summary>
        /// Brings the drives to a known start after connecting: out of switch-on disabled, profile
        /// position mode, their following error window, and every target where the drive stands.
        /// </summary>
        public void Init()
        {
            int[] all = Devices(BellarexDeviceMask.All);
            Write(BellarexVars.ControlWord, all, d => (long)BellarexCommandWord.Shutdown);
            Write(BellarexVars.ModesOfOperation, all, d => 1);
            Write(BellarexVars.FollowingErrorWindow, all, d => (long)Item(d).Configuration.MaxFollowingError);
            Update(true);
            foreach (var item in Servo.Items)
            {
                item.TargetCounts = item.Output.Position;
                item.InputEnabled = false;
                item.InputMode = BellarexInputMode.Disabled;
            }
            WritePosTarget(BellarexDeviceMask.All);
        }

        /// <summary>
        /// Reads every drive's report into its servo. Without force it first waits for the next
        /// sample of the server's monitor (SampleRate). A reply that does not come throws an
        /// AggregateException around "Timeout"; a lost server, one around "Error".
        /// </summary>
        public void Update(bool force = false)
        {
            if (!force)
            {
                double periodMs = 1000.0 / (int)SampleRate;
                while (sampleWatch.Elapsed.TotalMilliseconds < periodMs)
                    Thread.Sleep(0);
            }
            sampleWatch.Restart();

            int[] devices = Devices(BellarexDeviceMask.All);
            long[] values;
            if (Virtual)
                values = devices.SelectMany(d => updateVars.Select(v => VirtualRead(d, v))).ToArray();
            else
            {
                try
                {
                    values = Client.Read(devices, updateVars.Select(v => (int)v).ToArray());
                }
                catch (TimeoutException)
                {
                    throw new AggregateException(new Exception("Timeout"));
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    throw new AggregateException(new Exception("Error", ex));
                }
            }

            for (int i = 0; i < devices.Length; i++)
            {
                var item = Item(devices[i]);
                var output = item.Output;
                var v = values.Skip(i * updateVars.Length).Take(updateVars.Length).ToArray();
                lock (sync)
                    for (int j = 0; j < updateVars.Length; j++)
                        lastRead[Key(devices[i], updateVars[j])] = v[j];
                if (positionsKnown)
                    output.AddDistance(Math.Abs(v[1] - output.Position) / item.CountsPerUnit);
                output.StatusWord = (int)v[0];
                output.Position = v[1];
                output.Velocity = v[2];
                output.FollowingError = v[3];
                output.RefError = v[3] / item.CountsPerUnit;
                output.DigitalInputs = v[4];
                output.DigitalOutputs = v[5];
                output.StatusFlags = v[6];
                output.UserFlags = v[7];
                output.DriveTemp = v[8];
                output.DriveIIt = v[9];
                output.ErrorCode = v[10];
            }
            positionsKnown = true;
            Servo.AddSample();
        }

        /// <summary>What a virtual drive reports: its last orders carried out.</summary>
        long VirtualRead(int device, BellarexVars var)
        {
            long control = Written(device, BellarexVars.ControlWord), mode = Written(device, BellarexVars.ModesOfOperation);
            switch (var)
            {
                case BellarexVars.StatusWord:
                    int state = (control & 0x0F) == 0x0F ? 0x27 : (control & 0x06) == 0x06 ? 0x21 : 0x40;
                    return state | 0x400 | (mode == 6 ? 0x1000 : 0);
                case BellarexVars.PositionActual:
                    return Written(device, BellarexVars.PositionTarget);
                case BellarexVars.Status_Flags:
                    return 0x1;
                case BellarexVars.VelocityActual:
                case BellarexVars.FollowingErrorActual:
                    return 0;
                default:
                    return Written(device, var);
            }
        }

        long Written(int device, BellarexVars var)
        {
            lock (sync)
            {
                written.TryGetValue(Key(device, var), out long value);
                return value;
            }
        }

        static long Key(int device, BellarexVars var)
        {
            return ((long)device << 32) | (uint)var;
        }

        BellarexServoItem Item(int device)
        {
            return Servo.GetByIndex(device);
        }

        /// <summary>The devices a mask takes, in index order.</summary>
        int[] Devices(BellarexDeviceMask mask)
        {
            return Servo.Items.Where(i => mask == BellarexDeviceMask.All || (mask == BellarexDeviceMask.Linear) == (i.Type == BellarexServoType.Linear))
                .Select(i => i.Index).OrderBy(i => i).ToArray();
        }

        /// <summary>Writes to the open drives; with none open there is nothing to write to.</summary>
        internal void Write(BellarexVars var, int[] devices, Func<int, long> value)
        {
            if (devices.Length == 0 || !open)
                return;
            long[] values = devices.Select(value).ToArray();
            if (!Virtual)
                Client.Write((int)var, devices, values);
            lock (sync)
                for (int i = 0; i < devices.Length; i++)
                    written[Key(devices[i], var)] = values[i];
        }

        long[] Read(BellarexVars var, int[] devices)
        {
            return Virtual ? devices.Select(d => VirtualRead(d, var)).ToArray() : Client.Read(devices, new[] { (int)var });
        }

        /// <summary>The control word last written to a device, with only its state bits (no halt, no set-point).</summary>
        long ControlState(int device)
        {
            return Written(device, BellarexVars.ControlWord) & 0x0F;
        }

        /// <summary>Writes a value to every drive; without force, only when some drive was last given another value.</summary>
        public void WriteAll(BellarexVars var, short value, bool force)
        {
            int[] all = Devices(BellarexDeviceMask.All);
            if (!force && all.All(d => Written(d, var) == value))
                return;
            Write(var, all, d => value);
        }

        /// <summary>One value per drive in index order, boxed as the bus carries it; without force the last Update's values serve where it read the object.</summary>
        public List<object> ReadAll(BellarexVars var, bool force)
        {
            int[] all = Devices(BellarexDeviceMask.All);
            long[] values = null;
            lock (sync)
                if (!force && all.All(d => lastRead.ContainsKey(Key(d, var))))
                    values = all.Select(d => lastRead[Key(d, var)]).ToArray();
            values = values ?? Read(var, all);
            return values.Select(v => BellarexObjects.Box(var, v)).ToList();
        }

        public void WriteEnable(BellarexDeviceMask mask)
        {
            int[] devices = Devices(mask);
            Write(BellarexVars.ControlWord, devices, d => (long)BellarexCommandWord.Shutdown);
            Write(BellarexVars.ControlWord, devices, d => (long)BellarexCommandWord.SwitchOn);
            Write(BellarexVars.ControlWord, devices, d => (long)BellarexCommandWord.EnableOperation);
        }

        public void WriteDisable(BellarexDeviceMask mask)
        {
            Write(BellarexVars.ControlWord, Devices(mask), d => (long)BellarexCommandWord.Shutdown);
        }

        public void WriteHaltMask(BellarexDeviceMask mask)
        {
            Write(BellarexVars.ControlWord, Devices(mask), d => ControlState(d) | 0x100);
        }

        public void WritePosProfile(BellarexDeviceMask mask)
        {
            int[] devices = Devices(mask);
            Write(BellarexVars.ProfileVelocity, devices, d => Item(d).ProfileVelocityCounts);
            Write(BellarexVars.ProfileAcceleration, devices, d => Item(d).ProfileAccelerationCounts);
            Write(BellarexVars.ProfileDeceleration, devices, d => Item(d).ProfileAccelerationCounts);
        }

        public void WritePosTarget(BellarexDeviceMask mask)
        {
            Write(BellarexVars.PositionTarget, Devices(mask), d => Item(d).TargetCounts);
        }

        /// <summary>Profile position mode with absolute targets.</summary>
        public void WriteAbsolute(BellarexDeviceMask mask)
        {
            Write(BellarexVars.ModesOfOperation, Devices(mask), d => 1);
        }

        /// <summary>Starts the move to the written target: the halt is released and a new set-point given.</summary>
        public void WriteAbsoluteBegin(BellarexDeviceMask mask)
        {
            Begin(Devices(mask));
        }

        /// <summary>Releases the halt and raises the set-point bit: a new target, or the start of homing.</summary>
        internal void Begin(int[] devices)
        {
            Write(BellarexVars.ControlWord, devices, ControlState);
            Write(BellarexVars.ControlWord, devices, d => ControlState(d) | 0x10);
        }

        /// <summary>Cyclic position mode: the drives follow every written target at once.</summary>
        public void WriteAbsoluteInstant(BellarexDeviceMask mask)
        {
            int[] devices = Devices(mask);
            Write(BellarexVars.ModesOfOperation, devices, d => 8);
            Write(BellarexVars.ControlWord, devices, ControlState);
        }

        public void WriteHomeProfile(BellarexDeviceMask mask)
        {
            WriteHomeProfile(Devices(mask), -1, -1, -1, -1);
        }

        /// <summary>Speed (per minute), acceleration (per second squared), current ratio and offset (counts); a negative value takes the servo's own.</summary>
        internal void WriteHomeProfile(int[] devices, double speed, double acceleration, double current, double offset)
        {
            Write(BellarexVars.HomingSpeed, devices, d => speed < 0 ? Item(d).HomeSpeedCounts : (long)(speed / 60 * Item(d).CountsPerUnit));
            Write(BellarexVars.HomingAcceleration, devices, d => acceleration < 0 ? Item(d).HomeAccelerationCounts : (long)(acceleration * Item(d).CountsPerUnit));
            Write(BellarexVars.Homing_Current, devices, d => current < 0 ? Item(d).HomeCurrent : (long)(current * 1000));
            Write(BellarexVars.HomingOffset, devices, d => offset < 0 ? (long)Item(d).Configuration.OffsetHome : (long)offset);
        }

        public void WriteHomingMethod(BellarexHomingMethod method, BellarexDeviceMask mask)
        {
            WriteHomingMethod(method, Devices(mask));
        }

        internal void WriteHomingMethod(BellarexHomingMethod method, int[] devices)
        {
            Write(BellarexVars.HomingMethod, devices, d => (long)method);
        }

        /// <summary>Mode 1: after homing the position is the homing offset; mode 0: it is zero.</summary>
        public void WriteHomingOffsetMode(int mode, BellarexDeviceMask mask)
        {
            Write(BellarexVars.Homing_OffsetMode, Devices(mask), d => mode);
        }

        public void WriteHoming(BellarexDeviceMask mask)
        {
            WriteHoming(Devices(mask));
        }

        /// <summary>Homing mode; WriteHomingBegin then starts it.</summary>
        internal void WriteHoming(int[] devices)
        {
            Write(BellarexVars.ModesOfOperation, devices, d => 6);
        }

        public void WriteHomingBegin(BellarexDeviceMask mask)
        {
            Begin(Devices(mask));
        }

        public void WriteForceBrakeOff(bool off, BellarexDeviceMask mask)
        {
            WriteForceBrakeOff(off, Devices(mask));
        }

        internal void WriteForceBrakeOff(bool off, int[] devices)
        {
            Write(BellarexVars.Brake_ForceOff, devices, d => off ? 1 : 0);
        }

        public void WriteTuning(BellarexServoTuning tuning, BellarexDeviceMask mask)
        {
            if (tuning == null)
                return;
            int[] devices = Devices(mask);
            Write(BellarexVars.Tuning_PositionGain, devices, d => tuning.PositionGain);
            Write(BellarexVars.Tuning_VelocityGain, devices, d => tuning.VelocityGain);
            Write(BellarexVars.Tuning_IntegralGain, devices, d => tuning.IntegralGain);
        }

        public void WriteDout(int device, BellarexDout dout, bool on)
        {
            var output = Item(device).Output;
            output.DigitalOutputs = on ? output.DigitalOutputs | (long)dout : output.DigitalOutputs & ~(long)dout;
            Write(BellarexVars.DigitalOutputs, new[] { device }, d => output.DigitalOutputs);
        }

        /// <summary>Writing false clears the latched capture (the motion button's press).</summary>
        public void WriteFastCapture1(int device, bool on)
        {
            Write(BellarexVars.FastCapture1_Latch, new[] { device }, d => on ? 1 : 0);
            Item(device).Output.StatusFlags = on ? Item(device).Output.StatusFlags | 0x2 : Item(device).Output.StatusFlags & ~0x2L;
        }

        bool GetUserFlag(int device, int flag)
        {
            return (Read(BellarexVars.User_Flags, new[] { device })[0] & flag) != 0;
        }

        /// <summary>The user flags are kept by the drive across power cycles.</summary>
        void SetUserFlag(int device, int flag, bool on)
        {
            long flags = Read(BellarexVars.User_Flags, new[] { device })[0];
            Write(BellarexVars.User_Flags, new[] { device }, d => on ? flags | flag : flags & ~flag);
        }

        public bool GetBlocks(int device)
        {
            return GetUserFlag(device, UserFlagBlocks);
        }

        public void SetBlocks(int device, bool on)
        {
            SetUserFlag(device, UserFlagBlocks, on);
        }

        public bool GetCalibrate(int device)
        {
            return GetUserFlag(device, UserFlagCalibrate);
        }

        public void SetCalibrate(int device, bool on)
        {
            SetUserFlag(device, UserFlagCalibrate, on);
        }

        public void SetShip(int device, bool on)
        {
            SetUserFlag(device, UserFlagShip, on);
        }

        public int ReadEEPROM(int device, int id)
        {
            if (Virtual)
            {
                virtualEeprom.TryGetValue(id, out int value);
                return value;
            }
            return Client.ReadEEPROM(device, id);
        }

        public void WriteEEPROM(int device, int id, int value)
        {
            if (Virtual)
                virtualEeprom[id] = value;
            else
                Client.WriteEEPROM(device, id, value);
        }

        public void StoreEEPROM(int device)
        {
            if (!Virtual)
                Client.StoreEEPROM(device);
        }

        public void RebootAllDevices()
        {
            if (Virtual)
                lock (sync)
                    written.Clear();
            else
                Client.Reboot();
        }

        /// <summary>A drive by its servo's name (LEFT, RIGHT, REAR, ROTATION), or null.</summary>
        public BellarexDevice GetDevice(string name)
        {
            var item = Servo.Get(name);
            return item == null ? null : new BellarexDevice(this, item.Index);
        }
    }
}
