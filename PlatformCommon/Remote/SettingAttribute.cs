using System;

namespace PlatformCommon.Remote
{
    /// <summary>Marks a member of the remote's settings enum, with its value.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SettingAttribute : Attribute
    {
        public SettingAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
