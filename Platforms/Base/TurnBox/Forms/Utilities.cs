using System;
using System.Windows.Forms;

namespace Platforms.Base.TurnBox.Forms
{
    /// <summary>
    /// frmG27 names Utilities without a using of PlatformCommon; the forms' calls are these.
    /// </summary>
    static class Utilities
    {
        public static void FixChildControls(Control control, bool labels, bool buttons, bool textBoxes, bool lists)
        {
            PlatformCommon.Utilities.FixChildControls(control, labels, buttons, textBoxes, lists);
        }

        /// <summary>
        /// Runs the action on the control's thread and waits for it, so a worker's message box is
        /// answered before the worker goes on (frmFirmware closes itself after its last one).
        /// </summary>
        public static void ThreadSafe(Control control, Action action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }
    }
}
