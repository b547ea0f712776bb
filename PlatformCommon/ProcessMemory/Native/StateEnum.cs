namespace PlatformCommon.ProcessMemory.Native
{
    /// <summary>State of a region (Win32 MEM_* values).</summary>
    public enum StateEnum : uint
    {
        MEM_COMMIT = 0x1000,
        MEM_RESERVE = 0x2000,
        MEM_FREE = 0x10000
    }
}
