using System;

/// <summary>
/// Range mapping and response curves. In the global namespace because ATTRACT and TurnBox call it as
/// Filter.X with only "using PlatformCommon;", while PlatformCommon.Filter is a namespace.
/// </summary>
public static class Filter
{
    /// <summary>Maps value linearly from inMin..inMax onto outMin..outMax (not clamped).</summary>
    public static double Map(double value, double inMin, double inMax, double outMin, double outMax)
    {
        return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
    }

    /// <summary>
    /// A response curve over -max..max (value clamped to it): linearity 0 is linear, below 0 the
    /// curve is flatter near zero and steeper near max (exponent 10^(-linearity/100)), above 0 the
    /// opposite. Values within deadband of zero give 0; offset is added to the result.
    /// </summary>
    public static double NonLinearScale(double value, double max, long linearity, double deadband, double offset)
    {
        if (max == 0 || Math.Abs(value) <= deadband)
            return offset;
        double x = Math.Min(1.0, Math.Abs(value) / Math.Abs(max));
        return Math.Sign(value) * Math.Abs(max) * Math.Pow(x, Math.Pow(10, -linearity / 100.0)) + offset;
    }
}
