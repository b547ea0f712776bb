/*
 * Holds the platform's running flags and limits, with one stopwatch behind each *Running property.
 * Setting a flag true starts its watch from zero, but only if it is stopped; setting it false
 * stops the watch and zeroes it. The Is* properties compare a watch's elapsed time against the
 * configured limits on every read. Nothing is recomputed in the background.
 */
using System;
using System.Diagnostics;

namespace PlatformCommon
{
    /// <summary>
    /// The platform's running values: relay state, the park and motion timeouts (setting a
    /// *Running flag starts or stops its timer) and the motion button.
    /// </summary>
    public class ParameterManager
    {
        readonly Stopwatch relay1Watch = new Stopwatch();
        readonly Stopwatch parkWatch = new Stopwatch();
        readonly Stopwatch motionWatch = new Stopwatch();
        readonly Stopwatch offTrackWatch = new Stopwatch();

        /// <summary>How long before a motion timeout its warning is given.</summary>
        public double MotionTimeoutWarningSeconds = 60;
        /// <summary>
        /// Seconds before the off-track timeout at which its warning begins.
        /// </summary>
        public double MotionTimeoutOffTrackWarningSeconds = 10;

        public bool Relay1 { get; set; }
        public bool Relay1Real { get; set; }
        public bool RotationCalibrated { get; set; }
        public MotionButton MotionButton { get; } = new MotionButton();
        public double MotionTimeoutMinutes { get; set; }
        public double MotionTimeoutOffTrackSeconds { get; set; }
        public bool MotionTimeoutWarning { get; set; }
        public bool MotionTimeoutOffTrackWarning { get; set; }

        /// <summary>
        /// Setting true on a running watch keeps its elapsed time. Setting false always resets, so
        /// Elapsed reads zero once stopped.
        /// </summary>
        static void Run(Stopwatch watch, bool running)
        {
            if (running && !watch.IsRunning)
                watch.Restart();
            else if (!running)
                watch.Reset();
        }

        public bool Relay1Running
        {
            get { return relay1Watch.IsRunning; }
            set { Run(relay1Watch, value); }
        }

        public TimeSpan Relay1Elapsed { get { return relay1Watch.Elapsed; } }

        public bool ParkTimeoutRunning
        {
            get { return parkWatch.IsRunning; }
            set { Run(parkWatch, value); }
        }

        public TimeSpan ParkTimeoutElapsed { get { return parkWatch.Elapsed; } }

        /// <summary>Starting the motion timeout arms its warning.</summary>
        public bool MotionTimeoutRunning
        {
            get { return motionWatch.IsRunning; }
            // The warning flag is set only on a stopped-to-running change. Setting
            // MotionTimeoutWarning false while the timer runs silences IsMotionTimeoutWarning
            // until the next start.
            set { if (value && !motionWatch.IsRunning) MotionTimeoutWarning = true; Run(motionWatch, value); }
        }

        public bool MotionTimeoutOffTrackRunning
        {
            get { return offTrackWatch.IsRunning; }
            set { if (value && !offTrackWatch.IsRunning) MotionTimeoutOffTrackWarning = true; Run(offTrackWatch, value); }
        }

        /// <summary>
        /// A limit of zero or less turns the motion timeout off even while its watch runs.
        /// </summary>
        public bool IsMotionTimeoutActive { get { return MotionTimeoutRunning && MotionTimeoutMinutes > 0; } }
        /// <summary>
        /// Example: 5 minutes with a 60 s warning gives 300 - 60 = 240, so this is true from 240 s
        /// elapsed. A limit under one minute gives a negative threshold, which is true at once.
        /// </summary>
        public bool IsMotionTimeoutWarning { get { return MotionTimeoutWarning && motionWatch.Elapsed.TotalSeconds >= MotionTimeoutMinutes * 60 - MotionTimeoutWarningSeconds; } }
        /// <summary>
        /// Not gated by running or by the limit. With MotionTimeoutMinutes at 0 this is true even
        /// on a stopped watch (0 &gt;= 0), so read it together with IsMotionTimeoutActive.
        /// </summary>
        public bool IsMotionTimeoutExpired { get { return motionWatch.Elapsed.TotalMinutes >= MotionTimeoutMinutes; } }

        public bool IsMotionTimeoutOffTrackActive { get { return MotionTimeoutOffTrackRunning && MotionTimeoutOffTrackSeconds > 0; } }
        /// <summary>
        /// Example: a 30 s limit with a 10 s warning is true from 20 s elapsed.
        /// </summary>
        public bool IsMotionTimeoutOffTrackWarning { get { return MotionTimeoutOffTrackWarning && offTrackWatch.Elapsed.TotalSeconds >= MotionTimeoutOffTrackSeconds - MotionTimeoutOffTrackWarningSeconds; } }
        public bool IsMotionTimeoutOffTrackExpired { get { return offTrackWatch.Elapsed.TotalSeconds >= MotionTimeoutOffTrackSeconds; } }
    }
}
