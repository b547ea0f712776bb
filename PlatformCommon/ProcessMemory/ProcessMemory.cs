using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using PlatformCommon.ProcessMemory.Native;

namespace PlatformCommon.ProcessMemory
{
    /// <summary>
    /// Reads (and patches) the memory of the attached game process: attach by process name or
    /// window, find byte signatures, walk pointer chains and read values and structs.
    /// A failed read gives zero, as the modules expect (they check for it); a failed write throws;
    /// a signature or region not found gives 0 or -1.
    /// </summary>
    public static class ProcessMemory
    {
        const uint PROCESS_VM_OPERATION = 0x0008, PROCESS_VM_READ = 0x0010, PROCESS_VM_WRITE = 0x0020, PROCESS_QUERY_INFORMATION = 0x0400;
        const int ScanChunk = 4 << 20;

        [DllImport("kernel32", SetLastError = true)]
        static extern IntPtr OpenProcess(uint access, bool inheritHandle, int processId);

        [DllImport("kernel32", SetLastError = true)]
        static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32", SetLastError = true)]
        static extern bool ReadProcessMemory(IntPtr process, IntPtr address, [Out] byte[] buffer, IntPtr size, out IntPtr read);

        [DllImport("kernel32", SetLastError = true)]
        static extern bool WriteProcessMemory(IntPtr process, IntPtr address, byte[] buffer, IntPtr size, out IntPtr written);

        [DllImport("kernel32", SetLastError = true)]
        static extern IntPtr VirtualQueryEx(IntPtr process, IntPtr address, out MEMORY_BASIC_INFORMATION info, IntPtr length);

