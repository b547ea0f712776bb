/*
 * Holds one queried memory region, with its fields laid out in declaration order so the marshaller
 * fills them directly from the native result.
 */
using System;
using System.Runtime.InteropServices;

namespace PlatformCommon.ProcessMemory.Native
{
    /// <summary>A memory region as VirtualQueryEx reports it (64-bit layout).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MEMORY_BASIC_INFORMATION
    {
        public ulong BaseAddress;
        public ulong AllocationBase;
        /// <summary>
        /// Field order and types fix the offset of every later field, so reordering or retyping one
        /// field shifts all the fields after it.
        /// </summary>
        public AllocationProtectEnum AllocationProtect;
        public ulong RegionSize;
        public StateEnum State;
        public AllocationProtectEnum Protect;
        public TypeEnum Type;
    }
}
