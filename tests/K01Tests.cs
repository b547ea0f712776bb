/*
 * Runs a started BraviLia through its actions. Each connecting test opens an ICSC.Server on a port
 * of its own and points BellarexManager at it. The tests cover connect and disconnect, the retry
 * limit on a refused connection, the E-stop lock, and profile selection. They also cover the order
 * of spoken prompts, how the door-ajar loop ends, and the zip that savelogs writes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using PlatformCommon;
using Platforms.Base.K01;
using Xunit;
using static ForceControl.Tests.TestSetup;
using BraviLia = Platforms.Variant.BraviLia.Platform;

namespace ForceControl.Tests
{
    public class K01Tests
    {
        [Fact]
        public void ConnectsToTheStandInDrivesAndDisconnects()
        {
            using (var server = new ICSC.Server(4, 47611))
            {
                server.Start();
                var platform = Start<BraviLia>("K01TestConnect");
                var network = (NetworkManager)platform.GetObject("Network");
                var state = (StateManager)platform.GetObject("State");
                ((BellarexManager)platform.GetObject("Bellarex")).Port = 47611;
                // The port is set after Start but before connect, so the connection goes to the
                // server started above.
                var actions = (ActionManager)platform.GetObject("Action");

                actions.ExecuteAction("connect", "");
                ConnectResult? result = null;
                // The handler is attached only after connect is issued, so ConnectComplete must
                // fire during a later poll, which PollUntil drives.
                network.ConnectComplete += r => result = r;
                Assert.True(PollUntil(platform, () => result != null, 10000));
                Assert.Equal(ConnectResult.SUCCESS, result);
                Assert.True(platform.IsConnected);
                // A fresh connection settles in Disable, not in an enabled state.
                Assert.Equal(StateType.Disable, state.CurrentState);

                actions.ExecuteAction("disconnect", "");
                Assert.True(PollUntil(platform, () => state.CurrentState == StateType.CLOSED, 10000));
                Assert.False(platform.IsConnected);
            }
        }

        [Fact]
        public void RefusedConnectionEndsInFailedAfterTheLastRetry()
        {
            var platform = Start<BraviLia>("K01TestRefused");
            var network = (NetworkManager)platform.GetObject("Network");
            var log = (LogManager)platform.GetObject("Log");
            ((BellarexManager)platform.GetObject("Bellarex")).Port = 47612;
            // No server is started on 47612, so the attempt is refused. Starting RetryCount at
            // MaxRetryCount makes that first refusal the last retry, so FAILED comes without more
            // rounds.
            network.RetryCount = network.MaxRetryCount;

            ((ActionManager)platform.GetObject("Action")).ExecuteAction("connect", "");
            ConnectResult? result = null;
            network.ConnectComplete += r => result = r;
            Assert.True(PollUntil(platform, () => result != null, 10000));
            Assert.Equal(ConnectResult.FAILED, result);
            Assert.False(platform.IsConnected);
            Assert.Contains(log.Items, i => i.Message.StartsWith("CONNECT: Connection Failed after Maximum Retry"));
            // The disconnect that follows the failure must also finish.
            Assert.True(PollUntil(platform, () => !network.IsDisconnecting, 5000));
        }

        [Fact]
        public void SoftwareEStopRefusesMotionUntilFaultsAreCleared()
        {
            using (var server = new ICSC.Server(4, 47613))
            {
                server.Start();
                var platform = Start<BraviLia>("K01TestEStop");
                ((BellarexManager)platform.GetObject("Bellarex")).Port = 47613;
                var network = (NetworkManager)platform.GetObject("Network");
                var state = (StateManager)platform.GetObject("State");
                var actions = (ActionManager)platform.GetObject("Action");
                actions.ExecuteAction("connect", "");
                // Waits for the start-up sequence as well as the link, so the estop meets a fully
                // initialised platform.
                Assert.True(PollUntil(platform, () => platform.IsConnected && state.MainSequence.IsComplete, 10000));

                actions.ExecuteAction("estop", "");
                Assert.True(PollUntil(platform, () => state.IsLocked, 2000));
                actions.ExecuteAction("motionon", "");
                // While locked, motionon is refused and the state stays Disable.
                Assert.Equal(StateType.Disable, state.CurrentState);

                actions.ExecuteAction("clearfault", "");
                Assert.True(PollUntil(platform, () => !state.IsLocked, 2000));
                // Once clearfault unlocks, the same action reaches an enabled state at once,
                // without polling.
                actions.ExecuteAction("motionon", "");
                Assert.True(StateManager.IsEnabledState(state.CurrentState));
                actions.ExecuteAction("disconnect", "");
                Assert.True(PollUntil(platform, () => state.CurrentState == StateType.CLOSED, 10000));
            }
        }

        [Fact]
        public void SelectProfileTakesNameAndKeyOrKeyAndIgnoresTheRest()
        {
            var platform = Start<BraviLia>("K01TestProfile");
            var actions = (ActionManager)platform.GetObject("Action");
            var profile = (ProfileManager)platform.GetObject("Profile");

            // A leading name that matches this platform is accepted, with the profile key after
            // it.
            actions.ExecuteAction("selectprofile", "K01TestProfile,Default - High");
            Assert.Equal("Default - High", profile.SelectedProfileKey);
            actions.ExecuteAction("selectprofile", "Default - Low");
            Assert.Equal("Default - Low", profile.SelectedProfileKey);
            // An empty argument, another platform's name and an unknown key each leave Default -
            // Low selected.
            actions.ExecuteAction("selectprofile", "");
            actions.ExecuteAction("selectprofile", "OtherPlatform,Default - High");
            actions.ExecuteAction("selectprofile", "No Such Profile");
            Assert.Equal("Default - Low", profile.SelectedProfileKey);
            // Values read through the manager are the selected profile's: 40 for
            // ALLCLIENT_MAXCLIENTACCEL.
            Assert.Equal(40.0, profile.GetValue(PlatformCommon.Profile.ProfileCommon.Profile_01.ALLCLIENT_MAXCLIENTACCEL));
        }

        [Fact]
        public void APromptAskedForWhileAnotherIsSpokenFollowsIt()
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // Speech is written to the console here, so capturing Console.Out shows which prompts
            // were spoken.
            Console.SetOut(output);
            try
            {
                AudioManager.PlaySpeak("Seatbelt Door.");
                // Asked for while Seatbelt Door is still being spoken, the E-stop prompt must
                // still come out, not be dropped.
                AudioManager.PlayEmergencyStop();
            }
            finally
            {
                // Restored in finally, so a throwing call does not leave the console redirected
                // for other tests.
                Console.SetOut(console);
            }
            Assert.Contains("SPEECH: Check Emergency Stop switch.", output.ToString());
        }

        [Fact]
        public void APromptOrTheWarningBeepEndsTheDoorAjarLoop()
        {
            // Its flag and watch say so, so PollAudio starts it again while the door stays open
            // and does not leave it sounding once the door is shut. The loop's state is set as
            // PlayDoorAjarLoop sets it: Mono, with no sound card here, plays a sound until it is
            // stopped, on a pool thread that can undo a Stop made before it has started (so the
            // beep is stopped a few times over).
            AudioManager.DoorAjarWatch.Restart();
            AudioManager.IsDoorAjarPlaying = true;
            AudioManager.PlaySeatBeltDoor();
            // A prompt ends the loop by stopping its watch.
            Assert.False(AudioManager.DoorAjarWatch.IsRunning);
            AudioManager.DoorAjarWatch.Restart();
            AudioManager.IsDoorAjarPlaying = true;
            AudioManager.PlayWarning();
            // The warning beep ends it by clearing its flag.
            Assert.False(AudioManager.IsDoorAjarPlaying);
            for (int i = 0; i < 5; i++)
            {
                Thread.Sleep(100);
                AudioManager.StopDoorAjarLoop();
            }
        }

        [Fact]
        public void SaveLogsWritesFaultServoAndStatusCsv()
        {
            var platform = Start<BraviLia>("K01TestLogs");
            // The folder is emptied first, so Single finds only this run's zip. SoftwareEStop is
            // then set so Fault.csv has a row to check.
            string folder = Utilities.GetLogFolderPath("K01TestLogs");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            ((FaultManager)platform.GetObject("Fault")).SetFault(Platforms.Base.K01.FaultsK01.SoftwareEStop, true);
            ((ActionManager)platform.GetObject("Action")).ExecuteAction("savelogs", "");

            string zipPath = Directory.GetFiles(folder, "Log_*.zip").Single();
            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            {
                // The zip holds exactly these three files, in any order, since the names are
                // sorted before comparing.
                Assert.Equal(new[] { "Fault.csv", "Servo.csv", "Status.csv" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
                using (var reader = new StreamReader(zip.GetEntry("Fault.csv").Open()))
                    Assert.Contains("SoftwareEStop,Set", reader.ReadToEnd());
                using (var reader = new StreamReader(zip.GetEntry("Status.csv").Open()))
                    Assert.Contains("INIT: Complete", reader.ReadToEnd());
            }
        }
    }
}
