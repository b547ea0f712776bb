using System;

namespace PlatformCommon
{
    /// <summary>
    /// Periodic wave shapes for the generators.
    /// </summary>
    public class SignalGenerator
    {
        public enum EffectType
        {
            Sine
        }

        /// <summary>The wave of type at angle (rad), -1..1.</summary>
        public static double Wave(EffectType type, double angle)
        {
            return Math.Sin(angle);
        }
    }
}
