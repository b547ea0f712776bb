namespace PlatformCommon
{
    /// <summary>
    /// A wave whose frequency may change from call to call without a jump: the angle is
    /// accumulated from the time between calls instead of computed from the absolute time.
    /// </summary>
    public class SmoothSignalGenerator
    {
        double angle;
        long lastTimeMs = -1;

        /// <summary>
        /// The wave (-1..1) at timeMs, running at frequency (Hz) since the last call, shifted by
        /// phase (rad).
        /// </summary>
        public double Generate(SignalGenerator.EffectType type, double frequency, double phase, long timeMs)
        {
            if (lastTimeMs >= 0)
                angle = (angle + 2 * System.Math.PI * frequency * (timeMs - lastTimeMs) / 1000.0) % (2 * System.Math.PI);
            lastTimeMs = timeMs;
            return SignalGenerator.Wave(type, angle + phase);
        }
    }
}
