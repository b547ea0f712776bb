namespace PlatformCommon
{
    /// <summary>
    /// The cueing state the platform's motion logic reads and sets (rates, the pose and its strut
    /// positions, run and pause flags, clip flags). The cueing calculation itself (telemetry to
    /// pose) belongs to the platform's PollCueing.
    /// </summary>
    public class CueingManager
    {
        public object InfoLock { get; } = new object();
        public int HistorySamples { get; private set; }
        public double GeometryPeriod_ms { get; private set; }
        public double Period_ms { get; private set; }

        /// <summary>The pose cueing commands (after the geometry's limits).</summary>
        public GeometryInfo Info { get; set; } = new GeometryInfo();
        public double[] StrutPosition { get; set; }
        public double[] StrutGeometryEncoder { get; set; }
        public double[] StrutGeometryReference { get; set; }

        public bool IsRunning { get; set; }
        public bool IsPaused { get; set; }
        public bool RequestPause { get; set; }
        public bool IsPitchLimited { get; set; }
        public bool IsRollLimited { get; set; }
        public bool IsHeaveLimited { get; set; }
        public bool IsOnTrack { get; set; }
        public bool WasOnTrackOnce { get; set; }
        public double HeaveOffset { get; set; }
        public int ContourSyncEvents { get; set; }
        public int ContourSlowEvents { get; set; }

        public CueingManager(int historySamples)
        {
            HistorySamples = historySamples;
        }

        public void SetGeometrySampleRate(double period_ms, bool reset = true)
        {
            GeometryPeriod_ms = period_ms;
        }

        public void SetSampleRate(double period_ms)
        {
            Period_ms = period_ms;
        }

        public void SetSampleLimit(int samples)
        {
            HistorySamples = samples;
        }
    }
}
