/*
 * Runs a BraviLia platform against an ICSC.Server on a local port of its own per test.
 * StartCalibrated starts the platform, points its Bellarex manager at that port, then connects and
 * calibrates; Stop disconnects and waits for CLOSED. Between these, the tests drive the platform
 * through ActionManager commands and watch StateManager's states and sequences, the log, the
 * cueing output and the servo positions. Each change is awaited by PollUntil with a time limit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PlatformCommon;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    /// <summary>
    /// The K01 platform's motion: a BraviLia connected to the stand-in drives, calibrated, then
    /// moved by a game's telemetry through ModuleManager and its cueing.
    /// </summary>
    public class MotionTests
    {
        /// <summary>
        /// Set by StartCalibrated and used by the tests and by Stop.
        /// </summary>
        Platforms.Variant.BraviLia.Platform platform;
        StateManager state;
        ActionManager actions;

        /// <summary>Starts the platform with the drives of the server, connects and calibrates.</summary>
        void StartCalibrated(string name, int port)
        {
            platform = Start<Platforms.Variant.BraviLia.Platform>(name, settings =>
            {
                settings.SetValue(Platforms.Base.K01.SettingsK01.GeometryOutputEnabled, false, false);
                settings.SetValue(Platforms.Base.K01.SettingsK01.TimeoutRampMode, 0f, false);
            });
            ((BellarexManager)platform.GetObject("Bellarex")).Port = port;
            state = (StateManager)platform.GetObject("State");
            actions = (ActionManager)platform.GetObject("Action");

            actions.ExecuteAction("connect", "");
            // Each step waits for its sequence to complete as well as for the state, so the next
            // action never starts while the last is still running.
            Assert.True(PollUntil(platform, () => platform.IsConnected && state.MainSequence.IsComplete, 10000));
            actions.ExecuteAction("calibrate", "");
            Assert.True(PollUntil(platform, () => state.IsState(StateType.Disable) && state.MainSequence.IsComplete, 15000));
            Assert.True(((BellarexServoManager)platform.GetObject("Servo")).IsAllLinearReferenceFound());
        }

        void Stop()
        {
            actions.ExecuteAction("disconnect", "");
            // The result is ignored, so cleanup alone cannot fail a test.
            PollUntil(platform, () => state.CurrentState == StateType.CLOSED, 10000);
        }

        [Fact]
        public void MotionOnGoesThroughCenterAndReadyToActiveAndMotionOffParks()
        {
            // Each test uses its own port and platform name, so their servers never share a port.
            using (var server = new ICSC.Server(4, 47621))
            {
                server.Start();
                try
                {
                    StartCalibrated("MotionTestActive", 47621);
                    var visited = new System.Collections.Generic.List<StateType>();
                    // Subscribed after calibration, so only the states from motion on onwards are
                    // recorded.
                    state.StateChanged += e => visited.Add(e.CurrentState);

                    actions.ExecuteAction("motionon", "");
                    Assert.True(PollUntil(platform, () => state.IsState(StateType.Active) && state.StateSequence.IsComplete, 20000));
                    Assert.Equal(new[] { StateType.Center, StateType.Ready, StateType.Active }, visited.ToArray());
                    var cueing = (CueingManager)platform.GetObject("Cueing");
                    Assert.True(cueing.IsRunning);
                    // Motion on opens exactly one session item.
                    Assert.Single(((SessionManager)platform.GetObject("Session")).Items);

                    // Parked, the park timeout (0 minutes by default) disables the drives.
                    actions.ExecuteAction("motionoff", "");
                    Assert.True(PollUntil(platform, () => state.IsState(StateType.Disable) && state.MainSequence.IsComplete, 20000));
                    // The first three entries belong to motion on; motion off adds Park and then
                    // Disable.
                    Assert.Equal(new[] { StateType.Park, StateType.Disable }, visited.Skip(3).ToArray());
                    Assert.False(cueing.IsRunning);
                }
                finally
                {
                    Stop();
                }
            }
        }

        [Fact]
        public void CueingFollowsAPitchStepOfTheTelemetryToTheDrives()
        {
            using (var server = new ICSC.Server(4, 47622))
            {
                server.Start();
                try
                {
                    // The program's modules are found first (Start), without the poll thread that
                    // would select a running game by itself.
                    ModuleManager.Start(IntPtr.Zero);
                    ModuleManager.Stop();
                    // TestGame.Telemetry is static and is changed below while the platform runs.
                    TestGame.Telemetry = new TelemetryInfo("TESTGAME") { IsOnTrack = true };
                    ModuleManager.Select("TESTGAME");
                    StartCalibrated("MotionTestCueing", 47622);
                    actions.ExecuteAction("motionon", "");
                    Assert.True(PollUntil(platform, () => state.IsState(StateType.Active) && state.StateSequence.IsComplete, 20000));
                    var cueing = (CueingManager)platform.GetObject("Cueing");
                    var servo = (BellarexServoManager)platform.GetObject("Servo");
                    // A condition that is never true makes PollUntil run the platform for the full
                    // 500 ms, letting the cueing settle before the baseline is taken.
                    PollUntil(platform, () => false, 500);
                    Assert.InRange(cueing.Info.PitchDegrees, -0.01, 0.01);
                    long left = servo.Get("LEFT").Output.Position, rear = servo.Get("REAR").Output.Position;

                    // The nose goes up 0.1 rad: the pitch rises at its rate limit to a steady tilt,
                    // and the front and rear struts move apart.
                    var pitches = new System.Collections.Generic.List<double>();
                    // 0.1 rad is about 5.7°; the settled cueing pitch only has to lie between 1°
                    // and 15°.
                    TestGame.Telemetry.Pitch = 0.1;
                    // The extra action records the cueing pitch on every poll of the 3 s.
                    PollUntil(platform, () => false, 3000, () => pitches.Add(cueing.Info.PitchDegrees));
                    double settled = pitches.Last();
                    Assert.InRange(settled, 1.0, 15.0);
                    // Each reading must be at least the one before, within 1e-9, so the pitch
                    // never falls on its way up.
                    Assert.True(pitches.Zip(pitches.Skip(1), (a, b) => b >= a - 1e-9).All(up => up));
                    // Since the readings never fall, the one 200 polls back matching the last to
                    // three decimals means all of the last 200 do, so the pitch has settled.
                    Assert.Equal(settled, pitches[pitches.Count - 200], 3);
                    long leftMove = servo.Get("LEFT").Output.Position - left, rearMove = servo.Get("REAR").Output.Position - rear;
                    // Both moves must exceed 1000 counts with opposite signs; the message shows
                    // both moves if they do not.
                    Assert.True(Math.Abs(leftMove) > 1000 && Math.Abs(rearMove) > 1000 && Math.Sign(leftMove) != Math.Sign(rearMove), leftMove + " " + rearMove);
                    Assert.True(state.IsState(StateType.Active));
                }
                finally
                {
                    Stop();
                }
            }
        }

        [Fact]
        public void MotionTimeoutParksAndLeavesTheDrivesNotActive()
        {
            using (var server = new ICSC.Server(4, 47623))
            {
                server.Start();
                try
                {
                    StartCalibrated("MotionTestTimeout", 47623);
                    // Motion timeout also brings the platform to Active, and 0.03 is expected to
                    // end Active between 1 and 3 s after that.
                    actions.ExecuteAction("motiontimeout", "0.03");
                    Assert.True(PollUntil(platform, () => state.IsState(StateType.Active) && state.StateSequence.IsComplete, 20000));
                    var watch = Stopwatch.StartNew();
                    Assert.True(PollUntil(platform, () => !state.IsState(StateType.Active), 10000));
                    Assert.InRange(watch.Elapsed.TotalSeconds, 1.0, 3.0);
                    // After the timeout the platform passes through Park and settles in NotActive,
                    // not Disable.
                    Assert.True(PollUntil(platform, () => state.IsState(StateType.NotActive) && state.StateSequence.IsComplete, 20000));
                    Assert.Equal(StateType.Park, state.LastState);
                }
                finally
                {
                    Stop();
                }
            }
        }

        [Fact]
        public void ForceParkParksWithoutCalibratingAndALaterMotionOnCalibratesDrivesThatLostTheirReference()
        {
            using (var server = new ICSC.Server(4, 47624))
            {
                server.Start();
                try
                {
                    StartCalibrated("MotionTestForcePark", 47624);
                    var log = (LogManager)platform.GetObject("Log");
                    var servo = (BellarexServoManager)platform.GetObject("Servo");
                    actions.ExecuteAction("forcepark", "");
                    // Leaving Disable within 2 s shows force park has begun; it then returns to
                    // Disable.
                    Assert.True(PollUntil(platform, () => !state.IsState(StateType.Disable), 2000));
                    Assert.True(PollUntil(platform, () => state.IsState(StateType.Disable) && state.MainSequence.IsComplete, 20000));
                    // The absence of any log line about calibrating lower limits shows force park
                    // skipped calibration.
                    Assert.DoesNotContain(log.Items, i => i.Message.Contains("Calibrating Lower Limits"));

                    actions.ExecuteAction("rebootall", "");
                    // Rebooting all drives loses their references, so the motion on that follows
                    // must calibrate again, seen in the log within 5 s.
                    Assert.True(PollUntil(platform, () => !servo.IsAllLinearReferenceFound(), 5000));
                    actions.ExecuteAction("motionon", "");
                    Assert.True(PollUntil(platform, () => log.Items.Any(i => i.Message.Contains("Calibrating Lower Limits")), 5000));
                }
                finally
                {
                    Stop();
                }
            }
        }
    }
}
