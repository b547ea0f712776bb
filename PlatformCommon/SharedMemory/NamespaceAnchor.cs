namespace PlatformCommon.SharedMemory
{
    // Only the namespace is used (OFFROADDRIVE/Telemetry.cs names it in a using line).
    internal static class NamespaceAnchor
    {
    }
}
