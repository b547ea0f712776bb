/*
 * Runs the platform's state sequences. Each Logic method covers one state (park, center, ready,
 * not active, active, sync, free rotate, test, settle). On every call it first advances
 * State.StateSequence with Increment, then branches on Step. Each case does one stage of servo
 * work, using Bellarex for device-level writes and Servo for per-servo targets and profiles, and
 * then schedules the next step with NextMS, repeats the step with Retry, or ends with Complete.
 * Motion stages follow one pattern: halt, load a profile, set targets, write target, absolute and
 * begin, then poll until every target is reached under the shared watchTimeout. States hand off to
 * each other through flags in State.Parameters and SetState calls, and every catch logs the
 * message and switches to NotActive.
 */
using System;
using System.Linq;
using PlatformCommon;
using PlatformCommon.Controls;
using PlatformCommon.Profile;
using PlatformCommon.Remote;


namespace Platforms.Base.K01
{
    public abstract partial class PlatformK01 : PlatformCommon.Interface.IPlatform
    {
        /// <summary>
        /// Park sequence: clears any blocks prompt, pauses and then stops cueing, and sets a
        /// position profile scaled by the park/center speed setting. It then drives the linear
        /// servos to park and rotation to start or to its output angle, and waits up to 25 seconds
        /// for every target. ParkIncomplete is raised at step 2 and lowered only at step 7. A
        /// timeout or other exception in between leaves it set, because the catch only logs and
        /// switches to NotActive.
        /// </summary>
        public void LogicPARK()
        {
            string tag = "PARK";
            // Increment runs on every entry before Step is read, so the case chosen below is the
            // step value after this call.
            State.StateSequence.Increment(tag);
            try
            {
                switch (State.StateSequence.Step)
                {
                    case 1:
                        {
                            // SETTLE sets this blocks flag after asking the operator to insert
                            // shipping blocks. When the flag is cleared here, the remote message
                            // and dialog from that prompt are dismissed with it.
                            if (Bellarex.GetBlocks(Configuration.MasterServoID))
                            {
                                Bellarex.SetBlocks(Configuration.MasterServoID, false);
                                RemoteServerManager.DismissMessage();
                                BetterDialog.DismissMessage();
                            }

                            // Cueing is paused before the servos are halted. The first pass
                            // requests the pause and later passes keep retrying while it is
                            // pending. The halt is written only once cueing reports paused or is
                            // not running.
                            if (Cueing.IsRunning && !Cueing.IsPaused)
                            {
                                // RequestPause stops PauseCueing from being called again on each
                                // retry pass while the earlier request is still pending.
                                if (!Cueing.RequestPause)
                                {
                                    Log.Add(tag + ": Pause Cueing");
                                    this.PauseCueing();
                                    State.StateSequence.Retry();
                                    State.StateSequence.NextMS(10);
                                }
                                else
                                {
                                    State.StateSequence.Retry();
                                    State.StateSequence.NextMS(10);
                                }
                            }
                            else
                            {
                                Log.Add(tag + ": Halt Servos");
                                Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                                State.StateSequence.NextMS(10);
                            }
                        }
                        break;

                    case 2:

                        {
                            // The zero-speed wait and the flag changes are skipped entirely when
                            // Bellarex is virtual.
                            if (!Bellarex.Virtual)
                            {
                                if (!Servo.IsAllZeroSpeed())
                                {
                                    State.StateSequence.Retry();
                                    State.StateSequence.NextMS(10);
                                }
                                // From here until step 7, ParkIncomplete marks a park that has
                                // started but not finished.
                                State.Parameters.LockedWhileParking = false;
                                State.Parameters.ParkIncomplete = true;
                                State.StateSequence.NextMS(10);
                            }

                        }
                        break;

                    case 3:
                        {
                            //Stop The Platform:
                            Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                            Log.Add(tag + ": Abort Motion");
                            // StopCueing follows the second halt, so cueing is stopped, not just
                            // paused, before the park profile and targets are written.
                            StopCueing();
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 4:
                        {
                            //Update Parameters:
                            Log.Add(tag + ": Update Servo Parameters");

                            //Linear Profile Settings:
                            Servo.SetAllPosProfileSafe();
                            // Example: with ParkCenterSpeed 50, the ratio is 50 × 0.01 × 2 + 1 =
                            // 2.0, so LEFT, RIGHT and ROTATION get 2.0 and REAR gets 3.0. A
                            // setting of 0 leaves the ratio at 1.0, and 100 gives 3.0 (REAR 4.5).
                            double motionFactor = 2;
                            double speedParkCenter = (Settings.GetDouble(SettingsK01.ParkCenterSpeed) * 0.01 * motionFactor) + 1;
                            // The null-conditional calls skip any named servo that Servo.Get does
                            // not return, so the other ratios are still applied.
                            Servo.Get("LEFT")?.SetPosProfileRatio(speedParkCenter);
                            Servo.Get("RIGHT")?.SetPosProfileRatio(speedParkCenter);
                            // During park, REAR alone gets 1.5 times the shared ratio. CENTER puts
                            // that factor on LEFT and RIGHT instead.
                            Servo.Get("REAR")?.SetPosProfileRatio(speedParkCenter * 1.5);
                            Servo.Get("ROTATION")?.SetPosProfileRatio(speedParkCenter);
                            // The ratios above change only the servo objects. WritePosProfile
                            // sends them to the devices, and it has to run before the move begins
                            // in step 5.
                            Bellarex.WritePosProfile(BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 5:
                        {

                            // Linear targets come from SetAllLinearPosPark with the configured
                            // center-park choice. When RotateToStart is set, rotation returns to 0
                            // degrees; otherwise its target comes from
                            // SetAllRotationPosDegreesFromOutput.
                            Servo.SetAllLinearPosPark(Configuration.UseCenterPark);

                            if (Settings.GetBool(SettingsK01.RotateToStart))
                            {
                                Servo.SetAllRotationAbsoluteDegreesReturnToStart(0);
                            }
                            else
                            {
                                Servo.SetAllRotationPosDegreesFromOutput();
                            }


                            //Begin Move:
                            Bellarex.WritePosTarget(BellarexDeviceMask.All);
                            // Targets are written first, then absolute mode, then the begin
                            // command, and the input mode switches to PosProfile last. CENTER,
                            // SYNC, TEST and SETTLE start their moves in the same order.
                            Bellarex.WriteAbsolute(BellarexDeviceMask.All);
                            Bellarex.WriteAbsoluteBegin(BellarexDeviceMask.All);
                            Servo.SetAllInputMode(BellarexInputMode.PosProfile);

                            Log.Add(tag + ": Begin Park Motion");
                            // watchTimeout is shared by every motion state, so restarting it gives
                            // step 6 a fresh window. The 500 ms delay means target-reached is
                            // first polled half a second after the begin command.
                            watchTimeout.Restart();
                            State.StateSequence.NextMS(500);

                        }
                        break;

                    case 6:
                        {
                            // After 25 seconds the exception goes to the catch, which logs it and
                            // switches to NotActive without completing the park.
                            if (watchTimeout.Elapsed > TimeSpan.FromSeconds(25))
                            {
                                throw new Exception("Timed Out Waiting For Motion To Complete");
                            }

                            // Polls every 10 ms and repeats this step until every servo reports
                            // its target reached.
                            if (!Servo.IsAllTargetReached())
                            {
                                State.StateSequence.NextMS(10);
                                State.StateSequence.Retry();
                            }
                            else
                            {
                                State.StateSequence.NextMS(10);
                            }

                        }
                        break;

                    case 7:
                        {
                            // Clearing ActiveAfterCenter here means a later CENTER will not carry
                            // the platform on to Active because of an earlier request.
                            State.Parameters.ActiveAfterCenter = false;
                            // DisableAfterPark acts only once, because it is cleared when used.
                            // Otherwise ParkTimeoutRunning is set on Parameter, a separate object
                            // from State.Parameters.
                            if (State.Parameters.DisableAfterPark)
                            {
                                Log.Add(tag + ": Auto Disable after Park");
                                State.Parameters.DisableAfterPark = false;
                                State.SetState(StateType.NotActive);
                            }
                            else
                            {
                                Parameter.ParkTimeoutRunning = true;
                            }
                            State.Parameters.ParkIncomplete = false;
                            Log.Add(tag + ": Complete");
                            State.StateSequence.Complete();
                        }
                        break;
                }
                // While a step is still pending and cueing runs, the cueing motion loop is
                // serviced from here. Once Complete has been called, it is not.
                if (!State.StateSequence.IsComplete && Cueing.IsRunning)
                {
                    LogicCOMMANDMOTION();
                }
            }
            catch (Exception e)
            {
                // Any failure, including the timeout, ends the park here. Unlike NOTACTIVE and
                // SYNC, this catch does not call Error on the sequence first.
                Log.Add(tag + ": " + e.Message, LogType.Error, false);
                State.SetState(StateType.NotActive);
            }
        }
        /// <summary>
        /// Center sequence: uses the same pause, halt, stop and profile stages as PARK. It then
        /// moves the linear struts to the profile's heave offset and rotation to its output angle,
        /// waits up to 40 seconds, and hands off to Ready. Unlike PARK, step 2 clears
        /// ParkIncomplete instead of setting it, so starting a center drops the mark left by an
        /// unfinished park.
        /// </summary>
        public void LogicCENTER()
        {
            string tag = "CENTER";
            State.StateSequence.Increment(tag);
            try
            {
                switch (State.StateSequence.Step)
                {
                    case 1:
                        {
                            //Stop Remote/Dialog if active and we're good
                            if (Bellarex.GetBlocks(Configuration.MasterServoID))
                            {
                                Bellarex.SetBlocks(Configuration.MasterServoID, false);
                                RemoteServerManager.DismissMessage();
                                BetterDialog.DismissMessage();
                            }

                            //Pause Cueing:
                            if (Cueing.IsRunning && !Cueing.IsPaused)
                            {
                                if (!Cueing.RequestPause)
                                {
                                    Log.Add(tag + ": Pause Cueing");
                                    this.PauseCueing();
                                    State.StateSequence.Retry();
                                    State.StateSequence.NextMS(10);
                                }
                                else
                                {
                                    State.StateSequence.Retry();
                                    State.StateSequence.NextMS(10);
                                }
                            }
                            else
                            {
                                Log.Add(tag + ": Halt Servos");
                                Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                                State.StateSequence.NextMS(10);
                            }
                        }
                        break;

                    case 2:
                        {
                            //Wait For Speed:
                            if (!Bellarex.Virtual)
                            {
                                // This is the same zero-speed wait as PARK, and it is also skipped
                                // when Bellarex is virtual.
                                if (!Servo.IsAllZeroSpeed())
                                {
                                    State.StateSequence.Retry();
                                    State.StateSequence.NextMS(10);
                                }
                                State.Parameters.ParkIncomplete = false;
                                State.Parameters.LockedWhileParking = false;
                                State.StateSequence.NextMS(10);
                            }

                        }
                        break;

                    case 3:
                        {
                            //Stop The Platform:
                            Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                            Log.Add(tag + ": Abort Motion");
                            StopCueing();
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 4:
                        {
                            //Update Parameters:
                            Log.Add(tag + ": Update Servo Parameters");

                            //Linear Profile Settings:
                            Servo.SetAllPosProfileSafe();
                            double motionFactor = 2;
                            double speedParkCenter = (Settings.GetDouble(SettingsK01.ParkCenterSpeed) * 0.01 * motionFactor) + 1;
                            // Here LEFT and RIGHT get the 1.5 factor and REAR does not, the
                            // reverse of PARK. With ParkCenterSpeed 50, LEFT and RIGHT run at 3.0
                            // and REAR and ROTATION at 2.0.
                            Servo.Get("LEFT")?.SetPosProfileRatio(speedParkCenter * 1.5);
                            Servo.Get("RIGHT")?.SetPosProfileRatio(speedParkCenter * 1.5);
                            Servo.Get("REAR")?.SetPosProfileRatio(speedParkCenter);
                            Servo.Get("ROTATION")?.SetPosProfileRatio(speedParkCenter);
                            Bellarex.WritePosProfile(BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 5:
                        {
                            //Begin Center Move In 2 Steps:

                            //Translation Move
                            {
                                // The heave offset from the current profile is stored on Cueing.
                                // It is also passed to InverseKinematic as the only field set on
                                // GeometryInfo, with every other field left at its default.
                                double heaveHeight = Profile.GetValue(ProfileCommon.Profile_01.HeaveHeightOffset);
                                Cueing.HeaveOffset = heaveHeight; //Translation

                                Geometry.InverseKinematic(new GeometryInfo
                                {
                                    HeaveInches = heaveHeight
                                }, false, false, false);

                                // After InverseKinematic, Geometry.StrutPosition holds one
                                // position per index. Index i goes to the i-th linear servo,
                                // counted in reverse when ReverseServoOrder is set, with the
                                // second argument 0.
                                for (int i = 0; i < Geometry.StrutPosition.Length; i++)
                                {
                                    Servo.GetTypeByIndex(i, BellarexServoType.Linear, Configuration.ReverseServoOrder).SetLinearPosInches(Geometry.StrutPosition[i], 0);
                                }
                            }

                            Log.Add(tag + ": Begin Center Motion");
                            // Only the linear targets come from geometry. The rotation targets are
                            // set here, just before the shared write-and-begin order.
                            Servo.SetAllRotationPosDegreesFromOutput(); //Servos move back to center
                            Bellarex.WritePosTarget(BellarexDeviceMask.All);
                            Bellarex.WriteAbsolute(BellarexDeviceMask.All);
                            Bellarex.WriteAbsoluteBegin(BellarexDeviceMask.All);
                            Servo.SetAllInputMode(BellarexInputMode.PosProfile);
                            watchTimeout.Restart();
                            State.StateSequence.NextMS(500);
                        }
                        break;

                    case 6:
                        {
                            // Center allows 40 seconds, compared with 25 for PARK and SYNC.
                            if (watchTimeout.Elapsed > TimeSpan.FromSeconds(40))
                            {
                                throw new Exception("Timed Out Waiting For Motion To Complete");
                            }

                            if (!Servo.IsAllTargetReached())
                            {
                                State.StateSequence.NextMS(10);
                                State.StateSequence.Retry();
                            }
                            else
                            {
                                State.StateSequence.NextMS(10);
                            }
                        }
                        break;

                    case 7:
                        {

                            // When ActiveAfterCenter is false, ReadyAfterCenter is forced true, so
                            // the third block moves to Ready with ActiveAfterReady false. When
                            // ActiveAfterCenter is true, the second block moves to Ready with
                            // ActiveAfterReady true, which LogicREADY turns into Active. If
                            // ReadyAfterCenter was already true, the third block also runs and
                            // clears ActiveAfterReady again.
                            if (!State.Parameters.ActiveAfterCenter)
                            {
                                State.Parameters.ReadyAfterCenter = true;
                            }
                            if (State.Parameters.ActiveAfterCenter)
                            {
                                Log.Add(tag + ": Auto Ready after Center");
                                State.Parameters.ActiveAfterCenter = false;
                                State.Parameters.ActiveAfterReady = true;
                                State.SetState(StateType.Ready);
                            }
                            if (State.Parameters.ReadyAfterCenter)
                            {
                                Log.Add(tag + ": Auto Ready after Center");
                                State.Parameters.ReadyAfterCenter = false;
                                State.Parameters.ActiveAfterReady = false;
                                State.SetState(StateType.Ready);
                            }
                            Log.Add(tag + ": Complete");
                            State.StateSequence.Complete();
                        }
                        break;
                }

                if (!State.StateSequence.IsComplete && Cueing.IsRunning)
                {
                    LogicCOMMANDMOTION();
                }
            }
            catch (Exception e)
            {
                Log.Add(tag + ": " + e.Message, LogType.Error, false);
                State.SetState(StateType.NotActive);
            }
        }
        /// <summary>
        /// Ready sequence: a 10 ms step, then a decision made once. ActiveAfterReady, set by
        /// CENTER, takes priority and moves to Active. Otherwise DisableAfterReady moves to
        /// NotActive, and with neither flag the platform stays in Ready. Each flag is cleared when
        /// it is acted on.
        /// </summary>
        public void LogicREADY()
        {
            string tag = "READY";
            State.StateSequence.Increment(tag);
            try
            {
                switch (State.StateSequence.Step)
                {
                    case 1:
                        {
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 2:
                        {
                            if (State.Parameters.ActiveAfterReady)
                            {
                                State.Parameters.ActiveAfterReady = false;
                                Log.Add(tag + ": Auto Active after Ready");
                                Log.Add(tag + ": Complete");

                                State.StateSequence.Complete();
                                State.SetState(StateType.Active);
                            }
                            else
                            if (State.Parameters.DisableAfterReady)
                            {
                                State.Parameters.DisableAfterReady = false;
                                Log.Add(tag + ": Auto Disable after Ready");
                                Log.Add(tag + ": Complete");

                                State.StateSequence.Complete();
                                State.SetState(StateType.NotActive);
                            }
                            else
                            {
                                Log.Add(tag + ": Complete");
                                State.StateSequence.Complete();
                            }
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Add(tag + ": " + e.Message, LogType.Error, false);
                State.SetState(StateType.NotActive);
            }
        }
        /// <summary>
        /// Not-active sequence: pauses cueing, waits, clears the park flags, halts and stops
        /// cueing, then completes. It writes no new targets.
        /// </summary>
        public void LogicNOTACTIVE()
        {
            string tag = "NOTACTIVE";
            State.StateSequence.Increment(tag);
            try
            {
                switch (State.StateSequence.Step)
                {
                    // Unlike PARK and CENTER, this sequence never clears the blocks flag. The flag
                    // SETTLE sets while switching to NotActive therefore survives this sequence.
                    case 1:
                        {
                            //Pause Cueing:
                            if (Cueing.IsRunning && !Cueing.IsPaused)
                            {
                                if (!Cueing.RequestPause)
                                {
                                    Log.Add(tag + ": Pause Cueing");
                                    this.PauseCueing();
                                    State.StateSequence.Retry();
                                    State.StateSequence.NextMS(10);
                                }
                                else
                                {
                                    State.StateSequence.Retry();
                                    State.StateSequence.NextMS(10);
                                }
                            }
                            else
                            {
                                Log.Add(tag + ": Halt Servos");
                                Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                                State.StateSequence.NextMS(10);
                            }
                        }
                        break;

                    case 2:
                        {
                            //Wait For Speed:
                            if (!Servo.IsAllTargetReached())
                            {
                                State.StateSequence.Retry();
                                State.StateSequence.NextMS(10);
                            }
                            // ParkIncomplete and LockedWhileParking are both cleared here, so
                            // entering NotActive after an aborted park also drops the
                            // incomplete-park mark.
                            State.Parameters.ParkIncomplete = false;
                            State.Parameters.LockedWhileParking = false;
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 3:
                        {
                            //Stop The Platform:
                            Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                            Log.Add(tag + ": Abort Motion");
                            StopCueing();
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 4:
                        {

                            Log.Add(tag + ": Complete");
                            State.StateSequence.Complete();
                        }
                        break;
                }

                if (!State.StateSequence.IsComplete && Cueing.IsRunning)
                {
                    LogicCOMMANDMOTION();
                }
            }
            catch (Exception e)
            {
                // Error is recorded on the sequence before logging. TargetSite names the method
                // that threw and is read with ?. because it can be null.
                State.StateSequence.Error();
                Log.Add(tag + ": " + e.Message, LogType.Error, false);
                Log.Add(tag + ":  Target: " + e.TargetSite?.ToString(), LogType.Error, false);
                State.SetState(StateType.NotActive);
            }
        }
        /// <summary>
        /// Active sequence: halts, loads the active velocity and acceleration from the profile,
        /// then starts or resumes cueing and switches every servo to VirtualMaster input. Once the
        /// sequence is complete, each call runs LogicCOMMANDMOTION. The other states do the reverse
        /// and call it only while still stepping.
        /// </summary>
        public void LogicACTIVE()
        {
            string tag = "ACTIVE";
            State.StateSequence.Increment(tag);
            try
            {
                switch (State.StateSequence.Step)
                {
                    case 1:
                        {
                            //Stop The Platform:
                            Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                            Log.Add(tag + ": Abort Motion");
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 2:
                        {
                            //Update Parameters:
                            Log.Add(tag + ": Update Servo Parameters");

                            //Linear Profile Settings:
                            double motionFactor = 1.5;
                            // Velocity is multiplied by 1.5 and acceleration is passed unchanged.
                            // For example, a profile velocity of 10 is sent as 15.
                            Servo.SetAllLinearPosProfileActiveConfiguration(
                                (Profile.GetValue(ProfileCommon.Profile_01.MotionActiveVelocity) * motionFactor),
                                (Profile.GetValue(ProfileCommon.Profile_01.MotionActiveAcceleration)));

                            //Rotation Profile Settings:
                            Servo.SetAllRotationPosProfileActiveConfiguration(
                                (Profile.GetValue(ProfileCommon.Profile_01.RotationActiveVelocity) * motionFactor),
                                (Profile.GetValue(ProfileCommon.Profile_01.RotationActiveAcceleration)));

                            Servo.SetAllPosProfileActive();
                            Bellarex.WritePosProfile(BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 3:
                        {
                            // An empty 10 ms step between writing the active profile and starting
                            // motion.
                            State.StateSequence.NextMS(10);

                        }
                        break;

                    // A cueing run paused by an earlier state is resumed. Any other case,
                    // including a run that is going but not paused, calls StartCueing.
                    case 4:
                        {
                            //Begin Cueing:
                            if (Cueing.IsRunning && Cueing.IsPaused)
                            {
                                ResumeCueing();
                                Log.Add(tag + ": Resume Cueing");
                            }
                            else
                            {
                                StartCueing();
                                Log.Add(tag + ": Start Cueing");
                            }

                            //Begin Move Instantly:
                            Log.Add(tag + ": Begin Motion");
                            // WriteAbsoluteInstant replaces the target, absolute and begin order
                            // used by position moves. No position targets are written in this
                            // state.
                            Bellarex.WriteAbsoluteInstant(BellarexDeviceMask.All);
                            Servo.SetAllInputMode(BellarexInputMode.VirtualMaster);

                            // watchSync restarts at the moment motion begins and is separate from
                            // watchTimeout.
                            watchSync.Reset(); watchSync.Start();

                            Log.Add(tag + ": Complete");
                            State.StateSequence.Complete();
                        }
                        break;
                }

                //At end of target, command normal loop
                if (State.StateSequence.IsComplete)
                {
                    LogicCOMMANDMOTION();
                }
            }
            catch (Exception e)
            {
                Log.Add(tag + ": " + e.Message, LogType.Error, false);
                Log.Add(tag + ":  Target: " + e.TargetSite?.ToString(), LogType.Error, false);
                State.SetState(StateType.NotActive);
            }
        }
        /// <summary>
        /// Sync sequence: pauses cueing and brings the servos to rest. It then loads the profile
        /// from SetAllPosProfileSafe, replays the position targets the servo objects already hold,
        /// waits up to 25 seconds, and returns to Active. On virtual hardware it skips all motion
        /// and goes to Active directly.
        /// </summary>
        public void LogicSYNC()
        {
            string tag = "SYNC";
            State.StateSequence.Increment(tag);
            try
            {
                switch (State.StateSequence.Step)
                {
                    case 1:
                        {
                            //Pause Cueing:
                            if (Cueing.IsRunning && !Cueing.IsPaused)
                            {
                                if (!Cueing.RequestPause)
                                {
                                    Log.Add(tag + ": Pause Cueing");
                                    this.PauseCueing();
                                    State.StateSequence.Retry();
                                    State.StateSequence.NextMS(10);
                                }
                                else
                                {
                                    State.StateSequence.Retry();
                                    State.StateSequence.NextMS(10);
                                }
                            }
                            else if (Bellarex.Virtual)
                            {
                                // The virtual check is reached only once cueing is paused or not
                                // running, so the pause still comes first even on virtual
                                // hardware.
                                Log.Add(tag + ": Complete");
                                State.StateSequence.Complete();
                                State.SetState(StateType.Active);
                            }
                            else
                            {
                                Log.Add(tag + ": Halt Servos");
                                Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                                State.StateSequence.NextMS(10);
                            }
                        }
                        break;

                    case 2:
                        {
                            //Wait For Speed:
                            if (!Servo.IsAllZeroSpeed())
                            {
                                State.StateSequence.Retry();
                                State.StateSequence.NextMS(10);
                            }
                            State.StateSequence.NextMS(10);

                        }
                        break;

                    case 3:
                        {
                            //Stop The Platform:
                            Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                            Log.Add(tag + ": Abort Motion");
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 4:
                        {
                            //Update Parameters:
                            Log.Add(tag + ": Update Servo Parameters");

                            //Linear Profile Settings:
                            Servo.SetAllPosProfileSafe();
                            Bellarex.WritePosProfile(BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 5:
                        {

                            //Begin Move Instantly:
                            Log.Add(tag + ": Begin Resync Motion");
                            // This method sets no targets, so WritePosTarget sends whatever
                            // targets the servo objects currently hold. The first poll follows
                            // after 10 ms, not the 500 ms used by PARK and CENTER.
                            Bellarex.WritePosTarget(BellarexDeviceMask.All);
                            Bellarex.WriteAbsolute(BellarexDeviceMask.All);
                            Bellarex.WriteAbsoluteBegin(BellarexDeviceMask.All);
                            Servo.SetAllInputMode(BellarexInputMode.PosProfile);
                            watchTimeout.Restart();
                            State.StateSequence.NextMS(10);

                        }
                        break;

                    case 6:
                        {
                            if (watchTimeout.Elapsed > TimeSpan.FromSeconds(25))
                            {
                                throw new Exception("Timed Out Waiting For Motion To Complete");
                            }
                            if (!Servo.IsAllTargetReached())
                            {
                                State.StateSequence.Retry();
                                State.StateSequence.NextMS(10);
                            }
                            else
                            {
                                State.StateSequence.NextMS(10);
                            }
                        }
                        break;

                    case 7:
                        {
                            Log.Add(tag + ": Complete");
                            State.StateSequence.Complete();
                            State.SetState(StateType.Active);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                State.StateSequence.Error();
                Log.Add(tag + ": " + e.Message, LogType.Error, false);
                Log.Add(tag + ":  Target: " + e.TargetSite?.ToString(), LogType.Error, false);
                State.SetState(StateType.NotActive);
            }
        }
        /// <summary>
        /// Single-step state: forces the ROTATION device's brake off if GetDevice returns that
        /// device, sets rotationBrake true either way, and completes. Only Step 1 has any effect.
        /// </summary>
        public void LogicFREEROTATE()
        {
            string tag = "FREEROTATE";
            State.StateSequence.Increment(tag);
            try
            {
                if (State.StateSequence.Step == 1)
                {
                    Log.Add(tag + ": Rotation Brake Forced Off");

                    Bellarex.GetDevice("ROTATION")?.WriteForceBrakeOff(true);
                    rotationBrake = true;
                    State.StateSequence.Complete();
                }
            }
            catch (Exception e)
            {
                Log.Add(tag + ": " + e.Message, LogType.Error, false);
                State.StateSequence.Complete();
                State.SetState(StateType.NotActive);
            }
        }
        /// <summary>
        /// Test sequence: halts, loads the profile from SetAllPosProfileSafe, and drives every
        /// servo to its forward test position and then its reverse one, each with a 40 second
        /// limit, before returning to NotActive. Unlike most states, its failure path also calls
        /// ResetAutoStates and passes true to SetState.
        /// </summary>
        public void LogicTEST()
        {
            string tag = "TEST";
            State.StateSequence.Increment(tag);
            try
            {
                switch (State.StateSequence.Step)
                {
                    case 1:
                        {
                            //Stop The Platform:
                            Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 2:
                        {
                            //Update Parameters:
                            Log.Add(tag + ": Update Servo Parameters");

                            //Linear Profile Settings:
                            Servo.SetAllPosProfileSafe();
                            Bellarex.WritePosProfile(BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 3:
                        {

                            Log.Add(tag + ": Testing Forward Direction...");
                            // SetAllPosTest(true) and SetAllPosTest(false) choose the forward and
                            // reverse targets. Each direction reuses the shared write order and
                            // restarts watchTimeout.
                            Servo.SetAllPosTest(true);

                            //Begin Move
                            Bellarex.WritePosTarget(BellarexDeviceMask.All);
                            Bellarex.WriteAbsolute(BellarexDeviceMask.All);
                            Bellarex.WriteAbsoluteBegin(BellarexDeviceMask.All);
                            Servo.SetAllInputMode(BellarexInputMode.PosProfile);
                            watchTimeout.Restart();
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 4:
                        {
                            if (watchTimeout.Elapsed > TimeSpan.FromSeconds(40))
                            {
                                throw new Exception("Timed Out Waiting For Motion To Complete");
                            }
                            if (!Servo.IsAllTargetReached())
                            {
                                State.StateSequence.NextMS(10);
                                State.StateSequence.Retry();
                            }
                            else
                            {
                                State.StateSequence.NextMS(10);
                            }
                        }
                        break;

                    case 5:
                        {
                            Log.Add(tag + ": Testing Reverse Direction...");
                            Servo.SetAllPosTest(false);

                            //Begin Move
                            Bellarex.WritePosTarget(BellarexDeviceMask.All);
                            Bellarex.WriteAbsolute(BellarexDeviceMask.All);
                            Bellarex.WriteAbsoluteBegin(BellarexDeviceMask.All);
                            Servo.SetAllInputMode(BellarexInputMode.PosProfile);
                            watchTimeout.Restart();
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 6:
                        {
                            if (watchTimeout.Elapsed > TimeSpan.FromSeconds(40))
                            {
                                throw new Exception("Timed Out Waiting For Motion To Complete");
                            }

                            if (!Servo.IsAllTargetReached())
                            {
                                State.StateSequence.NextMS(10);
                                State.StateSequence.Retry();
                            }
                            else
                            {
                                State.StateSequence.NextMS(10);
                            }
                        }
                        break;

                    case 7:
                        {
                            Log.Add(tag + ": Test Complete");
                            State.SetState(StateType.NotActive);
                            State.StateSequence.Complete();

                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Add(tag + ": " + e.Message, LogType.Error, false);
                State.StateSequence.Complete();
                State.ResetAutoStates();
                State.SetState(StateType.NotActive, true);
            }
        }
        /// <summary>
        /// Settle sequence, run in two passes. On the first pass, with the blocks flag clear, the
        /// linear servos move to the ship position and the operator is asked to insert shipping
        /// blocks. The state then drops to NotActive with the flag set. The second pass, started
        /// from the dialog's Continue or by a manual restart, skips that move. It homes the linear
        /// servos against current limits, disables all servos, releases the brakes for one second,
        /// re-engages them, and sets the ship and calibrate flags.
        /// </summary>
        public void LogicSETTLE()
        {
            string tag = "SETTLE";
            State.StateSequence.Increment(tag);
            try
            {
                switch (State.StateSequence.Step)
                {
                    case 1:
                        {
                            // A machine with fewer than three servos is refused before any motion
                            // is written.
                            if (Servo.Count < 3)
                            {
                                throw new Exception("Invalid for this machine type");
                            }

                            //Stop The Platform:
                            Log.Add(tag + ": Abort Motion");
                            Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 2:
                        {
                            //Update Parameters:
                            Log.Add(tag + ": Update Servo Parameters");

                            //Linear Profile Settings:
                            Servo.SetAllPosProfileSafe();
                            Bellarex.WritePosProfile(BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    // The blocks flag is set only by step 4 of an earlier pass, not read from
                    // hardware. When it is already set, the messages from that pass are dismissed
                    // and the move is skipped.
                    case 3:
                        {
                            //Raise Strut To Engage Blocks:
                            if (!Bellarex.GetBlocks(Configuration.MasterServoID))
                            {
                                Log.Add(tag + ": Begin Motion For Block Insertion...", LogType.Warning, false);
                                Servo.SetAllLinearPosShip();

                                //Begin Move:
                                Bellarex.WritePosTarget(BellarexDeviceMask.Linear);
                                // Only the Linear mask is written, so the rotation device gets no
                                // ship-position move.
                                Bellarex.WriteAbsolute(BellarexDeviceMask.Linear);
                                Bellarex.WriteAbsoluteBegin(BellarexDeviceMask.Linear);
                                Servo.SetAllInputMode(BellarexInputMode.PosProfile);
                                watchTimeout.Restart();
                                State.StateSequence.NextMS(500);
                            }
                            else
                            {
                                RemoteServerManager.DismissMessage();
                                BetterDialog.DismissMessage();
                                State.StateSequence.NextMS(10);
                            }

                        }
                        break;

                    case 4:
                        {

                            if (!Bellarex.GetBlocks(Configuration.MasterServoID))
                            {
                                if (watchTimeout.Elapsed > TimeSpan.FromSeconds(25))
                                {
                                    throw new Exception("Timed Out Waiting For Motion To Complete");
                                }

                                if (!Servo.IsAllTargetReached())
                                {
                                    State.StateSequence.NextMS(10);
                                    State.StateSequence.Retry();
                                }
                                else
                                {
                                    // Once at the ship position, the operator is prompted both
                                    // locally and remotely. Continue re-enters Settle and Close
                                    // does nothing. The sequence completes here in NotActive, and
                                    // the blocks flag is set so the next pass takes the homing
                                    // branch.
                                    Log.Add(tag + ": Insert Shipping Blocks Then Restart Settle Procedure", LogType.Warning, false);
                                    RemoteServerManager.ShowMessage("Insert Shipping Blocks Then Restart Settle Procedure");

                                    BetterDialog.Show(_mainwindowhandle, "Warning",
                                            "Insert Shipping Blocks",
                                            "Insert Shipping Blocks into left and right strut and under nose to continue safely. Then press continue or restart Settle procedure.",
                                            "Continue", "Close", () => { State.SetState(StateType.Settle); }, () => { },
                                            ResourceCommon.StatusAnnotations_Warning_16xLG_color);
                                    State.SetState(StateType.NotActive);
                                    Bellarex.SetBlocks(Configuration.MasterServoID, true);

                                    State.StateSequence.Complete();
                                }
                            }
                            else
                            {
                                Log.Add(tag + ": Blocks Inserted, Continuing...", LogType.Warning, false);
                                State.StateSequence.NextMS(10);
                            }
                        }
                        break;

                    case 5:
                        {
                            //Stop The Platform:
                            Log.Add(tag + ": Abort Motion");
                            Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 6:
                        {
                            //Switch To Homing Mode:
                            Log.Add(tag + ": Update Servo Parameters");
                            // REAR homes at half profile ratio and half current, toward the
                            // positive current limit. The other linear servos home toward the
                            // negative limit, and offset mode 1 is written to all devices.
                            Servo.SetAllLinearHomeProfile();
                            Servo.Get("REAR")?.SetHomeProfileRatio(0.5);
                            Servo.Get("REAR")?.SetHomeProfileCurrentRatio(0.5);
                            Bellarex.WriteHomingOffsetMode(1, BellarexDeviceMask.All);
                            Bellarex.WriteHomingMethod(BellarexHomingMethod.CurrentLimitNegative, BellarexDeviceMask.Linear);
                            Bellarex.GetDevice("REAR").WriteHomingMethod(BellarexHomingMethod.CurrentLimitPositive); //Specific To Rear
                            Bellarex.WriteHomeProfile(BellarexDeviceMask.Linear);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 7:
                        {
                            //Begin Settle White Down Position:
                            Log.Add(tag + ": Begin Settle Left/Right Down Motion");
                            Bellarex.WriteHoming(BellarexDeviceMask.Linear);
                            Bellarex.WriteHomingBegin(BellarexDeviceMask.Linear);
                            Servo.SetAllInputMode(BellarexInputMode.Homing);
                            watchTimeout.Restart();
                            State.StateSequence.NextMS(500);
                        }
                        break;

                    case 8:
                        {
                            if (watchTimeout.Elapsed > TimeSpan.FromSeconds(25))
                            {
                                throw new Exception("Timed Out Waiting For Motion To Complete");
                            }

                            // Advances as soon as all linear references are found or all linear
                            // home positions are reached. It repeats only while both are still
                            // false.
                            if (!Servo.IsAllLinearReferenceFound() && !Servo.IsAllLinearHomeReached())
                            {
                                State.StateSequence.NextMS(10);
                                State.StateSequence.Retry();
                            }
                            else
                            {
                                State.StateSequence.NextMS(10);
                            }
                        }
                        break;

                    case 9:
                        {
                            //Stop The Platform and Prepare for Brakes:
                            Log.Add(tag + ": Disable Servos");
                            // Halt, input disable, Disabled mode and WriteDisable are issued
                            // together, so the servos are disabled before step 10 forces the
                            // brakes off.
                            Bellarex.WriteHaltMask(BellarexDeviceMask.All);
                            Servo.SetAllInputEnabled(false);
                            Servo.SetAllInputMode(BellarexInputMode.Disabled);
                            Bellarex.WriteDisable(BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 10:
                        {
                            Log.Add(tag + ": Begin Settle Brake Release");
                            Bellarex.WriteForceBrakeOff(true, BellarexDeviceMask.All);
                            // The brakes stay forced off for 1000 ms before step 11 re-engages
                            // them.
                            State.StateSequence.NextMS(1000);
                        }
                        break;

                    case 11:
                        {
                            Log.Add(tag + ": Begin Settle Brake Contract");
                            Bellarex.WriteForceBrakeOff(false, BellarexDeviceMask.All);
                            State.StateSequence.NextMS(10);
                        }
                        break;

                    case 12:
                        {
                            Log.Add(tag + ": Settle Complete");
                            // Ship and calibrate are both set on the master servo ID. The catch
                            // also sets calibrate, so a failed settle still leaves that flag set.
                            Bellarex.SetShip(Configuration.MasterServoID, true);
                            Bellarex.SetCalibrate(Configuration.MasterServoID, true);
                            State.SetState(StateType.NotActive);
                            State.StateSequence.Complete();
                        }
                        break;
                }

            }
            catch (Exception e)
            {
                Log.Add(tag + ": " + e.Message, LogType.Error, false);
                Bellarex.SetCalibrate(Configuration.MasterServoID, true);
                State.StateSequence.Complete();
                // ResetAutoStates and the forced NotActive follow the same failure path as TEST.
                State.ResetAutoStates();
                State.SetState(StateType.NotActive, true);
            }
        }
    }
}
