using System;
using System.Diagnostics;
using PlatformCommon;
using Xunit;

namespace ForceControl.Tests
{
    public class DriveTests : IDisposable
    {
        const int Port = 47511;

        readonly Platforms.Variant.BraviLia.Platform platform = new Platforms.Variant.BraviLia.Platform();
        readonly BellarexManager bellarex;
        ICSC.Server server;

        /// <summary>The BraviLia's own servos (LEFT, RIGHT, REAR, ROTATION) and its drives' manager.</summary>
        public DriveTests()
        {
            platform.SetupServosBase();
            platform.SetupServos();
            bellarex = new BellarexManager(platform) { Port = Port };
        }

        public void Dispose()
        {
            bellarex.Close();
            server?.Dispose();
        }

        /// <summary>The connect steps of PlatformK01: Open, the device count, GetInfo, Init, Update.</summary>
        void Connect()
        {
            bellarex.Open();
            Assert.True(bellarex.DeviceCount >= platform.Servo.Count);
            Assert.Contains("ICSC", bellarex.GetInfo());
            bellarex.Init();
            bellarex.Update(true);
        }

        [Fact]
        public void LostServerFailsTheUpdateWithError()
        {
            server = new ICSC.Server(4, Port);
            server.Start();
            Connect();

            server.Dispose();
            var ex = Assert.Throws<AggregateException>(() => bellarex.Update(true));
            Assert.Equal("Error", ex.InnerException.Message);
        }

        [Fact]
        public void DriveFollowsItsTarget()
        {
            server = new ICSC.Server(4, Port);
            server.Start();
            Connect();
            bellarex.WriteEnable(BellarexDeviceMask.All);
            platform.Servo.SetAllInputEnabled(true);

            // A profile move of the left strut, as the PARK and CENTER steps start one.
            platform.Servo.SetAllPosProfileSafe();
            bellarex.WritePosProfile(0);
            platform.Servo.Get("LEFT").SetLinearPosInches(0.5, 0);
            bellarex.WritePosTarget(0);
            bellarex.WriteAbsolute(0);
            bellarex.WriteAbsoluteBegin(0);
            bellarex.Update(true);
            Assert.False(platform.Servo.IsAllTargetReached());

            var watch = Stopwatch.StartNew();
            while (!platform.Servo.IsAllTargetReached() && watch.Elapsed.TotalSeconds < 10)
                bellarex.Update();

            Assert.True(platform.Servo.IsAllTargetReached());
            Assert.Equal(0.5, platform.Servo.Get("LEFT").Position, 3);
            Assert.False(platform.Servo.IsAnyMismatch());
        }
    }
}
