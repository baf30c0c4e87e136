/*
 * Holds low-level helpers: a P/Invoke declaration for ntdll's NtQueryVirtualMemory, which writes
 * region information into a buffer the caller supplies, and the packed 64-bit and 32-bit layouts
 * that buffer can take. It also has a pointer-based address lookup and a string fetch run through
 * MethodInterpreter.
 */
using System;

internal static partial class NativeImageSections
{
    private static readonly ImageSectionTable.SectionEntry[] Sections;

    /// <summary>
    /// Returns an NTSTATUS where zero means success, and returnLength reports how many bytes were
    /// written.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ntdll.dll", EntryPoint = "NtQueryVirtualMemory")]
    private static extern uint NtQueryVirtualMemory(nint processHandle, nint baseAddress, uint informationClass, nint buffer, uint bufferLength, out uint returnLength);

    /// <summary>
    /// Returns the address of the pinned field imageBaseAnchor, not a value queried from the OS; the
    /// address is only stable while pinned, so it is valid only as a number after return.
    /// </summary>
    public static unsafe long GetImageBase()
    {
        fixed (byte* a = &imageBaseAnchor) {
            return (long)a;
        }
    }

    public static class StringTable
    {
        public static object[] Values;

        public static string GetString()
        {
            // The interpreter's result is cast to string, so a result that is neither null nor a
            // string throws InvalidCastException.
            return (string)new MethodInterpreter().Run(null, 10244527);
        }

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        internal delegate void Callback();
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct MemoryBasicInformation64
    {
        /// <summary>
        /// Pack=1 turns off automatic padding, so Alignment1 and Alignment2 are declared by hand to
        /// keep the later ulong fields at their expected offsets.
        /// </summary>
        public ulong BaseAddress;
        public ulong AllocationBase;
        public uint AllocationProtect;
        public uint Alignment1;
        public ulong RegionSize;
        public uint State;
        public uint Protect;
        public uint Type;
        public uint Alignment2;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    internal struct MemoryBasicInformation32
    {
        public uint BaseAddress;
        public uint AllocationBase;
        public uint AllocationProtect;
        public uint RegionSize;
        public uint State;
        public uint Protect;
        public uint Type;
    }
}
