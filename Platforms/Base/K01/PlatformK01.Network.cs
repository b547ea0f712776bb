/*
 * Runs the platform's connection, disconnection, watchdog and calibration as step sequences. Each
 * Logic method increments its sequence, switches on the current Step, and moves on with NextMS and
 * a millisecond delay, so one call runs one step. PollNetwork picks the connect or disconnect
 * logic from Network.State and runs the watchdog while IsConnected is true. Poll waits for
 * InitClose to report initialized, then runs the task groups in a fixed order under
 * Bellarex.LockObject. PollFaultsAndInputs turns master-servo inputs into faults and locks the
 * state on critical faults. The profile handlers copy profile values into cueing scales and
 * geometry limits.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Platforms.Base.K01.Panels;

using PlatformCommon;
using PlatformCommon.Controls;
using PlatformCommon.Remote;
using PlatformCommon.Profile;
using PlatformCommon.Interface;
using System.Collections.Generic;

namespace Platforms.Base.K01
{
    public abstract partial class PlatformK01 : IPlatform
    {

        private eCategory rampCategory = eCategory.All;
        private eGeometry rampGeometry = eGeometry.All;

        private AutoResetEvent CueingWait = new AutoResetEvent(false);
        /// <summary>
        /// Restarted when homing begins in calibration step 6, and read in step 7 against the 25
        /// second limit.
        /// </summary>
        private Stopwatch watchTimeout = new Stopwatch();
        private Stopwatch watchSync = new Stopwatch();
        private Stopwatch watchTestTimeout = new Stopwatch();

        private List<double> contourBuffers = new List<double>();

        /// <summary>
        /// Returned and replaced as-is by the Name property.
        /// </summary>
        private string _name = "Default Name";
        /// <summary>
        /// Owner handle for the shipping-block dialog in calibration step 4. It stays IntPtr.Zero
        /// until MainWindowHandle is set.
        /// </summary>
        private IntPtr _mainwindowhandle = IntPtr.Zero;
        private Stopwatch watchUpdate = Stopwatch.StartNew();

        /// <summary>
        /// SetupStatus runs before SetupInitClose. Poll does nothing past PollInitClose until
        /// IsInitialized becomes true.
        /// </summary>
        public PlatformK01()
        {
            SetupStatus();
            SetupInitClose();
        }

        /// <summary>
        /// Runs on State.StateSequence. Step 1 halts all drives. Steps 2 to 4 handle a blocked
        /// strut: they move to the ship position in SETTLE mode, ask for the blocks to be removed,
        /// and end the run in Disable. An unblocked strut goes on to steps 5 to 9, which home the
        /// linear drives against the current limit, halt, clear the ship and calibrate flags, and
        /// return to the prior state. Any exception ends the run in Disable.
        /// </summary>
        public void LogicCALIBRATE()
        {
            // Used as the prefix of every log line in this method and passed to Increment.
            string sequenceLogKey = "CALIBRATE";

            // ----------------------------------------------------------------------------
            // Begin
            // ----------------------------------------------------------------------------
            State.StateSequence.Increment(sequenceLogKey);
            // ----------------------------------------------------------------------------
            try
            {
                // Each call runs only the case for the current Step. A step that must wait calls
                // Retry and then NextMS, so the same case is checked again on a later call.
                switch (State.StateSequence.Step)
                {
                    // Halting first stops all motion before profiles and targets are rewritten in
                    // the steps that follow.
                    case 1:
                        Log.Add(sequenceLogKey + ": Abort Motion", LogType.CONTENT);

                        Bellarex.WriteHaltMask(BellarexDeviceMask.All);

                        // 10 ms pause before the block check in step 2.
                        State.StateSequence.NextMS(10);
                        break;
                    // Steps 2, 3 and 4 each ask GetBlocks on the master servo again rather than
                    // storing the answer.
                    case 2:
                        // If the Strut is Blocked, we need to update the profiles for Settle Mode.
                        if (Bellarex.GetBlocks(Configuration.MasterServoID))
                        {
                            Log.Add(sequenceLogKey + ": Update Servo Parameters", LogType.CONTENT);

                            // The safe position profile is set locally first and then written to
                            // every drive with WritePosProfile.
                            Servo.SetAllPosProfileSafe();

                            Bellarex.WritePosProfile(BellarexDeviceMask.All);
                        }
                        // ------------------------------

                        State.StateSequence.NextMS(10);
                        break;
                    // Blocked: starts the ship move and waits 500 ms. Unblocked: only dismisses
                    // messages and continues.
                    case 3:
                        // If the Strut is Blocked, let's get into Settle Mode.
                        if (Bellarex.GetBlocks(Configuration.MasterServoID))
                        {
                            Log.Add(sequenceLogKey + ": Settle Flag Set, Begin Motion To Release Blocks...", LogType.CONTENT);

                            // To Release the Blocks, we need to move up a few millimeters
                            // once we are in SETTLE mode so the block is applied the way 
                            // we expect it to behave. 
                            // The issue is that the brake does not engage when input mode
                            // is in SETTLE so the we do not fight the servo to move 
                            // and potentially damage the servo or the shipping block.
                            // ------------------------------
                            Servo.SetAllLinearPosShip();

                            // The target is written before absolute mode and the begin command, so
                            // the move starts toward the ship position set just above.
                            Bellarex.WritePosTarget(BellarexDeviceMask.Linear);
                            Bellarex.WriteAbsolute(BellarexDeviceMask.Linear);
                            Bellarex.WriteAbsoluteBegin(BellarexDeviceMask.Linear);

                            // The local input mode changes to SETTLE only after the drives have
                            // been told to move.
                            Servo.SetAllInputMode(BellarexInputMode.SETTLE);

                            // 500 ms gives the move time to start before step 4 checks whether the
                            // targets are reached.
                            State.StateSequence.NextMS(500);
                            break;
                        }
                        else
                        {
                            // Clears any message shown on the remote server and in the local
                            // dialog before homing continues.
                            RemoteServerManager.DismissMessage();
                            BetterDialog.DismissMessage();

                            State.StateSequence.NextMS(10);
                            break;
                        }
                    // Blocked: waits for the ship move, then ends the run. Unblocked: passes
                    // through to the homing steps.
                    case 4:
                        // If the Strut is Blocked, continue to release the block.
                        if (Bellarex.GetBlocks(Configuration.MasterServoID))
                        {
                            // Once we are in Settle Mode, we need to wait till 
                            // we see that we are settled before allowing the user
                            // to remove the shipping blocks.
                            // ------------------------------------------------
                            if (!Servo.IsAllLinearTargetReached())
                            {
                                // Retry with a 10 ms delay re-checks about every 10 ms. This step
                                // has no timeout.
                                State.StateSequence.Retry();
                                State.StateSequence.NextMS(10);
                                break;
                            }

                            Log.Add(sequenceLogKey + ": Remove Shipping Blocks Then Restart Enable or Calibration Procedure", LogType.Warning);

                            // The same text goes to remote clients and to the log at Warning
                            // level.
                            RemoteServerManager.ShowMessage("Remove Shipping Blocks Then Restart Enable or Calibration Procedure");

                            // Continue moves to Park. Close leaves the Disable state that is
                            // set below.
                            BetterDialog.Show(_mainwindowhandle, "Warning", "Remove Shipping Blocks", "Remove Shipping Blocks from left and right strut and under nose to continue safely. Then press continue or restart Enable or Calibrate procedure.", "Continue", "Close",
                                Callback: () =>
                            {
                                // Runs only when the user picks Continue.
                                State.SetState(StateType.Park, false);
                            },
                               optionalCancel: () =>
                            {
                            },
                                Icon: ResourceCommon.StatusAnnotations_Warning_16xLG_color );

                            // Release the Block.
                            // -------------
                            Bellarex.SetBlocks(Configuration.MasterServoID, false);
                            // The run ends here in Disable, so a blocked strut never reaches the
                            // homing steps 5 to 9 on this pass. The ship and calibrate flags
                            // cleared in step 8 stay as they are.
                            State.SetState(StateType.Disable, false);
                            State.StateSequence.Complete();
                            break;
                        }
                        else
                        {
                            State.StateSequence.NextMS(10);
                            break;
                        }
                    // Loads the linear home profiles and sends the homing configuration before
                    // homing starts in step 6.
                    case 5:
                        Log.Add(sequenceLogKey + ": Update Servo Parameters", LogType.CONTENT);
                        
                        Servo.SetAllLinearHomeProfile();
                        // The ?. skips the 1.5 ratio when Get yields null for REAR.
                        Servo.Get("REAR")?.SetHomeProfileRatio(1.5);
                                
                        // ------------------------------
                        
                        Bellarex.WriteHomingOffsetMode(1, BellarexDeviceMask.All);
                        // The homing offset mode goes to all the drives, while the method and
                        // profile go to the linear drives only, ahead of the homing start in step 6.
                        Bellarex.WriteHomingMethod(BellarexHomingMethod.CurrentLimitNegative, BellarexDeviceMask.Linear);
                        Bellarex.WriteHomeProfile(BellarexDeviceMask.Linear);
                        State.StateSequence.NextMS(10);
                        break;
                    // Starts homing on the linear drives and starts the timeout clock.
                    case 6:
                        Log.Add(sequenceLogKey + ": Begin Calibrate Down Motion", LogType.CONTENT);
                        
                        // Start Calibration.

                        Bellarex.WriteHoming(BellarexDeviceMask.Linear);

                        // The begin command follows WriteHoming, matching the order used for the
                        // absolute move in step 3.
                        Bellarex.WriteHomingBegin(BellarexDeviceMask.Linear);
                        // Homing is started on the drives before the local input mode is switched
                        // to Homing.
                        Servo.SetAllInputMode(BellarexInputMode.Homing);

                        Log.Add(sequenceLogKey + ": Searching for Mechanical Limit...", LogType.CONTENT);

                        // Restarted here, so the 25 seconds in step 7 include the 500 ms wait
                        // below.
                        watchTimeout.Restart();

                        State.StateSequence.NextMS(500);
                        break;
                    // Waits for reference found and then home reached, with a 25 second limit
                    // counted from step 6.
                    case 7:
                        // 20+5 = 25 Seconds for whole thing to take place....
                        if (watchTimeout.Elapsed > TimeSpan.FromSeconds(20.0 + 5.0))
                        {
                            // The catch completes the sequence, resets auto states and forces
                            // Disable. On this path the ship and calibrate flags from step 8 are
                            // not cleared.
                            throw new Exception("Operation Timed Out");
                        }

                        // Remove all Waits.
                        // ---------------------------------
                        if (!Servo.IsAllLinearReferenceFound())
                        {
                            // Reference-found is checked before home-reached, so a drive that
                            // finds its reference late keeps this step looping.
                            State.StateSequence.Retry();
                            State.StateSequence.NextMS(10);
                            break;
                        }
                        // ---------------------------------
                        if (!Servo.IsAllLinearHomeReached())
                        {
                            State.StateSequence.Retry();
                            State.StateSequence.NextMS(10);
                            break;
                        }

                        // Reached only when every linear drive has both its reference and its
                        // home.
                        Log.Add(sequenceLogKey + ": No Servo Is Waiting, Continuing...", LogType.COMMAND);
                        State.StateSequence.NextMS(10);
                        break;
                    // Stops motion and ends homing, then clears the ship and calibrate flags on
                    // the master servo.
                    case 8:
                        Log.Add(sequenceLogKey + ": Abort Motion", LogType.CONTENT);
                        // The halt goes to all drives. The HALT homing method goes only to the
                        // linear drives, which were the only ones homing.
                        Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                        
                        // We need to halt homing after refernece is found....
                        Bellarex.WriteHomingMethod(BellarexHomingMethod.HALT, BellarexDeviceMask.Linear);
                        
                        // These flags are cleared only after homing succeeds.
                        Bellarex.SetShip(Configuration.MasterServoID, false);
                        Bellarex.SetCalibrate(Configuration.MasterServoID, false);

                        Log.Add(sequenceLogKey + ": Calibration Complete", LogType.CONTENT);
                        
                        State.StateSequence.NextMS(10);
                        break;
                    // Picks the final state from State.LastState. For example, a calibration
                    // entered from Park returns to Park.
                    case 9:
                        // Calibration returns to Ready or Park only if it was entered from one
                        // of those states. Any other prior state ends in Disable.
                        if (State.LastState == StateType.Ready || State.LastState == StateType.Park)
                        {
                            State.SetState(State.LastState, false, true);
                        }
                        else
                        {
                            State.SetState(StateType.Disable);
                        }

                        State.StateSequence.Complete();
                        break;
                }
            }
            catch (Exception Ex)
            {
                // Completing the sequence, resetting auto states and forcing Disable leave no
                // step half-run after any failure.
                Log.Add(sequenceLogKey + ": " + Ex.Message, LogType.Error);
                // Order matters: the sequence is completed before Disable is forced, so no step of
                // this run runs again afterwards.
                State.StateSequence.Complete();
                State.ResetAutoStates();
                State.SetState(StateType.Disable, true);
            }
        }

        /// <summary>
        /// Called through pNetwork from NetworkTasks. Network states other than CONNECT and
        /// DISCONNECT leave the network sequence idle.
        /// </summary>
        public void PollNetwork()
        {
            switch (Network.State)
            {
                case NetworkState.CONNECT:
                    LogicCONNECT();
                    break;
                case NetworkState.DISCONNECT:
                    LogicDISCONNECT();
                    break;
                default:
                    break;
            }

            // Checked after the connect logic, so the call in which CONNECT step 7 sets
            // IsConnected also runs the first watchdog step.
            if (IsConnected)
                LogicWATCHDOG();
        }
        /// <summary>
        /// A two-step loop on Network.WatchSequence. Step 1 waits 250 ms and step 2 restarts the
        /// sequence, so the loop repeats while connected. The catch closes the network, and it
        /// reconnects only when the message starts with -1100 and AutoReconnect is on.
        /// </summary>
        public void LogicWATCHDOG()
        {
            string sequenceLogKey = "WATCHDOG";

            // ----------------------------------------------------------------------------
            // Begin
            // ----------------------------------------------------------------------------
            Network.WatchSequence.Increment(sequenceLogKey);
            // ----------------------------------------------------------------------------
            try
            {
                switch (Network.WatchSequence.Step)
                {
                    case 1:
                        // 250 ms between watchdog cycles.
                        Network.WatchSequence.NextMS(250);
                        break;


                    case 2:
                        // Restart sends the sequence back to its first step, so the cycle starts
                        // again.
                        Network.WatchSequence.Restart();
                        break;
                }
            }
            catch (Exception Ex)
            {
                Log.Add(sequenceLogKey + ": " + Ex.Message, LogType.Error);

                // The delay is set before Close, which switches to the DISCONNECT sequence on
                // later polls.
                Network.WatchSequence.NextMS(1000);

                Network.Close();

                if (Ex.Message.StartsWith("-1100") && Settings.GetBool(SettingsK01.AutoReconnect))
                    Network.Connect();
            }
        }

        /// <summary>
        /// Handles a pending terminal command by answering with an empty response and clearing the
        /// command. Both catch blocks put the exception message into TerminalResponse instead. In
        /// every path the command is cleared and TerminalResponseEvent is set, so a caller waiting
        /// on the event is released.
        /// </summary>
        public void LogicTERMINAL()
        {
            // A non-null TerminalCommand marks a pending request. Clearing it before Set means a
            // woken waiter finds no command left.
            if (Network.TerminalCommand != null)
            {
                try
                {
                    // Response Will Be Length Zero
                    //
                    Network.TerminalResponse = String.Empty;
                    Network.TerminalCommand = null;

                    // Trigger Response Event
                    //
                    Network.TerminalResponseEvent.Set();
                }
                catch (SystemException Ex)
                {
                    Network.TerminalResponse = Ex.Message;
                    Network.TerminalCommand = null;

                    Network.TerminalResponseEvent.Set();
                }
                catch (Exception Ex)
                {
                    Network.TerminalResponse = Ex.Message;
                    Network.TerminalCommand = null;

                    Network.TerminalResponseEvent.Set();
                }
            }
        }

        /// <summary>
        /// A seven-step connect sequence on Network.NetworkSequence: enter CONNECT, open and count
        /// devices, read info, read statistics, set the calibration range, initialize, then reset
        /// outputs and faults and mark connected. A failure retries from step 1 after 5 seconds.
        /// Once RetryCount passes MaxRetryCount it gives up through Network_Close and reports
        /// FAILED.
        /// </summary>
        public void LogicCONNECT()
        {
            string sequenceLogKey = "CONNECT";

            // ----------------------------------------------------------------------------
            // Begin
            // ----------------------------------------------------------------------------
            Network.NetworkSequence.Increment(sequenceLogKey);
            // ----------------------------------------------------------------------------
            try
            {
                switch (Network.NetworkSequence.Step)
                {
                    case 1:
                        // The state is set only if it is not already CONNECT, so restarts during
                        // retries do not set it again.
                        if (State.CurrentState != StateType.CONNECT)
                            State.SetState(StateType.CONNECT, false, true);

                        // Through the IsConnected setter, a drop from true stops the duration
                        // statistics. While this stays false, PollFaultsAndInputs returns early
                        // and PollNetwork skips the watchdog.
                        IsConnected = false;

                        Network.NetworkSequence.NextMS(10);
                        break;
                    case 2:
                        Log.Add(sequenceLogKey + ": Attempting Connection...", LogType.CONTENT);

                        Bellarex.Open();

                        // Fewer devices than configured servos throws into the retry path. For
                        // example, DeviceCount 3 with Servo.Count 4 fails with "Found 3, Required
                        // 4". Extra devices are accepted.
                        if (Bellarex.DeviceCount < Servo.Count)
                            throw new Exception("Invalid Device Count: Found " + Bellarex.DeviceCount + ", Required " + Servo.Count);


                        Network.NetworkSequence.NextMS(10);
                        break;
                    case 3:
                        // The stored info is used in the log line below. ConnectAfterDisconnect,
                        // Network_Reconnect and Network_Connect reset it to null before connecting
                        // again.
                        Network.ConnectionInfo = Bellarex.GetInfo();

                        Log.Add(sequenceLogKey + ": Connected to " + Network.ConnectionInfo + "...", LogType.CONTENT);

                        Network.NetworkSequence.NextMS(10);
                        break;
                    case 4:
                        Log.Add(sequenceLogKey + ": Reading Statistics...", LogType.CONTENT);

                        // Must run before step 5, whose calibration values depend on what this
                        // reads.
                        ReadStatistics();

                        Network.NetworkSequence.NextMS(10);
                        break;
                    case 5:
                        // NOTICE: This is all the way out here cause you can't overwrite Strut Max't until they are read above from Read Statistics

                        if (Settings.GetBool(SettingsK01.ForceCalibration))
                        {
                            // A false return keeps the current StrutCalibrationInches, and
                            // connecting continues. Only the log level differs.
                            if (SetForcedCalibration(Settings.GetDouble(SettingsK01.ForceCalibrationInches)))
                            {
                                Log.Add(sequenceLogKey + ": Set Forced Calibration Range Successfully (" + Configuration.StrutCalibrationInches + " Inches)", LogType.CONTENT);
                            }
                            else
                            {
                                Log.Add(sequenceLogKey + ": Invalid Calibration Range, Using Current Value (" + Configuration.StrutCalibrationInches + " Inches)", LogType.Warning);
                            }
                        }
                        else
                        {
                            SetDefaultCalibration();
                            Log.Add(sequenceLogKey + ": Set Default Calibration Range Successfully (" + Configuration.StrutCalibrationInches + " Inches)", LogType.CONTENT);
                        }

                        Network.NetworkSequence.NextMS(10);
                        break;
                    case 6:
                        Log.Add(sequenceLogKey + ": Initializing Parameters...", LogType.CONTENT);

                        // Bellarex.Init runs after the calibration range is set in step 5.
                        Bellarex.Init();

                        Network.NetworkSequence.NextMS(10);
                        break;
                    case 7:
                        // Relay1 is turned off on the master servo, and the matching parameters
                        // are reset so the local copy matches the output.
                        Bellarex.WriteDout(Configuration.MasterServoID, BellarexDout.Relay1, false);

                        Parameter.Relay1 = false;
                        Parameter.Relay1Running = false;
                        Parameter.MotionButton.Reset();

                        // The drive data is refreshed before faults are cleared, so the next fault
                        // poll starts from current readings.
                        Bellarex.Update(true);

                        Fault.ClearAllFault();
                        State.ResetAutoStates();

                        // Reset only on success. Otherwise RetryCount keeps counting across
                        // restarts of the sequence.
                        Network.RetryCount = 0;
                        // Set before the sequence stops. The setter starts CONDUR and adds one
                        // connect cycle to CONCYC.
                        IsConnected = true;
                        
                        Log.Add(sequenceLogKey + ": Complete", LogType.CONTENT);

                        Network.NetworkSequence.Complete();
                        Network.NetworkSequence.Stop();

                        // The state becomes Disable only after the sequence is stopped and
                        // IsConnected is true, so fault polling is already active.
                        State.SetState(StateType.Disable, true);

                        // Listeners are told of success only after the state is Disable.
                        Network.OnConnectComplete(ConnectResult.SUCCESS);

                        break;
                }
            }
            catch (Exception Ex)
            {
                // Worked example with MaxRetryCount 3: failures 1 to 3 take the retry branch, and
                // the 4th makes RetryCount 4, which is greater than 3, so the connect is
                // abandoned.
                Network.RetryCount++;

                if (Network.RetryCount > Network.MaxRetryCount)
                {
                    // Both branches close Bellarex before logging, so a retry opens it again in
                    // step 2.
                    Bellarex.Close();

                    Log.Add(sequenceLogKey + ": Connection Error: " + Ex.Message, LogType.Error);
                    Log.Add(sequenceLogKey + ": Connection Failed after Maximum Retry (" + Network.MaxRetryCount + ")", LogType.Error);

                    Network.RetryCount = 0;

                    // Switches Network.State to DISCONNECT, so the next PollNetwork runs
                    // LogicDISCONNECT instead of another connect.
                    Network_Close();

                    Network.OnConnectComplete(ConnectResult.FAILED);
                }
                else
                {
                    Bellarex.Close();

                    Log.Add(sequenceLogKey + ": Connection Error: " + Ex.Message, LogType.Error);
                    Log.Add(sequenceLogKey + ": Connection Failed, Retrying in 5 Seconds...  (" + Network.RetryCount + "/" + Network.MaxRetryCount + ")", LogType.Error);
                    // Restart plus a 5000 ms delay runs step 1 again after 5 seconds, as the log
                    // line says.
                    Network.NetworkSequence.Restart();

                    // Continue waiting for more retries.
                    // ------------------------------------------------
                    Network.NetworkSequence.NextMS(5000);
                }
            }
        }
        /// <summary>
        /// A seven-step disconnect on Network.NetworkSequence. Step 1 asks for Disable and waits
        /// for the main sequence, then turns Relay1 off. Step 3 writes and stores statistics. Step
        /// 5 closes Bellarex. Step 7 clears faults, sets CLOSED and notifies listeners. Neither
        /// catch completes the sequence or changes state. Each logs the full exception text and
        /// calls NextMS(10).
        /// </summary>
        public void LogicDISCONNECT()
        {
            string sequenceLogKey = "DISCONNECT";

            // ----------------------------------------------------------------------------
            // Begin
            // ----------------------------------------------------------------------------
            Network.NetworkSequence.Increment(sequenceLogKey);
            // ----------------------------------------------------------------------------
            try
            {
                switch (Network.NetworkSequence.Step)
                {
                    case 1:
                        // Only a live connection needs the Disable wait and the relay write.
                        if (IsConnected)
                        {
                            // Disable is requested only when enabled and not in CONNECT, which
                            // covers a disconnect that starts in the middle of a connect.
                            if (State.Enabled && State.CurrentState != StateType.CONNECT)
                                State.SetState(StateType.Disable);

                            // Wait for State to be Disabled...
                            // -------------------------------------
                            if (!this.State.MainSequence.IsComplete)
                            {
                                // Retry without NextMS re-checks on the next poll. There is no
                                // timeout, so a main sequence that never completes holds the
                                // disconnect here.
                                Network.NetworkSequence.Retry();
                                break;
                            }
                            // -------------------------------------

                            Log.Add(sequenceLogKey + ": Shutdown Fans...", LogType.CONTENT);

                            // Relay1 drives the fans, per the log line above. It is written
                            // directly on the master servo.
                            Bellarex.WriteDout(Configuration.MasterServoID, BellarexDout.Relay1, false);
                        }

                        Network.NetworkSequence.NextMS(10);
                        break;

                    // A 10 ms pause only.
                    case 2:
                        Network.NetworkSequence.NextMS(10);

                        break;
                    case 3:
                        // Statistics are written only if the connection was still live when this
                        // step began.
                        if (IsConnected)
                        {
                            // Do Not Alter State Until Disconnect is Complete. Thanks!
                            // --------------------------
                            IsConnected = false;

                            Log.Add(sequenceLogKey + ": Writing Statistics...", LogType.CONTENT);

                            WriteStatistics();

                            StoreStatistics();
                        }

                        Network.NetworkSequence.NextMS(10);
                        break;
                    // Repeats the clear for the path where step 3 skipped its block. The setter
                    // does nothing when the value is unchanged.
                    case 4:
                        // Do Not Alter State Until Disconnect is Complete. Thanks!
                        // --------------------------
                        IsConnected = false;

                        Log.Add(sequenceLogKey + ": Closing Connections...", LogType.CONTENT);

                        Network.NetworkSequence.NextMS(10);
                        break;
                    case 5:
                        // The null-conditional lets this step run even if Bellarex was never created.
                        Bellarex?.Close();

                        // Reset so the next connect starts with a full retry budget.
                        Network.RetryCount = 0;

                        Network.NetworkSequence.NextMS(10);
                        break;
                    case 6:
                        Network.NetworkSequence.NextMS(10);
                        break;
                    case 7:
                        Log.Add(sequenceLogKey + ": Complete", LogType.CONTENT);

                        Fault.ClearAllFault();

                        // CLOSED is set before the sequence is stopped and OnDisconnectComplete is
                        // raised.
                        State.SetState(StateType.CLOSED, false, true);
                        Network.NetworkSequence.Complete();
                        Network.NetworkSequence.Stop();

                        Network.OnDisconnectComplete();
                        break;
                }
            }
            catch(System.Runtime.InteropServices.COMException Ex)
            {
                Log.Add(Ex.ToString(), LogType.Error);

                Network.NetworkSequence.NextMS(10);

            }
            catch (Exception Ex)
            {
                Log.Add(Ex.ToString(), LogType.Error);

                Network.NetworkSequence.NextMS(10);
            }
        }

        public void Network_Browse()
        {
        }
        /// <summary>
        /// Subscribed by Network_Connect to DisconnectComplete. It starts a fresh connect sequence
        /// from step 1 with no ConnectionInfo.
        /// </summary>
        public void ConnectAfterDisconnect()
        {
            Network.State = NetworkState.CONNECT;

            Network.ConnectionInfo = null;
            Network.NetworkSequence.Restart();
        }

        /// <summary>
        /// Does nothing while connected or connecting. Otherwise it starts the same fresh connect
        /// as ConnectAfterDisconnect.
        /// </summary>
        public void Network_Reconnect(string host)
        {
            if (IsConnected || Network.IsConnecting)
                return;

            Network.State = NetworkState.CONNECT;

            Network.ConnectionInfo = null;
            Network.NetworkSequence.Restart();
        }
        /// <summary>
        /// When already connected or connecting, this disconnects first and lets
        /// ConnectAfterDisconnect start the connect. Otherwise it starts the connect sequence
        /// directly.
        /// </summary>
        public void Network_Connect()
        {
            if (IsConnected || Network.IsConnecting)
            {
                // Existing DisconnectComplete handlers are cleared before ConnectAfterDisconnect
                // is added.
                Network.ClearDisconnectComplete();
                Network.DisconnectComplete += ConnectAfterDisconnect;

                Network.Disconnect();
                return;
            }
            else
            {
                Network.State = NetworkState.CONNECT;

                Network.ConnectionInfo = null;
                Network.NetworkSequence.Restart();
            }
        }
        /// <summary>
        /// Ignored while a disconnect is running, so that sequence is not restarted from step 1.
        /// </summary>
        public void Network_Disconnect()
        {
            if (Network.IsDisconnecting)
                return;

            Network.State = NetworkState.DISCONNECT;

            Network.NetworkSequence.Restart();
        }
        /// <summary>
        /// Unlike Network_Disconnect, this clears IsConnected at once. Fault polling and the
        /// watchdog stop even when a disconnect is already running and the rest of the method
        /// returns early.
        /// </summary>
        public void Network_Close()
        {
            // Do Not Alter State Until Disconnect is Complete. Thanks!
            // --------------------------
            IsConnected = false;

            if (Network.IsDisconnecting)
                return;

            Network.State = NetworkState.DISCONNECT;

            Network.NetworkSequence.Restart();
        }

        /// <summary>
        /// Returns early unless a connection is live and neither sequence is running. Drive I/O is
        /// read into faults only when recordUpdated is set, and any exception there is swallowed.
        /// The Data fault and the state lock are re-evaluated on every call that passes the first
        /// check.
        /// </summary>
        public void PollFaultsAndInputs()
        {
            if (Network.IsConnecting || Network.IsDisconnecting || !IsConnected)
                return;
            
            if(recordUpdated)
            {
                try
                {
                    if (Configuration.HasFanRelay)
                    {
                        // Mirrors the real Relay1 output of the master servo into Relay1Real.
                        Parameter.Relay1Real = Servo.GetByIndex(Configuration.MasterServoID).IsDout(BellarexDout.Relay1);
                    }

                    if (Configuration.HasMotionButton)
                    {
                        // Set follows the live MOTION_QUALIIFY input. SetLatch follows the
                        // master's fast-capture flag.
                        Parameter.MotionButton.Set(Servo.GetByIndex(Configuration.MasterServoID).IsDin(BellarexDin.MOTION_QUALIIFY));
                        Parameter.MotionButton.SetLatch(Servo.GetByIndex(Configuration.MasterServoID).IsFastCapture1());
                    }

                    bool isDoorBelt = false;
                    if (Configuration.HasDoorBelt)
                    {
                        // The IN03 input is inverted before debouncing, so the door-belt fault
                        // follows a low input once the debouncer accepts it.
                        isDoorBelt = Configuration.DoorBitDebouncer.Process(! Servo.GetByIndex(Configuration.MasterServoID).IsDin(BellarexDin.IN03));
                    }

                    bool isThermal = false;
                    if (Configuration.HasThermal)
                    {
                        // Thermal is raised while the OVERLOAD_OK input is low.
                        isThermal = !Servo.GetByIndex(Configuration.MasterServoID).IsDin(BellarexDin.OVERLOAD_OK);
                    }

                    bool isEStop = false;
                    if (Configuration.HasEStop)
                    {
                        // True when any servo reports the NO_ERROR input.
                        isEStop = Servo.IsAnyDin(BellarexDin.NO_ERROR);
                    }

                    // ----------------------------------------------------
                    // ESTOP Latch Reset: clear the latch once the ESTOP itself is released.
                    // ----------------------------------------------------
                    if (Settings.GetBool(SettingsK01.AutoClearLatch) && Fault.IsFault(FaultsK01.EStop) && Fault.IsFault(FaultsK01.EStopLatch))
                    {
                        // Uses the EStop fault from the previous poll together with this poll's
                        // reading, so the latch clears only after the EStop input has dropped.
                        if (!isEStop)
                        {
                            // Runs through the action system with an empty argument, like any
                            // other clearfault request.
                            Action.ExecuteAction("clearfault", "");
                        }
                    }

                    // ----------------------------------------------------
                    // Errors
                    // ----------------------------------------------------
                    Fault.SetFault(FaultsK01.EStop, isEStop);

                    Fault.SetFault(FaultsK01.DoorBelt, isDoorBelt);
                    Fault.SetFault(FaultsK01.Thermal, isThermal);

                    // The latch fault follows whether any servo reports its disable switch.
                    Fault.SetFault(FaultsK01.EStopLatch, Servo.IsAnySwitchDisable());
                    // GetAllFaultNames is passed as a method group, not called here.
                    Fault.SetFault(FaultsK01.Fault, Servo.IsAnyFaulted(), Servo.GetAllFaultNames);

                    // Mismatch status is checked only when enabled, idle, not in NotActive and free of
                    // drive faults, so a fault or NotActive does not also raise a status mismatch.
                    if (State.Enabled && State.MainSequence.IsComplete)
                    {
                        if (!Servo.IsAnyFaulted() && !State.IsState(StateType.NotActive))
                        {
                            Fault.SetFault(FaultsK01.Status, Servo.IsAnyMismatch(), Servo.GetAllMismatchNames);
                        }
                    }

                }catch(Exception)
                {
                }
            }

            // -----------------------
            // Check if we are actually connected
            // -----------------------
            Fault.SetFault(FaultsK01.Data, !Bellarex.IsAllOpen());

            // Re-evaluated on every poll, so the lock is lifted once no critical fault remains.
            if (Fault.IsAnyCriticalFault)
            {
                State.Lock(Fault.GetCriticalFaultString());
            }
            else
            {
                State.Unlock();
            }
        }

        /// <summary>
        /// Logs each fault event at Warning level. ExtraData items are joined with commas when
        /// present.
        /// </summary>
        public void Fault_Event(FaultEventItem faultEventItem)
        {
            if(faultEventItem.ExtraData != null)
            {
                Log.Add("Fault Event Added: " + faultEventItem.Key + " ExtraData: " + String.Join(",", faultEventItem.ExtraData), LogType.Warning);
            }
            else
            {
                Log.Add("Fault Event Added: " + faultEventItem.Key, LogType.Warning);
            }
        }

        /// <summary>
        /// Poll returns right after PollInitClose while this is false.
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
        /// <summary>
        /// Acts only on changes. False to true starts CONDUR and adds 1 to CONCYC. True to false
        /// stops CONDUR, AMPDUR and ESTDUR. Setting the same value again does nothing, and a null
        /// Statistics skips the statistics calls.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _connected;
            }
            set
            {
                bool connected = value;

                // Power on the Duration Stat...
                // -------------
                if (connected && connected != _connected)
                {
                    if (Statistics != null)
                    {
                        Statistics.Get("CONDUR").Start();
                        Statistics.Get("CONCYC").Update(1.0);
                    }
                }
                // Power off the Duration Stat...
                // -------------
                else if (connected == false && connected != _connected)
                {
                    if (Statistics != null)
                    {
                        Statistics.Get("CONDUR").Stop();
                        Statistics.Get("AMPDUR").Stop();
                        Statistics.Get("ESTDUR").Stop();
                    }
                }

                _connected = connected;
            }
        }
        /// <summary>
        /// A fixed tag for this base. GetObject also returns it under the name Extension.
        /// </summary>
        public virtual string Extension
        {
            get
            {
                return "K01";
            }
        }
        public virtual string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        /// <summary>
        /// The dialog in calibration step 4 uses this as its owner.
        /// </summary>
        public virtual IntPtr MainWindowHandle
        {
            get
            {
                return _mainwindowhandle;
            }
            set
            {
                _mainwindowhandle = value;
            }
        }
        public virtual bool Virtual
        {
            get
            {
                return _virtual;
            }
            set
            {
                _virtual = value;
            }


        }
        public virtual bool DevMode
        {
            get
            {
                return _devmode;
            }
            set
            {
                _devmode = value;
            }
        }
        public virtual string Key
        {
            get
            {
                return "K401CR";
            }
        }
        public virtual Bitmap Image
        {
            get
            {
                return Resource._401cr_new;
            }
        }


        /// <summary>
        /// A fixed value of 1, which derived classes may override.
        /// </summary>
        public virtual int PollRate
        {
            get { return 1; }
        }
        public virtual ThreadPriority PollPriority
        {
            get { return ThreadPriority.Normal; }
        }
        public virtual Type ControlPanel
        {
            get
            {
                return typeof(panelMain);
            }
        }
        public virtual Type TreePanel
        {
            get
            {
                return typeof(panelTree);
            }
        }

        /// <summary>
        /// Builds a new description object on every get.
        /// </summary>
        public virtual PlatformDescription Description
        {
            get
            {
                return new PlatformDescription
                {
                    Type = "401CR",
                    Variant = "401CR (Series 6)",
                    Base = "K01",
                    Description = "Series 6 401CR 4DOF with Unlimited Rotation, No Limits",
                    Caps = "Pitch, Roll, Yaw, Heave",
                    HardwareRevision = "K"
                };
            }
        }

        Stopwatch platformWatch = Stopwatch.StartNew();

        /// <summary>
        /// Each task group hands its poll method to its own poller object.
        /// </summary>
        void NetworkTasks()
        {
            pNetwork.Poll(PollNetwork);
        }

        void FinalTasks()
        {
            pLogic.Poll(PollLogic);
        }

        void DataRecordTasks()
        {
            pDataRecord.Poll(PollDataRecord);
        }
        public void CueingTasks()
        {
            pCueingGeometry.Poll(PollCueing);
        }

        public void GeometryTasks()
        {
            pGeometry.Poll(PollGeometry);
        }
        public void MiscTasks()
        {
            pAudio.Poll(PollAudio);
        }
        /// <summary>
        /// Servo polling runs before fault polling, then statistics, so faults are read from
        /// freshly polled servo data.
        /// </summary>
        public void MainTasks()
        {
            pServo.Poll(PollServo);
            pFaultsAndInputs.Poll(PollFaultsAndInputs);
            pStatistics.Poll(PollStatistics);
        }

        /// <summary>
        /// Starts five groups on the thread pool without taking Bellarex.LockObject, unlike Poll.
        /// Network, data-record and cueing tasks are not among them, and RunTasks returns without
        /// waiting for the group task.
        /// </summary>
        public void RunTasks()
        {
            Task.WhenAll(new List<Task>
            {
                Task.Run(() => MainTasks()),
                Task.Run(() => GeometryTasks()),
                Task.Run(() => MiscTasks()),
                Task.Run(() => PollSettings()),
                Task.Run(() => FinalTasks())
            });
        }
        /// <summary>
        /// Nothing runs until InitClose reports initialized. All task groups except pMain run under
        /// Bellarex.LockObject in a fixed order. Cueing is polled here only when it has no thread of
        /// its own.
        /// </summary>
        public virtual void Poll()
        {
            PollInitClose();

            if (IsInitialized == false) return;

            lock (Bellarex.LockObject)
            {
                // Network runs first, so a connect that finishes in this call is seen by
                // MainTasks' fault polling in the same call.
                NetworkTasks();

                DataRecordTasks();

                // With a dedicated cueing thread, cueing is polled elsewhere and skipped here.
                if (Configuration.UseCueingThread == false)
                {
                    CueingTasks();
                }
                MainTasks();
                GeometryTasks();

                MiscTasks();
                PollSettings();
                FinalTasks();
            }

            // Runs after the lock is released.
            pMain.Poll();
        }

        private Stopwatch mSettingsWatch = Stopwatch.StartNew();

        /// <summary>
        /// ResourceManager.GetObject returns null when no resource has that name.
        /// </summary>
        public object GetResource(string name)
        {
            return Resource.ResourceManager.GetObject(name);
        }

        /// <summary>
        /// Looks up platform objects by name. An unknown name returns null. StateString returns an
        /// empty string when State is null.
        /// </summary>
        public object GetObject(string objectName)
        {
            switch (objectName)
            {
                case "Extension":
                    return Extension;
                case "Action":
                    return this.Action;
                case "Page":
                    return this.Page;
                case "Parameter":
                    return this.Parameter;
                case "Configuration":
                    return this.Configuration;
                case "Description":
                    return this.Description;
                case "Log":
                    return this.Log;
                case "Statistics":
                    return this.Statistics;
                case "Session":
                    return this.Session;
                case "Profile":
                    return this.Profile;
                case "PreferredProfile":
                    return PreferredProfile;
                case "Telemetry":
                    return TelemetryInfo;
                case "State":
                    return this.State;
                case "Cueing":
                    return this.Cueing;
                case "Fault":
                    return this.Fault;
                case "Settings":
                    return this.Settings;
                case "Bellarex":
                    return this.Bellarex;
                case "Command":
                    return this.Command;
                case "Performance":
                    return this.Performance;
                case "Servo":
                    return this.Servo;
                case "Geometry":
                    return this.Geometry;
                case "Network":
                    return this.Network;
                case "InitClose":
                    return this.InitClose;
                case "StateString":
                    return State != null ? State.CurrentState.ToString() : "";

                default:
                    return null;
            }
        }
        public void ProfileItem_Changed(string key)
        {
            // In simple mode, the client-level values are copied into the per-axis cueing settings
            // before the limits below are applied.
            if (Profile.SimpleMode == true)
            {
                // Turns a percent into a factor. For example, MAXCLIENTACCEL 80 gives 0.8, and
                // LINEARCLIENTACCEL 50 then writes 40 to the X and Y scales.
                double Multiplier = Profile.GetValue(ProfileCommon.Profile_01.ALLCLIENT_MAXCLIENTACCEL) * 0.01;

                double Linear = Profile.GetValue(ProfileCommon.Profile_01.ALLCLIENT_LINEARCLIENTACCEL) * Multiplier;
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_X_ACCELSCALE, Linear);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_Y_ACCELSCALE, Linear);

                double Vertical = Profile.GetValue(ProfileCommon.Profile_01.ALLCLIENT_VERTICALCLIENTACCEL) * Multiplier;
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_HEAVE_ACCELSCALE, Vertical);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_Z_ACCELSCALE, Vertical);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_BUMP_ACCELSCALE, Vertical);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_VIBRATION_ACCELSCALE, Vertical);

                double Pitch = Profile.GetValue(ProfileCommon.Profile_01.ALLCLIENT_PITCHCLIENTACCEL) * Multiplier;
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_PITCH_ACCELSCALE, Pitch);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_PITCHTILT_ACCELSCALE, Pitch);

                double Roll = Profile.GetValue(ProfileCommon.Profile_01.ALLCLIENT_ROLLCLIENTACCEL) * Multiplier;
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_ROLLTILT_ACCELSCALE, Roll);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_ROLL_ACCELSCALE, Roll);

                // The current limit is copied to every axis as-is, without the multiplier.
                Double CurrentLimit = Profile.GetValue(ProfileCommon.Profile_01.ALLCLIENT_ADDITIONALCURRENTLIMIT);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_HEAVE_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_Z_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_PITCH_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_BUMP_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_VIBRATION_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_PITCHTILT_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_Y_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_X_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_ROLL_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_ROLLTILT_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_YAW_CURRENTLIMIT, CurrentLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_SPIN_CURRENTLIMIT, CurrentLimit);

                // The instant limit is copied only to the Y, X, roll and spin entries.
                Double InstantLimit = Profile.GetValue(ProfileCommon.Profile_01.ALLCLIENT_INSTANTLIMIT);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_Y_INSTANTLIMIT, InstantLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_X_INSTANTLIMIT, InstantLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_ROLL_INSTANTLIMIT, InstantLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_SPIN_INSTANTLIMIT, InstantLimit);

                Double SustainedLimit = Profile.GetValue(ProfileCommon.Profile_01.ALLCLIENT_SUSTAINEDLIMIT);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_Y_SUSTAINEDLIMIT, SustainedLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_Y_SUSTAINEDTILTLIMIT, SustainedLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_Z_SUSTAINEDLIMIT, SustainedLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_ROLL_SUSTAINEDLIMIT, SustainedLimit);
                Profile.SetValuePercent(ProfileCommon.Profile_01.CUEING_ROLLTILT_SUSTAINEDLIMIT, SustainedLimit);
            }            

            // Each profile limit becomes a symmetric range. For example, a heave limit of 3 gives
            // -3 to +3 inches.
            Geometry.Configuration.HeaveMinInches = -Profile.GetValue(ProfileCommon.Profile_01.LIMITS_HEAVELIMIT);
            Geometry.Configuration.HeaveMaxInches = +Profile.GetValue(ProfileCommon.Profile_01.LIMITS_HEAVELIMIT);

            Geometry.Configuration.RollMinDegrees = -Profile.GetValue(ProfileCommon.Profile_01.LIMITS_ROLLLIMIT);
            Geometry.Configuration.RollMaxDegrees = +Profile.GetValue(ProfileCommon.Profile_01.LIMITS_ROLLLIMIT);

            Geometry.Configuration.PitchMinDegrees = -Profile.GetValue(ProfileCommon.Profile_01.LIMITS_PITCHLIMIT);
            Geometry.Configuration.PitchMaxDegrees = +Profile.GetValue(ProfileCommon.Profile_01.LIMITS_PITCHLIMIT);

            Geometry.Configuration.StrutUsagePercentage = Profile.GetValue(ProfileCommon.Profile_01.LIMITS_STRUTUSAGE);

            // Runs last, after the geometry limits are updated.
            UpdateCueingProfile();
        }
        /// <summary>
        /// Applies the change first, then saves the profiles.
        /// </summary>
        public void Profile_Changed(string key)
        {
            ProfileItem_Changed(key);
            SaveProfiles();
        }
        /// <summary>
        /// Only logs the preset key. No profile values change here.
        /// </summary>
        public void Profile_Updated(string key)
        {
            this.Log.Add("Preset Saved (" + key + ")");
        }
        public void Profile_Removed(string key)
        {
            this.Log.Add("Preset Removed (" + key + ")");
        }
        public void Profile_Added(string key)
        {
            this.Log.Add("Preset Added (" + key + ")");
        }
    }
}
