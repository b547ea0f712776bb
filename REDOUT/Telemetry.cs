using System;
using System.Diagnostics;
using PlatformCommon;

namespace REDOUT
{
    /// <summary>
    /// Redout's telemetry is not read: this only tells whether the game's process runs.
    /// IsInitialized follows it and the published values stay zero, off track.
    /// </summary>
    internal class Telemetry
    {
        const string processName = "redout-Win64-Shipping";

        bool isInitialized;
        public bool IsInitialized { get { return isInitialized; } }

        TelemetryInfo info;
        public TelemetryInfo Info { get { return info; } }

        TelemetryInfo newInfo;
        public TelemetryInfo NewInfo { get { return newInfo; } }

        // The process list is read at most once a second, not on every poll.
        Stopwatch checkWatch = new Stopwatch();

        public Telemetry(string key)
        {
            info = new TelemetryInfo(key);
            newInfo = new TelemetryInfo(key);
        }

        public void StartUp()
        {
            isInitialized = IsRunning();
        }

        public void Poll()
        {
            if (!checkWatch.IsRunning || checkWatch.ElapsedMilliseconds >= 1000)
            {
                isInitialized = IsRunning();
                checkWatch.Restart();
            }
        }

        public void ShutDown()
        {
            isInitialized = false;
        }

        static bool IsRunning()
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }
    }
}
