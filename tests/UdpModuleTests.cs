using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PlatformCommon;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    /// <summary>
    /// The game modules that receive the game's UDP datagrams. Each test plays the game: it selects
    /// the module through ModuleManager, sends datagrams of the game's format to the module's port
    /// on 127.0.0.1 and reads the module's published Info.
    /// </summary>
    public class UdpModuleTests
    {
        const double G = 9.80665;
        static readonly int DetectRateMs = ModuleManager.DetectRateMs;

        [Fact]
        public void BeamNgReadsTheCarRecordAndClearsItAfterASecondWithout()
        {
            try
            {
                Select("BEAMNG");
                // RTCarInfo (184 bytes): time, spin, rotation (yaw, pitch, roll), acceleration,
                // velocity, position, suspension, wheel speed; Gear at 102, Speed 104, RPM 108,
                // DashLights 132, ShowLights 136, Throttle 140, Brake 144, Clutch 148.
                byte[] car = new byte[184];
                Put(car, 0, 100);
                Put(car, 16, 0.5f, 0.1f, 0.2f, (float)G, (float)(-2 * G), (float)G, 3f, 4f, 0f);
                car[102] = 3;
                Put(car, 104, 20f, 3000f);
                Put(car, 132, 1024, 1024);
                Put(car, 140, 0.5f, 0.25f, 1f);
                Send(32002, car);
                TelemetryInfo info = WaitForInfo(i => i.PacketTime == 100);
                Assert.True(info.IsOnTrack);
                Assert.Equal(new[] { 0.5, 0.1, 0.2 }, new[] { Math.Round(info.Yaw, 5), Math.Round(info.Pitch, 5), Math.Round(info.Roll, 5) });
                Assert.Equal(new[] { 1.0, 2.0, 1.0 }, new[] { Math.Round(info.Lateral, 5), Math.Round(info.Longitudinal, 5), Math.Round(info.Vertical, 5) });
                Assert.Equal(new[] { 3.0, 4.0 }, new[] { info.VelocityX, info.VelocityY });
                Assert.Equal(new[] { 3.0, 3000, 20, 0.5, 0.25, 1, 1 }, new[] { info.Gear, info.RPM, info.Speed, info.Throttle, info.Brake, info.Clutch, info.ABS });

                // A short record is padded with zeros.
                byte[] shortCar = new byte[12];
                Put(shortCar, 0, 200);
                Send(32002, shortCar);
                info = WaitForInfo(i => i.PacketTime == 200);
                Assert.Equal(new[] { 0.0, 0, 0 }, new[] { info.Speed, info.RPM, info.ABS });

                // A second without records clears the values and takes the car off track.
                Send(32002, car);
                WaitForInfo(i => i.PacketTime == 100);
                Thread.Sleep(1100);
                info = WaitForInfo(i => !i.IsOnTrack);
                Assert.Equal(new[] { 0.0, 0, 0, 0 }, new[] { info.Speed, info.RPM, info.Yaw, (double)info.PacketTime });
            }
            finally
            {
                Stop();
            }
        }

        [Fact]
        public void ObdatoReadsThePlayersCarInF1PacketsAndDropsARepeatedWrcTime()
        {
            try
            {
                Select("OBDATO");
                // F1 25: the 29-byte header (format, ..., id at 6, session time at 15, player car
                // index at 27), then the body. The player drives car 1.
                byte[] motion = F1Packet2025(0, 12.5f, 1, 22 * 60);
                Put(motion, 29, 9f, 9f, 9f, 9f, 9f, 9f);
                Put(motion, 29 + 60, 1f, 2f, 3f, 4f, 5f, 6f);
                Put(motion, 29 + 60 + 36, 0.5f, -0.25f, 1.1f, 0.3f, 0.02f, -0.01f);
                Send(11050, motion);
                TelemetryInfo info = WaitForInfo(i => i.PacketTime == 12500);
                Assert.True(info.IsOnTrack);
                Assert.Equal(new[] { 1.0, 3, 2, 4, 6, 5 }, new[] { info.PositionX, info.PositionY, info.PositionZ, info.VelocityX, info.VelocityY, info.VelocityZ });
                Assert.Equal(new[] { 0.5, -0.25, 1.1, 0.3, 0.02, -0.01 }, new[] { Math.Round(info.Lateral, 5), Math.Round(info.Longitudinal, 5), Math.Round(info.Vertical, 5), Math.Round(info.Yaw, 5), Math.Round(info.Pitch, 5), Math.Round(info.Roll, 5) });

                // Car telemetry: 60 bytes a car; car 0 is someone else's.
                byte[] telemetry = F1Packet2025(6, 12.6f, 1, 22 * 60 + 3);
                Put(telemetry, 29, (short)300);
                Put(telemetry, 29 + 60, (short)180);
                Put(telemetry, 29 + 60 + 2, 0.8f, -0.5f, 0.1f);
                telemetry[29 + 60 + 14] = 255;
                telemetry[29 + 60 + 15] = 3;
                Put(telemetry, 29 + 60 + 16, (short)11000);
                Send(11050, telemetry);
                info = WaitForInfo(i => i.PacketTime == 12600 && i.RPM > 0);
                Assert.Equal(new[] { 50.0, 4, 11000, 0.8, -0.5, 0.1, 1 }, new[] { Math.Round(info.Speed, 5), info.Gear, info.RPM, Math.Round(info.Throttle, 5), info.Steering, Math.Round(info.Brake, 5), info.Clutch });

                // Motion Ex: suspension (RL, RR, FL, FR), wheel speeds, angular velocity at 29+4*32+16.
                byte[] motionEx = F1Packet2025(13, 12.7f, 1, 244);
                Put(motionEx, 29, 100f, 0f, 36f, 200f);
                Put(motionEx, 29 + 48, 10f, 11f, 12f, 13f);
                Put(motionEx, 29 + 128 + 16, 0.1f, 0.2f, 0.3f);
                Send(11050, motionEx);
                info = WaitForInfo(i => i.PacketTime == 12700 && i.WheelSpeedFR != 0);
                Assert.Equal(new[] { 0.32, 0, 0.82, -0.18 }, new[] { Math.Round(info.SuspensionRL, 5), Math.Round(info.SuspensionFL, 5), Math.Round(info.SuspensionFR, 5), Math.Round(info.SuspensionRR, 5) });
                Assert.Equal(new[] { 10.0, 11, 12, 13 }, new[] { info.WheelSpeedRL, info.WheelSpeedRR, info.WheelSpeedFL, info.WheelSpeedFR });
                Assert.Equal(new[] { 0.1, 0.3, 0.2 }, new[] { Math.Round(info.SpinX, 5), Math.Round(info.SpinY, 5), Math.Round(info.SpinZ, 5) });

                // EA SPORTS WRC (237 bytes): game time at 8, gears at 37, speed at 41, position at
                // 49, directions at 85 (left, forward, up), rpm at 193, pedals at 197.
                byte[] wrc = new byte[237];
                Put(wrc, 8, 20f);
                wrc[37] = 3; wrc[38] = 0; wrc[39] = 9;
                Put(wrc, 41, 25f, 0f, 7f, 8f, 9f);
                Put(wrc, 85, 1f, 0f, 0f, 0f, 0f, 1f, 0f, 1f, 0f);
                Put(wrc, 193, 4000f, 0.6f, 0.2f, 0f, 0.1f);
                Send(11050, wrc);
                info = WaitForInfo(i => i.PacketTime == 20000);
                Assert.Equal(new[] { 4.0, 4000, 25, 0.6, 0.2, 0.1 }, new[] { info.Gear, info.RPM, info.Speed, Math.Round(info.Throttle, 5), Math.Round(info.Brake, 5), Math.Round(info.Steering, 5) });
                Assert.Equal(new[] { 7.0, 9, 8 }, new[] { info.PositionX, info.PositionY, info.PositionZ });
                Assert.Equal(new[] { 0.0, 0, 0 }, new[] { Math.Round(info.Pitch, 5), Math.Round(info.Roll, 5), Math.Round(info.Yaw, 5) });

                // A packet whose game time did not advance is dropped; a later one is read.
                Put(wrc, 41, 99f);
                Send(11050, wrc);
                Thread.Sleep(200);
                Assert.Equal(25, ModuleManager.Telemetry.Info.Speed);
                Put(wrc, 8, 20.5f);
                Put(wrc, 41, 30f);
                // The nose 0.3 rad up: forward (0, sin, cos), up (0, cos, -sin).
                Put(wrc, 85 + 12, 0f, (float)Math.Sin(0.3), (float)Math.Cos(0.3), 0f, (float)Math.Cos(0.3), -(float)Math.Sin(0.3));
                Send(11050, wrc);
                info = WaitForInfo(i => i.PacketTime == 20500);
                Assert.Equal(new[] { 30, 0.3, 0, 0 }, new[] { info.Speed, Math.Round(info.Pitch, 5), Math.Round(info.Roll, 5), Math.Round(info.Yaw, 5) });
            }
            finally
            {
                Stop();
            }
        }

        [Fact]
        public void DcsReadsTheExportLineAndKeepsAFieldThatDoesNotParse()
        {
            try
            {
                Select("DCS");
                // time, altRad, altBar, pos xyz, pitch, bank, yaw, acc xyz, vel xyz, spin xyz, altVel, tas
                Send(8080, Encoding.ASCII.GetBytes("1.5,100,200,10,20,30,0.1,0.2,3.0,0.5,1.25,0.75,40,1,2,0.01,0.02,0.03,1,120.5"));
                TelemetryInfo info = WaitForInfo(i => i.PacketTime == 1500);
                Assert.True(info.IsOnTrack);
                Assert.Equal(new[] { 0.1, 0.2, Math.Round(Math.PI - 3.0, 5) }, new[] { info.Pitch, info.Roll, Math.Round(info.Yaw, 5) });
                Assert.Equal(new[] { 30.0, 10, 20 }, new[] { info.PositionX, info.PositionY, info.PositionZ });
                Assert.Equal(new[] { -0.75, 0.5, 0.25 }, new[] { info.Lateral, info.Longitudinal, info.Vertical });
                Assert.Equal(new[] { 2.0, 40, 1 }, new[] { info.VelocityX, info.VelocityY, info.VelocityZ });
                Assert.Equal(120.5, info.Speed);

                // A second line whose airspeed does not parse keeps the last one.
                Send(8080, Encoding.ASCII.GetBytes("2,100,200,11,20,30,0.1,0.2,3.0,0.5,1.25,0.75,40,1,2,0.01,0.02,0.03,1,n/a"));
                info = WaitForInfo(i => i.PacketTime == 2000);
                Assert.Equal(new[] { 120.5, 11 }, new[] { info.Speed, info.PositionY });
            }
            finally
            {
                Stop();
            }
        }

        [Fact]
        public void DspaceReadsTheModelRecordAndDropsAShortOne()
        {
            try
            {
                Select("DSPACE");
                int port = ((DSPACE.Options)ModuleManager.Telemetry.GetObject("OPTIONS")).ListenPort;
                // 31 floats: angles (roll, pitch, yaw, deg), their rates, position, acceleration,
                // velocity (km/h), wheel speeds, suspension, speed, rpm, steer, pedals, gear, time.
                float[] record = { 10, 20, 90, 0, 0, 0, 1, 2, 5, (float)G, (float)(2 * G), 0, 36, 72, 0, 0, 0, 0, 0, 0, 0, 0, 0, 108, 3000, 90, 50, 25, 0, 3, 1 };
                Send(port, Floats(record));
                TelemetryInfo info = WaitForInfo(i => i.PacketTime == 1000);
                Assert.True(info.IsOnTrack);
                Assert.Equal(new[] { Math.Round(Math.PI / 18, 5), Math.Round(-Math.PI / 9, 5), Math.Round(Math.PI / 2, 5) }, new[] { Math.Round(info.Roll, 5), Math.Round(info.Pitch, 5), Math.Round(info.Yaw, 5) });
                Assert.Equal(new[] { 2.0, 1, -10, -20, 30 }, new[] { Math.Round(info.Lateral, 5), Math.Round(info.Longitudinal, 5), Math.Round(info.VelocityX, 5), Math.Round(info.VelocityY, 5), Math.Round(info.Speed, 5) });
                Assert.Equal(new[] { 0.5, 0.25, -0.25 }, new[] { info.Throttle, info.Brake, info.Steering });

                // A record shorter than 124 bytes is dropped whole: the next vertical speed is taken
                // against the first record.
                Send(port, new byte[100]);
                record[8] = 7; record[30] = 1.5f;
                Send(port, Floats(record));
                info = WaitForInfo(i => i.PacketTime == 1500);
                Assert.Equal(4, info.VelocityZ, 4);
            }
            finally
            {
                Stop();
            }
        }

        [Fact]
        public void ForzaReadsDataOutOfMotorsportAndHorizonAndDropsOtherLengths()
        {
            try
            {
                Select("FORZA");
                int port = ((Forza.Options)ModuleManager.Telemetry.GetObject("OPTIONS")).ListenPort;
                // Forza Motorsport 7 "Dash" (311 bytes): the sled part, then position at 232, speed
                // 244, accelerator 303, brake 304, clutch 305, gear 307.
                byte[] dash = new byte[311];
                Put(dash, 0, 1, 1000);
                Put(dash, 16, 5000f, (float)G, (float)(-G), (float)(2 * G), 3f, 4f, 5f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f);
                Put(dash, 196, 0.01f, 0.02f, 0.03f, 0.04f);
                Put(dash, 232, 1f, 2f, 3f, 30f);
                dash[303] = 255; dash[304] = 51; dash[307] = 3;
                Send(port, dash);
                TelemetryInfo info = WaitForInfo(i => i.PacketTime == 1000);
                Assert.True(info.IsOnTrack);
                Assert.Equal(new[] { -1.0, 2, -1 }, new[] { Math.Round(info.Lateral, 5), Math.Round(info.Longitudinal, 5), Math.Round(info.Vertical, 5) });
                Assert.Equal(new[] { -0.4, -0.5, -0.6 }, new[] { Math.Round(info.Yaw, 5), Math.Round(info.Pitch, 5), Math.Round(info.Roll, 5) });
                Assert.Equal(new[] { 1.0, 3, 2 }, new[] { info.PositionX, info.PositionY, info.PositionZ });
                Assert.Equal(new[] { 3.0, 5, 0.01, 0.04 }, new[] { info.VelocityX, info.VelocityY, Math.Round(info.SuspensionFL, 5), Math.Round(info.SuspensionRR, 5) });
                Assert.Equal(new[] { 5000.0, 30, 4, 1, 0.2, 0 }, new[] { info.RPM, info.Speed, info.Gear, Math.Round(info.Throttle, 5), Math.Round(info.Brake, 5), info.Clutch });

                // A datagram of no Data Out length is dropped; Forza Horizon 4/5 (324 bytes) has 12
                // bytes before its dash part.
                Send(port, new byte[100]);
                byte[] horizon = new byte[324];
                Put(horizon, 0, 1, 2000);
                Put(horizon, 16, 6000f);
                Put(horizon, 244, 4f, 5f, 6f, 40f);
                horizon[307 + 12] = 0;
                Send(port, horizon);
                info = WaitForInfo(i => i.PacketTime == 2000);
                Assert.Equal(new[] { 6000.0, 40, 4, 6, 5, 0 }, new[] { info.RPM, info.Speed, info.PositionX, info.PositionY, info.PositionZ, info.Gear });
            }
            finally
            {
                Stop();
            }
        }

        [Fact]
        public void LfsReadsOutSimAndOutGaugeAndKeepsListeningAfterATornDatagram()
        {
            try
            {
                Select("LFS");
                // OutSim "LFST" (280 bytes): ID, time, angular velocity, heading, pitch, roll,
                // acceleration, velocity, position (1 m = 65536), inputs, gear, ..., wheels at 112
                // (40 bytes each, RL RR FL FR: suspension deflection, ..., angular velocity at 20).
                byte[] outSim = new byte[280];
                Encoding.ASCII.GetBytes("LFST").CopyTo(outSim, 0);
                Put(outSim, 8, 500);
                Put(outSim, 12, 0.1f, 0.2f, 0.3f, 0f, 0.05f, -0.05f, 0f, 9.81f, 9.81f, 1f, 2f, 3f);
                Put(outSim, 60, 65536, 131072, -65536);
                for (int wheel = 0; wheel < 4; wheel++)
                    Put(outSim, 112 + wheel * 40, 0.01f * (wheel + 1), 0f, 0f, 0f, 0f, 10f * (wheel + 1));
                Send(32002, outSim);
                TelemetryInfo info = WaitForInfo(i => i.PacketTime == 500);
                Assert.True(info.IsOnTrack);
                Assert.Equal(new[] { 0.05, -0.05, 0 }, new[] { Math.Round(info.Pitch, 5), Math.Round(info.Roll, 5), info.Yaw });
                Assert.Equal(new[] { 0.0, 1, -1 }, new[] { Math.Round(info.Lateral, 5), Math.Round(info.Longitudinal, 5), Math.Round(info.Vertical, 5) });
                Assert.Equal(new[] { 1.0, 2, -1 }, new[] { info.PositionX, info.PositionY, info.PositionZ });
                Assert.Equal(new[] { 10.0, 20, 30, 40 }, new[] { info.WheelSpeedRL, info.WheelSpeedRR, info.WheelSpeedFL, info.WheelSpeedFR });
                Assert.Equal(0.03, info.SuspensionFL, 5);

                // OutGauge (96 bytes): gear 10, speed 12, rpm 16, lights 40/44, pedals 48.
                byte[] outGauge = new byte[96];
                outGauge[10] = 4;
                Put(outGauge, 12, 25f, 4500f);
                Put(outGauge, 40, 1024, 1024);
                Put(outGauge, 48, 0.75f, 0.5f, 0f);
                Send(32003, outGauge);
                info = WaitForInfo(i => i.RPM == 4500);
                Assert.Equal(new[] { 25.0, 4, 0.75, 0.5, 1 }, new[] { info.Speed, info.Gear, info.Throttle, info.Brake, info.ABS });

                // A motion datagram too short to hold its tag marks the module uninitialised; its
                // sockets stay open: the old OutSim format (68 bytes) and the gauges are still read.
                Send(32002, new byte[3]);
                Assert.True(WaitUntil(() => !ModuleManager.Telemetry.IsInitialized));
                byte[] legacy = new byte[68];
                Put(legacy, 0, 900);
                Put(legacy, 16, 0f, 0.1f, 0.2f);
                Put(legacy, 52, 0, 65536 * 5, 0);
                Send(32002, legacy);
                Put(outGauge, 16, 5000f);
                Send(32003, outGauge);
                info = WaitForInfo(i => i.PacketTime == 900 && i.RPM == 5000);
                Assert.Equal(new[] { 0.1, 0.2, 5 }, new[] { Math.Round(info.Pitch, 5), Math.Round(info.Roll, 5), info.PositionY });
            }
            finally
            {
                Stop();
            }
        }

        static byte[] F1Packet2025(byte id, float sessionTime, byte playerCar, int bodySize)
        {
            byte[] packet = new byte[29 + bodySize];
            Put(packet, 0, (short)2025);
            packet[6] = id;
            Put(packet, 15, sessionTime);
            packet[27] = playerCar;
            return packet;
        }

        static byte[] Floats(float[] values)
        {
            byte[] bytes = new byte[values.Length * 4];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        static void Put(byte[] bytes, int offset, params float[] values) { Buffer.BlockCopy(values, 0, bytes, offset, values.Length * 4); }
        static void Put(byte[] bytes, int offset, params int[] values) { Buffer.BlockCopy(values, 0, bytes, offset, values.Length * 4); }
        static void Put(byte[] bytes, int offset, short value) { BitConverter.GetBytes(value).CopyTo(bytes, offset); }

        static void Send(int port, byte[] datagram)
        {
            using (UdpClient game = new UdpClient())
                game.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, port));
        }

        /// <summary>
        /// Selects the module and waits until it listens. ModuleManager looks for running games
        /// only once, at its start: a game process that some other program runs may take over
        /// then, and the module is selected again.
        /// </summary>
        static void Select(string key)
        {
            GC.KeepAlive(typeof(Program));
            ModuleManager.DetectRateMs = int.MaxValue;
            ModuleManager.Start(IntPtr.Zero);
            Assert.True(WaitUntil(() =>
            {
                ModuleManager.Select(key);
                return ModuleManager.Telemetry.IsInitialized;
            }), key + " never listened");
        }

        static void Stop()
        {
            ModuleManager.Stop();
            ModuleManager.DetectRateMs = DetectRateMs;
        }
    }
}
