/*
 * Synthesizes motion-platform telemetry with no game attached: each Poll writes pitch, roll, heave
 * (as PositionZ) and yaw into one shared TelemetryInfo while Options.IsPlaying is set. Wave mode
 * drives each enabled axis from a sine generator timed by one stopwatch, or turns yaw
 * continuously. Sequence mode exercises one axis at a time through trapezoidal trajectories and
 * moves on only when every trajectory has slowed to the velocity threshold. Poll watches for a
 * mode change between calls and then clears the info and all four trajectories before the new mode
 * writes. Info and NewInfo hand out the same object, so callers see updates in place.
 */
using System;
using PlatformCommon;
using System.Diagnostics;

namespace ATTRACT
{
    class Telemetry
    {
        public Options Options;

        private Boolean isInitialized;
        public bool IsInitialized { get { return isInitialized; } }

        private TelemetryInfo info;
        public TelemetryInfo Info { get { return info; } }
        public TelemetryInfo NewInfo { get { return info; } }

        /// <summary>
        /// Index of the current sequence step, 0 to 15, with four steps per axis in the order
        /// pitch, roll, heave, yaw; UpdateSequence wraps any other value back to 0.
        /// </summary>
        private int sequenceStep;
        /// <summary>
        /// Stopwatch milliseconds at the previous wave update, used to get the time step for
        /// continuous yaw.
        /// </summary>
        private double lastTime;
        /// <summary>
        /// Accumulated continuous-yaw angle, wrapped by 2π before it is shifted for output.
        /// </summary>
        private double lastYaw;
        /// <summary>
        /// Largest absolute trajectory velocity at which the sequence counts the motion as settled.
        /// </summary>
        private double velocityThresh;
        /// <summary>
        /// Mode seen on the previous Poll, compared on each poll to detect a switch.
        /// </summary>
        private Options.ModeATTRACT mLastMode;

        // For step sequence
        private PlatformCommon.Filter.TrapezoidalTrajectory pitchTraj = new PlatformCommon.Filter.TrapezoidalTrajectory();
        private PlatformCommon.Filter.TrapezoidalTrajectory rollTraj = new PlatformCommon.Filter.TrapezoidalTrajectory();
        private PlatformCommon.Filter.TrapezoidalTrajectory heaveTraj = new PlatformCommon.Filter.TrapezoidalTrajectory();
        private PlatformCommon.Filter.TrapezoidalTrajectory yawTraj = new PlatformCommon.Filter.TrapezoidalTrajectory();

        // For wave
        private SmoothSignalGenerator pitchSignal = new SmoothSignalGenerator();
        private SmoothSignalGenerator rollSignal = new SmoothSignalGenerator();
        private SmoothSignalGenerator yawSignal = new SmoothSignalGenerator();
        private SmoothSignalGenerator vertPosSignal = new SmoothSignalGenerator();

        /// <summary>
        /// Started at construction and never reset, so wave timing, continuous-yaw time steps and
        /// PacketTime all share one time base.
        /// </summary>
        private Stopwatch watch = Stopwatch.StartNew();

        public Telemetry(String key)
        {
            isInitialized = false;
            // This is the only TelemetryInfo the object writes, and it is reused on every poll.
            info = new TelemetryInfo(key);

            this.Options = new Options();

            // Configure trajectories
            pitchTraj.SetSampleRate(1, true);
            pitchTraj.Configure(0.1, 1, 1, true, true, true);

            rollTraj.SetSampleRate(1, true);
            rollTraj.Configure(0.1, 1, 1, true, true, true);

            heaveTraj.SetSampleRate(1, true);
            heaveTraj.Configure(0.1, 1, 1, true, true, true);

            yawTraj.SetSampleRate(1, true);
            // The four trajectories share the same settings except that yaw's first Configure
            // argument is 0.25 instead of 0.1.
            yawTraj.Configure(0.25, 1, 1, true, true, true);
        }

        /// <summary>
        /// StartUp only raises the initialized flag, and Poll does not check it.
        /// </summary>
        public void StartUp()
        {
            try
            {
                isInitialized = true;
            }
            catch (Exception)
            {
                isInitialized = false;
            }
        }

