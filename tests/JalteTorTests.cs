using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PlatformCommon;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    public class JalteTorTests
    {
        /// <summary>
        /// Writes a recording of one sample each rateMs (Lateral: the sample's time in s, Pitch:
        /// a thousandth of its index, negative), selects the module with it, as its options do, and
        /// plays.
        /// </summary>
        static void PlayRecording(int count, float rateMs, Action play)
        {
            string path = Path.Combine(Path.GetTempPath(), "jaltetor-test.fcr");
            List<TelemetryInfo> samples = new List<TelemetryInfo>();
            for (int i = 0; i < count; i++)
                samples.Add(new TelemetryInfo("JALTETOR") { IsOnTrack = true, PacketTime = (long)(i * rateMs), Lateral = i * rateMs / 1000, Pitch = -i * 0.001 });
            TelemetryUtilities.WriteTelemetryToFile(path, samples, rateMs);

            typeof(Program).ToString();
            ModuleManager.Start(IntPtr.Zero);
            ((JalteTor.Options)ModuleManager.Get("JALTETOR").GetObject("OPTIONS")).SetTelemetryFile(path);
            ModuleManager.Select("JALTETOR");
            try
            {
                play();
            }
            finally
            {
                ModuleManager.Stop();
                File.Delete(path);
            }
        }

        [Fact]
        public void PlaybackFollowsThePlayerPosition()
        {
            PlayRecording(100, 10f, () =>
            {
                // The JalteTor VR Player sends its state and position (ms) to UDP port 7755.
                TelemetryInfo info = Play("{\"state\":\"1\",\"position\":\"255\"}", i => i.IsOnTrack);
                Assert.Equal(0.25, info.Lateral, 9);
                Assert.Equal(-0.025, info.Pitch, 9);
                info = Play("{\"state\":\"2\",\"position\":\"500\"}", i => !i.IsOnTrack);
                Assert.Equal(0.5, info.Lateral, 9);
            });
        }

        [Fact]
        public void APlayerStartedAfterAnotherHasGoneDrivesThePlayback()
        {
            PlayRecording(600, 100f, () =>
            {
                // The SteamVR Media Player's video is at 2 s on; the VR-X Player's, at 30 s on, lies
                // elsewhere in its memory than the first player's.
                using (StandInGame.FromImage("steamvr_media_player", "020_SteamVRMediaPlayer.txt"))
                    WaitForInfo(i => i.IsOnTrack && i.Lateral >= 2, 15000);
                using (StandInGame first = StandInGame.FromImage("VR-X Player", "020_VRXPlayer.txt"))
                {
                    WaitForInfo(i => i.IsOnTrack && i.Lateral >= 30, 15000);
                    // Opened anew before the first is closed, the player keeps its video (at 25 s)
                    // elsewhere; where the first one's lay, other data (state 1, 10 s on).
                    string image = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "020_VRXPlayer.txt"))
                        .Replace("0x10104060 i64 0x10105000", "0x10104060 i64 0x10106000\n0x10106068 u8 1\n0x10106080 f64 25").Replace("f64 30", "f64 10");
                    using (new StandInGame("VR-X Player", image))
                    {
                        Thread.Sleep(7000);
                        first.Dispose();
                        Assert.Equal(25, WaitForInfo(i => i.IsOnTrack && i.Lateral < 30, 15000).Lateral, 1);
                    }
                }
            });
        }

        [Fact]
        public void AVideoClosedInTheMemoryPlayerStopsThePlayback()
        {
            // 8 s after the player's start its video is closed: the pointer chain then leads
            // through unmapped memory, which reads as zero.
            string image = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "020_SteamVRMediaPlayer.txt"))
                + "\nsample 8000\n0x10001000 i64 0\n";
            using (new StandInGame("steamvr_media_player", image))
                PlayRecording(600, 100f, () =>
                {
                    WaitForInfo(i => i.IsOnTrack && i.Lateral >= 2, 8000);
                    WaitForInfo(i => !i.IsOnTrack, 10000);
                });
        }

        static TelemetryInfo Play(string datagram, Func<TelemetryInfo, bool> until)
        {
            byte[] data = Encoding.UTF8.GetBytes(datagram);
            using (UdpClient player = new UdpClient())
            {
                Stopwatch watch = Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < 3000 && !until(ModuleManager.Telemetry.Info))
                {
                    player.Send(data, data.Length, "127.0.0.1", 7755);
                    Thread.Sleep(20);
                }
            }
            return ModuleManager.Telemetry.Info;
        }

        [Fact]
        public void ConverterOutputReadsBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "jaltetor-converter");
            Directory.CreateDirectory(dir);
            // Camera sensor exports: time stamp (ms), date, then the axes; the camera lies flat. The
            // gyro's last row is missing. Gravity is level (along Y) at 30 ms only, the orientation
            // unturned; all times count from each stream's first row.
            string accl = Path.Combine(dir, "GX01_ACCL.csv"), gyro = Path.Combine(dir, "GX01_GYRO.csv");
            string grav = Path.Combine(dir, "GX01_GRAV.csv"), cori = Path.Combine(dir, "GX01_CORI.csv");
            File.WriteAllText(accl, "cts,date,Accelerometer x,Accelerometer y,Accelerometer z,temperature\n");
            File.WriteAllText(gyro, "cts,date,Gyroscope x,Gyroscope y,Gyroscope z\n");
            File.WriteAllText(grav, "cts,date,Gravity x,Gravity y,Gravity z\n");
            File.WriteAllText(cori, "cts,date,w,x,y,z\n");
            for (int cts = 10; cts <= 50; cts += 10)
            {
                File.AppendAllText(accl, cts + ",d,9.80665,4.903325,0,30\n");
                if (cts < 50)
                    File.AppendAllText(gyro, cts + ",d,0.1,0.2,0.3\n");
                File.AppendAllText(grav, cts + (cts == 30 ? ",d,0,1,0\n" : ",d,0.5,0.866,0\n"));
                File.AppendAllText(cori, cts + ",d,1,0,0,0\n");
            }

            float rate;
            List<TelemetryInfo> samples = ConvertExports(dir, 0, out rate);
            // The camera mounted the other way round (Orientation 180 Deg): lateral turns with it.
            Assert.Equal(-0.5, ConvertExports(dir, 180, out rate)[2].Lateral, 5);
            Directory.Delete(dir, true);
            Assert.Equal(10f, rate);
            Assert.Equal(5, samples.Count);
            Assert.Equal(20, samples[2].PacketTime);
            Assert.True(samples[2].IsOnTrack);
            // Device Y is lateral, X vertical (1 g at rest reads 0), the spins turn the same way.
            Assert.Equal(0.5, samples[2].Lateral, 5);
            Assert.Equal(0, samples[2].Vertical, 5);
            Assert.Equal(-0.2, samples[2].SpinX, 5);
            Assert.Equal(0.1, samples[2].SpinZ, 5);
            Assert.Equal(0, samples[2].Roll, 5);
            Assert.Equal(0, samples[2].Pitch, 5);
        }

        /// <summary>
        /// Converts the camera exports GX01_*.csv in dir as the Converter's Import CSV... does, with
        /// the Orientation set, on a machine that writes a decimal comma (the exports' is a point);
        /// writes the .fcr and reads it back.
        /// </summary>
        static List<TelemetryInfo> ConvertExports(string dir, decimal orientation, out float rate)
        {
            string fcr = Path.Combine(dir, "GX01.fcr");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (JalteTor.Converter converter = new JalteTor.Converter())
                {
                    converter.Handle.ToString();
                    ((NumericUpDown)typeof(JalteTor.Converter).GetField("numericOrientation", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(converter)).Value = orientation;
                    typeof(JalteTor.Converter).GetMethod("LoadJalteTor", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(converter, new[] { "GPS5", "CORI", "ACCL", "GYRO", "GRAV" }.Select(name => Path.Combine(dir, "GX01_" + name + ".csv")).ToArray());
                    converter.ExportFCR(fcr);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            return TelemetryUtilities.ReadTelemetryFromFile(fcr, "JALTETOR", out rate);
        }
    }
}
