using System;

namespace PlatformCommon.Remote
{
    /// <summary>The text that explains a member of the remote's settings enum.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }
}