        /// <summary>
        /// Advances only when all four trajectories, not just the one being driven, report an
        /// absolute velocity at or below velocityThresh, so each move finishes before the next
        /// target is set.
        /// </summary>
        private void StepSequence()
        {
            if (Math.Abs(pitchTraj.GetVelocity()) <= velocityThresh &&
                Math.Abs(rollTraj.GetVelocity()) <= velocityThresh &&
                Math.Abs(heaveTraj.GetVelocity()) <= velocityThresh &&
                Math.Abs(yawTraj.GetVelocity()) <= velocityThresh)
            {
                sequenceStep++;
            }
        }

        private void UpdateSequence()
        {
            // Each axis gets four steps: out to a positive target, back to 0, out to the negative
            // target, back to 0. For example, PitchMagnitude 500 gives pitch targets 0.5, 0, -0.5
            // and 0 in steps 0 to 3. Heave scales by 0.0005 and yaw by 0.0001 instead of 0.001.
            switch (sequenceStep)
            {
                case 0:
                    info.Pitch = pitchTraj.Update(0.001 * Options.Members.PitchMagnitude);
                    break;
                case 1:
                    info.Pitch = pitchTraj.Update(0);
                    break;
                case 2:
                    info.Pitch = pitchTraj.Update(0.001 * -Options.Members.PitchMagnitude);
                    break;
                case 3:
                    info.Pitch = pitchTraj.Update(0);
                    break;

                case 4:
                    info.Roll = rollTraj.Update(0.001 * Options.Members.RollMagnitude);
                    break;
                case 5:
                    info.Roll = rollTraj.Update(0);
                    break;
                case 6:
                    info.Roll = rollTraj.Update(0.001 * -Options.Members.RollMagnitude);
                    break;
                case 7:
                    info.Roll = rollTraj.Update(0);
                    break;

                case 8:
                    info.PositionZ = heaveTraj.Update(0.0005 * Options.Members.HeaveMagnitude);
                    break;
                case 9:
                    info.PositionZ = heaveTraj.Update(0);
                    break;
                case 10:
                    info.PositionZ = heaveTraj.Update(0.0005 * -Options.Members.HeaveMagnitude);
                    break;
                case 11:
                    info.PositionZ = heaveTraj.Update(0);
                    break;

                case 12:
                    info.Yaw = yawTraj.Update(0.0001 * Options.Members.YawMagnitude);
                    break;
                case 13:
                    info.Yaw = yawTraj.Update(0);
                    break;
                case 14:
                    info.Yaw = yawTraj.Update(0.0001 * -Options.Members.YawMagnitude);
                    break;
                case 15:
                    info.Yaw = yawTraj.Update(0);
                    break;
                // After step 15 the counter returns to 0 and this poll returns early, writing
                // nothing and skipping StepSequence, so the cycle restarts with pitch on the next
                // poll.
                default:
                    sequenceStep = 0;
                    return;
            }

            StepSequence();
        }

