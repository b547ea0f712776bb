/*
 * Implements a motion platform's command, audio, calibration and start-up/shut-down handling on
 * top of a set of shared manager objects, and holds the cueing tuning values and per-axis state
 * that the cueing code reads. The Action_ methods each take a string argument and turn a user
 * command into a state change, a motion toggle or a direct write to the drives. PollAudio,
 * PollInitClose and TickCueing are meant to be called over and over. PollAudio keeps edge flags
 * between calls so that each warning sounds once per event. Start-up and shut-down are numbered
 * step sequences: InitClose_Init or InitClose_Close sets the mode, and each later PollInitClose
 * call runs one step of LogicINIT or LogicCLOSE.
 */
using PlatformCommon;
using PlatformCommon.Interface;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Platforms.Base.K01
{
    public abstract partial class PlatformK01 : IPlatform
    {
        /// <summary>
        /// Set when the door-ajar loop is stopped by its timeout. It keeps PollAudio from
        /// restarting the loop until the door fault or the PlayDoorAjar setting clears, and only
        /// that else branch resets it.
        /// </summary>
        bool doorAjarTimedOut;
        /// <summary>
        /// Edge flags for clip warnings, one per axis: each is set on the first poll an axis is
        /// limited, so the log entry and warning sound happen once per entry into clipping rather
        /// than on every poll.
        /// </summary>
        bool wasPitchLimited = false;
        bool wasRollLimited = false;
        bool wasHeaveLimited = false;

        double mPitchAngleScale;
        double mRollAngleScale;
        double mYawAngleScale;
        /// <summary>
        /// Both angle limits start at 45.0 until something else assigns them.
        /// </summary>
        double mPitchAngleLimit = 45.0;
        double mRollAngleLimit = 45.0;

        double mPitchRateScale;
        double mRollRateScale;
        double mYawRateScale;
        double mPitchAngleRateLimiter;
        double mRollAngleRateLimiter;
        double mYawAngleRateLimiter;

        bool mSuspensionAngleEnabled;
        bool mSuspensionHeaveEnabled;
        double mSuspensionPitchAngleScale;
        double mSuspensionRollAngleScale;
        double mSuspensionVerticalScale;
        double mFadeSuspensionVelocity;

        double mLinearSpeed;
        double mRotationSpeed;
        double mLinearAccel;
        double mRotationAccel;
        double mFadeAccelVelocity;

        double mHeaveVerticalPositionScale;
        double mHeaveVerticalPositionRateLimiter;
        double mHeaveVerticalRateScale;
        double mHeaveVerticalRateWashout;

        bool mPitchLongitudinalEQEnabled;
        double mPitchLongitudinalScale;
        double mPitchLongitudinalLinear;
        double mPitchLongitudinalLinearCutoff;
        double mPitchLongitudinalBias;
        double mPitchLongitudinalDecelBoost;
        double mPitchLongitudinalAccelRateLimiter;
        double mPitchLongitudinalDecelRateLimiter;

        bool mRollLateralEQEnabled;
        double mRollLateralScale;
        double mRollLateralLinear;
        double mRollLateralLinearCutoff;
        double mRollLateralRateLimiter;

        bool mHeaveVerticalEQEnabled;
        double mHeaveVerticalScale;
        double mHeaveVerticalLinear;
        double mHeaveVerticalBias;
        double mHeaveVerticalFallBoost;
        double mHeaveVerticalLinearCutoff;
        double mHeaveVerticalRateLimiter;

        double mEngineInMin;
        double mEngineInMax;
        double mEngineOutMin;
        double mEngineOutMax;
        double mEngineMagnitude;
        double mRoadMagnitude;
        double mRoadInSpeedMin;
        double mRoadInSpeedMax;

        double mShiftFrequency;
        double mShiftFadeTime;
        double mShiftMagnitude;
        double mSlipRollFrequency;
        double mSlipRollStart;
        double mSlipRollMagnitude;
        double mABSPitchFrequency;
        double mABSPitchMagnitude;


        double mPitchCOR;
        double mRollCOR;
        double mPitchOffset;
        double mRollOffset;
        double mHeaveOffset;

        bool mOrientationThreshEnabled;
        double mPositionThresh;
        double mOrientationThresh;
        double mRespawnRampTime;

        bool mAccelThreshEnabled;
        double mAccelThresh;
        double mAccelRampTime;
        public double HighestAccelDelta;
        public double HighestPositionDelta;
        public double HighestOrientationDelta;

        double mPitchVelocity;
        double mRollVelocity;
        double mHeaveVelocity;
        double mYawVelocity;

        bool mThermalProtection;

        double mYawLimit;

        /// <summary>
        /// Records whether VerifyAttract has already pushed the attract alternate profile, so
        /// entering or leaving attract mode pushes a cueing profile once per transition instead of
        /// on every call.
        /// </summary>
        bool didAltProfile = false;
        double lastPitchForDir;
        double lastRollForDir;
        double lastHeaveForDir;
        bool pitchingUp;
        bool pitchingDown;
        bool rollingLeft;
        bool rollingRight;
        bool heavingUp;
        bool heavingDown;

        double lastPitch;
        double lastRoll;
        double lastHeave;
        double lastRotation;
        TelemetryInfo TelemetryInfoLast;

        bool mRotationCenterStateLast;
        bool mRotationCenterStateExtIOLast;
        bool rotationBrake;

        Thread CueingThread = null; //the cueing thread object
        /// <summary>
        /// Declared volatile so a thread polling this flag reads the latest value written by
        /// another thread instead of a cached one.
        /// </summary>
        volatile bool CueingRunning = false;

        bool _initialized;
        bool _connected;
        bool _virtual;
        bool _devmode;

        public NetworkManager Network;
        public BellarexManager Bellarex;
        public CommandManager Command;
        public GeometryManager Geometry;
        public GeometryManager GeometryForward;
        public GeometryRelayManager GeometryRelay;
        public ConfigurationManager Configuration;
        public ParameterManager Parameter;
        public ActionManager Action;
        public FaultManager Fault;
        public CueingManager Cueing;
        public LogManager Log;
        public StateManager State;
        public SessionManager Session;
        public SettingsManager Settings;
        public ProfileManager Profile;
        public PreferredProfileManager PreferredProfile;
        public TelemetryInfo TelemetryInfo;
        public BellarexServoConfiguration ServoConfigurationBase;
        public BellarexServoConfiguration ServoConfigurationLinearBase;
        public BellarexServoConfiguration ServoConfigurationRotationBase;
        public BellarexServoManager Servo;
        public StatisticsManager Statistics;
        public PerformanceManager Performance;
        public PageManager Page;
        public InitCloseManager InitClose;

        PerformanceItem pGeometry;
        PerformanceItem pAudio;
        PerformanceItem pFaultsAndInputs;
        PerformanceItem pServo;
        PerformanceItem pCueing;
        PerformanceItem pCueingGeometry;
        PerformanceItem pStatistics;
        PerformanceItem pDataRecord;
        PerformanceItem pNetwork;
        PerformanceItem pLogic;
        PerformanceItem pDataRecordCopy;
        PerformanceItem pMain;

        /// <summary>
        /// Action_ClearFault holds this true for the whole drive fault-clear sequence, which is
        /// about 1.75 s of sleeps plus the drive read.
        /// </summary>
        bool recordPaused;
        bool recordUpdated;
        double recordUpdateTime;
        SessionItem currentSession;

        #region Actions

        public void Action_Calibrate(string args)
        {
            State.SetState(StateType.Calibrate);
        }

        public void Action_ForcePark(string args)
        {
            // The flag is set before the state change so the Calibrate state sees the forced park
            // request.
            State.Parameters.CalibrateForcePark = true;
            State.SetState(StateType.Calibrate);
        }

        public void Action_Settle(string args)
        {
            State.SetState(StateType.Settle);
        }

        /// <summary>
        /// Acts as a toggle. A call while already in FreeRotate leaves it by going to Disable, with
        /// true passed as the second argument. Any other state goes to FreeRotate.
        /// </summary>
        public void Action_FreeRotate(string args)
        {
            if (State.IsState(StateType.FreeRotate))
            {
                State.SetState(StateType.Disable, true);
                return;
            }

            State.SetState(StateType.FreeRotate);
        }

        public void Action_Disable(string args)
        {
            State.SetState(StateType.Disable);
        }

        public void Action_Park(string args)
        {
            State.SetState(StateType.Park);
        }

        public void Action_Center(string args)
        {
            State.SetState(StateType.Center);
        }

        public void Action_Active(string args)
        {
            State.SetState(StateType.Active);
        }

        public void Action_MotionToggle(string args)
        {
            LogicTOGGLEMOTION(ToggleMotion.TOGGLE);
        }

        public void Action_MotionOn(string args)
        {
            LogicTOGGLEMOTION(ToggleMotion.ON);
        }

        public void Action_MotionOff(string args)
        {
            LogicTOGGLEMOTION(ToggleMotion.OFF);
        }

        /// <summary>
        /// Same as Action_MotionOff, except that LogicTOGGLEMOTION also gets true as its second
        /// argument.
        /// </summary>
        public void Action_MotionOffDisable(string args)
        {
            LogicTOGGLEMOTION(ToggleMotion.OFF, true);
        }

        public void Action_MotionOnAttract(string args)
        {
            // The ATTRACT module is selected before motion is turned on, so the motion logic runs
            // with attract already chosen.
            ModuleManager.Select("ATTRACT");
            LogicTOGGLEMOTION(ToggleMotion.ON);
        }

        public void Action_EStop(string args)
        {
            Fault.SetFault(FaultsK01.SoftwareEStop, true);
        }

        /// <summary>
        /// Does nothing when the platform is enabled. The sequence writes the fault/regen/warning
        /// clear control word to all drives, waits 250 ms, writes Shutdown, and waits 1500 ms. It
        /// then reads the drives back and lets the fault manager reconcile. The calling thread
        /// blocks for the whole sequence.
        /// </summary>
        public void Action_ClearFault(string args)
        {
            //do not allow the user to clear the kincoserver estop state if we are enaled
            if (State.IsEnabled == false)
            {
                //pause data record thread
                recordPaused = true;

                //these will force the regen
                Bellarex.WriteAll(BellarexVars.ControlWord, Convert.ToInt16(BellarexCommandWord.FaultRegenWarnClr), true);
                // The 250 ms gap keeps the two control-word writes separate instead of sending
                // them back to back.
                Thread.Sleep(250);
                Bellarex.WriteAll(BellarexVars.ControlWord, Convert.ToInt16(BellarexCommandWord.Shutdown), true);

                //give the drives time to clear the fault
                Thread.Sleep(1500);

                //read from the server and update the fault manager
                Bellarex.Update(true);

                //deal with any new, cleared or unknown faults
                Fault.ClearAllFault();

                //free up the lock to the data record thread
                recordPaused = false;
            }
        }

        /// <summary>
        /// The connect-complete flag is cleared before Connect, so any completion observed
        /// afterwards follows this request.
        /// </summary>
        public void Action_Connect(string args)
        {
            Network.ClearConnectComplete();
            Network.Connect();
        }

        public void Action_Disconnect(string args)
        {
            Network.ClearDisconnectComplete();
            Network.Disconnect();
        }
        /// <summary>
        /// Accepts either "name,key" or just "key", and empty comma parts are dropped, so
        /// "Seat,,Sport" counts as two parts. With two parts the key is used only when the first
        /// part equals this platform's Name. For example, with Name "Seat", "Other,Sport" does
        /// nothing. Any other part count uses the first part as the key. An unknown key returns
        /// without logging.
        /// </summary>
        public void Action_SelectProfile(string args)
        {
            if (args == String.Empty) return;

            string[] parameters = args.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            if (parameters.Count() == 2) //example => K01,True
            {
                if (parameters[0].Equals(Name))
                {
                    if (Profile.Get(parameters[1]) == null) return;

                    Profile.SelectByKey(parameters[1], true, true);
                    Log.Add("HotKey Preset (" + parameters[1] + ") loaded", LogType.Notification);

                    return;
                }
            }
            else //example => True
            {
                if (Profile.Get(parameters[0]) == null) return;

                Profile.SelectByKey(parameters[0], true, true);
                Log.Add("HotKey Preset (" + parameters[0] + ") loaded", LogType.Notification);
            }
        }

        /// <summary>
        /// Flips the profile manager's SimpleMode flag and logs which mode is now in effect.
        /// </summary>
        public void Action_SimpleToggle(string args)
        {
            //toggle the value
            Profile.SimpleMode = !Profile.SimpleMode;

            //update
            Log.Add(Profile.SimpleMode ? "Simple Mode is set" : "Advanced Mode is set", LogType.Notification);
        }

        /// <summary>
        /// Reads the actual state of relay 1 from Relay1Real and writes the opposite to the master
        /// servo's relay 1 output, so each call flips the relay.
        /// </summary>
        public void Action_ToggleFanRelay(string args)
        {
            if (Parameter.Relay1Real == true)
                Bellarex.WriteDout(Configuration.MasterServoID, BellarexDout.Relay1, false);
            else
                Bellarex.WriteDout(Configuration.MasterServoID, BellarexDout.Relay1, true);
        }

        public void Action_MotionOnTimeout(string args)
        {
            if (args == String.Empty) return;

            Parameter.MotionTimeoutMinutes = Convert.ToDouble(args);

            if (State.CurrentState != StateType.Active)
                LogicTOGGLEMOTION(ToggleMotion.ON);
        }

        /// <summary>
        /// Stores the timeout in minutes without touching motion. Empty text leaves the old value
        /// in place.
        /// </summary>
        public void Action_MotionTimeoutSet(string args)
        {
            if (args == String.Empty) return;

            Parameter.MotionTimeoutMinutes = Convert.ToDouble(args);
        }

        /// <summary>
        /// Both ship-flag actions write only to the master servo, with true to set the flag and
        /// false to clear it.
        /// </summary>
        public void Action_SetShipFlag(string args)
        {
            Bellarex.SetShip(Configuration.MasterServoID, true);
        }

        public void Action_ClearShipFlag(string args)
        {
            Bellarex.SetShip(Configuration.MasterServoID, false);
        }

        public void Action_RebootAllDevices(string args)
        {
            Bellarex.RebootAllDevices();
        }

        /// <summary>
        /// The archive name has second resolution, a 12-hour clock (hh) and an AM/PM marker (tt),
        /// for example Log_2024-01-05_03-07-09-PM.zip. It is placed in the log folder for this
        /// platform's _name. Fault, servo and status logs each go in as a separate CSV entry of the
        /// same archive.
        /// </summary>
        public void Action_SaveLogs(string args)
        {
            //build file name
            string fileName = String.Format("Log_{0:yyyy-MM-dd_hh-mm-ss-tt}.zip", DateTime.Now);
            // The log folder comes from the platform's _name, and the archive is written there.
            string filePath = Path.Combine(Utilities.GetLogFolderPath(_name), fileName);

            //make sure the folder exists
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            //write all our CSV to the zip
            Utilities.ZipCreateEntry(filePath, "Fault.csv", this.Fault.GetLogCSV());
            Utilities.ZipCreateEntry(filePath, "Servo.csv", this.Servo.GetLogCSV());
            Utilities.ZipCreateEntry(filePath, "Status.csv", this.Log.GetLogCSV());

            //notify the user
            if (Log != null)
                Log.Add("Log File(s) Saved", LogType.Notification);
        }

        #endregion

        #region Play Sounds
        /// <summary>
        /// Does nothing for clipping while disconnected, and only stops a playing door-ajar loop.
        /// The door-ajar loop starts only when the loop is not already playing, more than 5000 ms
        /// have passed on VoiceWatch and the loop has not timed out. TimeoutDoorAjar is in minutes,
        /// and a value of 0 or less disables the timeout. For example, with 2 the loop stops once
        /// DoorAjarWatch passes two minutes.
        /// </summary>
        public void PollAudio()
        {
            if (IsConnected == true)
            {
                //the door is ajar, enunciate
                if (this.Fault.IsFault(FaultsK01.DoorBelt) && Settings.GetBool(SettingsK01.PlayDoorAjar))
                {
                    //play the sound if not already
                    if (AudioManager.IsDoorAjarPlaying == false && AudioManager.VoiceWatch.ElapsedMilliseconds > 5000 && !doorAjarTimedOut)
                        AudioManager.PlayDoorAjarLoop();

                    //check for timeout
                    if (AudioManager.IsDoorAjarPlaying && Settings.GetDouble(SettingsK01.TimeoutDoorAjar) > 0 &&
                        AudioManager.DoorAjarWatch.Elapsed > TimeSpan.FromMinutes(Settings.GetDouble(SettingsK01.TimeoutDoorAjar)))
                    {
                        AudioManager.StopDoorAjarLoop();
                        doorAjarTimedOut = true;
                    }
                }
                else
                {
                    // When the door fault clears or door-ajar announcements are turned off, any
                    // playing loop is stopped and the timeout latch is reset, so the next door
                    // fault can announce again.
                    if (AudioManager.IsDoorAjarPlaying)
                        AudioManager.StopDoorAjarLoop();

                    doorAjarTimedOut = false;
                }

                //only check clipping from the cueing perspective
                if (Cueing.IsRunning && Profile.ClipWarning)
                {
                    //pitch
                    if (Cueing.IsPitchLimited)
                    {
                        // While cueing is not running or clip warnings are off, the was-limited
                        // flags keep their last values. An axis that was already flagged and is
                        // still limited when warnings resume therefore does not warn again.
                        if (!wasPitchLimited)
                        {
                            wasPitchLimited = true;
                            this.Log.Add("CUEING: Pitch Clipping", LogType.Warning);

                            AudioManager.PlayWarning();
                        }
                    }
                    else
                        wasPitchLimited = false;

                    //roll
                    if (Cueing.IsRollLimited)
                    {
                        if (!wasRollLimited)
                        {
                            wasRollLimited = true;
                            this.Log.Add("CUEING: Roll Clipping", LogType.Warning);

                            AudioManager.PlayWarning();
                        }
                    }
                    else
                        wasRollLimited = false;

                    //heave
                    if (Cueing.IsHeaveLimited)
                    {
                        if (!wasHeaveLimited)
                        {
                            wasHeaveLimited = true;
                            this.Log.Add("CUEING: Heave Clipping", LogType.Warning);

                            AudioManager.PlayWarning();
                        }
                    }
                    else
                        wasHeaveLimited = false;
                }
            }
            else
            {
                //stop door ajar if playing and not connected
                if (AudioManager.IsDoorAjarPlaying)
                    AudioManager.StopDoorAjarLoop();
            }
        }

        /// <summary>
        /// Each notification below plays only when the PlayNotifications setting is on. The
        /// end-session one instead uses its own setting and speaks configured text.
        /// </summary>
        public void PlayEmergencyStopNotification()
        {
            if (Settings.GetBool(SettingsK01.PlayNotifications))
                AudioManager.PlayEmergencyStop();
        }

        public void PlayEmergencyLatchNotification()
        {
            if (Settings.GetBool(SettingsK01.PlayNotifications))
                AudioManager.PlayEmergencyLatch();
        }

        public void PlaySeatBeltDoorNotification()
        {
            if (Settings.GetBool(SettingsK01.PlayNotifications))
                AudioManager.PlaySeatBeltDoor();
        }

        public void PlayEndSessionNotification()
        {
            if (Settings.GetBool(SettingsK01.PlayEndSessionNotification))
                AudioManager.PlaySpeak(Settings.GetString(SettingsK01.NotificationEndSessionText));
        }

        public void PlaySpeak(string message)
        {
            if (Settings.GetBool(SettingsK01.PlayNotifications))
                AudioManager.PlaySpeak(message);
        }

        #endregion

        #region Calibration

        /// <summary>
        /// Returns whether the given calibration length passed validation. An invalid value leaves
        /// the configuration untouched, while a valid one is applied as a forced calibration.
        /// </summary>
        public bool SetForcedCalibration(double inchesCalibration)
        {
            bool valid = Configuration.IsCalibrationValid(inchesCalibration);

            if (valid)
                UpdateCalibration(inchesCalibration);

            return valid;
        }

        /// <summary>
        /// Clears the forced flag before restoring the default, so the configuration no longer
        /// reports a forced calibration.
        /// </summary>
        public void SetDefaultCalibration()
        {
            Configuration.StrutCalibrationForced = false;
            Configuration.SetDefaultCalibration();
        }

        /// <summary>
        /// Applies the value without validation and marks it forced. SetForcedCalibration is the
        /// path that checks the value first.
        /// </summary>
        public void UpdateCalibration(double inchesCalibration)
        {
            Configuration.StrutCalibrationForced = true;
            Configuration.SetCalibration(inchesCalibration);
        }

        #endregion

        #region Configuration Change

        /// <summary>
        /// Pushes the current configuration into cueing and servo sampling, servo strut calibration
        /// and the inverse kinematics. Only after that is forward kinematics rebuilt from
        /// Geometry.Configuration, so the new instance reflects the calibration just set. Finally
        /// the selected profile is re-sent so it is applied against the new geometry.
        /// </summary>
        public void Configuration_Changed()
        {
            Cueing.SetGeometrySampleRate(Configuration.Period_ms, false);
            Cueing.SetSampleRate(Configuration.Period_ms);

            Cueing.SetSampleLimit(Configuration.CueingHistorySample_ct);
            Servo.SetSampleLimit(Configuration.ServoHistorySample_ct);

            Servo.SetAllLinearCalibrationInches(Configuration.StrutCalibrationInches, Configuration.StrutCenterInches);

            //inverse kinematics
            Geometry.SetCalibration(Configuration.StrutCalibrationInches, Configuration.StrutCenterInches);

            //regenerate the forward kinematics from calibration
            GeometryForward = new GeometryManager(Geometry.Configuration, true);

            //send new profile out
            Profile.OnProfileSelected(Profile.SelectedProfileKey);
        }

        #endregion

        #region Init/Close

        /// <summary>
        /// Dispatches one step per call according to the mode set by InitClose_Init or
        /// InitClose_Close. Any other InitClose state does nothing.
        /// </summary>
        public void PollInitClose()
        {
            switch (InitClose.State)
            {
                case InitCloseState.WaitForInit:
                    LogicINIT();
                    break;
                case InitCloseState.WaitForClose:
                    LogicCLOSE();
                    break;
            }
        }

        /// <summary>
        /// Each call bumps the sequence under its tag and runs the case for the current Step, and
        /// most cases end with NextMS and a delay in milliseconds. Step 2 builds the objects, and
        /// step 4 starts an auto-connect only when initialized and the AutoConnect setting is on,
        /// without waiting for it to finish. Any exception logs the message and ends the sequence
        /// with a Failure result instead of OK.
        /// </summary>
        public void LogicINIT()
        {
            string tag = "INIT";

            InitClose.Sequence.Increment(tag);

            try
            {
                switch (InitClose.Sequence.Step)
                {
                    case 1:
                        Log.Add(tag + ": " + Description.Variant, LogType.Init);
                        InitClose.Sequence.NextMS(10);
                        break;

                    case 2:
                        SetupObjects();
                        InitClose.Sequence.NextMS(10);
                        break;

                    case 3:
                        Log.Add(tag + ": Complete", LogType.Init);
                        InitClose.Sequence.NextMS(500);
                        break;

                    case 4:
                        //autoconnect to the platform
                        if (IsInitialized == true)
                        {
                            if (Settings.GetBool(SettingsK01.AutoConnect))
                            {
                                Log.Add(tag + ": Auto Connecting...", LogType.Init);
                                Network.Connect();
                            }
                        }

                        InitClose.Sequence.NextMS(10);
                        break;

                    case 5:
                        InitClose.Sequence.Complete();
                        InitClose.Sequence.Stop();

                        InitClose.OnInitComplete(InitCloseResult.OK);
                        break;
                }
            }
            catch (Exception ex)
            {
                //log it
                Log.Add(tag + ": " + ex.Message, LogType.Error);

                InitClose.Sequence.Complete();
                InitClose.Sequence.Stop();

                InitClose.OnInitComplete(InitCloseResult.Failure);
            }
        }

        /// <summary>
        /// Mirrors LogicINIT for shut-down: disconnect, wait for the network sequence, save
        /// profiles, preferred profiles and settings, then close geometry and the relay. When not
        /// initialized, step 1 reports close complete at once. An exception logs the message and
        /// still reports close complete, so the caller is not left waiting.
        /// </summary>
        public void LogicCLOSE()
        {
            string tag = "CLOSE";

            InitClose.Sequence.Increment(tag);

            try
            {
                switch (InitClose.Sequence.Step)
                {
                    case 1:
                        if (IsInitialized == false)
                        {
                            InitClose.Sequence.Complete();
                            InitClose.Sequence.Stop();
                            InitClose.OnCloseComplete();
                            break;
                        }

                        //disconnect now
                        Log.Add(tag + ": Disconnecting...", LogType.Init);
                        Network.Disconnect();
                        break;

                    case 2:
                        //check for this seq to finish, then advance to the next step
                        if (Network.NetworkSequence.IsComplete == false)
                        {
                            // Retry(-1) keeps the sequence on this step, so every poll re-checks
                            // the network sequence until the disconnect finishes.
                            InitClose.Sequence.Retry(-1);
                            return;
                        }

                        InitClose.Sequence.NextMS(10);
                        break;

                    case 3:
                        Log.Add(tag + ": Saving Profiles...", LogType.Init);
                        SaveProfiles();
                        SavePreferredProfiles();

                        InitClose.Sequence.NextMS(10);
                        break;

                    case 4:
                        Log.Add(tag + ": Saving Settings...", LogType.Init);
                        SaveSettings();

                        InitClose.Sequence.NextMS(10);
                        break;

                    case 5:
                        Log.Add(tag + ": Closing Geometry...", LogType.Init);

                        // Both kinematics objects are null-checked because closing may run even if
                        // setup did not create them.
                        if (Geometry != null)
                            Geometry.Close();

                        if (GeometryForward != null)
                            GeometryForward.Close();

                        InitClose.Sequence.NextMS(10);
                        break;

                    case 6:
                        Log.Add(tag + ": Closing Geometry Relay...", LogType.Init);

                        if (GeometryRelay != null)
                            GeometryRelay.Close();

                        InitClose.Sequence.NextMS(10);
                        break;

                    case 7:
                        Log.Add(tag + ": Complete", LogType.Init);
                        InitClose.Sequence.NextMS(10);
                        break;

                    case 8:
                        InitClose.Sequence.Complete();
                        InitClose.Sequence.Stop();
                        InitClose.OnCloseComplete();
                        break;
                }
            }
            catch (Exception ex)
            {
                //log it
                Log.Add(tag + ": " + ex.Message, LogType.Error);

                InitClose.Sequence.Complete();
                InitClose.Sequence.Stop();
                InitClose.OnCloseComplete();
            }
        }

        /// <summary>
        /// The mode is set before the sequence is started, so the next PollInitClose call
        /// dispatches to LogicINIT. InitClose_Close does the same for LogicCLOSE.
        /// </summary>
        public void InitClose_Init()
        {
            InitClose.State = InitCloseState.WaitForInit;
            InitClose.Sequence.Start();
        }

        public void InitClose_Close()
        {
            InitClose.State = InitCloseState.WaitForClose;
            InitClose.Sequence.Start();
        }

        #endregion

        #region Exposed

        /// <summary>
        /// The performance item is polled only once it exists. The cueing calculation runs while
        /// holding Cueing.InfoLock, so it never overlaps other code that takes the same lock to
        /// read cueing info.
        /// </summary>
        public void TickCueing()
        {
            if (pCueing != null) pCueing.Poll();

            //cueing calculations are in this polling thread to avoid thread locks
            lock (Cueing.InfoLock)
                PollCueing();
        }

        #endregion

        #region Attract profile

        /// <summary>
        /// On entry into attract mode it selects the "Default - Attract" alternate profile.
        /// UseAltProfile is set only around the single UpdateCueingProfile call, so just that push
        /// uses the alternate profile. On leaving attract it pushes the profile once more with
        /// UseAltProfile false, which restores the normal profile. The didAltProfile flag makes
        /// each of these happen once per transition.
        /// </summary>
        private void VerifyAttract()
        {
            if (ModuleManager.IsAttract == true)
            {
                if (didAltProfile == false)
                {
                    Profile.SelectAltByKey("Default - Attract", true);
                    Profile.UseAltProfile = true;
                    UpdateCueingProfile();
                    Profile.UseAltProfile = false;
                    didAltProfile = true;
                }
            }
            else
            {
                //toggle the state to the active one
                if (didAltProfile == true)
                {
                    UpdateCueingProfile();
                    didAltProfile = false;
                }
            }
        }

        #endregion
    }
}
