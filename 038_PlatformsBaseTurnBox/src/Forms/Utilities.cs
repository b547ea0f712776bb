using System;
using System.Windows.Forms;

namespace Platforms.Base.TurnBox.Forms
{
    /// <summary>
    /// frmG27 names Utilities without a using of PlatformCommon; the forms' calls go on to
    /// PlatformCommon.Utilities.
    /// </summary>
    static class Utilities
    {
        public static void FixChildControls(Control control, bool a, bool b, bool c, bool d)
        {
            PlatformCommon.Utilities.FixChildControls(control, a, b, c, d);
        }

        public static void ThreadSafe(Control control, Action action)
        {
            PlatformCommon.Utilities.ThreadSafe(control, action);
        }
    }
}
