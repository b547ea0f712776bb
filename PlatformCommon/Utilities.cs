using System;
using System.Runtime.InteropServices;

namespace PlatformCommon
{
    /// <summary>
    /// Shared helpers; the platforms' helpers are in Utilities.Platform.cs.
    /// </summary>
    public static partial class Utilities
    {
        /// <summary>
        /// Marshals the bytes from offset into a struct of T's layout (MarshalAs arrays included).
        /// </summary>
        public static T ByteToStruct<T>(byte[] bytes, int offset) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, offset, buffer, size);
                return (T)Marshal.PtrToStructure(buffer, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
