using System.Diagnostics;

namespace PlatformCommon
{
    /// <summary>
    /// A timed vibration burst: StartLow/StartHigh play a sine for duration ms (0 = until Stop) at
    /// frequency Hz (0 = the low or high default); Process(level) samples it scaled by level/100
    /// (a negative level is full strength). Starting again while it plays extends it without a
    /// jump in the wave.
    /// </summary>
    public class RumbleGenerator
    {
        public const double LowFrequency = 15;
        public const double HighFrequency = 40;

        readonly Stopwatch watch = Stopwatch.StartNew();
        readonly SmoothSignalGenerator signal = new SmoothSignalGenerator();
        bool playing;
        double frequency;
        long endMs;

        public bool IsPlaying
        {
            get { return playing && (endMs < 0 || watch.ElapsedMilliseconds < endMs); }
        }

        public void StartLow(double duration, double frequency)
        {
            Start(duration, frequency > 0 ? frequency : LowFrequency);
        }

        public void StartHigh(double duration, double frequency)
        {
            Start(duration, frequency > 0 ? frequency : HighFrequency);
        }

        void Start(double duration, double frequency)
        {
            this.frequency = frequency;
            endMs = duration > 0 ? watch.ElapsedMilliseconds + (long)duration : -1;
            playing = true;
        }

        public double Process(double level)
        {
            if (!IsPlaying)
                return 0;
            return signal.Generate(SignalGenerator.EffectType.Sine, frequency, 0, watch.ElapsedMilliseconds) * (level < 0 ? 1 : level / 100.0);
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
