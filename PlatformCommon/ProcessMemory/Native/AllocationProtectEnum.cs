/*
 * Win32 page-protection bits, which [Flags] lets you combine, as they appear in the two protection
 * fields of MEMORY_BASIC_INFORMATION.
 */
using System;

namespace PlatformCommon.ProcessMemory.Native
{
    /// <summary>Memory protection of a region (Win32 PAGE_* values).</summary>
    [Flags]
    public enum AllocationProtectEnum : uint
    {
        PAGE_NOACCESS = 0x01,
        PAGE_READONLY = 0x02,
        PAGE_READWRITE = 0x04,
        PAGE_WRITECOPY = 0x08,
        PAGE_EXECUTE = 0x10,
        PAGE_EXECUTE_READ = 0x20,
        PAGE_EXECUTE_READWRITE = 0x40,
        PAGE_EXECUTE_WRITECOPY = 0x80,
        /// <summary>
        /// Modifier bits such as this one are ORed onto a base protection, so test for them with a
        /// bitwise AND rather than with equality.
        /// </summary>
        PAGE_GUARD = 0x100,
        PAGE_NOCACHE = 0x200,
        PAGE_WRITECOMBINE = 0x400
    }
}
