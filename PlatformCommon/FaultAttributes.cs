using System;

namespace PlatformCommon
{
    /// <summary>
    /// Describes a fault enum member; Safety faults are critical (they lock the platform's state).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FaultAttributes : Attribute
    {
        public string DisplayName { get; set; }
        public string Abbreviation { get; set; }
        public string Description { get; set; }
        public bool Safety { get; set; }
        public bool AutoClear { get; set; }
    }
}
