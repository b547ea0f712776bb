using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PlatformCommon;
using PlatformCommon.Interface;
using Platforms.Base.K01;
using Xunit;

// The managers are static and WinForms wants one thread at a time: the tests run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ForceControl.Tests
{
    /// <summary>A game module whose telemetry the test sets, selected through ModuleManager as the host selects a module.</summary>
    class TestGame : IModule
    {
        public static TelemetryInfo Telemetry = new TelemetryInfo();
        public string Key { get { return "TESTGAME"; } }
        public string Name { get { return "Test Game"; } }
        public string Description { get { return ""; } }
        public string[] ProcessName { get { return null; } }
        public string[] WindowClass { get { return null; } }
        public string[] WindowTitle { get { return null; } }
        public TelemetryInfo Info { get { return Telemetry; } }
        public TelemetryInfo NewInfo { get { return Telemetry; } }
        public bool IsInitialized { get { return true; } }
        public void Init(IntPtr hWnd) { }
        public void Close() { }
        public void Poll() { }
        public object GetObject(string name) { return null; }
    }

    /// <summary>What the tests share: a K01 variant started as the main window starts it, and the waits.</summary>
    static class TestSetup
    {
        /// <summary>
        /// A variant as the main window runs it: named, its InitRequest raised and polled, with
        /// AutoConnect off (the test connects when it wants).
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

        /// <summary>Polls the platform as the main window does (each runs after every poll) until done; false after timeoutMs.</summary>
        internal static bool PollUntil(IPlatform platform, Func<bool> done, int timeoutMs, Action each = null)
        {
            return WaitUntil(done, timeoutMs, () => { platform.Poll(); Application.DoEvents(); each?.Invoke(); }, 1);
        }

        /// <summary>Whether the condition holds within timeoutMs; between tries each runs, then a sleep of sleepMs.</summary>
        internal static bool WaitUntil(Func<bool> condition, int timeoutMs = 8000, Action each = null, int sleepMs = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds >= timeoutMs)
                    return false;
                each?.Invoke();
                Thread.Sleep(sleepMs);
            }
            return true;
        }

        /// <summary>The selected module's published Info that passes the check, which must come within timeoutMs.</summary>
        internal static TelemetryInfo WaitForInfo(Func<TelemetryInfo, bool> check, int timeoutMs = 8000)
        {
            TelemetryInfo info = null;
            Assert.True(WaitUntil(() => (info = ModuleManager.Telemetry?.Info) != null && check(info), timeoutMs, null, 5), ModuleManager.Telemetry?.Key + "'s Info never passed the check");
            return info;
        }
    }
}
