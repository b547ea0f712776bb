/*
 * Plays each game's side of its telemetry export. A test creates the named map with the game's
 * layout and fills fields at fixed offsets. It then starts ModuleManager, either selecting the
 * module through Select or letting the manager find the game, and uses WaitForInfo until the
 * module's Info carries the expected sample. The assertions record how each module turns raw
 * fields into Info: units, axis order and signs. Where a module watches a changing field such as a
 * packet id, a frame mark or a time stamp, the test writes that field after the fields it goes
 * with. Every test stops ModuleManager in finally, so the next test starts with no module running.
 */
using System;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PlatformCommon;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    /// <summary>
    /// The game modules that read a named shared-memory map. Under Mono such a map lives in one
    /// process only, so each test plays the game's part: it creates the map with the game's layout,
    /// selects the module through ModuleManager and writes samples, then reads the module's Info.
    /// </summary>
    public class SharedMemoryModuleTests
    {
        /// <summary>
        /// Standard gravity in m/s². Writing G, 2G or −G gives accelerations of 1, 2 and −1 g,
        /// which is how the modules' Lateral, Vertical and Longitudinal come out.
        /// </summary>
        const double G = 9.80665;

        /// <summary>
        /// CreateNew fails if a map of that name already exists, so each test must dispose its map.
        /// The map is handed out through the out parameter because the caller owns and disposes it,
        /// and the view covers the whole map.
        /// </summary>
        static MemoryMappedViewAccessor CreateMap(string name, int size, out MemoryMappedFile map)
        {
            map = MemoryMappedFile.CreateNew(name, size);
            return map.CreateViewAccessor();
        }

        static void WriteFloats(MemoryMappedViewAccessor view, long offset, params float[] values)
        {
            // Writes the floats back to back, 4 bytes each; for example, three floats at offset 44
            // fill bytes 44 to 55.
            view.WriteArray(offset, values, 0, values.Length);
        }

        [Fact]
        public void AssettoCorsaReadsPhysicsGraphicsAndTheUdpFeed()
        {
            MemoryMappedFile physicsMap, graphicsMap;
            // Binding loopback port 9996 lets the test receive the module's request for the car
            // feed and answer it as the game would.
            using (UdpClient game = new UdpClient(new IPEndPoint(IPAddress.Loopback, 9996)))
            using (MemoryMappedViewAccessor physics = CreateMap(@"Local\acpmf_physics", 580, out physicsMap))
            using (MemoryMappedViewAccessor graphics = CreateMap(@"Local\acpmf_graphics", 196, out graphicsMap))
            {
                try
                {
                    // physics: gas, gear, rpms, speedKmh, accG, heading/pitch/roll, abs; packetId last
                    physics.Write(4, 0.7f); physics.Write(16, 3); physics.Write(20, 4000); physics.Write(28, 36f);
                    // accG at offset 44 comes back unchanged as Lateral, Vertical and Longitudinal
                    // 0.1, 0.2 and 0.3.
                    WriteFloats(physics, 44, 0.1f, 0.2f, 0.3f);
                    // Heading, pitch and roll at offset 208. The module turns the sign of heading
                    // and roll, so 0.5, 0.1 and 0.2 become Yaw −0.5, Pitch 0.1 and Roll −0.2.
                    WriteFloats(physics, 208, 0.5f, 0.1f, 0.2f);
                    physics.Write(252, 0.5f);
                    // The packet id goes in after every other field, so once the module sees id 1
                    // the whole sample is in place.
                    physics.Write(0, 1);
                    graphics.Write(4, 2); // AC_LIVE
                    graphics.Write(0, 1);
                    Select("ASSETTOCORSA");
                    // Waits for PacketTime 3 after physics id 1 (and later for 6 after id 2) with
                    // the car on track. speedKmh 36 is asserted as Speed 10, so Speed is in m/s:
                    // 36 / 3.6 = 10.
                    TelemetryInfo info = WaitForInfo(i => i.PacketTime == 3 && i.IsOnTrack);
                    Assert.Equal(10, info.Speed, 5);
                    Assert.Equal(0.7, info.Throttle, 5);
                    Assert.Equal(3, info.Gear);
                    Assert.Equal(4000, info.RPM);
                    Assert.Equal(new[] { 0.1, 0.2, 0.3 }, new[] { Math.Round(info.Lateral, 5), Math.Round(info.Vertical, 5), Math.Round(info.Longitudinal, 5) });
                    Assert.Equal(new[] { -0.5, 0.1, -0.2 }, new[] { Math.Round(info.Yaw, 5), Math.Round(info.Pitch, 5), Math.Round(info.Roll, 5) });
                    Assert.Equal(0.5, info.ABS);

                    // The module asks 127.0.0.1:9996 for the car feed; the game answers with one
                    // car datagram whose isAbsInAction (byte 21) is set.
                    IPEndPoint module = new IPEndPoint(IPAddress.Any, 0);
                    // Without the 3000 ms timeout, a module that never asks would block Receive
                    // forever.
                    game.Client.ReceiveTimeout = 3000;
                    // Receive fills module with the sender's address, so the reply goes back to
                    // the module's own port.
                    Assert.Equal(new byte[] { 0, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0 }, game.Receive(ref module));
                    byte[] car = new byte[328];
                    car[21] = 1;
                    game.Send(car, car.Length, module);
                    // The result is not kept; the wait only shows that the car datagram sets ABS
                    // to 1.
                    WaitForInfo(i => i.ABS == 1);

                    // Second sample, with the game paused.
                    physics.Write(28, 72f);
                    // The second sample keeps the same sign rules: heading −1, pitch −0.05 and
                    // roll 0.25 come back as Yaw 1, Pitch −0.05 and Roll −0.25, and speedKmh 72
                    // gives Speed 20.
                    WriteFloats(physics, 208, -1f, -0.05f, 0.25f);
                    physics.Write(0, 2);
                    graphics.Write(4, 3); // AC_PAUSE
                    graphics.Write(0, 2);
                    // The paused status takes the car off track while physics still updates.
                    info = WaitForInfo(i => i.PacketTime == 6 && !i.IsOnTrack);
                    Assert.Equal(20, info.Speed, 5);
                    Assert.Equal(new[] { 1.0, -0.05, -0.25 }, new[] { Math.Round(info.Yaw, 5), Math.Round(info.Pitch, 5), Math.Round(info.Roll, 5) });

                    // Graphics goes stale while physics stays fresh: after 500 ms the car counts as
                    // on track and roll keeps the game's sign on every poll.
                    for (int packet = 3; packet < 24; packet++)
                    {
                        // Only the physics id moves and the graphics id stays at 2. Packets 3 to
                        // 16 take 14 polls of about 40 ms, some 560 ms, so from packet 17 on the
                        // graphics is past 500 ms old and the check applies.
                        physics.Write(0, packet);
                        Thread.Sleep(40);
                        // Info is read straight from the selected module on each pass, without
                        // waiting for a change.
                        info = ModuleManager.Telemetry.Info;
                        if (packet > 16)
                            Assert.True(info.IsOnTrack && Math.Abs(info.Roll - 0.25) < 1e-5, "roll " + info.Roll);
                    }
                }
                finally
                {
                    // The maps from CreateMap are not covered by the using statements, so they are
                    // disposed here after the manager stops.
                    ModuleManager.Stop();
                    physicsMap.Dispose();
                    graphicsMap.Dispose();
                }
            }
        }

        [Fact]
        public void HydroSimReadsTheSimulatorRecord()
        {
            // With no map the module publishes empty, off-track records.
            TelemetryInfo before = Select("HYDROSIM");
            // Select returns the Info from before selection. Waiting for a different one shows the
            // module published a record of its own even with no map.
            TelemetryInfo info = WaitForInfo(i => i != before);
            Assert.False(info.IsOnTrack);
            Assert.Equal(0, info.RPM);
            // Stopping here lets the next Select start the module again once the map exists.
            ModuleManager.Stop();

            MemoryMappedFile map;
            using (MemoryMappedViewAccessor view = CreateMap(@"Local\HydroSimTelemetry", 246, out map))
            {
                try
                {
                    // TelemetryIPC, packed: update, id[16], position, rotation (degrees), quaternion,
                    // velocity, angular velocity, ..., local acceleration at 132, rpm at 156, ...
                    view.Write(0, 100u);
                    // Position 1, 2, 3 and rotation 10, 190, −5 degrees. Position comes back with
                    // Y and Z swapped (PositionX 1, Y 3, Z 2), and yaw as 190 − 180 = 10 degrees.
                    WriteFloats(view, 20, 1f, 2f, 3f, 10f, 190f, -5f);
                    // Velocity 3, 0.5, 4 is swapped the same way (VelocityY 4, Z 0.5). Angular
                    // velocity 0.1, 0.2, 0.3 gives SpinY 0.3 and SpinZ −0.2, with the sign turned.
                    WriteFloats(view, 60, 3f, 0.5f, 4f, 0.1f, 0.2f, 0.3f);
                    // Local acceleration in m/s², then rpm at offset 156, six floats on (132 +
                    // 24). G, 2G and −G are asserted as Lateral 1, Vertical −2 and Longitudinal
                    // −1.
                    WriteFloats(view, 132, (float)G, (float)(2 * G), (float)-G, 0, 0, 0, 3000f);
                    view.Write(176, 12f);
                    WriteFloats(view, 184, 0.9f, 0.3f, -0.4f); // throttle, canard, rudder
                    Select("HYDROSIM");
                    // PacketTime is 30 per update count: 100 gives 3000 here and 101 gives 3030
                    // below.
                    info = WaitForInfo(i => i.PacketTime == 3000);
                    Assert.True(info.IsOnTrack);
                    Assert.Equal(new[] { 10.0, 10, -5 }, new[] { Math.Round(info.Pitch * 180 / Math.PI, 4), Math.Round(info.Yaw * 180 / Math.PI, 4), Math.Round(info.Roll * 180 / Math.PI, 4) });
                    Assert.Equal(new[] { 1.0, -2, -1 }, new[] { Math.Round(info.Lateral, 5), Math.Round(info.Vertical, 5), Math.Round(info.Longitudinal, 5) });
                    Assert.Equal(new[] { 1.0, 3, 2 }, new[] { info.PositionX, info.PositionY, info.PositionZ });
                    Assert.Equal(new[] { 3.0, 4, 0.5 }, new[] { info.VelocityX, info.VelocityY, info.VelocityZ });
                    Assert.Equal(new[] { 0.1, 0.3, -0.2 }, new[] { Math.Round(info.SpinX, 5), Math.Round(info.SpinY, 5), Math.Round(info.SpinZ, 5) });
                    Assert.Equal(new[] { 3000.0, 12, 0.9, 0.3, -0.4, 2 }, new[] { info.RPM, info.Speed, Math.Round(info.Throttle, 5), Math.Round(info.Brake, 5), Math.Round(info.Steering, 5), info.Gear });

                    // Offset 36 is the yaw rotation, so 170 degrees gives 170 − 180 = −10. The
                    // update count is written after it, so the wait sees the new yaw.
                    view.Write(36, 170f);
                    view.Write(0, 101u);
                    info = WaitForInfo(i => i.PacketTime == 3030);
                    Assert.Equal(-10, Math.Round(info.Yaw * 180 / Math.PI, 4));
                }
                finally
                {
                    ModuleManager.Stop();
                    map.Dispose();
                }
            }
        }

        [Fact]
        public void MsfsReadsThePluginRecord()
        {
            // With no map the module publishes empty, off-track records.
            TelemetryInfo before = Select("MSFS");
            TelemetryInfo info = WaitForInfo(i => i != before);
            Assert.False(info.IsOnTrack);
            Assert.Equal(0, info.PositionZ);
            // Stopped so that the later Select starts the module again with the map in place.
            ModuleManager.Stop();

            MemoryMappedFile map;
            // Sixteen doubles of 8 bytes fill the 128-byte map exactly.
            using (MemoryMappedViewAccessor view = CreateMap("SimConnect", 128, out map))
            {
                try
                {
                    // Pitch, Roll, Yaw, Lat, Long, Altitude, AccelX/Y/Z, VelX/Y/Z, SpinX/Y/Z, Time
                    double[] sample = { 0.1, 0.2, 0.5, 47.5, 8.5, 1200, G, 2 * G, -G, 60, 1, 2, 0.01, 0.02, 0.03, 12.3456 };
                    // The whole record, time included, is written before the module is selected,
                    // so the first record it reads is complete.
                    view.WriteArray(0, sample, 0, sample.Length);
                    Select("MSFS");
                    // The time 12.3456 s comes back as 12345 ms, with the fraction past the
                    // millisecond dropped.
                    info = WaitForInfo(i => i.PacketTime == 12345);
                    Assert.True(info.IsOnTrack);
                    Assert.Equal(new[] { 47.5, 8.5, 1200 }, new[] { info.PositionX, info.PositionY, info.PositionZ });
                    // Pitch and roll change sign, and yaw becomes π minus the written 0.5.
                    Assert.Equal(new[] { -0.1, -0.2, Math.PI - 0.5 }, new[] { info.Pitch, info.Roll, info.Yaw });
                    Assert.Equal(new[] { 1.0, 2.0, -1.0 }, new[] { Math.Round(info.Lateral, 9), Math.Round(info.Vertical, 9), Math.Round(info.Longitudinal, 9) });
                    // Velocity 60, 1, 2 comes back with Y and Z swapped. Spin 0.01, 0.02, 0.03
                    // comes back with Y and Z swapped and every sign turned.
                    Assert.Equal(new[] { 60.0, 2, 1 }, new[] { info.VelocityX, info.VelocityY, info.VelocityZ });
                    Assert.Equal(new[] { -0.01, -0.03, -0.02 }, new[] { info.SpinX, info.SpinY, info.SpinZ });

                    // Offset 16 is the third double, yaw, so −1 gives π − (−1) = π + 1. Offset 120
                    // is the sixteenth double, the time; it is written after yaw so the wait for
                    // 13000 ms sees the new yaw.
                    view.Write(16, -1.0);
                    view.Write(120, 13.0);
                    info = WaitForInfo(i => i.PacketTime == 13000);
                    Assert.Equal(Math.PI + 1, info.Yaw);
                }
                finally
                {
                    ModuleManager.Stop();
                    map.Dispose();
                }
            }
        }

        [Fact]
        public void PcarsReadsTheSecondGamesLayout()
        {
            MemoryMappedFile map;
            using (MemoryMappedViewAccessor view = CreateMap("$pcars2$", 7056, out map))
            {
                try
                {
                    // Offsets of the published SharedMemory.h (natural alignment).
                    view.Write(8, 2);  // mGameState GAME_INGAME_PLAYING
                    view.Write(16, 2); // mRaceState RACESTATE_RACING
                    WriteFloats(view, 6428, 0.8f, 0.1f, -0.5f, 0.2f); // unfiltered throttle, brake, steering, clutch
                    WriteFloats(view, 6848, 30f, 5000f); // mSpeed, mRpm
                    view.Write(6876, 2); // mGear
                    view.Write(6888, (byte)1); // mAntiLockActive
                    WriteFloats(view, 6908, 0.1f, 0.2f, 0.3f); // mOrientation
                    WriteFloats(view, 6932, 1f, 2f, 30f); // mWorldVelocity
                    WriteFloats(view, 6944, 0.4f, 0.5f, 0.6f); // mAngularVelocity
                    WriteFloats(view, 6956, (float)G, (float)(2 * G), (float)-G); // mLocalAcceleration
                    WriteFloats(view, 7024, 0.01f, 0.02f, 0.03f, 0.04f); // mTyreY
                    WriteFloats(view, 7040, 11f, 12f, 13f, 14f); // mTyreRPS
                    WriteFloats(view, 6920, 30f); // mLocalVelocity, the new-frame mark, last
                    Select("PCARS");
                    TelemetryInfo info = WaitForInfo(i => i.RPM == 5000);
                    Assert.True(info.IsOnTrack);
                    Assert.Equal(new[] { 0.8, 0.1, 0.2, -0.5 }, new[] { Math.Round(info.Throttle, 5), Math.Round(info.Brake, 5), Math.Round(info.Clutch, 5), Math.Round(info.Steering, 5) });
                    // mGear 2 is asserted as Gear 3, and −1 below as 0, so the module adds one to
                    // the game's gear.
                    Assert.Equal(new[] { 30.0, 3, 1 }, new[] { info.Speed, info.Gear, info.ABS });
                    // Orientation 0.1, 0.2, 0.3 comes back as Pitch 0.1, Yaw −0.2 and Roll 0.3.
                    // World velocity 1, 2, 30 comes back as VelocityX 1, Y 30 and Z 2.
                    Assert.Equal(new[] { 0.1, -0.2, 0.3 }, new[] { Math.Round(info.Pitch, 5), Math.Round(info.Yaw, 5), Math.Round(info.Roll, 5) });
                    Assert.Equal(new[] { 1.0, 30, 2 }, new[] { info.VelocityX, info.VelocityY, info.VelocityZ });
                    Assert.Equal(new[] { 0.4, 0.6, 0.5 }, new[] { Math.Round(info.SpinX, 5), Math.Round(info.SpinY, 5), Math.Round(info.SpinZ, 5) });
                    // Local acceleration G, 2G, −G comes back as Lateral 1, Vertical −2 and
                    // Longitudinal 1.
                    Assert.Equal(new[] { 1.0, -2, 1 }, new[] { Math.Round(info.Lateral, 5), Math.Round(info.Vertical, 5), Math.Round(info.Longitudinal, 5) });
                    Assert.Equal(new[] { 11.0, 12, 13, 14 }, new[] { info.WheelSpeedFL, info.WheelSpeedFR, info.WheelSpeedRL, info.WheelSpeedRR });
                    Assert.Equal(new[] { 0.01, 0.02, 0.03, 0.04 }, new[] { Math.Round(info.SuspensionFL, 5), Math.Round(info.SuspensionFR, 5), Math.Round(info.SuspensionRL, 5), Math.Round(info.SuspensionRR, 5) });

                    WriteFloats(view, 6848, 20f, 3000f);
                    view.Write(6876, -1); // reverse
                    // The frame mark changes from 30 to 20, and that change lets the module take
                    // this second sample.
                    WriteFloats(view, 6920, 20f);
                    info = WaitForInfo(i => i.RPM == 3000);
                    Assert.Equal(new[] { 20.0, 0 }, new[] { info.Speed, info.Gear });

                    // An unchanged frame mark keeps the last values; the pause takes the car off track.
                    WriteFloats(view, 6848, 10f, 1000f);
                    view.Write(8, 3); // GAME_INGAME_PAUSED
                    // RPM stays 3000 although 1000 was written, because the mark at 6920 still
                    // holds 20 from the last frame.
                    info = WaitForInfo(i => !i.IsOnTrack);
                    Assert.Equal(3000, info.RPM);
                }
                finally
                {
                    ModuleManager.Stop();
                    map.Dispose();
                }
            }
        }

        [Fact]
        public void PibosoIsFoundByItsWindowAndReadsThePluginRecord()
        {
            MemoryMappedFile map;
            using (MemoryMappedViewAccessor view = CreateMap("KRProExportData", 112, out map))
            // The game is found by its window class, which holds spaces.
            using (StandInGame.FromImage("mxbikes", "032_Piboso.txt"))
            {
                try
                {
                    // IsOnTrack byte, then floats from offset 4 (Gear is an int at 88).
                    WriteFloats(view, 4, 0.5f, -0.2f, 0.3f, 10f, -20f, 90f, 0, 0, 0, 100f, 5f, 200f, 0f, 1f, 20f, 30f, 31f, 32f, 33f, 9000f, 20f);
                    // The 21 floats from offset 4 end at 88 (4 + 21 × 4), where the gear int goes.
                    // Five more floats follow from 92 up to the map's end at 112.
                    view.Write(88, 4);
                    // Throttle 1 and steering 0.25 are asserted, and the last float, at 108, is
                    // the time 12.5 s.
                    WriteFloats(view, 92, 1f, 0f, 0f, 0.25f, 12.5f);
                    // The on-track byte is written last.
                    view.Write(0, (byte)1);
                    // typeof(Program) makes the runtime load the assembly that declares Program
                    // before the manager starts.
                    GC.KeepAlive(typeof(Program));
                    // There is no Select here: the manager has to find the running game itself and
                    // choose the PIBOSO module, which the wait checks by key.
                    ModuleManager.Start(IntPtr.Zero);
                    TelemetryInfo info = WaitForInfo(i => ModuleManager.Telemetry.Key == "PIBOSO" && i.PacketTime == 12500);
                    Assert.True(info.IsOnTrack);
                    // The accelerations 0.5, −0.2 and 0.3 come back as Lateral −0.5, Vertical 0.2
                    // and Longitudinal 0.3. Pitch 10, roll −20 and yaw 90 degrees all change sign.
                    Assert.Equal(new[] { -0.5, 0.3, 0.2 }, new[] { Math.Round(info.Lateral, 5), Math.Round(info.Longitudinal, 5), Math.Round(info.Vertical, 5) });
                    Assert.Equal(new[] { -10.0, 20, -90 }, new[] { Math.Round(info.Pitch * 180 / Math.PI, 4), Math.Round(info.Roll * 180 / Math.PI, 4), Math.Round(info.Yaw * 180 / Math.PI, 4) });
                    // Position 100, 5, 200 and velocity 0, 1, 20 come back with Y and Z swapped.
                    Assert.Equal(new[] { 100.0, 200, 5 }, new[] { info.PositionX, info.PositionY, info.PositionZ });
                    Assert.Equal(new[] { 0.0, 20, 1 }, new[] { info.VelocityX, info.VelocityY, info.VelocityZ });
                    Assert.Equal(new[] { 4.0, 9000, 20, 1, 0.25 }, new[] { info.Gear, info.RPM, info.Speed, info.Throttle, info.Steering });

                    view.Write(88, 5);
                    // Time 13 s gives PacketTime 13000. It is written after the new gear, so the
                    // wait sees gear 5.
                    view.Write(108, 13f);
                    info = WaitForInfo(i => i.PacketTime == 13000);
                    Assert.Equal(5, info.Gear);

                    view.Write(0, (byte)0); // back in the pits
                    WaitForInfo(i => !i.IsOnTrack);
                }
                finally
                {
                    ModuleManager.Stop();
                    map.Dispose();
                }
            }
        }

        [Fact]
        public void ScsReadsThePluginRecord()
        {
            MemoryMappedFile map;
            using (MemoryMappedViewAccessor view = CreateMap("ETS2ExportData", 144, out map))
            {
                try
                {
                    // Heading 180 comes back as Yaw 0, and heading 90 below as −90, so yaw is
                    // heading − 180. Pitch keeps its sign, and roll −3 turns to 3.
                    WriteFloats(view, 36, 180f, 2f, -3f); // heading, pitch, roll in degrees
                    WriteFloats(view, 48, 10f, 0.5f, 20f); // world velocity
                    // Turns per second, each times 2π and reordered: SpinX from 0.1, SpinY from
                    // −0.3 and SpinZ from 0.2.
                    WriteFloats(view, 60, 0.1f, 0.2f, 0.3f); // angular velocity, rev/s
                    // 9.81 per g comes back, to four places, as Lateral −1, Vertical 2 and
                    // Longitudinal 1.
                    WriteFloats(view, 72, 9.81f, 19.62f, -9.81f); // acceleration
                    WriteFloats(view, 116, 22f, 1500f, 0.1f, 0.6f, 0.2f, 0f); // speed, rpm, steering, throttle, brake, clutch
                    // Gear 7 is an int at offset 140, the map's last four bytes.
                    view.Write(140, 7);
                    // The time stamp goes in last, and 5,000,000 µs is PacketTime 5000 ms.
                    view.Write(16, 5000000L); // raw_simulation_timestamp, µs
                    Select("ETS2");
                    TelemetryInfo info = WaitForInfo(i => i.PacketTime == 5000);
                    Assert.True(info.IsOnTrack);
                    Assert.Equal(new[] { 0.0, 2, 3 }, new[] { Math.Round(info.Yaw * 180 / Math.PI, 4), Math.Round(info.Pitch * 180 / Math.PI, 4), Math.Round(info.Roll * 180 / Math.PI, 4) });
                    Assert.Equal(new[] { 10.0, 20, 0.5 }, new[] { Math.Round(info.VelocityX, 5), Math.Round(info.VelocityY, 5), Math.Round(info.VelocityZ, 5) });
                    Assert.Equal(new[] { -1.0, 2, 1 }, new[] { Math.Round(info.Lateral, 4), Math.Round(info.Vertical, 4), Math.Round(info.Longitudinal, 4) });
                    Assert.Equal(new[] { 0.62832, -1.88496, 1.25664 }, new[] { Math.Round(info.SpinX, 5), Math.Round(info.SpinY, 5), Math.Round(info.SpinZ, 5) }); // 2π per turn
                    Assert.Equal(new[] { 22.0, 1500, 7 }, new[] { info.Speed, info.RPM, info.Gear });

                    // Heading 90 degrees turns the world velocity into the truck's frame.
                    view.Write(36, 90f);
                    view.Write(16, 6000000L);
                    info = WaitForInfo(i => i.PacketTime == 6000);
                    // At heading 90, the world velocity 10, 0.5, 20 comes back as VelocityX 20 and
                    // VelocityY −10.
                    Assert.Equal(new[] { -90.0, 20, -10 }, new[] { Math.Round(info.Yaw * 180 / Math.PI, 4), Math.Round(info.VelocityX, 4), Math.Round(info.VelocityY, 4) });

                    view.Write(120, 10f); // engine off: rpm under 30
                    WaitForInfo(i => !i.IsOnTrack);
                }
                finally
                {
                    ModuleManager.Stop();
                    map.Dispose();
                }
            }
        }

        /// <summary>Starts the module manager with the module selected; returns its Info from before.</summary>
        static TelemetryInfo Select(string key)
        {
            // typeof(Program) loads the assembly that declares Program before Start runs.
            GC.KeepAlive(typeof(Program));
            ModuleManager.Start(IntPtr.Zero);
            // Info is taken before Select so callers can wait for a record the module publishes
            // afterwards.
            TelemetryInfo before = ModuleManager.Get(key).Info;
            ModuleManager.Select(key);
            // Fails the test unless the manager really selected the module with this key.
            Assert.Equal(key, ModuleManager.Telemetry.Key);
            return before;
        }
    }
}
