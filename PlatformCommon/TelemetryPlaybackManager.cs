using System;
using System.Collections.Generic;

namespace PlatformCommon
{
    /// <summary>
    /// Plays a telemetry recording (.fcr) in step with a video player: the player's state and
    /// position come in through Update, PollJalteTor makes Info the sample at that position.
    /// </summary>
    public static class TelemetryPlaybackManager
    {
        /// <summary>The player states as the video-player module reports them.</summary>
        public const int Stopped = 0, Playing = 1, Paused = 2;

        static readonly object sync = new object();
        static List<TelemetryInfo> samples = new List<TelemetryInfo>();
        static float sampleRateMs;
        static int state;
        static double positionMs;

        /// <summary>A new object every poll: the module scales it in place.</summary>
        public static TelemetryInfo Info { get; private set; } = new TelemetryInfo("JALTETOR");

        /// <summary>
        /// Loads the recording; the one loaded before stays if this one cannot be read.
        /// </summary>
        public static void Load(string path)
        {
            float rate;
            List<TelemetryInfo> loaded = TelemetryUtilities.ReadTelemetryFromFile(path, "JALTETOR", out rate);
            lock (sync)
            {
                samples = loaded;
                sampleRateMs = rate;
            }
        }

        /// <summary>The player's state (Stopped, Playing, Paused) and position in ms.</summary>
        public static void Update(int playerState, double playerPositionMs)
        {
            lock (sync)
            {
                state = playerState;
                positionMs = playerPositionMs;
            }
        }

        /// <summary>Forgets the player (stopped at 0); the recording stays loaded.</summary>
        public static void Reset()
        {
            Update(Stopped, 0);
            Info = new TelemetryInfo("JALTETOR");
        }

        /// <summary>
        /// The sample at the player's position: on track while playing, held off track while
        /// paused; cleared when stopped, before the first sample or past the last.
        /// </summary>
        public static void PollJalteTor()
        {
            lock (sync)
            {
                int index = sampleRateMs > 0 ? (int)Math.Floor(positionMs / sampleRateMs) : -1;
                TelemetryInfo info = new TelemetryInfo("JALTETOR");
                if (state != Stopped && index >= 0 && index < samples.Count)
                {
                    info = new TelemetryInfo(samples[index]);
                    info.IsOnTrack = info.IsOnTrack && state == Playing;
                }
                Info = info;
            }
        }
    }
}
