/*
 * Builds the platform's managers and runs its per-tick control logic. The Setup methods each
 * create one manager (faults, cueing, performance, network, Bellarex, actions, pages), log the
 * result, and log and rethrow on failure. On each call, PollLogic returns at once if not connected
 * and stops early on a fault. Otherwise it handles the motion button, steps the enable or disable
 * sequence, and, once State.MainSequence is complete, dispatches to the logic for the current
 * state; it then manages the fan relay and the park and motion timeouts. All of these methods
 * share State, Parameter, Settings, the rotationBrake flag and the watchSync stopwatch.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;
using PlatformCommon.Pages;
using Platforms.Base.K01.Pages;

namespace Platforms.Base.K01
{
    public abstract partial class PlatformK01 : IPlatform
    {
        #region Setup

        /// <summary>
        /// Creates the fault manager from the fault set declared by FaultsK01 and routes its events
        /// to Fault_Event. Any exception is logged as an error and rethrown, so the caller decides
        /// whether startup continues.
        /// </summary>
        public virtual void SetupFaults()
        {
            #region Try

            try
            {
                #region Create Fault Manager

                Fault = new FaultManager();
                // The fault list is generated from the FaultsK01 type itself, so adding a member
                // there adds a fault without changing this method.
                Fault.GenerateFaults(typeof(FaultsK01));
                Fault.FaultEvent += Fault_Event;

                #endregion Create Fault Manager

                #region Report Fault Manager Initialized

                Log.Add("Fault Manager Initialized");

                #endregion Report Fault Manager Initialized
            }

            #endregion Try

            #region Catch

            catch (Exception ex)
            {
                #region Report Fault Manager Failed to Initialize

                Log.Add("Fault Manager Failed to Initialize", LogType.Error);

                #endregion Report Fault Manager Failed to Initialize

                throw ex;
            }

            #endregion Catch
        }
        /// <summary>
        /// Sizes the cueing buffers from the servo configuration, so Servo must already be set when
        /// this runs. If it is null, the resulting exception is logged and rethrown like any other
        /// setup failure.
        /// </summary>
        public virtual void SetupCueing()
        {
            #region Try

            try
            {
                #region Create Cueing Manager

                // The history length comes from configuration and is fixed when the manager is
                // built; both the geometry and main sample rates are then derived from the same
                // control period.
                Cueing = new CueingManager(Configuration.CueingHistorySample_ct);

                Cueing.SetGeometrySampleRate(Configuration.Period_ms);

                // The three strut arrays each get one slot per linear servo; for example, a
                // platform with six linear struts gets three arrays of length 6, indexed the same
                // way.
                Cueing.StrutPosition = new double[Servo.GetCountByType(BellarexServoType.Linear)];
                Cueing.StrutGeometryEncoder = new double[Servo.GetCountByType(BellarexServoType.Linear)];
                Cueing.StrutGeometryReference = new double[Servo.GetCountByType(BellarexServoType.Linear)];

                Cueing.SetSampleRate(Configuration.Period_ms);

                #endregion Create Cueing Manager

                #region Report Cueing Manager Initialized

                Log.Add("Cueing Manager Initialized");

                #endregion Report Cueing Manager Initialized
            }

            #endregion Try

            #region Catch

            catch (Exception ex)
            {
                #region Report Cueing Manager Failed to Initialize

                Log.Add("Cueing Manager Failed to Initialize", LogType.Error);

                #endregion Report Cueing Manager Failed to Initialize

                throw ex;
            }

            #endregion Catch
        }

        /// <summary>
        /// Registers twelve named timing items, each keeping Configuration.PerfSamples samples.
        /// Each item is both added to the manager and stored in its own p-field, so it can be
        /// reached directly without a lookup by name.
        /// </summary>
        public virtual void SetupPerformance()
        {
            #region Try

            try
            {
                #region Create Performance Manager

                Performance = new PerformanceManager();

                Performance.AddItem(pMain = new PerformanceItem("Main", Configuration.PerfSamples));

                Performance.AddItem(pNetwork = new PerformanceItem("Network", Configuration.PerfSamples));
                Performance.AddItem(pAudio = new PerformanceItem("Audio", Configuration.PerfSamples));
                Performance.AddItem(pDataRecord = new PerformanceItem("DataRecord", Configuration.PerfSamples));
                Performance.AddItem(pDataRecordCopy = new PerformanceItem("DataRecordCopy", Configuration.PerfSamples));
                Performance.AddItem(pLogic = new PerformanceItem("Logic", Configuration.PerfSamples));

                Performance.AddItem(pCueing = new PerformanceItem("Cueing", Configuration.PerfSamples));
                Performance.AddItem(pCueingGeometry = new PerformanceItem("CueingGeometry", Configuration.PerfSamples));
                Performance.AddItem(pFaultsAndInputs = new PerformanceItem("FaultsAndInputs", Configuration.PerfSamples));
                Performance.AddItem(pServo = new PerformanceItem("Servo", Configuration.PerfSamples));
                Performance.AddItem(pStatistics = new PerformanceItem("Statistics", Configuration.PerfSamples));
                Performance.AddItem(pGeometry = new PerformanceItem("Geometry", Configuration.PerfSamples));

                #endregion Create Performance Manager

                #region Report Performance Manager Initialized

                Log.Add("Performance Manager Initialized");

                #endregion Report Performance Manager Initialized
            }

            #endregion Try

            #region Catch

            catch (Exception ex)
            {
                #region Report Performance Manager Failed to Initialize

                Log.Add("Performance Manager Failed to Initialize", LogType.Error);

                #endregion Report Performance Manager Failed to Initialize

                throw ex;
            }

            #endregion Catch
        }
        /// <summary>
        /// Creates the network manager and wires its browse, connect, disconnect and close requests
        /// to this platform's handlers. Nothing here opens a connection.
        /// </summary>
        public virtual void SetupNetwork()
        {
            #region Try

            try
            {
                #region Create Network Manager

                Network = new NetworkManager();

                Network.BrowseRequest += Network_Browse;
                Network.ConnectRequest += Network_Connect;
                Network.DisconnectRequest += Network_Disconnect;
                Network.CloseRequest += Network_Close;


                #endregion Create Network Manager

                #region Report Network Manager Initialized

                Log.Add("Network Manager Initialized");

                #endregion Report Network Manager Initialized
            }

            #endregion Try

            #region Catch

            catch (Exception ex)
            {
                #region Report Network Manager Failed to Initialize

                Log.Add("Network Manager Failed to Initialize", LogType.Error);

                #endregion Report Network Manager Failed to Initialize

                throw ex;
            }

            #endregion Catch
        }

        /// <summary>
        /// Creates the Bellarex manager bound to this platform and sets its Virtual flag from the
        /// Virtual setting. The version string is a local constant used only in the log line.
        /// </summary>
        public virtual void SetupBellarex()
        {
            #region Try

            try
            {
                #region Create Bellarex Manager

                Bellarex = new BellarexManager(this);

                Bellarex.Virtual = Settings.GetBool(SettingsK01.Virtual);

                const string version = "1.0";

                #endregion Create Bellarex Manager

                #region Report Bellarex Manager Initialized

                Log.Add($"Bellarex Manager Initialized");
                Log.Add($"(BellarexManager Version {version})");

                #endregion Report Bellarex Manager Initialized
            }

            #endregion Try

            #region Catch

            catch (Exception ex)
            {
                #region Report Bellarex Manager Failed to Initialize

                Log.Add("Bellarex Manager Failed to Initialize", LogType.Error);

                #endregion Report Bellarex Manager Failed to Initialize

                throw ex;
            }

            #endregion Catch
        }
        /// <summary>
        /// Registers every named action, with a description, a category (service, control or
        /// profile) and its handler, under this platform's Name. The names registered here are the
        /// strings that ExecuteAction calls elsewhere in this class look up, such as clearfault and
        /// savelogs.
        /// </summary>
        public virtual void SetupActions()
        {
            #region Try

            try
            {
                #region Create Action Manager

                Action = new ActionManager();

                Action.Add("calibrate", "Calibrate Strut Servos", "service", Name, Action_Calibrate);
                Action.Add("forcepark", "Force Park Strut Servos", "service", Name, Action_ForcePark);
                Action.Add("settle", "Settle Strut Servos", "service", Name, Action_Settle);

                // Free-rotate is offered only when servos are known and at least one is of
                // rotation type. If Servo is still null at this point, the action is quietly left
                // out rather than failing.
                if (Servo != null && Servo.GetCountByType(BellarexServoType.Rotation) > 0)
                    Action.Add("freerotate", "Toggle Free-Rotate", "service", Name, Action_FreeRotate);

                Action.Add("connect", "Connect", "control", Name, Action_Connect);
                Action.Add("disconnect", "Disconnect", "control", Name, Action_Disconnect);
                Action.Add("motiontoggle", "Toggle Motion", "control", Name, Action_MotionToggle);
                Action.Add("motionon", "Motion On", "control", Name, Action_MotionOn);
                Action.Add("motionoff", "Motion Off", "control", Name, Action_MotionOff);
                Action.Add("motionoffdisable", "Motion Off and Disable", "control", Name, Action_MotionOffDisable);
                Action.Add("park", "Enable/Park", "control", Name, Action_Park);
                Action.Add("disable", "Disable", "control", Name, Action_Disable);
                Action.Add("center", "Center", "control", Name, Action_Center);
                Action.Add("active", "Active", "control", Name, Action_Active);
                Action.Add("estop", "Software EStop", "control", Name, Action_EStop);
                Action.Add("clearfault", "Clear Faults", "control", Name, Action_ClearFault);
                // Select Profile, Motion On with Timeout and Motion Timeout Set are the only
                // registrations that pass the extra true argument.
                Action.Add("selectprofile", "Select Profile", "profile", Name, Action_SelectProfile, true);
                Action.Add("togglesimple", "Toggle Simple/Advanced", "control", Name, Action_SimpleToggle);
                Action.Add("togglefanrelay", "Toggle Fan Relay", "control", Name, Action_ToggleFanRelay);
                Action.Add("rebootall", "Reboot All Devices", "control", Name, Action_RebootAllDevices);
                Action.Add("motionattract", "Motion On with Attract", "control", Name, Action_MotionOnAttract);
                Action.Add("motiontimeout", "Motion On with Timeout", "control", Name, Action_MotionOnTimeout, true);
                Action.Add("motiontimeoutset", "Motion Timeout Set", "control", Name, Action_MotionTimeoutSet, true);
                Action.Add("savelogs", "Save All Logs", "control", Name, Action_SaveLogs);

                #endregion Create Action Manager

                #region Report Action Manager Initialized

                Log.Add("Action Manager Initialized");

                #endregion Report Action Manager Initialized
            }

            #endregion Try

            #region Catch

            catch (Exception ex)
            {
                #region Report Action Manager Failed to Initialize

                Log.Add("Action Manager Failed to Initialize", LogType.Error);

                #endregion Report Action Manager Failed to Initialize

                throw ex;
            }

            #endregion Catch
        }

        /// <summary>
        /// Registers the UI pages with their page type, icon and owner. The platform page is
        /// registered with an empty owner, while every other page belongs to this platform's Name.
        /// Unlike the other setup methods, success is not logged here.
        /// </summary>
        public virtual void SetupPages()
        {
            #region Try
            
            try
            {
                #region Create Page Manager

                Page = new PageManager();

                Page.Add("platform", "Platform", typeof(pagePlatform), ResourceCommon.platform, "");
                Page.Add("profile", "Profile", typeof(pageProfile), Resource.profile2, Name);
                Page.Add("monitor", "Monitor", typeof(pageMonitor), Resource.monitor, Name);
                Page.Add("sessions", "Sessions", typeof(pageSession), Resource.session, Name);

                Page.Add("connection", "Connection", typeof(pageConnection), Resource.connect, Name);
                Page.Add("data", "Data", typeof(pageTerminal), Resource.terminal2, Name);
                Page.Add("settings", "Settings", typeof(pageSettings), Resource.settings2, Name);
                Page.Add("service", "Service", typeof(pageService), Resource.service, Name);
                Page.Add("debug", "Debug", typeof(pageDebug), Resource.debug, Name);

                #endregion Create Page Manager


            }

            #endregion Try

            #region Catch

            catch (Exception ex)
            {
                #region Report Page Manager Failed to Initialize

                Log.Add("Page Manager Failed to Initialize", LogType.Error);

                #endregion Report Page Manager Failed to Initialize

                throw ex;
            }

            #endregion Catch
        }

        #endregion Setup

        #region Poll

        /// <summary>
        /// Runs once per logic tick. The order of the blocks matters: the button is handled before
        /// the sequences so a toggle takes effect on the same tick, and the fan and timeout checks
        /// run after the state logic so they see the state it left.
        /// </summary>
        public void PollLogic()
        {
            // Nothing runs while disconnected: no button handling, fan control or timeouts.
            if (!IsConnected)
                return;

            // On a fault the main sequence is forced complete and the tick ends, so the button,
            // fan and timeout blocks are all skipped while the platform is faulted.
            if (State.IsState(StateType.Fault))
            {
                #region On Fault

                State.MainSequence.Complete();

                return;

                #endregion On Fault
            }

            LogicBUTTON();

            // While enabled, LogicENABLED is called every tick, but per-state logic only runs
            // after its sequence reaches Complete. Park, Center, Ready and the other states
            // therefore never act on half-enabled servos.
            if (State.Enabled)
            {
                #region Enabled

                LogicENABLED();

                if (State.MainSequence.IsComplete)
                {
                    switch (State.CurrentState)
                    {
                        case StateType.Park:
                            LogicPARK();
                            break;

                        case StateType.Center:
                            LogicCENTER();
                            break;

                        case StateType.Ready:
                            LogicREADY();
                            break;

                        case StateType.Active:
                            LogicACTIVE();
                            break;

                        case StateType.NotActive:
                            LogicNOTACTIVE();
                            break;

                        case StateType.Sync:
                            LogicSYNC();
                            break;

                        case StateType.Calibrate:
                            LogicCALIBRATE();
                            break;

                        case StateType.Test:
                            LogicTEST();
                            break;

                        case StateType.Settle:
                            LogicSETTLE();
                            break;
                    }
                }

                #endregion Enabled
            }
            else
            {
                #region Disabled

                // The disable sequence is likewise driven every tick. FreeRotate is the only state
                // handled while disabled, and only once that sequence has completed.
                LogicDISABLED();

                if (State.MainSequence.IsComplete)
                {
                    if (State.CurrentState == StateType.FreeRotate)
                        LogicFREEROTATE();
                }

                #endregion Disabled
            }

            #region Fan 

            // Fan thresholds use hysteresis. The current trigger gets a 10 % deadband below it,
            // and temperature gets a fixed 1-degree deadband. For example, an IIt threshold of 100
            // and a temperature threshold of 60 switch the fan on above 100 or 60, and off only
            // when both fall below 90 and 59.
            var pad = 0.1;
            var level = Settings.GetDouble(SettingsK01.DriverIItThreshold);
            var levelDeadband = level - (level * pad);
            const double tempPad = 1;
            var tempLevel = Settings.GetDouble(SettingsK01.DriverTempThreshold);
            var tempLevelDeadband = tempLevel - tempPad;


            // In manual mode the fan was switched on by the enable sequence. This block only times
            // its shutdown after the platform has been left disabled or in EStop.
            if (!Settings.GetBool(SettingsK01.AutoFan))
            {
                #region Manual Mode

                // Relay1Running is set by the disable sequence when a hardware interlock is
                // configured; it arms this shutdown timer.
                if (Parameter.Relay1Running)
                {
                    if (State.IsState(StateType.Disable) || State.IsState(StateType.EStop))
                    {
                        // A TimeoutDisable of zero or less keeps the fans running indefinitely.
                        // Otherwise the relay is released once Relay1Elapsed passes that many
                        // minutes.
                        if ((Settings.GetDouble(SettingsK01.TimeoutDisable) > 0) && (Parameter.Relay1Elapsed > TimeSpan.FromMinutes(Settings.GetDouble(SettingsK01.TimeoutDisable))))
                        {
                            // The output is only written when Relay1Real is set, but the timer is
                            // cleared either way, so the check does not repeat.
                            if (Parameter.Relay1Real)
                            {
                                Bellarex.WriteDout(Configuration.MasterServoID, BellarexDout.Relay1, false);

                                Log.Add($"Shutdown Fans after {Settings.GetDouble(SettingsK01.TimeoutDisable).ToString()} Minute(s) {StateType.Disable.ToString()} or {StateType.EStop.ToString()}");
                            }

                            Parameter.Relay1Running = false;
                        }
                    }
                    else
                    {
                        // Leaving Disable or EStop before the timeout expires cancels the pending
                        // shutdown.
                        Parameter.Relay1Running = false;
                    }
                }

                #endregion Manual Mode
            }
            else
            {
                #region AutoFan is On

                #region Linear Drive II and Temp on fan enabled Level

                // Either the hottest drive or the highest drive IIt crossing its threshold is
                // enough to start the fan. The Relay1 flag keeps the output from being rewritten
                // on every tick.
                if ((Servo.GetAllDriveIItMax() > level) || (Servo.GetAllDriveTempMax() > tempLevel))
                {
                    //Short Drive II or High temp on Drive Turn On the Fan
                    if (!Parameter.Relay1)
                    {
                        Parameter.Relay1 = true;
                        Bellarex.WriteDout(Configuration.MasterServoID, BellarexDout.Relay1, true);
                    }
                }
                else if ((Servo.GetAllDriveIItMax() < levelDeadband) && (Servo.GetAllDriveTempMax() < tempLevelDeadband) && Parameter.Relay1)
                {
                    // The fan stops only when both readings are below their deadbands. Between the
                    // deadband and the threshold, the relay keeps whatever state it had.
                    Parameter.Relay1 = false;
                    Bellarex.WriteDout(Configuration.MasterServoID, BellarexDout.Relay1, false);

                }
                #endregion

                #endregion AutoFan is On
            }
            #endregion Fan
            #region Timeouts

            // The park timeout advances only while the platform sits in a fully settled Park. Any
            // other tick falls to the else branch and cancels it.
            if (Parameter.ParkTimeoutRunning && State.IsState(StateType.Park)
                    && State.StateSequence.IsComplete)
            {
                // Arriving in Park from Disable or Calibrate uses the TimeoutPark setting.
                // Arriving from any motion state uses TimeoutParkMotion instead, so the two idle
                // periods can differ.
                if (State.LastState.Equals(StateType.Disable) ||
                    State.LastState.Equals(StateType.Calibrate))
                {
                    #region Disable or Calibrate Last

                    if (Parameter.ParkTimeoutElapsed > TimeSpan.FromMinutes(Settings.GetDouble(SettingsK01.TimeoutPark)))
                    {
                        // After the timeout the platform is disabled and the timer is cleared, so
                        // this log line is written only once.
                        State.SetState(StateType.Disable);

                        Log.Add($"State changed to {StateType.Disable} after {Settings.GetDouble(SettingsK01.TimeoutPark).ToString()} Minute(s) {StateType.Park}");
                        Parameter.ParkTimeoutRunning = false;

                    }

                    #endregion
                }
                else
                {
                    #region Other Last states

                    if (Parameter.ParkTimeoutElapsed > TimeSpan.FromMinutes(Settings.GetDouble(SettingsK01.TimeoutParkMotion)))
                    {
                        State.SetState(StateType.Disable);

                        Log.Add($"State changed to {StateType.Disable} after {Settings.GetDouble(SettingsK01.TimeoutParkMotion).ToString()} Minute(s) {StateType.Park}");
                        Parameter.ParkTimeoutRunning = false;
                    }
#endregion
                }

            }
            else
            {
                #region Parking Timeout Cancel (can occur if a fault or disable)

                Parameter.ParkTimeoutRunning = false;

                #endregion Parking Timeout Cancel (can occur if a fault or disable)

            }
            // The off-track timeout applies only after cueing has been on track at least once and
            // has since lost it, while Active has fully settled. Returning on track, or leaving
            // Active, cancels it in the else branch.
            if (!Cueing.IsOnTrack && Cueing.WasOnTrackOnce && State.IsState(StateType.Active) && State.StateSequence.IsComplete)
            {
                #region Do not reset MotionTimeoutOffTrack Timer if ContouringTracking off and started but less than Interval

                // The timer is armed only on the first off-track tick. Because Running stays true
                // on later ticks, the timeout period is not restarted each cycle; a setting of
                // zero never arms it.
                if ((Settings.GetDouble(SettingsK01.TimeoutMotionOffTrack) > 0) && !Parameter.MotionTimeoutOffTrackRunning)
                {
                    Parameter.MotionTimeoutOffTrackSeconds = Settings.GetDouble(SettingsK01.TimeoutMotionOffTrack);
                    Parameter.MotionTimeoutOffTrackRunning = true;
                }

                // The warning flag is cleared after use, so the warning log and notification sound
                // fire once per timeout.
                if (Parameter.IsMotionTimeoutOffTrackActive)
                {
                    if (Parameter.IsMotionTimeoutOffTrackWarning)
                    {
                        Log.Add("Motion Timeout Warning", LogType.Warning);
                        PlayEndSessionNotification();

                        Parameter.MotionTimeoutOffTrackWarning = false;
                    }

                    if (Parameter.IsMotionTimeoutOffTrackExpired)
                    {

                        // Expiry parks with disableOnPark set, so the platform parks and is then
                        // disabled rather than left parked.
                        LogicDEACTIVATEMOTION(true);
                        Log.Add($"State changed to {StateType.Park} after {Parameter.MotionTimeoutOffTrackSeconds.ToString()} Second(s) {StateType.Active}");

                        Parameter.MotionTimeoutOffTrackRunning = false;
                    }
                }

                #endregion
            }
            else
            {
                #region Motiontimeout Off Track Cancel (can occur if a fault or disable)

                Parameter.MotionTimeoutOffTrackRunning = false;

                #endregion
            }
            // Unlike the off-track timeout, this timer is never armed in this method. It only
            // advances if something else has already set MotionTimeoutRunning, and it is cancelled
            // on any tick that is not a settled Active.
            if (Parameter.MotionTimeoutRunning && State.IsState(StateType.Active)
                    && State.StateSequence.IsComplete)
            {
                if (Parameter.IsMotionTimeoutActive)
                {
                    // This warning plays the out-of-time sound, not the end-of-session
                    // notification used by the off-track warning, and also fires once because its
                    // flag is cleared.
                    if (Parameter.IsMotionTimeoutWarning)
                    {
                        Log.Add("Motion Timeout Warning", LogType.Warning);
                        AudioManager.PlayOutOfTime();
                        

                        Parameter.MotionTimeoutWarning = false;
                    }

                    if (Parameter.IsMotionTimeoutExpired)
                    {
                        
                        // Expiry parks and then disables, the same as the off-track expiry. The
                        // logged duration is in minutes here and in seconds there.
                        LogicDEACTIVATEMOTION(true);
                        Log.Add($"State changed to {StateType.Park} after {Parameter.MotionTimeoutMinutes.ToString()} Minute(s) {StateType.Active}");

                        Parameter.MotionTimeoutRunning = false;
                    }
                }
            }
            else
            {
                #region Motiontimeout Cancel (can occur if a fault or disable)

                Parameter.MotionTimeoutRunning = false;

                #endregion
            }
            #endregion Timeouts
        }

        #endregion Poll

        #region Logic

        /// <summary>
        /// Starts motion by requesting Center with ActiveAfterCenter set, so that Center hands on
        /// to Active when it finishes. The state is set before the fault checks below. Those checks
        /// only announce the first blocking fault, in the order door/belt, EStop, latch, then servo
        /// fault, and speak at most one message.
        /// </summary>
        public void LogicACTIVATEMOTION()
        {
            Log.Add($"Activating Motion...");

            State.ResetAutoStates();

            State.Parameters.ActiveAfterCenter = true;

            State.SetState(StateType.Center);

            if (Fault.IsFault(FaultsK01.DoorBelt))
            {
                PlaySpeak("Seatbelt Door.");
                return;
            }

            if (Fault.IsFault(FaultsK01.EStop) || Fault.IsFault(FaultsK01.SoftwareEStop))
            {
                PlaySpeak("Emergency Switch.");
                return;
            }

            if (Fault.IsFault(FaultsK01.EStopLatch))
            {
                PlaySpeak("Emergency Latch.");
                return;
            }

            if (Fault.IsFault(FaultsK01.Fault))
            {
                PlaySpeak("Servo Fault.");
                return;
            }
        }

        /// <summary>
        /// Stops motion by requesting Park after clearing automatic state chaining. With
        /// disableOnPark true, DisableAfterPark is set so the platform disables once it has parked;
        /// with false, the flag is left as it was.
        /// </summary>
        public void LogicDEACTIVATEMOTION(bool disableOnPark = false)
        {
            Log.Add($"Deactivating Motion...");

            State.ResetAutoStates();

            if (disableOnPark)
                State.Parameters.DisableAfterPark = true;

            State.SetState(StateType.Park);
        }

        /// <summary>
        /// Applies a button or action request to start or stop motion. With TOGGLE, the platform
        /// counts as moving in Active, Center or Ready.
        /// </summary>
        public void LogicTOGGLEMOTION(ToggleMotion toggleMotion, bool disableOnPark = false)
        {
            // It also counts as moving when an EStop interrupted parking while LockedWhileParking
            // was set. A toggle after such a stop therefore parks instead of starting motion
            // again.
            var active =
                State.IsState(StateType.Active) ||
                State.IsState(StateType.Center) ||
                State.IsState(StateType.Ready) ||

                (State.LastState.Equals(StateType.EStop) && State.LastLastState.Equals(StateType.Park)
                    && State.Parameters.LockedWhileParking);

            switch (toggleMotion)
            {
                case ToggleMotion.TOGGLE:

                    // A toggle that stops motion never requests disable-on-park; only an explicit
                    // OFF passes the caller's disableOnPark through.
                    if (active)
                        LogicDEACTIVATEMOTION(false);
                    else
                        LogicACTIVATEMOTION();

                    break;

                case ToggleMotion.ON:

                    LogicACTIVATEMOTION();

                    break;

                case ToggleMotion.OFF:

                    LogicDEACTIVATEMOTION(disableOnPark);

                    break;
            }
        }

        /// <summary>
        /// Reads the motion button. A long press clears faults and a normal press toggles motion.
        /// </summary>
        public void LogicBUTTON()
        {
            if (Parameter.MotionButton.IsPressed)
            {
                // The long press returns early, so the fast-capture reset below does not run on
                // that tick.
                if (Parameter.MotionButton.IsLongPressed)
                {
                    #region Clear Faults

                    Log.Add($"Motion Button Long Pressed, Clearing Faults...");

                    Action.ExecuteAction("clearfault", "");

                    PlaySpeak("Faults Cleared");

                    return;

                    #endregion Clear Faults
                }
                else
                {
                    #region Toggle Motion

                    Log.Add($"Motion Button Pressed, Toggling Motion...");

                    LogicTOGGLEMOTION(ToggleMotion.TOGGLE);


                    #endregion Toggle Motion
                }
            }

            // A latched button input is cleared by writing the master servo's fast-capture input
            // back to false, so the next press can register.
            if (Parameter.MotionButton.IsLatched)
            {
                #region Reset Input

                Bellarex.WriteFastCapture1(Configuration.MasterServoID, false);

                #endregion Reset Input
            }
        }

        /// <summary>
        /// Sends the current position targets to every device and restarts watchSync, which times
        /// the gap between successive commands.
        /// </summary>
        public void LogicCOMMANDMOTION()
        {
            // When auto-resync is configured and the gap between commands in Active exceeds
            // AutoResyncThresh, the platform switches to Sync instead of sending. For example,
            // with a 50 ms threshold, an 80 ms gap triggers a sync.
            if (Configuration.HasAutoResync && !State.IsState(StateType.Sync) &&
                State.IsState(StateType.Active) && watchSync.ElapsedMilliseconds > Configuration.AutoResyncThresh)
            {
                #region Sync on Slow Command

                Network.OnSyncEvent();

                UpdateActiveStatisticsSyncEvent();

                // Each forced sync adds to the sync-event count and resets the slow-event count to
                // zero.
                Cueing.ContourSyncEvents += 1;
                Cueing.ContourSlowEvents = 0;

                State.SetState(StateType.Sync);

                #endregion Sync on Slow Command

                // No target is written on the resync path, and watchSync is not restarted, so the
                // stopwatch keeps running from the last real command.
                return;
            }

            Bellarex.WritePosTarget(BellarexDeviceMask.All);            

            watchSync.Reset();
            watchSync.Start();
        }

        /// <summary>
        /// Brings the servos up in five steps, one per pass. Each tick calls Increment and then
        /// runs the case for the current Step; every case schedules the next one through NextMS.
        /// Only step 5 calls Complete, which is what lets PollLogic start per-state logic. Any
        /// exception during the steps logs the error and moves to Disable.
        /// </summary>
        public void LogicENABLED()
        {
            var name = "ENABLE";

            State.MainSequence.Increment(name);

            try
            {
                switch (State.MainSequence.Step)
                {
                    case 1:
                        #region Executed Once

                        // Calibration is forced when the master servo requests it. It is also
                        // forced when any linear reference is unfound, unless the platform is
                        // already settling, testing or calibrating, a force-park is in effect, or
                        // calibration is skipped by configuration.
                        if (Bellarex.GetCalibrate(Configuration.MasterServoID) ||
                            (!Servo.IsAllLinearReferenceFound() && !State.IsState(StateType.Settle) && !State.IsState(StateType.Test) && !State.IsState(StateType.Calibrate) && !State.Parameters.CalibrateForcePark && !Configuration.SkipCalibration))
                        {
                            Log.Add($"{name}: Calibrating Lower Limits...", LogType.Debug);

                            State.SetState(StateType.Calibrate);
                        }

                        // In manual fan mode, enabling always starts the fans. In auto mode, the
                        // fan is left to the temperature and IIt checks in PollLogic.
                        if (!Settings.GetBool(SettingsK01.AutoFan))
                        {
                            Log.Add($"{name}: Startup Fans", LogType.Debug);

                            Bellarex.WriteDout(Configuration.MasterServoID, BellarexDout.Relay1, true);
                        }


                        // The brake override is restored, if set, whenever the servos are enabled
                        // or disabled.
                        if (rotationBrake)
                        {
                            Log.Add($"{name}: Rotation Brake Restored", LogType.Debug);

                            Bellarex.GetDevice("ROTATION")?.WriteForceBrakeOff(false);

                            rotationBrake = false;
                        }

                        State.MainSequence.NextMS(10);

                        #endregion Executed Once

                        break;

                    case 2:
                        #region Executed Once

                        Log.Add($"{name}: Update Tuning", LogType.Debug);

                        // Linear and rotation tuning are written separately, each to its own
                        // device mask, before the servos are enabled in the next step.
                        Bellarex.WriteTuning(Servo.LinearTuning, BellarexDeviceMask.Linear);
                        Bellarex.WriteTuning(Servo.RotationTuning, BellarexDeviceMask.Rotation);

                        State.MainSequence.NextMS(10);

                        #endregion Executed Once

                        break;

                    case 3:
                        #region Executed Once

                        Log.Add($"{name}: Enable Servos", LogType.Debug);

                        Bellarex.WriteEnable(BellarexDeviceMask.All);

                        // Servo inputs are enabled in position mode in the same step as the
                        // drives, so commands can follow as soon as the sequence completes.
                        Servo.SetAllInputEnabled(true);
                        Servo.SetAllInputMode(BellarexInputMode.Pos);


                        // AMPDUR starts timing the enabled period, and the disable sequence stops
                        // it. AMPCYC is updated with 1 for each enable.
                        Statistics.Get("AMPDUR").Start();
                        Statistics.Get("AMPCYC").Update(1d);

                        State.MainSequence.NextMS(10);

                        #endregion Executed Once

                        break;

                    case 4:
                        #region Executed Once

                        Log.Add($"{name}: Reset Rotation Position", LogType.Debug);

                        var dev = Bellarex.GetDevice("ROTATION");

                        // The rotation positions are zeroed whether or not the device exists.
                        if (dev != null)
                        {
                            dev.WriteHomeProfile(-1d, -1d, -1d, 0d);
                            dev.WriteHomingMethod(BellarexHomingMethod.T35);
                            dev.WriteHoming();
                            dev.WriteHomingBegin();
                        }
                        Servo.SetAllRotationPosDegreesZero();


                        // This step waits 500 ms where the others wait 10, which gives the
                        // rotation homing begun above time before the sequence completes.
                        State.MainSequence.NextMS(500);

                        #endregion Executed Once

                        break;

                    case 5:
                        #region Executed Once

                        Log.Add($"{name}: Complete", LogType.Debug);

                        State.MainSequence.Complete();

                        #endregion Executed Once

                        break;
                }
            }
            catch (Exception ex)
            {
                #region Catch Exception

                Log.Add($"{name}: {ex.Message}", LogType.Error);

                State.SetState(StateType.Disable);

                #endregion Catch Exception
            }
        }

        /// <summary>
        /// Shuts the servos down in three steps, driven the same way as LogicENABLED. Motion is
        /// halted and cueing stopped before the drives are disabled. An exception here closes the
        /// network connection rather than changing state.
        /// </summary>
        public void LogicDISABLED()
        {
            var name = "DISABLE";

            State.MainSequence.Increment(name);

            try
            {
                switch (State.MainSequence.Step)
                {
                    case 1:
                        #region Executed Once

                        if (rotationBrake)
                        {
                            Log.Add($"{name}: Rotation Brake Restored", LogType.Debug);

                            Bellarex.GetDevice("ROTATION")?.WriteForceBrakeOff(false);

                            rotationBrake = false;
                        }

                        // The halt is sent to every device before the drives are disabled one step
                        // later.
                        Bellarex.WriteHaltMask(BellarexDeviceMask.All);

                        Log.Add($"{name}: Abort Motion", LogType.Debug);

                        StopCueing();

                        State.MainSequence.NextMS(10);    //Added in for bump.

                        #endregion Executed Once

                        break;

                    case 2:
                        #region Executed Once

                        // Inputs are disabled and returned to position mode, so the next enable
                        // starts from a known mode.
                        Servo.SetAllInputEnabled(false);
                        Servo.SetAllInputMode(BellarexInputMode.Pos);

                        Bellarex.WriteDisable(BellarexDeviceMask.All);

                        Statistics.Get("AMPDUR").Stop();

                        Log.Add($"{name}: Disable Servos", LogType.Debug);

                        State.MainSequence.NextMS(10);

                        #endregion Executed Once

                        break;

                    case 3:
                        #region Executed Once

                        // With a hardware interlock, this arms the manual-mode fan shutdown timer
                        // checked in PollLogic.
                        if (Configuration.HasHWInterlock)
                        {
                            Parameter.Relay1Running = true;
                        }
                        Log.Add($"{name}: Complete", LogType.Debug);

                        State.MainSequence.Complete();

                        // LogAfterDisable is a one-shot request: it is cleared before the savelogs
                        // action runs, so the logs are saved once per request.
                        if (State.Parameters.LogAfterDisable)
                        {
                            State.Parameters.LogAfterDisable = false;

                            Log.Add("Logs Saved");

                            Action.ExecuteAction("savelogs", "");
                        }


                        // Automatic state chaining is cleared only after the sequence is complete,
                        // so no pending follow-on state survives a disable.
                        State.ResetAutoStates();

                        #endregion Executed Once

                        break;
                }
            }
            catch (Exception ex)
            {
                #region Catch Exception

                Log.Add($"{name}: {ex.Message}", LogType.Error);

                Network.Close();

                #endregion Catch Exception
            }
        }

        #endregion Logic
    }
}
