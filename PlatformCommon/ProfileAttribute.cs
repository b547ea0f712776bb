using System;

namespace PlatformCommon
{
    /// <summary>
    /// Describes a profile value (a member of a profile enum): its default, range, and how a
    /// profile page shows it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ProfileAttribute : Attribute
    {
        public string Key { get; set; }
        public bool Header { get; set; }
        public string HeaderText { get; set; }
        public bool Toggleable { get; set; }
        public bool DefaultToggle { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Units { get; set; }
        public string Tip { get; set; }
        public double DefaultValue { get; set; }
        public double Min { get; set; }
        public double Max { get; set; } = 100;
        public double OptimalStart { get; set; }
        public double OptimalEnd { get; set; }
        public double Scale { get; set; } = 1;
        public int[] SnapPoints { get; set; }
        public double SnapThresh { get; set; }
        public bool Collapsable { get; set; }
        public bool Visible { get; set; } = true;
        public string Parent { get; set; }
        /// <summary>Shown in simple mode as well as advanced.</summary>
        public bool Simple { get; set; }

        /// <summary>A stored value within Min..Max, which are in the shown units (stored / Scale).</summary>
        public double Clamp(double value)
        {
            return Math.Max(Min * Scale, Math.Min(Max * Scale, value));
        }
    }
}
