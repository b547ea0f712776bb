namespace PlatformCommon.SharedMemory
{
    // Only the namespace is used (030 Telemetry.cs names it in a using line).
    internal static class NamespaceAnchor
    {
    }
}
