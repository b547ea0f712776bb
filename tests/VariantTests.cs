/*
 * Starts each hardware variant's platform and, where needed, connects it to a local ICSC server
 * with that variant's number of devices. It then checks what differs between variants: servo names
 * and count, calibration and park, and fixed range versus limit switches. Connect sets the drive
 * port, runs the connect action and waits for the network's ConnectComplete. Each test uses its
 * own port and platform name.
 */
using System;
using System.IO;
using System.Linq;
using PlatformCommon;
using PlatformCommon.Interface;
using Platforms.Base.K01;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    public class VariantTests
    {
        static ConnectResult? Connect(PlatformK01 platform, int port)
        {
            platform.Bellarex.Port = port;
            platform.Action.ExecuteAction("connect", "");
            // Returns null when no ConnectComplete result arrives within the 10 s poll, which the
            // callers' SUCCESS assert then rejects.
            ConnectResult? result = null;
            platform.Network.ConnectComplete += r => result = r;
            PollUntil(platform, () => result != null, 10000);
            return result;
        }

        [Fact]
        public void Bellarex201CalibratesItsTwoDrivesAndParksAtTheStrutsCentre()
        {
            using (var server = new ICSC.Server(2, 47633))
            {
                server.Start();
                var platform = Start<Platforms.Variant.Bellarex201.Platform>("VariantTest202");
                Assert.Equal(ConnectResult.SUCCESS, Connect(platform, 47633));

                platform.Action.ExecuteAction("calibrate", "");
                // Calibration is done when the state is Disable and the main sequence is complete,
                // and every linear reference must then be found.
                Assert.True(PollUntil(platform, () => platform.State.IsState(StateType.Disable) && platform.State.MainSequence.IsComplete, 15000));
                Assert.True(platform.Servo.IsAllLinearReferenceFound());
                platform.Action.ExecuteAction("park", "");
                // Parking is complete when the state is Park, its sequence is complete and every
                // linear target is reached.
                Assert.True(PollUntil(platform, () => platform.State.IsState(StateType.Park) && platform.State.StateSequence.IsComplete && platform.Servo.IsAllLinearTargetReached(), 15000));
                Assert.Equal(new[] { "LEFT", "RIGHT" }, platform.Servo.Items.Select(s => s.Name));
                foreach (var strut in platform.Servo.Items)
                {
                    // Centre must differ from bottom, so a strut left at the bottom cannot pass.
                    // The position must then match the centre to one decimal place.
                    Assert.NotEqual(strut.InchesBottom, strut.CenterInches);
                    Assert.Equal(strut.CenterInches, strut.Position, 1);
                }
                platform.Action.ExecuteAction("disconnect", "");
                Assert.True(PollUntil(platform, () => platform.State.CurrentState == StateType.CLOSED, 10000));
            }
        }

        [Fact]
        public void QuabetixHasNoRotationServoAndConnectsToThreeDrives()
        {
            using (var server = new ICSC.Server(3, 47631))
            {
                server.Start();
                var platform = Start<Platforms.Variant.Quabetix.Platform>("VariantTestQuabetix");

                // This variant has no ROTATION servo and no servo of the Rotation type. Its server
                // has three devices, and the connection must count all three.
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
                // The LEFT servo uses the very same configuration object as both the platform's
                // and the configuration's linear base.
                Assert.Same(platform.ServoConfigurationLinearBase, platform.Servo.Get("LEFT").Configuration);
                Assert.Same(platform.Configuration.ServoLinearBase, platform.Servo.Get("LEFT").Configuration);

                Assert.Equal(ConnectResult.SUCCESS, Connect(platform, 47632));
                // The calibration range stays 16.5 inches although the settings ask for 12.
                Assert.Equal(16.5, platform.Configuration.StrutCalibrationInches);
                platform.Servo.SetAllPosTest(true);
                // SetAllPosTest true and false move the REAR target between 165000 and 0 counts.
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
            // With limits, the LEFT target stays between 2500 and 117500 counts and does not reach
            // 0.
            Assert.Equal(117500, platform.Servo.Get("LEFT").TargetCounts);
            platform.Servo.SetAllPosTest(false);
            Assert.Equal(2500, platform.Servo.Get("LEFT").TargetCounts);
        }
    }
}
