using System;
using System.Drawing;
using System.Threading;

namespace PlatformCommon.Interface
{
    /// <summary>
    /// What the host and the pages use of a platform (K01 and TurnBox bases).
    /// </summary>
    public interface IPlatform
    {
        string Name { get; set; }
        PlatformDescription Description { get; }
        Bitmap Image { get; }
        IntPtr MainWindowHandle { get; set; }
        bool IsInitialized { get; }
        bool IsConnected { get; }
        int PollRate { get; }
        ThreadPriority PollPriority { get; }
        Type ControlPanel { get; }
        Type TreePanel { get; }
        void Poll();
        object GetObject(string objectName);
    }
}
