/*
 * Keeps a platform's profiles and settings on disk, polls the controller's data record, logs state
 * events, and gathers run statistics from the servo outputs, with long-term totals kept in the
 * master servo's EEPROM. Settings changes are debounced: Settings_Changed restarts mSettingsWatch,
 * and PollSettings applies and saves them once more than a second has passed with no further
 * change. PollDataRecord shares recordUpdated and recordUpdateTime with the rest of the class and
 * can close or reopen the network on a failed update. Session figures need StartActiveStatistics
 * first, which creates currentSession; until then UpdateActiveStatistics does nothing, and
 * StopAndDisplayActiveStatistics logs the totals of the run.
 */
using PlatformCommon;
using PlatformCommon.Galil;
using PlatformCommon.Interface;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Platforms.Base.K01
{
    public abstract partial class PlatformK01 : IPlatform
    {
        /// <summary>
        /// All has its own bit, 0x10, and is not the union of the four others (0xF), so a value of
        /// GForce|Angle|Suspension|Altitude does not contain All.
        /// </summary>
        [Flags]
        public enum eCategory
        {
            GForce = 0x1,
            Angle = 0x2,
            Suspension = 0x4,
            Altitude = 0x8,
            All = 0x10
        }

        /// <summary>
        /// As in eCategory, All is the separate bit 0x10, so Pitch|Roll|Heave|Yaw (0xF) does not
        /// include it.
        /// </summary>
        [Flags]
        public enum eGeometry
        {
            Pitch = 0x1,
            Roll = 0x2,
            Heave = 0x4,
            Yaw = 0x8,
            All = 0x10
        }

        public enum ToggleMotion
        {
            TOGGLE,
            ON,
            OFF
        }

        public void SaveProfiles()
        {
            // With no Profile set, nothing is saved; files are keyed by the platform Name.
            Profile?.SaveToFile(this.Name);
        }

        public void LoadPreferredProfiles()
        {
            PreferredProfile?.LoadFromFile(this.Name);
        }

        public void SavePreferredProfiles()
        {
            PreferredProfile?.SaveToFile(this.Name);
        }

        #region Communication
        
        /// <summary>
        /// A paused record returns at once and leaves recordUpdated and recordUpdateTime unchanged,
        /// so anything waiting for a new record sees nothing new.
        /// </summary>
        public void PollDataRecord()
        {
            //Do not poll data if paused, return only
            if (this.recordPaused)
            {
                return;
            }
            
            if (this.Bellarex.Virtual)
            {                
                // A virtual controller has no record to read; the wait is 95% of the record period
                // in microseconds (DataRecord_ms 4 gives 3800 µs), and only the time stamp is
                // refreshed, not recordUpdated.
                Utilities.Wait_us((long)this.Configuration.DataRecord_ms * 950);
                this.recordUpdateTime = this.platformWatch.Elapsed.TotalSeconds;
                return;
            }
            else if(!this.IsConnected)
            {
                //Wait for DataRecord timestep, wihtout polling - allows for other objects to continue polling
                //Added so this poll doesn't occur before an attempted Reconnect on Timeout
                Thread.Sleep((int)this.Configuration.DataRecord_ms-1);
                // Sleeping one millisecond less than the record period (10 ms gives 9 ms) paces
                // the loop without touching the network.
                return;
            }

            try
            {
                this.Bellarex.Update();
            }
            catch(AggregateException ex)
            {
                // Only a timeout may reconnect, and only when AutoReconnect is set; the "Error"
                // and any other inner message close the connection and leave it closed. Exceptions
                // other than AggregateException are not caught here.
                if(ex.InnerException.Message == "Timeout")
                {
                    this.Log.Add("Connection Error: Timeout, Disconnecting", LogType.Error);
                    this.Network.Close();
                    if(this.Settings.GetBool(SettingsK01.AutoReconnect))
                    {
                        this.Network.Connect();
                    }
                }
                else if(ex.InnerException.Message == "Error")
                {
                    this.Log.Add("Connection Error: Error, Disconnecting", LogType.Error);
                    this.Network.Close();
                }
                else
                {
                    this.Log.Add("Connection Error: Unknown, Disconnecting", LogType.Error);
                    this.Network.Close();
                }    
            }
            
            // Reached after a successful update and after a caught AggregateException alike, so
            // recordUpdated and the time stamp are set in both cases.
            this.recordUpdated = true;
            this.recordUpdateTime = this.platformWatch.Elapsed.TotalSeconds;
        }

        public void PollDataRecordCopy()
        {
            if (!IsConnected) return;
        }

        #endregion

        #region Settings

        public void Settings_Changed()
        {
            //Stopwatch starts when a configuration setting is changed. If PollSettings is called after this 1 second timer elapses, the settings will update.
            this.mSettingsWatch.Restart();
        }

        /// <summary>
        /// Each Settings_Changed restarts the watch, so a burst of edits is applied once, a second
        /// after the last edit. Reset stops the watch at zero, so later polls do nothing until
        /// another change restarts it.
        /// </summary>
        public void PollSettings()
        {
            if (this.mSettingsWatch.ElapsedMilliseconds > 1000)
            {
                this.mSettingsWatch.Reset();
                this.UpdateSettings();
            }
        }

        /// <summary>
        /// All steps share one try block that swallows exceptions, so a throw in any step skips
        /// every step after it, including the save, with nothing logged.
        /// </summary>
        public void UpdateSettings()
        {
            try
            {
                //If Force Calibration is true, check settings value
                if (this.Settings.GetBool(SettingsK01.ForceCalibration))
                {
                    // The forced range is applied only when the requested inches differ from the
                    // current value or calibration is not yet forced; this keeps repeated updates
                    // from reapplying an unchanged range.
                    if ((this.Configuration.StrutCalibrationInches != this.Settings.GetDouble(SettingsK01.ForceCalibrationInches)) || !this.Configuration.StrutCalibrationForced)
                    {
                        if (this.SetForcedCalibration(this.Settings.GetDouble(SettingsK01.ForceCalibrationInches)))
                        {
                            this.Log.Add("SETTINGS: Set Forced Calibration Range Successfully ... (" + this.Configuration.StrutCalibrationInches.ToString() + " Inches)");
                        }
                        else
                        {
                            // When SetForcedCalibration rejects the value, the configuration keeps
                            // its previous range and the logged figure is that unchanged value.
                            this.Log.Add("SETTINGS: Invalid Calibration Range, Using Current Value (" + this.Configuration.StrutCalibrationInches.ToString() + " Inches)", LogType.Warning);
                        }
                    }
                }
                else
                {
                    // The default range is restored only when a forced one is in effect; an
                    // already default range is left alone.
                    if (this.Configuration.StrutCalibrationForced)
                    {
                        this.SetDefaultCalibration();
                        this.Log.Add("SETTINGS: Set Default Calibration Range Successfully ... (" + this.Configuration.StrutCalibrationInches.ToString() + " Inches)");
                    }
                }
                this.Configuration.SetAutoResync(this.Settings.GetBool(SettingsK01.AutoResync), this.Settings.GetInt(SettingsK01.AutoResyncDelay));
                // The door switch can be bypassed only when the setting is on and DevMode is true;
                // in every other case the door and belt check is enabled again.
                if(this.Settings.GetBool(SettingsK01.BypassDoorSwitch) && this.DevMode)
                {
                    this.Configuration.HasDoorBelt = false;
                }
                else
                {
                    this.Configuration.HasDoorBelt = true;
                }

                this.UpdateServoTuning();
                this.UpdateGeometryRelay();
                this.UpdateAudio();
                this.UpdateCueingSettings();

                // Success is logged here; a failed save is logged by SaveSettings itself.
                if (this.SaveSettings())
                    this.Log.Add("SETTINGS: Update and Save Complete");
            }
            catch (Exception)
            {
            }
        }

        public void LoadSettings()
        {
            try
            {
                // Settings are read from the Platforms folder, under a subfolder named after the
                // platform, as the "Settings" file; VerifySettings runs only if the load did not
                // throw.
                this.Settings.LoadFromFile(Path.Combine("Platforms", this.Name), "Settings");
                this.Settings.VerifySettings();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike LoadSettings and DeleteSettings, a failure here is logged and reported as false,
        /// which UpdateSettings uses to decide whether to log completion.
        /// </summary>
        public bool SaveSettings()
        {
            try
            {
                this.Settings.SaveToFile(Path.Combine("Platforms", this.Name), "Settings");
                return true;
            }
            catch (Exception ex)
            {
                this.Log.Add("SETTINGS: Save Failed (" + ex.Message + ")", LogType.Error);
                return false;
            }
        }

        public void DeleteSettings()
        {
            try
            {
                // Removes the files under the platform's settings folder; failures are swallowed.
                this.Settings.DeleteAllFile(Path.Combine("Platforms", this.Name));
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region State/Faults
        public void State_Locked(StateEventArgs e)
        {
            // Logs the lock reason held in State at the time of the event.
            this.Log.Add("Locked for " + this.State.LockReason, LogType.Warning);
            this.State.ResetAutoStates();

            //Allows log to still occur when disabled after the door is closed
            if (!this.Fault.IsFault(FaultsK01.DoorBelt) && !this.Fault.IsFault(FaultsK01.Data))
            {
                // The flag is left unchanged when a door/belt or data fault is active, so a lock
                // caused by either does not turn on logging after disable.
                this.State.Parameters.LogAfterDisable = true;
            }
            // A lock during Park before the state sequence completes is marked as happening
            // while parking.
            if (e.CurrentState.Equals(StateType.Park) && !this.State.StateSequence.IsComplete)
            {
                this.State.Parameters.LockedWhileParking = true;
            }
        }

        public void State_Unlocked(StateEventArgs e)
        {
        }

        public void State_Changed(StateEventArgs e)
        {    
        }

        public void State_EnableChanged(StateEventArgs e)
        {    
        }

        public void State_ChangeReset(StateEventArgs e)
        {
            // The message always names Ready, whatever the event arguments hold.
            this.Log.Add("State Reset to " + StateType.Ready.ToString());
        }

        public void State_RequestValid(StateEventArgs e)
        {
            this.Log.Add("State change to " + e.RequestedState.ToString() + " was Successful", LogType.Debug);
        }
        public void State_RequestInvalid(StateEventArgs e)
        {
            this.Log.Add("State change to " + e.RequestedState.ToString() + " from " + e.CurrentState.ToString() + " is Invalid", LogType.Error);
        }
        #endregion

        #region Statistics
        public void PollStatistics()
        {
            // No statistics are gathered while the link is being opened or closed or is down,
            // since the servo outputs read below are not current then.
            if (this.Network.IsConnecting || this.Network.IsDisconnecting || !this.IsConnected)
            {
                return;
            }

            StatisticItem statTotalDistance = this.Statistics.Get("TTLDSTM");
            StatisticItem statActiveDistance = this.Statistics.Get("ACTDST");
            StatisticItem statActiveTempUpdate = this.Statistics.Get("ACTTMP");
            StatisticItem statTempMax = this.Statistics.Get("MAXTMP");

            double totalDistance = 0.0;
            // Servo distances are in inches and statistics in metres, e.g. 10 in × 0.0254 = 0.254
            // m.
            const double INCH_TO_METER = 0.0254;
            foreach (BellarexServoItem servo in this.Servo.Items)
            {
                string letter = GUtil.GetAxisLetter(servo.Index);
                StatisticItem statAxisTotalDistance = this.Statistics.Get("TTLDSTM" + letter);
                StatisticItem statAxisMaxVelocity = this.Statistics.Get("HGHVEL" + letter);
                StatisticItem statAxisMaxError = this.Statistics.Get("HCRERR" + letter);

                // The largest reference error is gathered only while the platform is enabled and
                // in the Active state, so errors while parking or idle are not counted.
                if (this.State.Enabled && this.State.IsState(StateType.Active))
                {
                    statAxisMaxError.Update(Math.Abs(servo.Output.RefError));
                }

                double distance = servo.Output.Distance * INCH_TO_METER;
                statAxisTotalDistance.Update(distance);
                totalDistance += distance;
                statTempMax.Update(this.Servo.GetAllDriveTempMax());
            }
            statTotalDistance.Update(totalDistance);

            // The active-session items are fed only in the Active state; the totals above are fed
            // in every state.
            if (this.State.IsState(StateType.Active))
            {
                statActiveDistance.Update(totalDistance);
                statActiveTempUpdate.Update(this.Servo.GetAllDriveTempMax());
            }

            // The duration is started only on the first poll that sees the E-Stop fault, and the
            // cycle count gets 1 at that moment, so a fault held across many polls counts as one
            // cycle. Clearing the fault stops the duration.
            if (this.Fault.IsFault(FaultsK01.EStop))
            {
                if (!this.Statistics.Get("ESTDUR").IsRunning())
                {
                    this.Statistics.Get("ESTDUR").Start();
                    this.Statistics.Get("ESTCYC").Update(1);
                }
            }
            else
            {
                if (this.Statistics.Get("ESTDUR").IsRunning())
                {
                    this.Statistics.Get("ESTDUR").Stop();
                }
            }

            this.UpdateActiveStatistics();
        }

        /// <summary>
        /// Runs at most once a second, and only after StartActiveStatistics has created a session
        /// row; earlier calls return without restarting watchUpdate.
        /// </summary>
        public void UpdateActiveStatistics()
        {
            if (this.currentSession == null || this.watchUpdate.Elapsed < TimeSpan.FromSeconds(1.0))
            {
                return;
            }
            this.watchUpdate.Restart();

            StatisticItem statActiveDistance = this.Statistics.Get("ACTDST");
            StatisticItem statActiveTempUpdate = this.Statistics.Get("ACTTMP");
            StatisticItem statActiveDuration = this.Statistics.Get("ACTDUR");
            StatisticItem statActiveRespawnCount = this.Statistics.Get("ACTRSP");
            StatisticItem statActiveCrashCount = this.Statistics.Get("ACTCRH");
            StatisticItem statActiveSyncCount = this.Statistics.Get("ACTSYN");
            TimeSpan sessionTime = statActiveDuration.TimeSession;
            // The row is rebuilt from the current session values, with the start time as hours,
            // minutes and seconds (e.g. 14:05:09), and then passed to Session so the stored entry
            // is refreshed.
            this.currentSession.Update
            (
                new SessionItem
                (
                    statActiveDuration.StartTime.ToString("HH:mm:ss"),
                    Utilities.TimeSpanToString(sessionTime, false, false),
                    string.Format(statActiveRespawnCount.Format, statActiveRespawnCount.ValueSession),
                    string.Format(statActiveCrashCount.Format, statActiveCrashCount.ValueSession),
                    string.Format(statActiveSyncCount.Format, statActiveSyncCount.ValueSession),
                    string.Format(statActiveDistance.Format, statActiveDistance.ValueSession),
                    string.Format(statActiveTempUpdate.Format, statActiveTempUpdate.ValueSession)
                )
            );
            this.Session.Update(this.currentSession);
        }

        public void UpdateActiveStatisticsRespawnEvent()
        {
            // Called once per respawn; each call feeds 1 into the session's respawn statistic.
            this.Statistics.Get("ACTRSP").Update(1);
        }

        public void UpdateActiveStatisticsCrashEvent()
        {
            this.Statistics.Get("ACTCRH").Update(1);
        }

        public void UpdateActiveStatisticsSyncEvent()
        {
            this.Statistics.Get("ACTSYN").Update(1);
        }

        /// <summary>
        /// Restarts the six session statistics before building the row, so the new row starts from
        /// fresh values.
        /// </summary>
        public void StartActiveStatistics()
        {
            StatisticItem statActiveDistance = this.Statistics.Get("ACTDST");
            StatisticItem statActiveTempUpdate = this.Statistics.Get("ACTTMP");
            StatisticItem statActiveDuration = this.Statistics.Get("ACTDUR");
            StatisticItem statActiveRespawnCount = this.Statistics.Get("ACTRSP");
            StatisticItem statActiveCrashCount = this.Statistics.Get("ACTCRH");
            StatisticItem statActiveSyncCount = this.Statistics.Get("ACTSYN");
            statActiveDuration.Restart();
            statActiveDistance.Restart();
            statActiveTempUpdate.Restart();
            statActiveRespawnCount.Restart();
            statActiveCrashCount.Restart();
            statActiveSyncCount.Restart();

            TimeSpan sessionTime = statActiveDuration.TimeSession;
            // The returned row is kept in currentSession, which UpdateActiveStatistics needs
            // before it will refresh anything.
            this.currentSession = this.Session.Add
                (
                    new SessionItem
                        (
                            statActiveDuration.StartTime.ToString("HH:mm:ss"),
                            Utilities.TimeSpanToString(sessionTime, false, false),
                            string.Format(statActiveRespawnCount.Format, statActiveRespawnCount.ValueSession),
                            string.Format(statActiveCrashCount.Format, statActiveCrashCount.ValueSession),
                            string.Format(statActiveSyncCount.Format, statActiveSyncCount.ValueSession),
                            string.Format(statActiveDistance.Format, statActiveDistance.ValueSession),
                            string.Format(statActiveTempUpdate.Format, statActiveTempUpdate.ValueSession)
                        )
                );
        }

        public void StopAndDisplayActiveStatistics()
        {
            StatisticItem statActiveDistance = this.Statistics.Get("ACTDST");
            StatisticItem statActiveTempUpdate = this.Statistics.Get("ACTTMP");
            StatisticItem statActiveDuration = this.Statistics.Get("ACTDUR");
            StatisticItem statActiveRespawnCount = this.Statistics.Get("ACTRSP");
            StatisticItem statActiveCrashCount = this.Statistics.Get("ACTCRH");
            StatisticItem statActiveSyncCount = this.Statistics.Get("ACTSYN");
            
            // Stop returns the run's duration, which is logged along with the other session values
            // at warning level.
            TimeSpan sessionTime = statActiveDuration.Stop();
            this.Log.Add(statActiveDuration.Name + ": " + Utilities.TimeSpanToString(sessionTime, false, false), LogType.Warning);
            this.Log.Add(statActiveDistance.Name + ": " + string.Format(statActiveDistance.Format, statActiveDistance.ValueSession), LogType.Warning);
            this.Log.Add(statActiveRespawnCount.Name + ": " + string.Format(statActiveRespawnCount.Format, statActiveRespawnCount.ValueSession), LogType.Warning);
            this.Log.Add(statActiveCrashCount.Name + ": " + string.Format(statActiveCrashCount.Format, statActiveCrashCount.ValueSession), LogType.Warning);
            this.Log.Add(statActiveSyncCount.Name + ": " + string.Format(statActiveSyncCount.Format, statActiveSyncCount.ValueSession), LogType.Warning);
            this.Log.Add(statActiveTempUpdate.Name + ": " + string.Format(statActiveTempUpdate.Format, statActiveTempUpdate.ValueSession), LogType.Warning);

            // This final refresh still passes through the one-second limit in
            // UpdateActiveStatistics, so it runs only if a second has passed since the previous
            // refresh.
            this.UpdateActiveStatistics();
        }

        /// <summary>
        /// Skipped for a virtual controller. Only statistics with a PersistentId other than -1 have
        /// an EEPROM slot; each slot holds the bit pattern of a single-precision float, which
        /// GetBytes then ToSingle reinterprets without converting.
        /// </summary>
        public void ReadStatistics()
        {
            if (this.Bellarex.Virtual)
            {
                return;
            }
            foreach (StatisticItem stat in Statistics.Items)
            {
                if (stat.PersistentId != -1)
                {
                    if (stat.Type == StatisticType.Duration)
                    {
                        // Durations are stored as seconds, so the float read back becomes
                        // TimeTotal through TimeSpan.FromSeconds.
                        stat.TimeTotal = TimeSpan.FromSeconds(BitConverter.ToSingle(BitConverter.GetBytes(Bellarex.ReadEEPROM(Configuration.MasterServoID, stat.PersistentId)), 0));
                    }
                    else
                    {
                        stat.ValueTotal = BitConverter.ToSingle(BitConverter.GetBytes(Bellarex.ReadEEPROM(Configuration.MasterServoID, stat.PersistentId)), 0);
                    }
                }
            }
        }

        /// <summary>
        /// The reverse of ReadStatistics: each total is narrowed to a float and its bits are
        /// written as an Int32. The narrowing limits precision; a value of 16,777,217 is stored as
        /// 16,777,216.
        /// </summary>
        public void WriteStatistics()
        {
            if (this.Bellarex.Virtual)
            {
                return;
            }
            foreach (StatisticItem stat in Statistics.Items)
            {
                if (stat.PersistentId != -1)
                {
                    if (stat.Type == StatisticType.Duration)
                    {
                        this.Bellarex.WriteEEPROM(Configuration.MasterServoID, stat.PersistentId, BitConverter.ToInt32(BitConverter.GetBytes(Convert.ToSingle(stat.TimeTotal.TotalSeconds)), 0));
                    }
                    else
                    {
                        this.Bellarex.WriteEEPROM(Configuration.MasterServoID, stat.PersistentId, BitConverter.ToInt32(BitConverter.GetBytes(Convert.ToSingle(stat.ValueTotal)), 0));
                    }
                }
            }
        }

        public void StoreStatistics()
        {
            // Runs StoreEEPROM on the master servo as a call of its own, so the caller decides
            // when it follows the WriteStatistics writes.
            this.Bellarex.StoreEEPROM(Configuration.MasterServoID);
        }
        #endregion

        public void PollTelemetry()
        {
            // A new TelemetryInfo is built from the module telemetry on every poll and replaces
            // the previous reference.
            this.TelemetryInfo = new TelemetryInfo(ModuleManager.Telemetry.Info);
        }
    }
}
