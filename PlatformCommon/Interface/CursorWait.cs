using System;
using System.Windows.Forms;

namespace PlatformCommon.Interface
{
    /// <summary>
    /// Shows the wait cursor (or the app-starting cursor) until disposed, then puts back the one
    /// shown before.
    /// </summary>
    public class CursorWait : IDisposable
    {
        readonly Cursor previous = Cursor.Current;

        public CursorWait(bool wait, bool appStarting)
        {
            if (wait)
                Cursor.Current = appStarting ? Cursors.AppStarting : Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = previous;
        }
    }
}
