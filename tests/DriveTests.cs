using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using PlatformCommon;
using PlatformCommon.Interface;
using Xunit;

namespace ForceControl.Tests
{
    public class DriveTests : IDisposable
    {
        const int Port = 47511;

        /// <summary>The platform as BellarexManager sees it: the owner of the servos.</summary>
        class Owner : IPlatform
        {
            public BellarexServoManager Servo = new BellarexServoManager();
            public string Name { get; set; }
            public string Key { get { return "TEST"; } }
            public string Extension { get { return "K01"; } }
            public PlatformDescription Description { get { return null; } }
            public Bitmap Image { get { return null; } }
            public IntPtr MainWindowHandle { get; set; }
            public bool Virtual { get; set; }
            public bool DevMode { get; set; }
            public bool IsInitialized { get { return true; } }
            public bool IsConnected { get { return true; } }
            public int PollRate { get { return 1; } }
            public ThreadPriority PollPriority { get { return ThreadPriority.Normal; } }
            public Type ControlPanel { get { return null; } }
            public Type TreePanel { get { return null; } }
            public void Poll() { }
            public object GetObject(string name) { return name == "Servo" ? Servo : null; }
            public object GetResource(string name) { return null; }
        }

        readonly Owner owner = new Owner();
        readonly BellarexManager bellarex;
        ICSC.Server server;

        public DriveTests()
        {
            var linear = new BellarexServoConfiguration(BellarexServoType.Linear) { SpeedSafe = 600, AccelDecelSafe = 20 };
            owner.Servo.Add(new BellarexServoItem("LEFT", linear, -1));
            owner.Servo.Add(new BellarexServoItem("RIGHT", linear, -1));
            owner.Servo.Add(new BellarexServoItem("REAR", linear, -1));
            owner.Servo.Add(new BellarexServoItem("ROTATION", new BellarexServoConfiguration(BellarexServoType.Rotation), -1));
            bellarex = new BellarexManager(owner) { Port = Port };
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
            Assert.True(bellarex.DeviceCount >= owner.Servo.Count);
            Assert.Contains("ICSC", bellarex.GetInfo());
            bellarex.Init();
            bellarex.Update(true);
        }

        [Fact]
        public void ConnectsToTheStandInDrives()
        {
            server = new ICSC.Server(4, Port);
            server.Start();

            Connect();

            Assert.True(bellarex.IsAllOpen());
            // Init brought every drive out of switch-on disabled (the emergency-stop latch).
            Assert.False(owner.Servo.IsAnySwitchDisable());
            Assert.False(owner.Servo.IsAnyFaulted());
        }

        [Fact]
        public void RefusedConnectionFailsTheOpen()
        {
            Assert.Throws<COMException>(() => bellarex.Open());
            Assert.False(bellarex.IsAllOpen());
            Assert.Equal(0, bellarex.DeviceCount);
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
            owner.Servo.SetAllInputEnabled(true);

            // A profile move of the left strut, as the PARK and CENTER steps start one.
            owner.Servo.SetAllPosProfileSafe();
            bellarex.WritePosProfile(0);
            owner.Servo.Get("LEFT").SetLinearPosInches(1.5, 0);
            bellarex.WritePosTarget(0);
            bellarex.WriteAbsolute(0);
            bellarex.WriteAbsoluteBegin(0);
            bellarex.Update(true);
            Assert.False(owner.Servo.IsAllTargetReached());

            var watch = Stopwatch.StartNew();
            while (!owner.Servo.IsAllTargetReached() && watch.Elapsed.TotalSeconds < 10)
                bellarex.Update();

            Assert.True(owner.Servo.IsAllTargetReached());
            Assert.Equal(1.5, owner.Servo.Get("LEFT").Position, 3);
            Assert.False(owner.Servo.IsAnyMismatch());
        }
    }
}
