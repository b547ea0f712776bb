/*
 * Builds a BraviLia or TurnBox platform through the shared test setup, creates its pages as the
 * main window does, and drives their controls by name to check that each page shows and changes
 * its managers' data. Page makes a fresh control on every call, Find picks one named descendant,
 * and Type sets a text box and then raises its Leave, which is where the pages take in what was
 * typed. Each test uses its own platform name, and so its own folder of saved files, and its own
 * drive port, so tests keep out of each other's files and sockets.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    public class PageTests
    {
        /// <summary>The pages as the main window builds them: each PageItem's type with the platform.</summary>
        static Control Page(IPlatform platform, string key)
        {
            // Each call constructs a new page and passes the platform as the only constructor
            // argument, so a test that acts on a page and then checks it must keep that one
            // instance, as the profile and settings tests do.
            var pages = (PageManager)platform.GetObject("Page");
            return (Control)Activator.CreateInstance(pages.Get(key).PageType, platform);
        }

        static T Find<T>(Control page, string name) where T : Control
        {
            // Searches all nested controls. Single throws when no control or more than one carries
            // the name, so a renamed or duplicated control fails the test here rather than
            // returning the wrong one.
            return (T)page.Controls.Find(name, true).Single();
        }

        /// <summary>What the user does on leaving a field he typed into.</summary>
        static void Type(TextBox text, string value)
        {
            // Setting Text raises no Leave event, so the protected Control.OnLeave is invoked by
            // reflection to run the page's leave handling as a real focus change would.
            text.Text = value;
            typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(text, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void K01PagesAndPanelsShowTheirManagersData()
        {
            // The name picks the folder under Platforms where this platform keeps its files, the
            // same folder the profile and settings tests read back.
            var platform = Start<Platforms.Variant.BraviLia.Platform>("PageTestK01");
            var session = (SessionManager)platform.GetObject("Session");
            // The item has seven fields. The sessions list shows the sixth, 4.5, in sub-item 5
            // because sub-items count from 0.
            session.Add(new SessionItem("10:00:00", "00:05:00", "1", "2", "3", "4.5", "40.0"));

            Assert.Contains(platform.Description.Variant, Find<Label>(Page(platform, "platform"), "labelDetails").Text);
            Assert.Equal("4.5", Find<ListView>(Page(platform, "sessions"), "listSessions").Items[0].SubItems[5].Text);
            var servo = (BellarexServoManager)platform.GetObject("Servo");
            // The lists are compared in order, so the monitor list must keep the servo manager's
            // order and not only its names.
            Assert.Equal(servo.Items.Select(s => s.Name), Find<ListView>(Page(platform, "monitor"), "listServo").Items.Cast<ListViewItem>().Select(i => i.Text));
            var performance = (PerformanceManager)platform.GetObject("Performance");
            Assert.Equal(performance.Items.Count, Find<ListView>(Page(platform, "debug"), "listPerformance").Items.Count);
            Assert.Contains("Strut Calibration", Find<Label>(Page(platform, "service"), "labelCalibration").Text);
            var settings = (SettingsManager)platform.GetObject("Settings");
            Assert.True(Find<CheckBox>(Page(platform, "settings"), "AutoReconnect").Checked == settings.GetBool(Platforms.Base.K01.SettingsK01.AutoReconnect));

            var tree = (Control)Activator.CreateInstance(platform.TreePanel, platform);
            Assert.Equal(((PageManager)platform.GetObject("Page")).Items.Count, Find<TreeView>(tree, "treePages").Nodes[0].Nodes.Count);
            var main = (Control)Activator.CreateInstance(platform.ControlPanel, platform);
            // This test never connects, so the control panel must show the closed state.
            Assert.Equal(StateType.CLOSED.ToString() + " (not connected)", Find<Label>(main, "labelState").Text);
        }

        [Fact]
        public void DataPageWhoseDriveReadFailsLogsItAndEndsItsPass()
        {
            // A local ICSC server with four devices on a port of its own, 47641, so this
            // connection cannot meet another test's server.
            using (var server = new ICSC.Server(4, 47641))
            {
                server.Start();
                var platform = Start<Platforms.Variant.BraviLia.Platform>("PageTestData");
                ((BellarexManager)platform.GetObject("Bellarex")).Port = 47641;
                ((ActionManager)platform.GetObject("Action")).ExecuteAction("connect", "");
                // Waits up to 10 s for IsConnected before the data page is built.
                Assert.True(PollUntil(platform, () => platform.IsConnected, 10000));
                var page = Page(platform, "data");

                // With the server gone and the platform still counting as connected, the reads
                // started by Load All have nothing to answer them.
                server.Dispose();
                Find<Button>(page, "buttonLoadAll").PerformClick();
                Assert.Equal(0, Find<ProgressBar>(page, "progressRead").Value);
                // The failure must reach the log as an ERROR entry whose message starts with the
                // DATA prefix.
                Assert.Contains(((LogManager)platform.GetObject("Log")).Items, i => i.Type == LogType.ERROR && i.Message.StartsWith("DATA: "));
            }
        }

        [Fact]
        public void ProfilePageRefusesAValueOutOfRangeAndSavesOneWithin()
        {
            var platform = Start<Platforms.Variant.BraviLia.Platform>("PageTestProfile");
            var profile = (ProfileManager)platform.GetObject("Profile");
            var page = Page(platform, "profile");
            var key = PlatformCommon.Profile.ProfileCommon.Profile_01.ALLCLIENT_MAXCLIENTACCEL;
            double before = profile.GetValue(key);

            // The text box is named after the profile key. 150 is outside the key's range, so the
            // stored value stays as it was and the message label reports the refusal.
            Type(Find<TextBox>(page, key.ToString()), "150");
            Assert.Equal(before, profile.GetValue(key));
            Assert.Contains("refused", Find<Label>(page, "labelMessage").Text);

            // Adding a profile named Mine selects it, so the value typed next goes into Mine and
            // is written to Profiles.xml with it.
            Find<TextBox>(page, "textName").Text = "Mine";
            Find<Button>(page, "buttonAdd").PerformClick();
            Assert.Equal("Mine", profile.SelectedProfileKey);
            Type(Find<TextBox>(page, key.ToString()), "65");
            Assert.Equal(65, profile.GetValue(key));
            // Profiles.xml is read from this test's own folder, Platforms/PageTestProfile, so the
            // check sees only what this test saved.
            string file = File.ReadAllText(Path.Combine(SettingsManager.GetFolderPath(Path.Combine("Platforms", "PageTestProfile")), "Profiles.xml"));
            Assert.Contains("<Name>Mine</Name>", file);
            Assert.Contains("<Value>65</Value>", file);

            // Removing the selected profile deletes it and selects the default profile again.
            Find<Button>(page, "buttonRemove").PerformClick();
            Assert.Null(profile.Get("Mine"));
            Assert.Equal(profile.DefaultProfile.Key, profile.SelectedProfileKey);
        }

        [Fact]
        public void SettingsPageRefusesTextOfAnotherTypeAndThePlatformSavesAValidOne()
        {
            var platform = Start<Platforms.Variant.BraviLia.Platform>("PageTestSettings");
            var settings = (SettingsManager)platform.GetObject("Settings");
            var page = Page(platform, "settings");
            var text = Find<TextBox>(page, "DriverTempThreshold");

            // The text hot is not a number, so the stored short stays 44 and the box is reset to
            // show 44 instead of the rejected text.
            Type(text, "hot");
            Assert.Equal((short)44, settings.GetValue(Platforms.Base.K01.SettingsK01.DriverTempThreshold));
            Assert.Equal("44", text.Text);

            Type(text, "50");
            Assert.Equal((short)50, settings.GetValue(Platforms.Base.K01.SettingsK01.DriverTempThreshold));
            string path = Path.Combine(SettingsManager.GetFolderPath(Path.Combine("Platforms", "PageTestSettings")), "Settings.xml");
            // The save is awaited by polling the file for up to 3 s rather than by reading it
            // once.
            Assert.True(PollUntil(platform, () => File.ReadAllText(path).Contains(">50<"), 3000));
        }

        [Fact]
        public void TurnBoxSharedPagesShowItsManagers()
        {
            // A TurnBox platform built by TurnBoxTests.Start, whose settings, debug and profile
            // pages must show its own managers.
            var platform = TurnBoxTests.Start(new Wheel.WheelDevice());

            var settings = (SettingsManager)platform.GetObject("Settings");
            // The settings page must hold exactly one control per settings key in panelSettings.
            Assert.Equal(settings.Keys.Count, Find<FlowLayoutPanel>(Page(platform, "settings"), "panelSettings").Controls.Count);
            Assert.Contains(Find<ListView>(Page(platform, "debug"), "listPerformance").Items.Cast<ListViewItem>(), i => i.Text == "Main");
            var tree = (Control)Activator.CreateInstance(platform.TreePanel, platform);
            Assert.Contains(Find<TreeView>(tree, "treePages").Nodes[0].Nodes.Cast<TreeNode>(), n => n.Name == "profile");

            // A value is shown and typed in its attribute's Scale (0.01): the stored 1.0 shows 100, a typed 50 stores 0.5.
            TextBox motorMax = Find<TextBox>(Page(platform, "profile"), "ABSMotorMax");
            Assert.Equal("100", motorMax.Text);
            Type(motorMax, "50");
            Assert.Equal(0.5, ((ProfileManager)platform.GetObject("Profile")).GetValue(Platforms.Base.TurnBox.PlatformTurnBox.ProfileTurnBox.ABSMotorMax));
        }
    }
}
