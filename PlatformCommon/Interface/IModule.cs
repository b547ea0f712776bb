using System;

namespace PlatformCommon.Interface
{
    /// <summary>
    /// A game telemetry module. The host matches ProcessName (and WindowClass, WindowTitle) against
    /// what runs, calls Init when the module is selected, Poll periodically and Close when another
    /// module is selected or the program ends.
    /// </summary>
    public interface IModule
    {
        string Key { get; }
        string Name { get; }
        string Description { get; }
        string[] ProcessName { get; }
        string[] WindowClass { get; }
        string[] WindowTitle { get; }
        TelemetryInfo Info { get; }
        TelemetryInfo NewInfo { get; }
        bool IsInitialized { get; }
        void Init(IntPtr hWnd);
        void Close();
        void Poll();
        object GetObject(string name);
    }
}