        [DllImport("user32", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr window, out int processId);

        static IntPtr handle = IntPtr.Zero;

        /// <summary>The attached process, or null.</summary>
        public static Process Process { get; private set; }

        /// <summary>True while the attached process runs.</summary>
        public static bool IsRunning
        {
            get
            {
                try
                {
                    return Process != null && handle != IntPtr.Zero && !Process.HasExited;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>The attached process's name, lower case.</summary>
        public static string ProcessName { get; private set; } = "";

        /// <summary>The attached process's executable file name without extension, lower case.</summary>
        public static string ProcessFileName { get; private set; } = "";

        /// <summary>Attaches to the first running process with one of these names.</summary>
        public static bool Find(string[] processNames)
        {
            if (processNames == null)
                return false;
            foreach (string name in processNames)
            {
                Process process = Process.GetProcessesByName(name).FirstOrDefault();
                if (process != null)
                    return Attach(process);
            }
            return false;
        }

        /// <summary>Attaches to the process owning the window with this class (and title, if not null).</summary>
        public static bool Find(string windowClass, string windowTitle)
        {
            IntPtr window = FindWindow(windowClass, windowTitle);
            if (window == IntPtr.Zero)
                return false;
            GetWindowThreadProcessId(window, out int processId);
            try
            {
                return Attach(Process.GetProcessById(processId));
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        static bool Attach(Process process)
        {
            if (IsRunning && Process.Id == process.Id)
                return true;
            if (handle != IntPtr.Zero)
                CloseHandle(handle);
            handle = OpenProcess(PROCESS_VM_OPERATION | PROCESS_VM_READ | PROCESS_VM_WRITE | PROCESS_QUERY_INFORMATION, false, process.Id);
            Process = handle == IntPtr.Zero ? null : process;
            ProcessName = Process == null ? "" : process.ProcessName.ToLowerInvariant();
            ProcessFileName = ProcessName;
            try
            {
                ProcessFileName = Path.GetFileNameWithoutExtension(process.MainModule.FileName).ToLowerInvariant();
            }
            catch (Exception)
            {
            }
            return Process != null;
        }

        #region Signatures and regions

        /// <summary>Byte length of a hex pattern such as "48 8D 1D ? ? ? ?".</summary>
        public static int HexLen(string hexPattern)
        {
            return ParsePattern(hexPattern).Length;
        }

        /// <summary>Hex bytes separated by spaces; "?" or "??" matches any byte (null).</summary>
        static byte?[] ParsePattern(string hexPattern)
        {
            return hexPattern.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim('?').Length == 0 ? (byte?)null : Convert.ToByte(s, 16)).ToArray();
        }

        /// <summary>Address of the first match of the pattern in the process's memory, or 0.</summary>
        public static long FindKey(string hexPattern)
        {
            return FindKey(hexPattern, -1, -1, -1);
        }

        public static long FindKey(byte[] pattern)
        {
            return FindKey(pattern, -1, -1, -1);
        }

        /// <summary>Address of the first match at or after the address start (-1: from the lowest), or 0.</summary>
        public static long FindKey(byte[] pattern, int start)
        {
            return FindKey(pattern, start, -1, -1);
        }

        public static long FindKey(byte[] pattern, int start, int end, int index)
        {
            return Scan(pattern.Select(b => (byte?)b).ToArray(), start, end, index);
        }

        /// <summary>
        /// Address of a match between the addresses start and end (-1: no bound), the index-th
        /// from the lowest (-1: the first), or 0.
        /// </summary>
        public static long FindKey(string hexPattern, int start, int end, int index)
        {
            return Scan(ParsePattern(hexPattern), start, end, index);
        }

        /// <summary>Address of the first match inside the loaded module of this name, or 0.</summary>
        public static long FindKey(string hexPattern, string moduleName)
        {
            return FindKey(hexPattern, moduleName, -1);
        }

        /// <summary>As above, from the offset start in the module (-1: its beginning).</summary>
        public static long FindKey(string hexPattern, string moduleName, int start)
        {
            if (!IsRunning)
                return 0;
            Process.Refresh();
            ProcessModule module = Process.Modules.Cast<ProcessModule>()
                .FirstOrDefault(m => string.Equals(m.ModuleName, moduleName, StringComparison.OrdinalIgnoreCase));
            if (module == null)
                return 0;
            long from = module.BaseAddress.ToInt64() + Math.Max(0, start);
            return Scan(ParsePattern(hexPattern), from, module.BaseAddress.ToInt64() + module.ModuleMemorySize, -1);
        }

        static long Scan(byte?[] pattern, long start, long end, int index)
        {
            if (!IsRunning || pattern.Length == 0)
                return 0;
            long address = Math.Max(0, start);
            long limit = end < 0 ? long.MaxValue : end;
            int found = 0;
            while (address < limit && Query(address, out MEMORY_BASIC_INFORMATION info))
            {
                long regionEnd = (long)(info.BaseAddress + info.RegionSize);
                if (info.State == StateEnum.MEM_COMMIT && (info.Protect & (AllocationProtectEnum.PAGE_NOACCESS | AllocationProtectEnum.PAGE_GUARD)) == 0)
                {
                    // chunks overlap by the pattern length, so a match across a chunk border is found
                    for (long chunk = address; chunk < Math.Min(regionEnd, limit); chunk += ScanChunk)
                    {
                        int size = (int)Math.Min(ScanChunk + pattern.Length - 1, Math.Min(regionEnd, limit) - chunk);
                        byte[] buffer = new byte[size];
                        if (!ReadProcessMemory(handle, new IntPtr(chunk), buffer, new IntPtr(size), out IntPtr read))
                            continue;
                        for (int i = 0; i + pattern.Length <= size; i++)
                        {
                            int j = 0;
                            while (j < pattern.Length && (pattern[j] == null || pattern[j] == buffer[i + j]))
                                j++;
                            if (j == pattern.Length && found++ >= index)
                                return chunk + i;
                        }
                    }
                }
                address = regionEnd;
            }
            return 0;
        }

        static bool Query(long address, out MEMORY_BASIC_INFORMATION info)
        {
            return VirtualQueryEx(handle, new IntPtr(address), out info, new IntPtr(Marshal.SizeOf(typeof(MEMORY_BASIC_INFORMATION)))) != IntPtr.Zero
                && info.RegionSize > 0;
        }

        /// <summary>
        /// Base address of the first region at or after start of at least minSize bytes with
        /// this protection, type and state, or -1.
        /// </summary>
        public static long FindFirstRegion(long minSize, long start, AllocationProtectEnum protect, TypeEnum type, StateEnum state)
        {
            long address = Math.Max(0, start);
            while (IsRunning && Query(address, out MEMORY_BASIC_INFORMATION info))
            {
                if ((long)info.RegionSize >= minSize && info.Protect == protect && info.Type == type && info.State == state)
                    return (long)info.BaseAddress;
                address = (long)(info.BaseAddress + info.RegionSize);
            }
            return -1;
        }

        #endregion

        #region Reading and writing

        /// <summary>The bytes at this address; zeros where they cannot be read.</summary>
        static byte[] Read(long address, int size)
        {
            byte[] buffer = new byte[size];
            if (!IsRunning || !ReadProcessMemory(handle, new IntPtr(address), buffer, new IntPtr(size), out IntPtr read))
                Array.Clear(buffer, 0, size);
            return buffer;
        }

        /// <summary>The struct T read from this address (marshalled, arrays included).</summary>
        public static T Get<T>(long address) where T : struct
        {
            byte[] buffer = Read(address, Marshal.SizeOf(typeof(T)));
            GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(pinned.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                pinned.Free();
            }
        }

        public static byte GetByte(long address) { return Read(address, 1)[0]; }

        public static sbyte GetSByte(long address) { return (sbyte)Read(address, 1)[0]; }

        public static short GetInt16(long address) { return BitConverter.ToInt16(Read(address, 2), 0); }

        public static ushort GetUInt16(long address) { return BitConverter.ToUInt16(Read(address, 2), 0); }

        public static int GetInt(long address) { return BitConverter.ToInt32(Read(address, 4), 0); }

        public static uint GetUInt(long address) { return BitConverter.ToUInt32(Read(address, 4), 0); }

        public static long GetLong(long address) { return BitConverter.ToInt64(Read(address, 8), 0); }

        public static double GetDouble(long address) { return BitConverter.ToDouble(Read(address, 8), 0); }

        public static float GetFloat(long address) { return GetFloat(address, false); }

        /// <summary>The float at this address; bigEndian for the byte order of emulated big-endian machines.</summary>
        public static float GetFloat(long address, bool bigEndian)
        {
            byte[] bytes = Read(address, 4);
            if (bigEndian)
                Array.Reverse(bytes);
            return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>Writes the first length bytes of data at this address (e.g. patches game code).</summary>
        public static void SetBytes(long address, byte[] data, int length)
        {
            if (!IsRunning || !WriteProcessMemory(handle, new IntPtr(address), data, new IntPtr(length), out IntPtr written))
                throw new InvalidOperationException("Cannot write " + length + " bytes at 0x" + address.ToString("X"));
        }

        #endregion
    }
}
