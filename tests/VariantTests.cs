using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PlatformCommon;
using PlatformCommon.Interface;
using Platforms.Base.K01;
using Xunit;

namespace ForceControl.Tests
{
    public class VariantTests
    {
        /// <summary>
        /// A variant as the main window runs it: named, its InitRequest raised and polled, with
        /// AutoConnect off (the test connects when it wants). The K01, hotkey and page tests start
        /// their BraviLia here too.
        /// </summary>
        internal static T Start<T>(string name, Action<SettingsManager> settings = null) where T : PlatformK01, new()
        {
            string folder = SettingsManager.GetFolderPath(Path.Combine("Platforms", name));
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            var saved = new SettingsManager();
            saved.GenerateAttributes(typeof(SettingsK01));
            saved.SetValue(SettingsK01.AutoConnect, false, false);
            settings?.Invoke(saved);
            saved.SaveToFile(Path.Combine("Platforms", name), "Settings");
            var platform = new T { Name = name };
            var initClose = (InitCloseManager)platform.GetObject("InitClose");
            initClose.Init();
            Assert.True(PollUntil(platform, () => initClose.IsInitComplete, 5000));
            Assert.Equal(InitCloseResult.OK, initClose.InitResult);
            return platform;
        }

        internal static bool PollUntil(IPlatform platform, Func<bool> done, int timeoutMs)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < timeoutMs)
            {
                platform.Poll();
                System.Threading.Thread.Sleep(1);
            }
            return done();
        }

        static ConnectResult? Connect(PlatformK01 platform, int port)
        {
            platform.Bellarex.Port = port;
            platform.Action.ExecuteAction("connect", "");
            ConnectResult? result = null;
            platform.Network.ConnectComplete += r => result = r;
            PollUntil(platform, () => result != null, 10000);
            return result;
        }

        [Fact]
        public void Bellarex201SetsItsTwoStrutsGeometryProfileAndSettings()
        {
            var platform = Start<Platforms.Variant.Bellarex201.Platform>("VariantTest202");

            Assert.Equal(new[] { "LEFT", "RIGHT" }, platform.Servo.Items.Select(s => s.Name));
            Assert.Equal(2, platform.Geometry.Configuration.StrutCount);
            Assert.Null(platform.Action.Get("settle"));
            Assert.False(platform.Servo.Tunings.ContainsKey("11"));
            Assert.Equal("8ms", platform.Settings.GetString(SettingsK01.NetworkRateKey));
            Assert.Equal(11.5, platform.Settings.GetDouble(SettingsK01.ForceCalibrationInches));
            platform.Action.ExecuteAction("selectprofile", "Default - High");
            Assert.Equal(3200, platform.Profile.GetValue(PlatformCommon.Profile.ProfileCommon.Profile_01.Filter2));
        }

        [Fact]
        public void QuabetixHasNoRotationServoAndConnectsToThreeDrives()
        {
            using (var server = new ICSC.Server(3, 47631))
            {
                server.Start();
                var platform = Start<Platforms.Variant.Quabetix.Platform>("VariantTestQuabetix");

                Assert.Null(platform.Servo.Get("ROTATION"));
                Assert.Equal(0, platform.Servo.GetCountByType(BellarexServoType.Rotation));
                Assert.Equal(ConnectResult.SUCCESS, Connect(platform, 47631));
                Assert.Equal(3, platform.Bellarex.DeviceCount);
            }
        }

        [Fact]
        public void X01NoLimitsVariantHasTheFixedRangeAndNoLimitSwitches()
        {
            using (var server = new ICSC.Server(4, 47632))
            {
                server.Start();
                // ForceCalibration asks for another range, which the fixed range does not take.
                var platform = Start<Platforms.Variant.Standard401CRNL.Platform>("VariantTest401CRNL", s =>
                {
                    s.SetValue(SettingsK01.ForceCalibration, true, false);
                    s.SetValue(SettingsK01.ForceCalibrationInches, 12, false);
                });
                Assert.Same(platform.ServoConfigurationLinearBase, platform.Servo.Get("LEFT").Configuration);
                Assert.Same(platform.Configuration.ServoLinearBase, platform.Servo.Get("LEFT").Configuration);

                Assert.Equal(ConnectResult.SUCCESS, Connect(platform, 47632));
                Assert.Equal(16.5, platform.Configuration.StrutCalibrationInches);
                platform.Servo.SetAllPosTest(true);
                Assert.Equal(165000, platform.Servo.Get("REAR").TargetCounts);
                platform.Servo.SetAllPosTest(false);
                Assert.Equal(0, platform.Servo.Get("REAR").TargetCounts);
            }
        }

        [Fact]
        public void X01WithLimitsKeepsTheStrutsInsideTheLimitSwitches()
        {
            var platform = Start<Platforms.Variant.Standard401CRIL.Platform>("VariantTest401CRIL");

            Assert.True(platform.Configuration.HasLimits);
            platform.Servo.SetAllPosTest(true);
            Assert.Equal(117500, platform.Servo.Get("LEFT").TargetCounts);
            platform.Servo.SetAllPosTest(false);
            Assert.Equal(2500, platform.Servo.Get("LEFT").TargetCounts);
        }
    }
}
