using System.Windows.Forms;

namespace PlatformCommon
{
    /// <summary>
    /// A hotkey bound to an action (with its argument), e.g. a profile's selectprofile.
    /// </summary>
    public class HotKeyItem
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public string ActionKey { get; set; }
        public string ActionArgs { get; set; }
        public Keys HotKey { get; set; }
        public Keys ModifierKey { get; set; }
    }
}
