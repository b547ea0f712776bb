/*
 * Runs each process-memory game module against a StandInGame, a process started under the game's
 * process name and loaded with an image of its memory, usually named by a .txt file. Run starts
 * that game before ModuleManager, waits for the expected module key, collects the first on-track
 * Info meeting each condition in turn, then ends the game and waits for the module to report it
 * gone. The tests compare the collected samples with the values the images hold. The emulator
 * tests read the status text of the module's Options instead, and one test selects its module by
 * hand, checks the bytes it patched and feeds it UDP datagrams.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.ProcessMemory;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    /// <summary>
    /// The process-memory game modules, selected by ModuleManager when the stand-in game runs
    /// under the game's process name with an image of the game's memory.
    /// </summary>
    public class MemoryModuleTests
    {
        /// <summary>
        /// For example Near(0.5, 0.5004) holds, while Near(0.5, 0.502) does not.
        /// </summary>
        static bool Near(double expected, double actual)
        {
            return Math.Abs(expected - actual) < 1e-3;
        }

        /// <summary>
        /// Starts the stand-in and ModuleManager, checks that the module with this key is selected,
        /// returns the first Info meeting each condition, and checks the module reports off track
        /// once the game ends.
        /// </summary>
        static TelemetryInfo[] Run(string processName, string image, string key, params Func<TelemetryInfo, bool>[] samples)
        {
            return Run(processName, image, key, null, samples);
        }

        /// <summary>As above; started runs once the module has attached to the game.</summary>
        static TelemetryInfo[] Run(string processName, string image, string key, Action started, params Func<TelemetryInfo, bool>[] samples)
        {
            Program.LoadSettings();
            TelemetryInfo[] found = new TelemetryInfo[samples.Length];
            // A name ending in .txt is an image file to load; anything else is the image text
            // itself, as the off-road test passes after editing it.
            StandInGame game = image.EndsWith(".txt") ? StandInGame.FromImage(processName, image) : new StandInGame(processName, image);
            // The game already runs when ModuleManager starts, so the first detection round can
            // find it.
            ModuleManager.Start(IntPtr.Zero);
            try
            {
                // Only the selected key is awaited here; its Info may still be off track.
                WaitForInfo(i => ModuleManager.Telemetry.Key == key, 15000);
                // Runs after selection and before any sample is awaited, so changes it makes to
                // the game's memory reach the sampling below.
                started?.Invoke();
                for (int n = 0; n < samples.Length; n++)
                    found[n] = WaitForInfo(i => ModuleManager.Telemetry.Key == key && i.IsOnTrack && samples[n](i), 15000);
                // Ending the game here checks that the module notices it has gone; the finally
                // block disposes it again in case a wait threw first.
                game.Dispose();
                WaitForInfo(i => !i.IsOnTrack && !ProcessMemory.IsRunning, 15000);
            }
            finally
            {
                game.Dispose();
                ModuleManager.Stop();
            }
            return found;
        }

        /// <summary>Whether the status text the module's Options shows meets the condition within 15 s.</summary>
        static bool WaitForStatus(Func<string, bool> condition)
        {
            // Reading Handle makes WinForms create the Options window, which no shown form has
            // done. The status is the text of its first child control, and Application.DoEvents is
            // handed to WaitUntil so pending window messages are processed while waiting.
            Control options = (Control)ModuleManager.Telemetry.GetObject("OPTIONS");
            IntPtr handle = options.Handle;
            return WaitUntil(() => condition(options.Controls[0].Text), 15000, Application.DoEvents, 5);
        }

        [Fact]
        public void Cyberpunk2077ReadsTheCarFromTheGamesMemory()
        {
            TelemetryInfo[] s = Run("Cyberpunk2077", "005_Cyberpunk2077.txt", "CYBERPUNK2077",
                i => Near(0.5, i.Yaw) && i.PositionX == 100, i => Near(0.1, i.Pitch) && i.PositionX == 101);
            Assert.Equal(200, s[0].PositionY, 3);
            Assert.Equal(202, s[1].PositionY, 3);
            // Lateral and Longitudinal are -sin and cos of the first sample's 0.5 yaw, about
            // -0.479 and 0.878.
            Assert.Equal(-Math.Sin(0.5), s[0].Lateral, 3);
            Assert.Equal(Math.Cos(0.5), s[0].Longitudinal, 3);
            Assert.Equal(20, s[0].VelocityY, 3);
            Assert.Equal(-0.1, s[0].SpinX, 3);
            Assert.Equal(13.5, s[0].WheelSpeedRR, 3);
            Assert.Equal(0.08, s[0].SuspensionFL, 3);
            Assert.Equal(3500, s[0].RPM);
            Assert.Equal(3, s[0].Gear);
            Assert.Equal(25, s[0].Speed);
            Assert.Equal(0.8, s[0].Throttle, 3);
            Assert.Equal(0.25, s[0].Steering, 3);
        }

        [Fact]
        public void Drift21ReadsTheCarThroughUnityPlayer()
        {
            TelemetryInfo[] s = Run("Drift21", "007_Drift21.txt", "DRIFT21",
                i => Near(-0.5, i.Yaw) && i.PositionX == 50, i => Near(-0.1, i.Pitch) && i.PositionX == 51);
            Assert.Equal(60, s[0].PositionZ, 3);
            Assert.Equal(21, s[1].VelocityY, 3);
            // Speed is the size of the second sample's velocity, with components 1 and 21: √(1 +
            // 441) ≈ 21.024.
            Assert.Equal(Math.Sqrt(1 + 21 * 21), s[1].Speed, 3);
            Assert.Equal(-0.3, s[0].SpinY, 3);
            Assert.Equal(5000, s[0].RPM);
            Assert.Equal(3, s[0].Gear);
            Assert.Equal(14, s[0].WheelSpeedRR, 3);
            Assert.Equal(0.15, s[0].SuspensionFL, 3);
        }

        [Fact]
        public void JDMReadsTheCarFromTheGamesMemory()
        {
            TelemetryInfo[] s = Run("JDM-Win64-Shipping", "022_JDM.txt", "JDM",
                i => Near(-0.5, i.Yaw) && Near(50, i.PositionX), i => Near(-0.1, i.Roll) && Near(51, i.PositionX));
            Assert.Equal(7, s[0].PositionZ, 3);
            Assert.Equal(25, s[0].VelocityX, 3);
            Assert.Equal(-0.2, s[0].SpinX, 3);
            Assert.Equal(1, s[0].Longitudinal, 3);
            Assert.Equal(6000, s[0].RPM);
            Assert.Equal(4, s[0].Gear);
            Assert.Equal(25, s[0].Speed, 3);
            Assert.Equal(24, s[0].WheelSpeedRR, 3);
            Assert.Equal(0.2, s[0].SuspensionFL, 3);
        }

        [Fact]
        public void Model2FindsTheEmulatorAndLocksItsRamPointer()
        {
            Program.LoadSettings();
            using (StandInGame.FromImage("emulator", "026_Model2.txt"))
            {
                ModuleManager.Start(IntPtr.Zero);
                try
                {
                    WaitForInfo(i => ModuleManager.Telemetry.Key == "MODEL2", 15000);
                    // This module is checked through the Options status text rather than an Info
                    // sample.
                    Assert.True(WaitForStatus(s => s.Contains("Main Pointer: 20000000")));
                }
                finally
                {
                    ModuleManager.Stop();
                }
            }
        }

        [Fact]
        public void SupermodelFindsTheEmulatorAndLocksItsRamPointer()
        {
            Program.LoadSettings();
            using (StandInGame.FromImage("Supermodel", "037_Supermodel.txt"))
            {
                ModuleManager.Start(IntPtr.Zero);
                try
                {
                    WaitForInfo(i => ModuleManager.Telemetry.Key == "MODEL3", 15000);
                    Assert.True(WaitForStatus(s => s.Contains("Pointer Locked: True")));
                }
                finally
                {
                    ModuleManager.Stop();
                }
            }
        }

        [Fact]
        public void NFSSEFindsTheGuestRamOfDOSBox()
        {
            TelemetryInfo[] s = Run("DOSBox", "029_NFSSE.txt", "NFSSE",
                i => Near(0, i.Yaw) && Near(10, i.PositionX), i => Near(-Math.PI / 6, i.Yaw) && Near(11, i.PositionX));
            Assert.Equal(20, s[0].PositionY, 3);
            Assert.Equal(30, s[0].VelocityY, 3);
            Assert.Equal(30, s[0].Speed, 3);
            // The second sample's yaw of -π/6 is -30°, and the SpinZ of π/18 is 10° expressed in
            // radians.
            Assert.Equal(Math.PI / 18, s[0].SpinZ, 3);
            Assert.Equal(-1, s[0].Lateral, 3);
            Assert.Equal(3000, s[0].RPM);
            Assert.Equal(3, s[0].Gear);
            Assert.Equal(0.5, s[0].Throttle);
            Assert.Equal(0.25, s[0].Steering);
        }

        [Fact]
        public void OffRoadDriveScansAgainUntilItFindsItsSignature()
        {
            // the game starts without the signature, which appears after the module has scanned
            byte[] signature = { 0x8D, 0x04, 0x90, 0x85, 0xC0, 0x74, 0x0A, 0x83, 0xC0, 0x04, 0x74, 0x05, 0x8B, 0x00 };
            string image = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "030_OFFROADDRIVE.txt"));
            // Prefixing the line for 0x10000104 with # keeps those bytes out of the game's memory
            // at startup; started writes the signature there later.
            Run("ShippingPC-PP3WorkGame", image.Replace("0x10000104 hex", "# 0x10000104 hex"), "OFFROADDRIVE", () =>
                {
                    // Waits for the module to attach, then 500 ms more so its first scan has run
                    // before the signature appears.
                    WaitForInfo(i => ProcessMemory.IsRunning, 15000);
                    Thread.Sleep(500);
                    ProcessMemory.SetBytes(0x10000104, signature, signature.Length);
                },
                // (the position's Y too: a read while the stand-in writes its first sample may hold X alone)
                // (its Info is the object it writes, which reads zero once the game has gone: the velocity is checked here)
                i => Near(0, i.Yaw) && Near(180, i.PositionX) && Near(90, i.PositionY) && Near(10, i.VelocityX) && Near(5, i.VelocityY),
                i => Near(0.5, i.Yaw) && Near(360, i.PositionX));
        }

        [Fact]
        public void RideReadsTheBikeOfRide4()
        {
            TelemetryInfo[] s = Run("ride4-Win64-Shipping", "034_RIDE.txt", "RIDE",
                i => Near(-0.5, i.Yaw) && Near(10, i.PositionX), i => Near(-0.1, i.Roll) && Near(11, i.PositionX));
            Assert.Equal(3, s[0].PositionZ, 3);
            Assert.Equal(20, s[0].VelocityX, 3);
            Assert.Equal(-0.3, s[0].SpinZ, 3);
            Assert.Equal(0, s[0].Vertical, 3);
            Assert.Equal(0.7, s[0].Throttle, 3);
            Assert.Equal(9000, s[0].RPM);
            Assert.Equal(4, s[0].Gear);
            Assert.Equal(50, s[0].Speed, 3);
            Assert.Equal(1, s[0].ABS);
        }

        [Fact]
        public void SpintiresReadsSnowRunnerAndAveragesTheRearWheels()
        {
            TelemetryInfo[] s = Run("SnowRunner", "036_Spintires.txt", "SPINTIRES",
                i => Near(-0.5, i.Yaw) && Near(10, i.PositionX), i => Near(-0.1, i.Roll) && Near(11, i.PositionX));
            Assert.Equal(20, s[0].PositionY, 3);
            Assert.Equal(4, s[0].VelocityY, 3);
            Assert.Equal(5, s[0].Speed, 3);
            Assert.Equal(-0.3, s[0].SpinY, 3);
            Assert.Equal(11, s[0].WheelSpeedFL, 3);
            Assert.Equal(13, s[0].WheelSpeedRR, 3);
            Assert.Equal(14.5, s[0].WheelSpeedRL, 3);
            Assert.Equal(0.3, s[0].SuspensionRR, 3);
            Assert.Equal(0.4, s[0].SuspensionRL, 3);
            Assert.Equal(0.6, s[0].Throttle, 3);
            Assert.Equal(3, s[0].Gear);
            Assert.Equal(2500, s[0].RPM);
        }

        [Fact]
        public void ForzaReadsHorizon5InMemoryMode()
        {
            Program.LoadSettings();
            ModuleManager.Start(IntPtr.Zero);
            // ModuleManager is started here only to reach this module's Options before Run, so
            // ListenMode is already 1 when Run has the module read the game.
            Forza.Options options = (Forza.Options)ModuleManager.Get("FORZA").GetObject("OPTIONS");
            options.ListenMode = 1;
            try
            {
                TelemetryInfo[] s = Run("ForzaHorizon5", "019_Forza.txt", "FORZA",
                    i => Near(0, i.Yaw) && Near(30, i.Speed), i => Near(-0.5, i.Yaw) && Near(32, i.Speed));
                Assert.Equal(25, s[0].VelocityX, 3);
                Assert.Equal(0.3, s[0].SpinX, 3);
                Assert.Equal(1, s[0].Vertical, 3);
                Assert.Equal(6500, s[0].RPM);
                Assert.Equal(4, s[0].Gear);
                Assert.Equal(0.9, s[0].Throttle, 3);
                Assert.Equal(0.4, s[0].SuspensionRR, 3);
                Assert.Equal(24, s[0].WheelSpeedRR, 3);
            }
            finally
            {
                // Reset even when Run fails, so later tests find ListenMode 0.
                options.ListenMode = 0;
            }
        }

        [Fact]
        public void ObdatoFindsDirt3ByItsWindowAndPatchesItsCode()
        {
            Program.LoadSettings();
            using (StandInGame.FromImage("dirt3_game", "004_Obdato_DiRT3.txt"))
            {
                // selected here rather than waiting for detection by its window class: no detection
                // after the first, which runs as the poll thread starts
                int detectRate = ModuleManager.DetectRateMs;
                // About 12.4 days (1,073,741,823 ms) between detection rounds, so none follows the
                // first.
                ModuleManager.DetectRateMs = int.MaxValue / 2;
                ModuleManager.Start(IntPtr.Zero);
                try
                {
                    // Lets the first detection round, run as the poll thread starts, finish before
                    // the selection by hand.
                    Thread.Sleep(500);
                    ModuleManager.Select("OBDATO");
                    // 0x1000010E is the last byte of the range checked below, so once it reads
                    // 0x90 the test takes the patch as written.
                    WaitForInfo(i => ProcessMemory.IsRunning && ProcessMemory.ProcessFileName == "dirt3_game" && ProcessMemory.GetByte(0x1000010E) == 0x90, 15000);
                    // Seven bytes, 0x10000108 through 0x1000010E, must all read 0x90, and the byte
                    // after them must read 0xC3.
                    for (long address = 0x10000108; address < 0x1000010F; address++)
                        Assert.Equal(0x90, ProcessMemory.GetByte(address));
                    Assert.Equal(0xC3, ProcessMemory.GetByte(0x1000010F));

                    // the game's legacy datagrams then feed the telemetry, two samples; a first one
                    // at game time 0 starts the module's clock (it keeps the last time it saw)
                    for (int n = 0; n <= 2; n++)
                    {
                        // 38 floats make a 152-byte datagram, copied in the machine's byte order.
                        // Slot 0 holds the game time n, slot 7 the speed 20·n, and slot 37 holds
                        // 300, which comes back as an RPM of 3000.
                        float[] legacy = new float[38];
                        legacy[0] = n;
                        legacy[7] = 20 * n;
                        legacy[8] = 1; legacy[10] = 10; // world velocity: 10 forward, 1 to the side (y is up)
                        legacy[33] = 3;
                        legacy[37] = 300;
                        byte[] datagram = new byte[legacy.Length * 4];
                        Buffer.BlockCopy(legacy, 0, datagram, 0, datagram.Length);
                        using (System.Net.Sockets.UdpClient game = new System.Net.Sockets.UdpClient())
                            game.Send(datagram, datagram.Length, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 11050));
                        if (n == 0)
                        {
                            // The unchecked time-0 datagram gets 200 ms to be received before the
                            // next one is sent.
                            Thread.Sleep(200);
                            continue;
                        }
                        // Waits for 20 and then 40, so each check sees the datagram just sent and
                        // not the one before.
                        TelemetryInfo info = WaitForInfo(i => i.Speed == 20 * n, 15000);
                        Assert.Equal(3000, info.RPM);
                        // The slip angle follows the world velocity, 10 forward and 1 sideways:
                        // -atan2(1, 10) ≈ -0.0997 rad.
                        Assert.Equal(-Math.Atan2(1, 10), info.SlipAngle, 5);
                        Assert.Equal("DIRT", info.Variant);
                    }
                }
                finally
                {
                    ModuleManager.Stop();
                    // The detection rate is static, so it is restored for the tests that follow.
                    ModuleManager.DetectRateMs = detectRate;
                }
            }
        }
    }
}
