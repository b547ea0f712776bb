/*
 * Checks how ModuleManager picks a telemetry module: the attract module chosen by hand, a module
 * whose process name matches a running process, and one matched by a StandInGame's window alone.
 * ProcessTestModule counts its Init, Close and Poll calls, so a test can see what ModuleManager
 * did to it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PlatformCommon;
using PlatformCommon.Interface;
using Xunit;
using static ForceControl.Tests.TestSetup;

namespace ForceControl.Tests
{
    /// <summary>A game module whose process name the test sets.</summary>
    class ProcessTestModule : IModule
    {
        /// <summary>
        /// Static, so the test can set the names without a reference to the instance ModuleManager
        /// holds; it is set back to null afterwards.
        /// </summary>
        public static string[] Names;
        public int InitCount, CloseCount, PollCount;

        public string Key { get { return "PROCESSTEST"; } }
        public string Name { get { return "Process Test"; } }
        public string Description { get { return ""; } }
        public string[] ProcessName { get { return Names; } }
        public string[] WindowClass { get { return null; } }
        public string[] WindowTitle { get { return null; } }
        public TelemetryInfo Info { get; } = new TelemetryInfo("PROCESSTEST");
        public TelemetryInfo NewInfo { get { return Info; } }
        /// <summary>
        /// True once Init has been called; Close does not clear it.
        /// </summary>
        public bool IsInitialized { get { return InitCount > 0; } }
        public void Init(IntPtr hWnd) { InitCount++; }
        public void Close() { CloseCount++; }
        public void Poll() { PollCount++; }
        public object GetObject(string name) { return null; }
    }

    public class ModuleTests
    {
        [Fact]
        public void AttractSelectedThroughModuleManagerMovesItsInfo()
        {
            Program.LoadSettings();
            ModuleManager.Start(IntPtr.Zero);
            try
            {
                ModuleManager.Select("ATTRACT");
                Assert.True(ModuleManager.IsAttract);
                Assert.True(WaitUntil(() => ModuleManager.Telemetry.IsInitialized && ModuleManager.Telemetry.Info.IsOnTrack));
                double pitch = ModuleManager.Telemetry.Info.Pitch, roll = ModuleManager.Telemetry.Info.Roll;
                // Both angles must change from the values just read, showing the attract module
                // moves pitch and roll alike.
                Assert.True(WaitUntil(() => ModuleManager.Telemetry.Info.Pitch != pitch && ModuleManager.Telemetry.Info.Roll != roll));
            }
            finally
            {
                ModuleManager.Stop();
            }
        }

        [Fact]
        public void ModuleOfARunningProcessIsSelectedAndAChoiceByHandHoldsWhileItRuns()
        {
            Program.LoadSettings();
            // The test process's own name, so the module's game counts as running for as long as
            // the test does.
            ProcessTestModule.Names = new[] { Process.GetCurrentProcess().ProcessName };
            int detectRate = ModuleManager.DetectRateMs;
            // 50 ms rounds, so the 500 ms sleep below spans about ten detection rounds.
            ModuleManager.DetectRateMs = 50;
            ModuleManager.Start(IntPtr.Zero);
            try
            {
                Assert.True(WaitUntil(() => ModuleManager.Telemetry?.Key == "PROCESSTEST"));
                var module = (ProcessTestModule)ModuleManager.Telemetry;
                Assert.True(WaitUntil(() => module.InitCount == 1 && module.PollCount > 1));
                ModuleManager.Select("ATTRACT");
                // Selecting by hand has already closed the detected module exactly once by the
                // time Select returns.
                Assert.Equal(1, module.CloseCount);
                // Several detection rounds later the game still runs, and the choice holds.
                Thread.Sleep(500);
                Assert.True(ModuleManager.IsAttract);
            }
            finally
            {
                // Cleared so the module no longer names the test process once this test is over.
                ProcessTestModule.Names = null;
                ModuleManager.Stop();
                ModuleManager.DetectRateMs = detectRate;
            }
        }

        [Fact]
        public void ModuleOfARunningGameWindowIsSelected()
        {
            Program.LoadSettings();
            // Euro Truck Simulator 2 is known by its window class only.
            using (new StandInGame("eurotrucks2", "window prism3d Euro Truck Simulator 2\n"))
            {
                ModuleManager.Start(IntPtr.Zero);
                try
                {
                    Assert.True(WaitUntil(() => ModuleManager.Telemetry?.Key == "ETS2"));
                }
                finally
                {
                    ModuleManager.Stop();
                }
            }
        }
    }
}