        private void UpdateWave()
        {
            // The frequency setting is subtracted from longestPeriod, scaled over the range
            // between the two periods, then shifted by shortestPeriod, so the period passed on
            // below (in milliseconds) lies between them and shortens as the setting rises.
            const double longestPeriod = 40000.0;
            const double shortestPeriod = 10000.0;
            var pitchPeriod = Filter.NonLinearScale(longestPeriod - Options.Members.PitchFrequency,
                                          (longestPeriod - shortestPeriod), -47, 0, 0) + shortestPeriod;
            var rollPeriod = Filter.NonLinearScale(longestPeriod - Options.Members.RollFrequency,
                                          (longestPeriod - shortestPeriod), -47, 0, 0) + shortestPeriod;
            var heavePeriod = Filter.NonLinearScale(longestPeriod - Options.Members.HeaveFrequency,
                                          (longestPeriod - shortestPeriod), -47, 0, 0) + shortestPeriod;
            var yawPeriod = Filter.NonLinearScale(longestPeriod - Options.Members.YawFrequency,
                                          (longestPeriod - shortestPeriod), -47, 0, 0) + shortestPeriod;

            // The generator's frequency argument is the reciprocal of the period converted from
            // milliseconds to seconds, so a 20000 ms period gives 1/20 = 0.05. Time is passed as
            // stopwatch milliseconds. A disabled axis is held at 0 rather than left at its last
            // value.
            if (Options.Members.Pitch)
                info.Pitch = pitchSignal.Generate(
                    SignalGenerator.EffectType.Sine, 1.0 / (pitchPeriod * 0.001),
                    Options.Members.PitchPhase * 0.00314, watch.ElapsedMilliseconds)
                    * (Options.Members.PitchMagnitude * 0.001);
            else
                info.Pitch = 0;

            if (Options.Members.Roll)
                info.Roll = rollSignal.Generate(
                    SignalGenerator.EffectType.Sine, 1.0 / (rollPeriod * 0.001),
                    Options.Members.RollPhase * 0.00314, watch.ElapsedMilliseconds)
                    * (Options.Members.RollMagnitude * 0.001);
            else
                info.Roll = 0;

            if (Options.Members.Heave)
                info.PositionZ = vertPosSignal.Generate(
                    SignalGenerator.EffectType.Sine, 1.0 / (heavePeriod * 0.001),
                    Options.Members.HeavePhase * 0.00314, watch.ElapsedMilliseconds)
                    * (Options.Members.HeaveMagnitude * 0.0005);
            else
                info.PositionZ = 0;

            // Milliseconds since the last call; the continuous yaw below turns by it.
            var delta = watch.ElapsedMilliseconds - lastTime;
            // lastTime is refreshed on every wave update whatever the yaw settings, so switching
            // continuous yaw on uses only the gap since the previous wave update.
            lastTime = watch.ElapsedMilliseconds;

            if (Options.Members.Yaw)
            {
                if (Options.Members.Continuous)
                {
                    // Continuous yaw turns by an amount per elapsed millisecond, so its speed does
                    // not follow the poll rate; wrapping at 2π and subtracting π keeps the output
                    // within -π to π.
                    lastYaw = (lastYaw + Options.Members.YawFrequency * 0.000000025 * delta) % (2 * Math.PI);
                    info.Yaw = lastYaw - Math.PI;
                }
                else
                    info.Yaw = yawSignal.Generate(
                        SignalGenerator.EffectType.Sine, 1.0 / (yawPeriod * 0.001),
                        Options.Members.YawPhase * 0.00314, watch.ElapsedMilliseconds)
                        * (Options.Members.YawMagnitude * 0.0031);
            }
            else
                info.Yaw = 0;
        }

        /// <summary>
        /// Poll is the per-tick entry point. With no options it reports off track, and while
        /// IsPlaying is false it only clears IsOnTrack, leaving the last axis values in info.
        /// </summary>
        public void Poll()
        {
            if (Options == null)
            {
                info.IsOnTrack = false;
                return;
            }

            try
            {
                if (Options.IsPlaying)
                {
                    try
                    {
                        // IsOnTrack is set before the update, so it stays true even when the inner
                        // catch swallows a failure from the mode update; only the outer catch
                        // clears it.
                        info.IsOnTrack = true;

                        // Comparing against the previous poll's mode means a switch clears info
                        // and rewinds all trajectories once, before the new mode writes its first
                        // values. mLastMode is updated afterwards, so the reset does not repeat.
                        if (mLastMode != Options.Members.Mode)
                        {
                            info.Reset();

                            pitchTraj.Reset();
                            rollTraj.Reset();
                            heaveTraj.Reset();
                            yawTraj.Reset();
                        }

                        if (Options.Members.Mode == Options.ModeATTRACT.Wave)
                        {
                            UpdateWave();
                        }
                        else if (Options.Members.Mode == Options.ModeATTRACT.Sequence)
                        {
                            UpdateSequence();
                        }

                        mLastMode = Options.Members.Mode;

                        // PacketTime is stamped only after an update completes without an
                        // exception; otherwise it keeps its previous value for this poll.
                        info.PacketTime = (long)watch.Elapsed.TotalMilliseconds;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                    info.IsOnTrack = false;
            }
            catch (Exception)
            {
                // Reached for failures outside the inner block, such as reading Options.IsPlaying.
                info.IsOnTrack = false;
            }
        }

        public void ShutDown()
        {
        }
    }
}
