using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;
using Platforms.Base.TurnBox;
using Platforms.Base.TurnBox.Forms;
using Joysticks;
using Wheel;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    public class TurnBoxTests
    {
        const byte CONFIG_ABS = (byte)ConfigType.CONFIG_ABS;

        /// <summary>
        /// A TurnBox platform with fresh files, initialised through its Poll and connected to a
        /// fresh stand-in wheel, with the test module selected.
        /// </summary>
        internal static Platforms.Variant.TurnBox.Platform Start(WheelDevice wheel)
        {
            string folder = SettingsManager.GetFolderPath(Path.Combine("Platforms", "TurnBoxTest"));
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            WheelDevice.Attached = wheel;
            TestGame.Telemetry = new TelemetryInfo();
            ModuleManager.Start(IntPtr.Zero);
            ModuleManager.Select("TESTGAME");

            var platform = new Platforms.Variant.TurnBox.Platform { Name = "TurnBoxTest" };
            ((InitCloseManager)platform.GetObject("InitClose")).Init();
            Assert.True(PollUntil(platform, () => platform.IsConnected, 5000));
            return platform;
        }

        [Fact]
        public void SelectedProfileReachesTheWheelAsItsPacket()
        {
            var wheel = new WheelDevice();
            var platform = Start(wheel);
            var actions = (ActionManager)platform.GetObject("Action");

            actions.ExecuteAction("selectprofile", "TurnBoxTest,Default - 900");
            wheel.Profile = null;
            Assert.True(PollUntil(platform, () => wheel.Profile != null, 3000));

            // Degrees (short), Force, Damping, Spring, ForceLimit, Velocity, Linearity (+50),
            // LPScale, LPFilter, HPScale, HPFilter, DynDamper, ForceSpring, ForceDamper, ForceEffects.
            Assert.Equal(new byte[] { 0x84, 0x03, 50, 20, 0, 100, 20, 50, 60, 10, 100, 0, 0, 20, 20, 100 }, wheel.Profile);
        }

        [Fact]
        public void AbsAndFanStateFollowTheTelemetry()
        {
            var wheel = new WheelDevice();
            var platform = Start(wheel);

            TestGame.Telemetry = new TelemetryInfo { IsOnTrack = true, ABS = 0.4, Speed = 50 };
            Assert.True(PollUntil(platform, () => wheel.Config.ContainsKey(CONFIG_ABS) && wheel.Config[CONFIG_ABS][1] != 0, 1000));
            // On track, ABS 0.4 of 255, ABS frequency 8, both fans at half speed.
            Assert.Equal(new byte[] { 1, 102, 8, 128, 128 }, wheel.Config[CONFIG_ABS]);

            // An ABS reading that holds still for more than 2 s stops the vibration.
            var watch = Stopwatch.StartNew();
            Assert.True(PollUntil(platform, () => watch.ElapsedMilliseconds > 2100, 3000));
            Assert.Equal(0, wheel.Config[CONFIG_ABS][1]);

            // ABS Max at half the range maps a full ABS reading past the top: the level stays 255
            // and the poll goes on (a later reading still reaches the wheel).
            ((ProfileManager)platform.GetObject("Profile")).SetValue(PlatformTurnBox.ProfileTurnBox.ABSMax, 0.5);
            TestGame.Telemetry = new TelemetryInfo { IsOnTrack = true, ABS = 1, Speed = 50 };
            Assert.True(PollUntil(platform, () => wheel.Config[CONFIG_ABS][1] == 255, 1000));
            TestGame.Telemetry = new TelemetryInfo { IsOnTrack = true, ABS = 0.2, Speed = 50 };
            Assert.True(PollUntil(platform, () => wheel.Config[CONFIG_ABS][1] == 102, 1000));
        }

        /// <summary>
        /// Runs the firmware dialog on a file until it closes itself; every message box it opens is
        /// answered with its first button and its text is kept. With goneOnce the file is gone once
        /// the first update is confirmed, and is back for a second click when that one has failed.
        /// </summary>
        static List<string> UpdateFirmware(IPlatform platform, byte[] image, bool goneOnce = false)
        {
            string path = Path.Combine(Path.GetTempPath(), "turnbox-test.bin");
            File.WriteAllBytes(path, image);
            var texts = new List<string>();
            using (var answer = new Timer { Interval = 50 })
            using (var frm = new frmFirmware(platform))
            {
                answer.Tick += (s, e) =>
                {
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != frm && f.Modal).ToList())
                    {
                        texts.Add(string.Join(" ", AllControls(dialog).Select(c => c.Text)));
                        if (goneOnce && texts.Count == 1)
                            File.Delete(path);
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                answer.Start();
                frm.Show();
                frm.Controls.Find("textFileName", true)[0].Text = path;
                ((Button)frm.Controls.Find("buttonUpdate", true)[0]).PerformClick();
                if (goneOnce)
                {
                    var device = (DeviceManager)platform.GetObject("Device");
                    Assert.True(PollUntil(platform, () => texts.Count == 2 && !device.FirmwareUpdating, 5000));
                    Assert.False(frm.UseWaitCursor);
                    File.WriteAllBytes(path, image);
                    ((Button)frm.Controls.Find("buttonUpdate", true)[0]).PerformClick();
                }
                Assert.True(PollUntil(platform, () => frm.IsDisposed, 10000));
            }
            return texts;
        }

        static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in AllControls(c))
                    yield return child;
            }
        }

        [Fact]
        public void FirmwareUploadPassesItsCrcCheckAndTheWheelRestarts()
        {
            var wheel = new WheelDevice();
            var platform = Start(wheel);
            byte[] image = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();

            // The first try cannot read its file: the error leaves the form ready for the next.
            var texts = UpdateFirmware(platform, image, true);

            Assert.Contains("Firmware update error", texts[1]);
            Assert.Contains(texts, t => t.Contains("Firmware update successful"));
            Assert.Equal(image, wheel.Firmware);
            // The wheel restarted and is connected again.
            Assert.True(PollUntil(platform, () => platform.IsConnected, 5000));
        }

        [Fact]
        public void FirmwareGarbledOnTheWayFailsTheCrcCheck()
        {
            var wheel = new WheelDevice { CorruptUploadAt = 500 };
            var platform = Start(wheel);

            var texts = UpdateFirmware(platform, new byte[1000]);

            Assert.Contains(texts, t => t.Contains("Firmware update failed"));
            Assert.Null(wheel.Firmware);
        }

        static string Details(Form frm, G27.INPUTS input)
        {
            return frm.Controls.Find("DETAILS", true).First(c => ((JoystickInput)c.Parent.Tag).ID == (int)input).Text;
        }

        static void Click(Form frm, string name, G27.INPUTS input)
        {
            ((Button)frm.Controls.Find(name, true).First(c => ((JoystickInput)c.Tag).ID == (int)input)).PerformClick();
        }

        [Fact]
        public void G27MapAssignedInTheDialogFeedsTheWheelAndIsSaved()
        {
            var pedals = new JoystickDevice();
            JoystickHost.Devices.Add(pedals);
            try
            {
                var wheel = new WheelDevice();
                var platform = Start(wheel);
                using (var frm = new frmG27(platform))
                {
                    frm.Show();
                    Click(frm, "ASSIGN", G27.INPUTS.BRAKE);
                    Assert.Equal("Listening...", Details(frm, G27.INPUTS.BRAKE));
                    pedals.Axes[(int)DIINPUTID.Z] = 40000;
                    Assert.True(PollUntil(platform, () => Details(frm, G27.INPUTS.BRAKE).EndsWith("+Z"), 2000));
                    Click(frm, "CLEAR", G27.INPUTS.BRAKE);
                    Assert.Equal("Empty", Details(frm, G27.INPUTS.BRAKE));
                    pedals.Axes[(int)DIINPUTID.Z] = 0;
                    Click(frm, "ASSIGN", G27.INPUTS.BRAKE);
                    pedals.Axes[(int)DIINPUTID.Z] = 40000;
                    Assert.True(PollUntil(platform, () => Details(frm, G27.INPUTS.BRAKE).EndsWith("+Z"), 2000));
                    ((Button)frm.Controls.Find("buttonOK", true)[0]).PerformClick();
                }

                // The brake goes to the wheel inverted (40000 of 65535 gives 99); the clutch is unmapped.
                Assert.True(PollUntil(platform, () => wheel.Config.ContainsKey(30) && wheel.Config[30][1] == 99, 1000));
                Assert.Equal(255, wheel.Config[30][0]);
                Assert.Contains(JoystickHost.Virtual, d => d.VendorId == 0x046D && d.ProductId == 0xC29B);

                var initClose = (InitCloseManager)platform.GetObject("InitClose");
                initClose.Close();
                Assert.True(PollUntil(platform, () => initClose.IsCloseComplete, 3000));
                var mapper = new JoystickMapper(new List<int> { (int)G27.INPUTS.BRAKE }, IntPtr.Zero);
                mapper.LoadFromFile("TurnBoxTest");
                Assert.Equal(pedals.Guid, mapper.Map.Inputs[0].Guid);
                Assert.Equal((int)DIINPUTID.Z, mapper.Map.Inputs[0].Axis);
            }
            finally
            {
                JoystickHost.Devices.Remove(pedals);
            }
        }
    }
}
