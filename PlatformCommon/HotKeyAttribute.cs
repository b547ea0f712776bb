using System;
using System.Windows.Forms;

namespace PlatformCommon
{
    /// <summary>
    /// Gives a hotkey enum member its name, category, the action it runs and its default keys.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HotKeyAttribute : Attribute
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string ActionKey { get; set; }
        public Keys DefaultHotKey { get; set; }
        public Keys DefaultModifierKey { get; set; }
    }
}
