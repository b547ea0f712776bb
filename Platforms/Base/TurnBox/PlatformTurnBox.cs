/*
 * Runs a USB steering wheel platform. It builds its managers in a staged INIT sequence. On each
 * Poll call it then connects to the device, sends ABS and fan levels derived from telemetry,
 * mirrors mapped joystick inputs into a report for the device, and pushes debounced profile and
 * settings changes. Poll steps the INIT or CLOSE machine first, and runs MainTasks only once
 * SetupObjects has set IsInitialized. Actions add closures to actionQueue under its lock, and
 * MainTasks drains that queue while connected. Profile and settings edits restart stopwatches that
 * PollProfile and PollSettings check, so a burst of edits becomes one write a second later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;
using System.Threading;
using System.Diagnostics;
using System.IO;

using System.Runtime.InteropServices;

using PlatformCommon;
using PlatformCommon.Interface;
using PlatformCommon.Pages;



namespace Platforms.Base.TurnBox
{
    /// <summary>
    /// Base for turn-box platforms. Every Setup method and most identity properties are virtual, so
    /// a subclass can replace one stage or value while the shared poll loop stays the same. The
    /// constructor builds only Log and InitClose; everything else waits for the INIT sequence.
    /// </summary>
    public abstract class PlatformTurnBox : IPlatform
    {

        ///////////////////////////////////////////////////
        //
        // Shared Base variables
        //
        ///////////////////////////////////////////////////

        private string _name = "Default Name";
        /// <summary>
        /// Passed to the JoystickMapper when SetupJoyMap runs, so MainWindowHandle must be set
        /// before INIT reaches SetupObjects for the mapper to receive it.
        /// </summary>
        private IntPtr _mainwindowhandle = IntPtr.Zero;
        private bool wasRunning;
        
        ///////////////////////////////////////////////////
        //
        // Classes
        //
        ///////////////////////////////////////////////////
      
        public DeviceManager Device;
        /// <summary>
        /// These manager fields stay null until SetupObjects builds them during INIT step 2. Log
        /// and InitClose are the exceptions, since the constructor creates them. Code that reaches
        /// a manager before IsInitialized is true may find null.
        /// </summary>
        public ActionManager Action;
        public LogManager Log;
        public SettingsManager Settings;
        public ConfigurationManager Configuration;
        public ProfileManager Profile;
        public PreferredProfileManager PreferredProfile;
        public TelemetryInfo TelemetryInfo;
        public PerformanceManager Performance;
        public PageManager Page;
        public InitCloseManager InitClose;
        public JoystickMapper JoyMap;

        /// <summary>
        /// Restarted just before Device.Poll in MainTasks, so right after that call it holds the
        /// poll's duration for the one-second warning.
        /// </summary>
        public Stopwatch stopwatch = Stopwatch.StartNew();
        /// <summary>
        /// Read only by PollPerfFix, which acts only while this watch's elapsed time lies between
        /// 10 and 15 seconds, and then resets it to zero.
        /// </summary>
        private Stopwatch mWatchPerfBug = new Stopwatch();

        /// <summary>
        /// Debounce timers for device writes. A profile or settings change restarts one, and
        /// PollProfile or PollSettings writes once it passes one second, then resets it.
        /// </summary>
        private Stopwatch mProfileWatch = new Stopwatch();
        private Stopwatch mSettingsWatch = new Stopwatch();
        /// <summary>
        /// Closures waiting to run on the poll thread. The list itself is the lock object, so any
        /// code that adds to it must lock it as the actions here do, including code that fetches it
        /// through GetObject("ActionQueue").
        /// </summary>
        private List<System.Action> actionQueue = new List<System.Action>();
        private TelemetryInfo info;
        /// <summary>
        /// Previous ABS reading and the time since it last changed. PollCueing zeroes the ABS
        /// output once the reading has stayed the same for more than two seconds.
        /// </summary>
        private double lastABS = 0;
        private Stopwatch absWatch = Stopwatch.StartNew();

        
        ///////////////////////////////////////////////////
        //
        // Initialization and teardown methods
        //
        ///////////////////////////////////////////////////
        public PlatformTurnBox()
        {
            // Log is built before InitClose because SetupInitClose writes to it; with the order
            // reversed, that Log.Add would run on a null Log.
            SetupStatus();
            SetupInitClose();
            
        }



        ///////////////////////////////////////////////////
        //
        // Actions
        //
        ///////////////////////////////////////////////////
        public void PollAction()
        {

            // Queued closures run on the poll thread, in the order they were added, then the whole
            // list is cleared, all under the lock the actions' threads take to add. PollAction is
            // only reached while connected and not updating firmware, so entries wait until then.
            lock (actionQueue)
            {
                foreach (System.Action item in actionQueue)
                {
                    // If a closure throws, the loop exits before Clear. That entry and any not yet
                    // run stay in the list and run again on the next poll, and Poll's catch keeps
                    // the exception from stopping the loop.
                    item.Invoke();
                }

                actionQueue.Clear();
            }

        }
        /// <summary>
        /// Queues a center command instead of sending it, so the device write happens on the poll
        /// thread between the other MainTasks steps. args is ignored. While disconnected nothing is
        /// queued, so the request is dropped rather than held until connect.
        /// </summary>
        public void Action_Center(string args)
        {
            byte[] data;
            

            try
            {
                // One-byte payload left at zero; the closure captures this array and sends it
                // later.
                data = new byte[1];

                if (Device.IsConnected)
                {
                    lock (actionQueue) actionQueue.Add(() =>
                    {
                        Device.SetConfig(ConfigType.CONFIG_SETCENTER, data, true);

                        Log.Add("CENTER: Command Sent", LogType.INFO, false);
                    });
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Same pattern as Action_Center with the restart command: queued only while connected,
        /// with a fresh one-byte zero payload.
        /// </summary>
        public void Action_Reset(string args)
        {
            if (Device.IsConnected)
            {
                lock (actionQueue) actionQueue.Add(() =>
                {
                    Device.SetConfig(ConfigType.CONFIG_RESTART, new byte[1], true);

                    Log.Add("RESET: Command Sent", LogType.INFO, false);
                });
            }
        }
        public void Action_SelectProfile(string args)
        {
            // Arguments are either "platform,profileKey", applied only when the platform equals
            // Name, or a lone profile key. With any count other than two, the first entry is taken
            // as the key, and with none (an empty argument) nothing is done. Empty entries are
            // dropped, so "a,,b" still counts as two.
            string[] arguments = args.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            if (arguments.Count() == 2)
            {
                // A platform name that does not equal Name, or a key that Profile.Get cannot find,
                // is ignored without any log entry.
                if (arguments[0].Equals(this.Name) && Profile.Get(arguments[1]) != null)
                {
                    Profile.SelectByKey(arguments[1], saveToFile: true);

                    Log.Add("HotKey Preset (" + arguments[1] + ") loaded", LogType.INFO, false);
                }
            }

            else if (arguments.Length > 0 && Profile.Get(arguments[0]) != null)
            {
                // The single-key form skips the platform check, so it selects the profile on
                // whichever platform receives the action.
                Profile.SelectByKey(arguments[0], saveToFile: true);

                Log.Add("HotKey Preset (" + arguments[0] + ") loaded", LogType.INFO, false);
            }

        }
        /// <summary>
        /// Runs at once on the caller's thread, unlike the device actions, and does not depend on
        /// the device being connected.
        /// </summary>
        public void Action_RefreshDevices(string args)
        {
            JoyMap.RefreshDevices();
        }
        public void Action_SaveLogs(string args)
        {

            // hh is the 12-hour clock and tt the AM/PM designator, so times twelve hours apart
            // still give different names. Two saves within the same second produce the same file
            // name.
            String filename = String.Format("Log_{0:yyyy-MM-dd_hh-mm-ss-tt}.zip", DateTime.Now);

            // The folder comes from _name, the same value Name returns unless a subclass overrides
            // Name.
            String zipPath = Path.Combine(Utilities.GetLogFolderPath(this._name), filename);


            if (!Directory.Exists(Path.GetDirectoryName(zipPath)))
                Directory.CreateDirectory(Path.GetDirectoryName(zipPath));

            // The whole log goes into the zip at zipPath as a single Status.csv entry.
            Utilities.ZipCreateEntry(zipPath, @"Status.csv", Log.GetLogCSV());


            if (Log != null)
                Log.Add("Log File(s) Saved", LogType.INFO, false);

        }

        public void Configuration_Changed()
        {
            

        }



        ///////////////////////////////////////////////////
        //
        // Cueing
        //
        ///////////////////////////////////////////////////
        public void PollCueing()
        {


            // Builds a local TelemetryInfo from ModuleManager.Telemetry.Info and reads every value
            // below from it. This local hides the field of the same name.
            TelemetryInfo info = new TelemetryInfo(ModuleManager.Telemetry.Info);

            // C# to C struct conversion

            DeviceABSFanState data = new DeviceABSFanState();

            // The enable byte is 1 while on track and 0 otherwise, from Convert.ToByte on the
            // bool.
            data.ABSFanEnable = Convert.ToByte(info.IsOnTrack);

            // The ABS level is info.ABS times ABSScale, mapped from the ABSMin..ABSMax range onto
            // ABSMotorMin..ABSMotorMax and then scaled to a byte. With defaults of 1.0 scale, 0..1
            // in and 0..1 out, an ABS reading of 0.4 gives 0.4 * 255 = 102. Clamped to 0..1 as the
            // fan levels below are.
            data.ABS = Convert.ToByte(Math.Min(1, Math.Max(0.0, Filter.Map((info.ABS * Profile.GetValue(ProfileTurnBox.ABSScale)), Profile.GetValue(ProfileTurnBox.ABSMin), Profile.GetValue(ProfileTurnBox.ABSMax), Profile.GetValue(ProfileTurnBox.ABSMotorMin), Profile.GetValue(ProfileTurnBox.ABSMotorMax)))) * 255); 


            // A zero reading forces zero output, even when ABSMotorMin would map it above zero.
            if (info.ABS == 0)
                data.ABS = 0;

            // Any change restarts the watch. A reading stuck at 0.4 for three seconds sends 102
            // for the first two seconds and 0 after that.
            if (lastABS != info.ABS)
                absWatch.Restart();

            lastABS = info.ABS;

            if (absWatch.Elapsed.TotalSeconds > 2)
                data.ABS = 0;


            // The frequency value is sent as is; its attribute range of 1..100 fits a byte.
            data.ABSFreq = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ABSFreq));


            // Vehicle speed is shaped against FanSpeedMax, with FanLinearity cast to long and the
            // last two arguments fixed at 0.
            double scale = Filter.NonLinearScale(info.Speed, Profile.GetValue(ProfileTurnBox.FanSpeedMax), (long)Profile.GetValue(ProfileTurnBox.FanLinearity), 0, 0);


            // FanScale multiplies the shaped speed, and the result is mapped from
            // FanSpeedMin..FanSpeedMax onto FanMotorMin..FanMotorMax.
            double fanLeft = Filter.Map((scale * Profile.GetValue(ProfileTurnBox.FanScale)), Profile.GetValue(ProfileTurnBox.FanSpeedMin), Profile.GetValue(ProfileTurnBox.FanSpeedMax), Profile.GetValue(ProfileTurnBox.FanMotorMin), Profile.GetValue(ProfileTurnBox.FanMotorMax));

            // The right fan uses exactly the same inputs as the left, so both bytes come out
            // equal.
            double fanRight = Filter.Map((scale * Profile.GetValue(ProfileTurnBox.FanScale)), Profile.GetValue(ProfileTurnBox.FanSpeedMin), Profile.GetValue(ProfileTurnBox.FanSpeedMax), Profile.GetValue(ProfileTurnBox.FanMotorMin), Profile.GetValue(ProfileTurnBox.FanMotorMax));


            // Clamping before scaling keeps the byte conversion inside 0..255. A mapped 1.3
            // becomes 1 and sends 255, a negative value sends 0, so Convert.ToByte cannot overflow
            // here.
            fanLeft = Math.Min(1, Math.Max(0.0, fanLeft));
            fanRight = Math.Min(1, Math.Max(0.0, fanRight));

            data.FanLeft = Convert.ToByte(fanLeft * 255);
            data.FanRight = Convert.ToByte(fanRight * 255);


            // Packs the struct into bytes in its marshaled layout. The size comes from
            // Marshal.SizeOf, and the copy goes through an unmanaged buffer that is freed right
            // after.
            int rawsize = Marshal.SizeOf(data);
            byte[] rawdatas = new byte[rawsize];

            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.StructureToPtr(data, buffer, true);
            Marshal.Copy(buffer, rawdatas, 0, rawsize);
            Marshal.FreeHGlobal(buffer);

            // Sent on every connected cycle, unlike profile and settings writes, which are
            // debounced.
            Device.SetConfig(ConfigType.CONFIG_ABS, rawdatas);
        }


        ///////////////////////////////////////////////////
        //
        // Mapper
        //
        ///////////////////////////////////////////////////
        public void PollMapper()
        {
            // The whole mapper step is skipped unless the device reports G27 mode, so in the other
            // mode neither the virtual device nor the input report is updated.
            if (!this.Device.IsG27Mode)
            {
                return;
            }

            // The vendor and product ids are fixed constants repeated in every call below, so
            // changing them means changing all of them together.
            JoyMap.SetVirtual(vendorId: 0x046D, productId: 0xC29B);

            // Each axis from the device report is offset by 32767 before it is set on the virtual
            // device, so a report value of -32767 becomes 0 and 0 becomes 32767. Axis indexes 0,
            // 1, 2 and 5 receive X, Y, Z and RZ.
            JoyMap.SetVirtualAxisState(0x046D, 0xC29B, 0, Device.StateG27.ReportFD.X + 32767);
            JoyMap.SetVirtualAxisState(0x046D, 0xC29B, 1, Device.StateG27.ReportFD.Y + 32767);
            JoyMap.SetVirtualAxisState(0x046D, 0xC29B, 2, Device.StateG27.ReportFD.Z + 32767);
            JoyMap.SetVirtualAxisState(0x046D, 0xC29B, 5, Device.StateG27.ReportFD.RZ + 32767);

            // Of the 32 virtual buttons, only 0..7 follow bits 0..7 of the report's Buttons field.
            // Buttons 8..31 are set to 0 on every cycle.
            for (int i = 0; i < 32; i++)
            {
                if (i < 8)
                {
                    var buttonState = Convert.ToInt32(Utilities.IsBitSet(Device.StateG27.ReportFD.Buttons, i));
                    JoyMap.SetVirtualButtonState(0x046D, 0xC29B, i, buttonState);
                }
                else
                {
                    JoyMap.SetVirtualButtonState(0x046D, 0xC29B, i, 0);
                }
            }


            // The reverse direction: mapped inputs read back from JoyMap form a report that is
            // sent to the device.
            DeviceReportG27 state = new DeviceReportG27();


            // Pedal axes are inverted, so a mapped value of 0 becomes 255 and 1 becomes 0.
            state.Y = Convert.ToByte(Filter.Map(JoyMap.GetMapValue((int)G27.INPUTS.CLUTCH), 0.0, 1.0, 255.0, 0.0));
            state.Z = Convert.ToByte(Filter.Map(JoyMap.GetMapValue((int)G27.INPUTS.BRAKE), 0.0, 1.0, 255.0, 0.0));
            state.RZ = Convert.ToByte(Filter.Map(JoyMap.GetMapValue((int)G27.INPUTS.THROTTLE), 0.0, 1.0, 255.0, 0.0));
            // The hat switch is always sent as 8; no mapped input feeds it.
            state.HatSwitch = 8;

            // A button counts as pressed when its mapped value is above zero and is sent as 1;
            // otherwise it is sent as 0.
            state.B1 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.B1) > 0);

            state.B2 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.B2) > 0);
            state.B3 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.B3) > 0);
            state.B4 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.B4) > 0);

            state.BX = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.BX) > 0);
            state.BY = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.BY) > 0);

            state.BA = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.BA) > 0);
            state.BB = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.BB) > 0);

            state.Gear1 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.GEAR1) > 0);
            state.Gear2 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.GEAR2) > 0);
            state.Gear3 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.GEAR3) > 0);
            state.Gear4 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.GEAR4) > 0);
            state.Gear5 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.GEAR5) > 0);
            state.Gear6 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.GEAR6) > 0);
            state.GearReverse = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.GEARREVERSE) > 0);

            state.L1 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.L1) > 0);
            state.L2 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.L2) > 0);
            state.L3 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.L3) > 0);

            state.R1 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.R1) > 0);
            state.R2 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.R2) > 0);
            state.R3 = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.R3) > 0);

            state.LeftPaddle = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.LPADDLE) > 0);
            state.RightPaddle = Convert.ToByte(JoyMap.GetMapValue((int)G27.INPUTS.RPADDLE) > 0);


            int rawsize = Marshal.SizeOf(state);
            byte[] rawdatas = new byte[rawsize];

            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.StructureToPtr(state, buffer, true);
            Marshal.Copy(buffer, rawdatas, 0, rawsize);
            Marshal.FreeHGlobal(buffer);

            // Sent on every cycle while in G27 mode, packed the same way as the cueing struct.
            Device.SetConfig(ConfigType.CONFIG_G27INPUT, rawdatas);

        }

        /// <summary>
        /// Map files are keyed by Name, so a subclass that changes Name reads and writes a
        /// different map.
        /// </summary>
        public void SaveJoyMap()
        {
            JoyMap.SaveToFile(this.Name);
        }

        public void LoadJoyMap()
        {
            JoyMap.LoadFromFile(this.Name);
        }

        ///////////////////////////////////////////////////
        //
        // privates : Poll
        //
        ///////////////////////////////////////////////////
        public void PollInitClose()
        {
            // Only run during INIT or CLOSE

            switch (InitClose.State)
            {
                // Any other state falls through the switch and does nothing, so Poll can call this
                // on every cycle.
                case InitCloseState.INIT:
                    LogicINIT();
                    break;

                case InitCloseState.CLOSE:
                    LogicCLOSE();
                    break;
            }
        }

        /// <summary>
        /// Runs the INIT step machine. Increment is called first on every call, and the switch acts
        /// on the resulting Step. The steps log the variant, build every manager, log completion,
        /// then finish with SUCCESS. Any exception, including one rethrown from SetupObjects, ends
        /// the sequence with FAILED.
        /// </summary>
        public void LogicINIT()
        {
            String messageHeader = "INIT";

            InitClose.Sequence.Increment(messageHeader);

            try
            {
                switch (InitClose.Sequence.Step)
                {
                    case 1:

                        // Description is rebuilt for this read, and its Variant names the platform
                        // in the first INIT log line.
                        Log.Add(messageHeader + ": " + Description.Variant, LogType.COMMENT, false);

                        InitClose.Sequence.NextMS(10);

                        break;

                    case 2:

                        // If building the managers throws, IsInitialized stays false and the catch
                        // below reports FAILED, so MainTasks never runs.
                        SetupObjects();

                        InitClose.Sequence.NextMS(10);

                        break;

                    case 3:

                        Log.Add(messageHeader + ": Complete", LogType.COMMENT, false);

                        // Passes 500 before the final step, where the earlier steps pass 10.
                        InitClose.Sequence.NextMS(500);

                        break;

                    case 4:

                        InitClose.Sequence.Complete();
                        InitClose.Sequence.Stop();

                        InitClose.OnInitComplete(InitCloseResult.SUCCESS);

                        break;

                }
            }
            catch (Exception e)
            {
                InitClose.Sequence.Complete();
                InitClose.Sequence.Stop();

                InitClose.OnInitComplete(InitCloseResult.FAILED);

            }

        }

        /// <summary>
        /// CLOSE runs in this order: disconnect, save profiles and preferred profiles, save
        /// settings and the joystick map, log, then finish.
        /// </summary>
        public void LogicCLOSE()
        {
            String messageHeader = "CLOSE";

            InitClose.Sequence.Increment(messageHeader);

            try
            {
                switch (InitClose.Sequence.Step)
                {
                    case 1:

                        Log.Add(messageHeader + ": Disconnecting...", LogType.COMMENT, false);


                        Device.Disconnect();


                        InitClose.Sequence.NextMS(10);

                        break;

                    case 2:

                        Log.Add(messageHeader + ": Saving Profiles...", LogType.COMMENT, false);

                        // SaveProfiles and SavePreferredProfiles skip a null manager. SaveSettings
                        // and SaveJoyMap in the next step do not, so with Settings or JoyMap
                        // missing that step throws and the catch ends the close early.
                        SaveProfiles();
                        SavePreferredProfiles();

                        InitClose.Sequence.NextMS(10);

                        break;

                    case 3:

                        Log.Add(messageHeader + ": Saving Settings...", LogType.COMMENT, false);

                        SaveSettings();
                        SaveJoyMap();

                        InitClose.Sequence.NextMS(10);

                        break;

                    case 4:

                        Log.Add(messageHeader + ": Complete", LogType.COMMENT, false);

                        InitClose.Sequence.NextMS(500);

                        break;

                    case 5:

                        InitClose.Sequence.Complete();
                        InitClose.Sequence.Stop();

                        InitClose.OnCloseComplete();

                        break;

                }
            }
            catch (Exception e)
            {
                // A failure at any step still ends the sequence and calls OnCloseComplete. The
                // steps after the failed one are skipped, but the close is never left pending, and
                // no failure result is passed.
                InitClose.Sequence.Complete();
                InitClose.Sequence.Stop();

                InitClose.OnCloseComplete();

            }


        }

        ///////////////////////////////////////////////////
        //
        // Events
        //
        ///////////////////////////////////////////////////
        public void InitClose_Init()
        {
            // Handlers for InitClose requests. Each sets the state PollInitClose switches on and
            // starts the sequence that LogicINIT or LogicCLOSE then steps through on later polls.
            InitClose.State = InitCloseState.INIT;
            InitClose.Sequence.Start();
        }


        public void InitClose_Close()
        {
            InitClose.State = InitCloseState.CLOSE;
            InitClose.Sequence.Start();
        }

        ///////////////////////////////////////////////////
        //
        // History Keeper
        //
        ///////////////////////////////////////////////////

        public void PollHistory()
        {


        }

        ///////////////////////////////////////////////////
        //
        // Setup Objects
        //
        ///////////////////////////////////////////////////
        public virtual void SetupObjects()
        {
            // Order matters here. Configuration comes before SetupProfile, which reads HasABS and
            // HasFan, and SetupProfileAttributes creates Profile before SetupProfile fills it.
            // IsInitialized stays false throughout, so Poll skips MainTasks until every step has
            // succeeded.
            try
            {
                IsInitialized = false;

                SetupSettings();
                SetupConfiguration();

                SetupDevice();

                SetupActions();

                // SetupSettings runs a second time here. It replaces Settings with a new manager,
                // subscribes Settings_Changed on it and loads from file again, and this class no
                // longer refers to the earlier manager.
                SetupSettings();

                SetupProfileAttributes();
                SetupProfile();
                SetupPreferredProfile();

                SetupTelemetry();

                SetupPerformance();

                SetupJoyMap();

                SetupPages();


                IsInitialized = true;
            }
            catch (Exception e)
            {
                if (Log != null)
                    Log.Add("Exception: " + e.Message, LogType.ERROR, false);
                // Logged and rethrown so LogicINIT's catch reports FAILED. The null check matters
                // only if SetupStatus failed to create Log.
                throw e;
            }
        }

        public virtual void SetupDevice()
        {
            try
            {
                Device = new DeviceManager();
                Log.Add("Device Manager Initialized", LogType.INFO, false);
            }
            catch (Exception e)
            {
                Log.Add("Device Manager Failed to Initialize", LogType.ERROR, false);
                throw e;
            }
        }

        public virtual void SetupJoyMap()
        {
            try
            {
                // Every G27.INPUTS value is registered with the mapper as an int, and PollMapper
                // reads them back through GetMapValue with the same casts.
                List<int> inputList = Enum.GetValues(typeof(G27.INPUTS)).Cast<int>().ToList();

                JoyMap = new JoystickMapper(inputList, _mainwindowhandle);

                // The saved map is loaded right after the mapper is created, so the stored
                // assignments are in place before the first PollMapper.
                LoadJoyMap();

                Log.Add("G27 Mapper Initialized", LogType.INFO, false);

            }
            catch (Exception e)
            {
                Log.Add("G27 Mapper Failed to Initialize", LogType.ERROR, false);
                throw e;
            }
        }

        public virtual void SetupInitClose()
        {
            try
            {
                // Hooks InitRequest and CloseRequest to the handlers that start the INIT or CLOSE
                // sequence.
                InitClose = new InitCloseManager();
                InitClose.InitRequest += new InitCloseEventHandler(InitClose_Init);
                InitClose.CloseRequest += new InitCloseEventHandler(InitClose_Close);

                Log.Add("InitClose Manager Initialized", LogType.INFO, false);

            }
            catch (Exception e)
            {
                Log.Add("InitClose Manager Failed to Initialize", LogType.ERROR, false);
                throw e;
            }
        }

        public virtual void SetupStatus()
        {
            try
            {
                // Unlike every other Setup method, this one swallows its failures, so Log may stay
                // null and the constructor still continues.
                Log = new LogManager();

                Log.Add("Status Manager Initialized", LogType.INFO, false);

            }
            catch (Exception e)
            {
            }
        }

        public virtual void SetupSettings()
        {

            try
            {

                Settings = new SettingsManager();
                Settings.SettingsChanged += new SettingsChangedEventHandler(Settings_Changed);

                LoadSettings();

                // A Virtual value set true before setup wins and is written into settings.
                // Otherwise the stored setting is copied into _virtual, so a false from the
                // property never overrides the file.
                if(_virtual)
                    Settings.SetValue(SettingsTurnBox.Virtual, _virtual);
                else
                    _virtual = Settings.GetBool(SettingsTurnBox.Virtual);


                Log.Add("Settings Manager Initialized", LogType.INFO, false);

            }
            catch (Exception e)
            {
                Log.Add("Settings Manager Failed to Initialize", LogType.ERROR, false);
                throw e;
            }

        }

        public virtual void SetupConfiguration()
        {
            try
            {
                Configuration = new ConfigurationManager();
                Configuration.Changed += new ConfigurationEventHandler(Configuration_Changed);

                Log.Add("Platform Configuration Initialized", LogType.INFO, false);

            }
            catch (Exception e)
            {
                Log.Add("Platform Configuration Failed to Initialize", LogType.ERROR, false);
                throw e;
            }

        }

        public virtual void SetupTelemetry()
        {
            try
            {
                // This instance is what GetObject("Telemetry") returns; PollCueing builds its own
                // from ModuleManager instead.
                TelemetryInfo = new TelemetryInfo();
                this.Log.Add("Telemetry Manager Initialized", LogType.INFO, false);

            }
            catch (Exception e)
            {
                this.Log.Add("Telemetry Manager Failed to Initialize", LogType.ERROR, false);
                throw e;
            }
        }

        public virtual void SetupProfileAttributes()
        {


            try
            {
                Profile = new ProfileManager(enableHotkeys: true, enableTags1: false, enableTags2: false, enableTags3: false);

                Profile.ProfileItemChanged += new ProfileItemEventHandler(ProfileItem_Changed);

                // Selection and update both go to Profile_Changed, which restarts the debounce
                // watch and saves to file. Updates are also logged through Profile_Updated.
                Profile.ProfileSelected += new ProfileItemEventHandler(Profile_Changed);
                Profile.ProfileUpdated += new ProfileItemEventHandler(Profile_Changed);
                Profile.ProfileUpdated += new ProfileItemEventHandler(Profile_Updated);
                Profile.ProfileRemoved += new ProfileItemEventHandler(Profile_Removed);
                Profile.ProfileAdded += new ProfileItemEventHandler(Profile_Added);

                Profile.AddExtraType(typeof(HotKeyItem));
                // Attributes are generated from the ProfileTurnBox enum below, after HotKeyItem is
                // registered as an extra type.
                Profile.GenerateAttributes(typeof(ProfileTurnBox));

                Log.Add("Profile Manager Initialized", LogType.INFO, false);

            }
            catch (Exception e)
            {
                Log.Add("Profile Manager Failed to Initialize", LogType.ERROR, false);
                throw e;
            }
        }

        public virtual void SetupProfile()
        {
            try
            {

                Profile.GenerateDefaultProfile();

                // Five built-in presets copy the default profile and differ only in RotationScale:
                // 360, 400, 540, 720 and 900 degrees.
                ProfileItem defaultPreset360 = new ProfileItem("Default - 360", Profile.DefaultProfile, false);
                defaultPreset360.SetValue(ProfileTurnBox.RotationScale, 360.0);

                ProfileItem defaultPreset400 = new ProfileItem("Default - 400", Profile.DefaultProfile, false);
                defaultPreset400.SetValue(ProfileTurnBox.RotationScale, 400.0);

                ProfileItem defaultPreset540 = new ProfileItem("Default - 540", Profile.DefaultProfile, false);
                defaultPreset540.SetValue(ProfileTurnBox.RotationScale, 540.0);

                ProfileItem defaultPreset720 = new ProfileItem("Default - 720", Profile.DefaultProfile, false);
                defaultPreset720.SetValue(ProfileTurnBox.RotationScale, 720.0);

                ProfileItem defaultPreset900 = new ProfileItem("Default - 900", Profile.DefaultProfile, false);
                defaultPreset900.SetValue(ProfileTurnBox.RotationScale, 900.0);

                // Each preset is wrapped in a new ProfileItem with true as the second argument and
                // added with events off, so neither Profile_Changed nor the added log line fires.
                // Save is on.
                Profile.Add(new ProfileItem(defaultPreset360, true), fireEvents: false, save: true);
                Profile.Add(new ProfileItem(defaultPreset400, true), fireEvents: false, save: true);
                Profile.Add(new ProfileItem(defaultPreset540, true), fireEvents: false, save: true);
                Profile.Add(new ProfileItem(defaultPreset720, true), fireEvents: false, save: true);
                Profile.Add(new ProfileItem(defaultPreset900, true), fireEvents: false, save: true);

                // Saved profiles load after the built-ins. They are then verified against the
                // attributes, given hotkey defaults and registered under Name, and the stored
                // selection is applied again.
                Profile.LoadFromFile(this.Name);
                Profile.VerifyProfilesWithAttributes();
                Profile.AddDefaultProfilesForHotKey();
                Profile.RegisterHotKeys(this.Name);

                Profile.SelectByKey(Profile.SelectedProfileKey);


                // The ABS and fan scale attributes are shown only when the configuration reports
                // that hardware.
                Profile.UpdateAttributeVisibility(ProfileTurnBox.ABSScale, Configuration.HasABS);
                Profile.UpdateAttributeVisibility(ProfileTurnBox.FanScale, Configuration.HasFan);

                Log.Add("Profiles Loaded", LogType.INFO, false);


            }
            catch (Exception e)
            {
                Log.Add("Profiles Failed to Load", LogType.ERROR, false);
                throw e;
            }
        }

        public virtual void SetupPreferredProfile()
        {
            try
            {
                // Handlers go on ModuleManager's static events, so from then on module and variant
                // changes reach the preferred-profile manager. Saved preferences load afterwards.
                PreferredProfile = new PreferredProfileManager(this);
                ModuleManager.ModuleChanged += new ModuleEventHandler(PreferredProfile.Module_Changed);
                ModuleManager.ModuleVariantChanged += new ModuleEventHandler(PreferredProfile.Module_Variant_Changed);

                LoadPreferredProfiles();

                Log.Add("Preferred Profile Manager Initialized", LogType.INFO, false);

            }
            catch (Exception e)
            {
                Log.Add("Preferred Profile Manager Failed to Initialize", LogType.ERROR, false);
                throw e;
            }
        }

        public virtual void SetupPerformance()
        {
            try
            {
                Performance = new PerformanceManager();
                // The name "Main" must match the Get("Main") calls in Poll and PollPerfFix.
                Performance.AddItem(new PerformanceItem("Main", 100));

                Log.Add("Performance Manager Initialized", LogType.INFO, false);

            }
            catch (Exception e)
            {
                Log.Add("Performance Manager Failed to Initialize", LogType.ERROR, false);
                throw e;
            }
        }

        public virtual void SetupActions()
        {
            try
            {
                Action = new ActionManager();

                // Five actions are registered with this.Name as the fourth argument. centerwheel
                // and reset go through the action queue; the other three run directly when
                // triggered.
                Action.Add("centerwheel", "Center Wheel", "service", this.Name, Action_Center);
                Action.Add("reset", "Reset", "service", this.Name, Action_Reset);
                Action.Add("refreshdevices", "Refresh Map Devices", "service", this.Name, Action_RefreshDevices);

                Action.Add("selectprofile", "Select Profile", "profile", this.Name, Action_SelectProfile);

                Action.Add("savelogs", "Save All Logs", "control", this.Name, Action_SaveLogs);

                Log.Add("Action Manager Initialized", LogType.INFO, false);

            }
            catch (Exception e)
            {
                Log.Add("Action Manager Failed to Initialize", LogType.ERROR, false);
                throw e;
            }
        }

        public virtual void SetupPages()
        {
            try
            {
                Page = new PageManager();

                // The platform page gets an empty final argument, while the other pages get Name.
                Page.Add("platform", "Platform", typeof(pagePlatform), Resource.platform, "");
                Page.Add("profile", "Profile", typeof(pageProfile), Resource.profile2, Name);

                Page.Add("monitor", "Monitor", typeof(Platforms.Base.TurnBox.Pages.pageMonitor), Resource.monitor, this.Name);
                Page.Add("settings", "Settings", typeof(Platforms.Base.TurnBox.Pages.pageSettings), Resource.settings2, this.Name);
                Page.Add("service", "Service", typeof(Platforms.Base.TurnBox.Pages.pageService), Resource.service, this.Name);
                Page.Add("debug", "Debug", typeof(Platforms.Base.TurnBox.Pages.pageDebug), Resource.debug, this.Name);

                Log.Add("Page Manager Initialized", LogType.INFO, false);


            }
            catch (Exception e)
            {
                Log.Add("Page Manager Failed to Initialize", LogType.ERROR, false);
                throw e;
            }
        }

        public void PollFaultsAndInputs()
        {


        }

        ///////////////////////////////////////////////////
        //
        // IPlatform
        //
        ///////////////////////////////////////////////////
        #region IPlatform

        private bool _initialized = false;
        /// <summary>
        /// Set false at the start of SetupObjects and true only when it completes; Poll runs
        /// MainTasks only while it is true.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return _initialized;
            }
            set
            {
                _initialized = value;
            }
        }

        private bool _connected = false;
        /// <summary>
        /// Holds Device.IsConnected as of the previous MainTasks pass. MainTasks compares the two
        /// values to detect connect and disconnect edges.
        /// </summary>
        public bool IsConnected
        {
            get { return _connected; }
            set { _connected = value; }
        }

        /// <summary>
        /// Text form of _connected for display.
        /// </summary>
        public string ConnectedString
        {
            get
            {

                if (_connected) return "Connected";
                else return "Disconnected";

            }
        }

        public virtual string Extension
        {
            get { return "TBX"; }
        }

        /// <summary>
        /// Name keys every saved file: profiles, preferred profiles, the joystick map, the settings
        /// folder and the log folder.
        /// </summary>
        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public virtual IntPtr MainWindowHandle
        {
            get { return _mainwindowhandle; }
            set { _mainwindowhandle = value; }
        }

        private bool _virtual = false;
        public virtual bool Virtual
        {
            get { return _virtual; }
            set { _virtual = value; }

        }

        private bool _devmode = false;
        public virtual bool DevMode
        {
            get { return _devmode; }
            set { _devmode = value; }

        }


        public virtual string Key { get { return "TURNBOX"; } }
        public virtual Bitmap Image { get { return Resource.turnbox; } }
        public virtual int PollRate { get { return 1; } }
        public virtual ThreadPriority PollPriority { get { return ThreadPriority.Lowest; } }

        public virtual Type ControlPanel { get { return typeof(Platforms.Base.TurnBox.Panels.panelMain); } }
        public virtual Type TreePanel { get { return typeof(Platforms.Base.TurnBox.Panels.panelTree); } }

        /// <summary>
        /// A new description object is built on each read, so changes made to a returned instance
        /// are not kept.
        /// </summary>
        public virtual PlatformDescription Description
        {

            get
            {

                var description = new PlatformDescription();
                description.Type = "TURNBOX";
                description.Variant = "TurnBox";
                description.Base = "TurnBox";
                description.Description = "USB Steering Wheel";
                description.Caps = "Steering Wheel with Force-Feedback";
                description.HardwareRevision = "N/A";


                return description;
            }
        }

        /// <summary>
        /// Profile attributes. GenerateAttributes reads this enum, and PollCueing and WriteProfile
        /// read values by member. The Parent strings are names of other members, so renaming a
        /// member means updating those strings too.
        /// </summary>
        public enum ProfileTurnBox
        {



            [Profile(Header = true, HeaderText = "Rotation / Angle",
            Toggleable = false, Name = "Scale", Category = "Steering", Units = " deg",
            Tip = "Wheel Rotation Angle", DefaultValue = 270, Max = 1080, Min = 40,
             OptimalStart = 10, OptimalEnd = 90, Scale = 1,
             SnapPoints = new int[] { 200, 270, 360, 400, 540, 720, 900},
             SnapThresh = 10)]

            RotationScale,


            [Profile(Header = true, HeaderText = "Force-Feedback",
            Name = "Overall Gain", Category = "Steering", Units = " pct",
            Tip = "Intensity of all Force-Feedback effects", DefaultValue = 50, Min = 0, Max = 150,
             OptimalStart = 10, OptimalEnd = 50, Scale = 1)]

            ForceScale,


            [Profile(
            Name = "Spring Gain", Category = "Steering", Units = " pct",
            Tip = "Intensity of Spring effects", DefaultValue = 20, Min = 0, Max = 200,
             OptimalStart = 25, OptimalEnd = 75, Scale = 1, Collapsable = false, Parent = "ForceScale")]
            ForceSpringScale,


            [Profile(
            Name = "Damper Gain", Category = "Steering", Units = " pct",
            Tip = "Intensity of Damper effects", DefaultValue = 20, Min = 0, Max = 200,
             OptimalStart = 25, OptimalEnd = 75, Scale = 1, Collapsable = false, Parent = "ForceScale")]
            ForceDamperScale,


            [Profile(
            Name = "Effects Gain", Category = "Steering", Units = " pct",
            Tip = "Intensity of Periodic effects", DefaultValue = 100, Min = 0, Max = 200,
             OptimalStart = 25, OptimalEnd = 75, Scale = 1, Collapsable = false, Parent = "ForceScale")]
            ForceEffectsScale,

            /// <summary>
            /// The low-pass and high-pass entries are hidden, but WriteProfile still sends their
            /// values, so their defaults reach the device.
            /// </summary>
            [Profile(
            Name = "Low-Pass Limit", Category = "Steering", Units = " pct",
            Tip = "Intensity of Low-Pass Force-Feedback effects", DefaultValue = 60, Min = 0, Max = 100,
             OptimalStart = 30, OptimalEnd = 70, Scale = 1, Collapsable = false, Visible = false, Parent = "ForceScale")]
            ForceLPScale,

            [Profile(
            Name = "High-Pass Limit", Category = "Steering", Units = " pct",
            Tip = "Intensity of High-Pass Force-Feedback effects", DefaultValue = 100, Min = 0, Max = 100,
             OptimalStart = 30, OptimalEnd = 70, Scale = 1, Collapsable = false, Visible = false, Parent = "ForceScale")]
            ForceHPScale,


            [Profile(
            Name = "Crossover Frequency", Category = "Steering", Units = " pct",
            Tip = "Frequency", DefaultValue = 10, Min = 1, Max = 99,
             OptimalStart = 30, OptimalEnd = 70, Scale = 1, Collapsable = false, Visible = false, Parent = "ForceScale")]
            ForceLPFilter,

            [Profile(
            Name = "High-Pass Weight", Category = "Steering", Units = " wt",
            Tip = "Amount of High-Pass Filtering", DefaultValue = 0, Min = 0, Max = 99,
             OptimalStart = 30, OptimalEnd = 70, Scale = 1, Collapsable = false, Visible = false, Parent = "ForceScale")]
            ForceHPFilter,


            /// <summary>
            /// Range -50..50; WriteProfile adds 50 before sending.
            /// </summary>
            [Profile(
            Name = "Linearity", Category = "Steering", Units = " lin",
            Tip = "Linearity of all Force-Feedback effects", DefaultValue = 0, Min = -50, Max = 50,
             OptimalStart = 30, OptimalEnd = 70, Scale = 1, Collapsable = false, Parent = "ForceScale")]
            ForceLinearity,

            [Profile(
            Name = "Velocity", Category = "Steering", Units = " pct",
            Tip = "Maximum Velocity of all Force-Feedback effects", DefaultValue = 20, Min = 0, Max = 100,
             OptimalStart = 10, OptimalEnd = 50, Scale = 1, Collapsable = false, Parent = "ForceScale")]
            ForceVelocity,


            [Profile(
            Name = "Damping Constant", Category = "Steering", Units = " pct",
            Tip = "Intensity of Constant Damping effect", DefaultValue = 20, Min = 0, Max = 100,
             OptimalStart = 10, OptimalEnd = 50, Scale = 1, Collapsable = false, Parent = "ForceScale")]
            ForceDamping,

            [Profile(
            Name = "Damping Dynamic", Category = "Steering", Units = " pct",
            Tip = "Intensity of Damping effect relative to overall force", DefaultValue = 0, Min = 0, Max = 100,
             OptimalStart = 30, OptimalEnd = 90, Scale = 1, Collapsable = false, Parent = "ForceScale")]
            ForceDampingDynamic,



            /// <summary>
            /// WriteProfile sends this value as the packet's Spring field.
            /// </summary>
            [Profile(
            Name = "Centering", Category = "Steering", Units = " pct",
            Tip = "Intensity of Constant Centering effect", DefaultValue = 0, Min = 0, Max = 100,
             OptimalStart = 0, OptimalEnd = 50, Scale = 1, Collapsable = false, Parent = "ForceScale")]
            ForceCentering,


            [Profile(Header = true, HeaderText = "Fan", Toggleable = true, DefaultToggle = true,
            Name = "Scale", Category = "Fan", Units = " x",
            Tip = "Fan Scale", DefaultValue = 1.0, Max = 100, Min = 0,
             OptimalStart = 10, OptimalEnd = 90, Scale = 0.01)]
            FanScale,


            [Profile(Toggleable = false,
            Name = "Speed Min", Category = "Fan", Units = " m/s",
            Tip = "Speed Min", DefaultValue = 0, Max = 200, Min = 0,
             OptimalStart = 10, OptimalEnd = 90, Scale = 1, Parent = "FanScale")]
            FanSpeedMin,

            [Profile(Toggleable = false,
            Name = "Speed Max", Category = "Fan", Units = " m/s",
            Tip = "Max Speed Scale", DefaultValue = 100, Max = 200, Min = 0,
             OptimalStart = 10, OptimalEnd = 90, Scale = 1, Parent = "FanScale")]
            FanSpeedMax,

            [Profile(Toggleable = false,
            Name = "Motor Min", Category = "Fan", Units = " x",
            Tip = "ABS Motor Min", DefaultValue = 0.0, Max = 100, Min = 0,
             OptimalStart = 10, OptimalEnd = 90, Scale = 0.01, Parent = "FanScale")]
            FanMotorMin,

            [Profile(Toggleable = false,
            Name = "Motor Max", Category = "Fan", Units = " x",
            Tip = "ABS Motor Max", DefaultValue = 1.0, Max = 100, Min = 0,
             OptimalStart = 10, OptimalEnd = 90, Scale = 0.01, Parent = "FanScale")]
            FanMotorMax,

            [Profile(
            Name = "Linearity", Category = "Fan", Units = " lin",
            Tip = "Linearity of Fan speed", DefaultValue = 0, Min = -50, Max = 50,
             OptimalStart = 30, OptimalEnd = 70, Scale = 1, Parent = "FanScale")]
            FanLinearity,


            [Profile(Header = true, HeaderText = "ABS", Toggleable = true, DefaultToggle = true, Collapsable = false,
            Name = "Scale", Category = "ABS", Units = " x",
            Tip = "ABS Scale", DefaultValue = 1.0, Max = 100, Min = 1,
             OptimalStart = 10, OptimalEnd = 90, Scale = 0.01)]
            ABSScale,


            [Profile(Toggleable = false,
            Name = "ABS Min", Category = "ABS", Units = " x",
            Tip = "ABS Min", DefaultValue = 0.0, Max = 100, Min = 0,
             OptimalStart = 10, OptimalEnd = 90, Scale = 0.01, Parent = "ABSScale")]
            ABSMin,

            [Profile(Toggleable = false,
            Name = "ABS Max", Category = "ABS", Units = " x",
            Tip = "ABS Max", DefaultValue = 1.0, Max = 100, Min = 0,
             OptimalStart = 10, OptimalEnd = 90, Scale = 0.01, Parent = "ABSScale")]
            ABSMax,

            [Profile(Toggleable = false,
            Name = "Motor Min", Category = "ABS", Units = " x",
            Tip = "ABS Motor Min", DefaultValue = 0.0, Max = 100, Min = 0,
             OptimalStart = 10, OptimalEnd = 90, Scale = 0.01, Parent = "ABSScale")]
            ABSMotorMin,

            [Profile(Toggleable = false,
            Name = "Motor Max", Category = "ABS", Units = " x",
            Tip = "ABS Motor Max", DefaultValue = 1.0, Max = 100, Min = 0,
             OptimalStart = 10, OptimalEnd = 90, Scale = 0.01, Parent = "ABSScale")]
            ABSMotorMax,

            /// <summary>
            /// Sent as the ABSFreq byte on every cueing cycle.
            /// </summary>
            [Profile(Toggleable = false,
            Name = "Frequency", Category = "ABS", Units = " ms",
            Tip = "ABS Frequency", DefaultValue = 8, Max = 100, Min = 1,
             OptimalStart = 10, OptimalEnd = 90, Scale = 1, Parent = "ABSScale")]
            ABSFreq

        }

        #endregion


        ///////////////////////////////////////////////////
        //
        // IPlatformHelper
        //
        ///////////////////////////////////////////////////
        #region IPlatformHelper

        public void PollPerfFix()
        {

            // The maintenance restart runs only when every condition holds: the watch is between
            // 10 and 15 seconds, the feedback version is 7 or 8, the device is in G27 mode, and
            // the Main average is above 6. Reset then zeroes and stops the watch, so the restart
            // is not repeated unless the watch runs again.
            if (mWatchPerfBug.Elapsed > TimeSpan.FromSeconds(10) && mWatchPerfBug.Elapsed < TimeSpan.FromSeconds(15))
                if (Device.State.Feedback.Version > 6 && Device.State.Feedback.Version < 9)
                    if (Device.IsG27Mode)
                        if (Performance.Get("Main").Average > 6)
                        {
                            Log.Add("Performing Maintenance Reset...", LogType.COMMENT, false);
                            // Sends an empty payload here, unlike the one-byte payload
                            // Action_Reset sends.
                            Device.SetConfig(ConfigType.CONFIG_RESTART, new byte[0]);
                            mWatchPerfBug.Reset();
                        }

            return;
        }

        /// <summary>
        /// Called from Poll on each cycle once initialized. TryConnect runs every time, so
        /// connection attempts repeat while the device is absent.
        /// </summary>
        public void MainTasks()
        {
            if (Device != null)
            {
                Device.TryConnect();


                // On the connect edge, restarting both watches makes PollProfile and PollSettings
                // push the full profile and settings a second after connecting, and the mapper
                // scans its devices again.
                if (Device.IsConnected && !IsConnected)
                {
                    Log.Add("Device Connected", LogType.INFO, false);
                    mProfileWatch.Restart();
                    mSettingsWatch.Restart();
                    JoyMap.RefreshDevices();

                }
                else if (!Device.IsConnected && IsConnected)
                    Log.Add("Device Disconnected", LogType.INFO, false);


                // Updated after the edge checks, so each edge is logged exactly once.
                IsConnected = Device.IsConnected;


                if (Device.IsConnected)
                {
                    // While firmware is updating, this class sends no device traffic and queued
                    // actions wait.
                    if (!Device.FirmwareUpdating)
                    {

                        // Order per cycle: cueing, debounced settings and profile, mapper, queued
                        // actions, then Device.Poll.
                        PollCueing();
                        PollSettings();
                        PollProfile();
                        PollMapper();
                        PollAction();

                        stopwatch.Restart();
                        // Timed with the shared stopwatch. A call over one second logs a warning,
                        // but the cycle still completes.
                        Device.Poll(false, 2000);
                        if (stopwatch.ElapsedMilliseconds > 1000)
                        {
                            Log.Add("Poll took more than one second!", LogType.WARNING, false);
                        }
                    }
                }

                if (!IsConnected)
                {
                    // While disconnected, the loop sleeps 1 ms per pass instead of spinning.
                    Thread.Sleep(1);

                }

            }

        }

        public void Poll()
        {

            try
            {
                // INIT and CLOSE stepping runs on every call, before IsInitialized is checked, so
                // INIT can advance while MainTasks is still held back.
                PollInitClose();

                if (IsInitialized)
                {
                    MainTasks();
                    Performance.Get("Main").Poll();
                }

            }
            catch (Exception ex)
            {
                // An exception ends only this pass. It is written to the console, not to Log, and
                // the next Poll starts over.
                Console.WriteLine("turnbox poll fail" + ex.Message);
            }

        }

        public object GetResource(String name)
        {
            // ResourceManager.GetObject returns null for a name that has no resource.
            return Resource.ResourceManager.GetObject(name);
        }

        public object GetObject(String objectName)
        {

            // Names are matched exactly and case-sensitively, an unknown name returns null, and
            // "Telemetry" returns the TelemetryInfo field.
            switch (objectName)
            {
                case "Extension":
                    return Extension;

                case "Action":
                    return Action;

                case "Page":
                    return Page;

                case "Description":
                    return Description;

                case "Log":
                    return Log;

                case "Profile":
                    return Profile;

                case "PreferredProfile":
                    return PreferredProfile;

                case "Telemetry":
                    return TelemetryInfo;

                case "Settings":
                    return Settings;

                case "Performance":
                    return Performance;

                case "Device":
                    return Device;

                case "InitClose":
                    return InitClose;

                case "JoyMap":
                    return JoyMap;

                case "ActionQueue":
                    return actionQueue;


                case "StateString":

                    // Casts the feedback message code to StateType and returns its name. A code
                    // with no enum member comes back as the number in text, and with no device the
                    // result is an empty string.
                    if (Device != null)
                        return ((StateType)Device.State.Feedback.Message).ToString();
                    else
                        return "";

                default:
                    return null;
            }

        }

        /// <summary>
        /// Selecting or updating a profile restarts the debounce and saves all profiles to file at
        /// once; the device write still waits for PollProfile.
        /// </summary>
        public void Profile_Changed(String key)
        {
            mProfileWatch.Restart();
            SaveProfiles();
        }

        public void ProfileItem_Changed(String key)
        {
            // An item edit only restarts the watch; nothing is saved to file until a later
            // selection, update or CLOSE.
            mProfileWatch.Restart();
        }

        public void Profile_Updated(String key)
        {
            // Log-only handlers for profile events, with the profile key in parentheses.
            Log.Add("Preset Saved (" + key + ")", LogType.INFO, false);
        }

        public void Profile_Removed(String key)
        {
            Log.Add("Preset Removed (" + key + ")", LogType.INFO, false);
        }

        public void Profile_Added(String key)
        {
            Log.Add("Preset Added (" + key + ")", LogType.INFO, false);
        }


        public void PollProfile()
        {

            // Debounce: the profile is written only once more than 1 s has passed since the last
            // change. Reset stops the watch at zero, so each burst of edits produces one write.
            // Until a change, a connect or a failed write starts the watch, nothing is written.
            if (mProfileWatch.ElapsedMilliseconds > 1000)
            {
                // Clear watch
                mProfileWatch.Reset();

                WriteProfile();
            }

        }


        /// <summary>
        /// Writes the selected profile's force-feedback values to the device
        /// </summary>
        private void WriteProfile()
        {


            try
            {
                ConfigPacket data = new ConfigPacket();
                // Each Convert call throws OverflowException for a value outside its type, for
                // example a RotationScale above 32767 or a byte field above 255, and the catch
                // below logs it and retries. The attribute maxima of 1080 and 200 fit.
                data.Degrees = Convert.ToInt16(Profile.GetValue(ProfileTurnBox.RotationScale));
                data.Force = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceScale));
                // The force limit is fixed at 100 and is not read from the profile.
                data.ForceLimit = Convert.ToByte(100);
                // Linearity -50..50 is shifted into 0..100, so -20 is sent as 30 and 0 as 50.
                data.Linearity = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceLinearity) + 50);
                data.Spring = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceCentering));
                data.Damping = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceDamping));
                data.Velocity = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceVelocity)); 
                data.LPScale = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceLPScale)); 
                data.LPFilter = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceLPFilter)); 
                data.HPScale = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceHPScale)); 
                data.HPFilter = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceHPFilter)); 
                data.DynDamper = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceDampingDynamic)); 
                data.ForceSpring = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceSpringScale)); 
                data.ForceDamper = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceDamperScale)); 
                data.ForceEffects = Convert.ToByte(Profile.GetValue(ProfileTurnBox.ForceEffectsScale));

                // Exceptions are logged here and restart the watch that PollProfile reset, so a
                // failed send is repeated a second later.
                Device.SetProfile(data, true);

                Log.Add("Profile Update Sent", LogType.INFO, false);

            }
            catch (Exception e)
            {
                Log.Add("Profile Update Failed (" + e.Message + ")", LogType.ERROR, false);
                mProfileWatch.Restart();
            }
        }

        public void SaveProfiles()
        {
            // The null checks let CLOSE save even if INIT failed before these managers were built.
            if (Profile != null)
                Profile.SaveToFile(this.Name);
        }

        public void LoadPreferredProfiles()
        {
            if (PreferredProfile != null)
                PreferredProfile.LoadFromFile(this.Name);
        }

        public void SavePreferredProfiles()
        {
            if (PreferredProfile != null)
                PreferredProfile.SaveToFile(this.Name);
        }


        /// <summary>
        /// Debounced like profile edits: a settings change is pushed to the device and saved one
        /// second after the last change.
        /// </summary>
        public void Settings_Changed()
        {
            mSettingsWatch.Restart();
        }


        public void PollSettings()
        {

            // Same debounce as PollProfile, ending in UpdateSettings.
            if (mSettingsWatch.ElapsedMilliseconds > 1000)
            {
                // Clear watch
                mSettingsWatch.Reset();

                UpdateSettings();
            }

        }

        private void UpdateSettings()
        {

            try
            {
                byte[] tuning;

                // FrequencyResponse 0..4 picks the first tuning byte: 25, 35, 50, 75 or 100. The
                // other five bytes are the same in every case, and any other value falls back to
                // the case-2 table.
                switch (Settings.GetInt(SettingsTurnBox.FrequencyResponse))
                {
                    case 0:
                        tuning = new byte[] { 25, 100, 0, 10, 50, 0 };
                        break;

                    case 1:
                        tuning = new byte[] { 35, 100, 0, 10, 50, 0 };
                        break;

                    case 2:
                        tuning = new byte[] { 50, 100, 0, 10, 50, 0 };
                        break;

                    case 3:
                        tuning = new byte[] { 75, 100, 0, 10, 50, 0 };
                        break;

                    case 4:
                        tuning = new byte[] { 100, 100, 0, 10, 50, 0 };
                        break;

                    default:
                        tuning = new byte[] { 50, 100, 0, 10, 50, 0 };
                        break;
                }

                Device.SetConfig(ConfigType.CONFIG_TUNEPID, tuning, true);

                // Each short setting is sent as two bytes in the machine's byte order, as
                // BitConverter produces them.
                Device.SetConfig(ConfigType.CONFIG_TORQUEBIAS, BitConverter.GetBytes(Settings.GetShort(SettingsTurnBox.TorqueBias)), true);
                // 100 minus a short is an int, so this payload is four bytes rather than two. A
                // TorqueSmooth of 30 sends 70.
                Device.SetConfig(ConfigType.CONFIG_TORQUESMOOTH, BitConverter.GetBytes(100 - Settings.GetShort(SettingsTurnBox.TorqueSmooth)), true);
                Device.SetConfig(ConfigType.CONFIG_RMS, BitConverter.GetBytes(Settings.GetShort(SettingsTurnBox.TorqueLimiter)), true);
                Device.SetConfig(ConfigType.CONFIG_PEDAL, BitConverter.GetBytes(Settings.GetShort(SettingsTurnBox.DisablePedals)), true);
                Device.SetConfig(ConfigType.CONFIG_BUZZ, BitConverter.GetBytes(Settings.GetShort(SettingsTurnBox.TorqueBuzz)), true);

                // Four-byte payload: bytes 0..1 hold TorqueRipple and bytes 2..3 hold
                // TorqueRippleAutoCalibrate.
                byte[] ripple = new byte[4];
                Array.Copy(BitConverter.GetBytes(Settings.GetShort(SettingsTurnBox.TorqueRipple)), 0, ripple, 0, 2);
                Array.Copy(BitConverter.GetBytes(Settings.GetShort(SettingsTurnBox.TorqueRippleAutoCalibrate)), 0, ripple, 2, 2);
                Device.SetConfig(ConfigType.CONFIG_RIPPLE, ripple, true);

                // Same layout, with TorqueTelemetryScale first and then TorqueTelemetry.
                byte[] ffb = new byte[4];
                Array.Copy(BitConverter.GetBytes(Settings.GetShort(SettingsTurnBox.TorqueTelemetryScale)), 0, ffb, 0, 2);
                Array.Copy(BitConverter.GetBytes(Settings.GetShort(SettingsTurnBox.TorqueTelemetry)), 0, ffb, 2, 2);
                Device.SetConfig(ConfigType.CONFIG_FFB, ffb, true);

                // Settings are saved only after every config has been sent. An exception part-way
                // skips both the save and the log line, and restarts the watch that PollSettings
                // reset, so the whole update is tried again a second later.
                SaveSettings();

                Log.Add("SETTINGS: Update and Save Complete", LogType.COMMENT, false);

            }
            catch (Exception e)
            {
                Log.Add("SETTINGS: Update Failed (" + e.Message + ")", LogType.ERROR, false);
                mSettingsWatch.Restart();
            }
        }

        public void LoadSettings()
        {
            // Order: attributes from SettingsTurnBox, then defaults, then the file named Settings
            // in the folder from Platforms joined with Name, then verification.
            Settings.GenerateAttributes(typeof(SettingsTurnBox));

            Settings.GenerateDefaultSettings();

            Settings.LoadFromFile(Path.Combine("Platforms", this.Name), "Settings");

            Settings.VerifySettings();
        }

        public void SaveSettings()
        {

            // Uses the same folder and file name as LoadSettings, so a changed Name moves both to
            // another place.
            Settings.SaveToFile(Path.Combine("Platforms", this.Name), "Settings");
        }

        public void DeleteSettings()
        {
            // Works on the same folder LoadSettings and SaveSettings use.
            Settings.DeleteAllFile(Path.Combine("Platforms", this.Name));
        }

       

        #endregion
    }
}
