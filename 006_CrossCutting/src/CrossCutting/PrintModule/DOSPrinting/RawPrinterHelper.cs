/*
 * Declares the Windows spooler functions that send raw bytes to a named printer. A print job calls
 * OpenPrinter, StartDocPrinter, StartPagePrinter and WritePrinter, then EndPagePrinter,
 * EndDocPrinter and ClosePrinter, each end call closing what its start opened. Every import sets
 * SetLastError, so after a false return Marshal.GetLastWin32Error gives the reason.
 */
using System;
using System.Runtime.InteropServices;

namespace CrossCutting.PrintModule.DOSPrinting
{
    public static class RawPrinterHelper
    {
        /// <summary>
        /// The ANSI entry point marshals the printer name as an LPStr, so characters outside the
        /// system code page do not survive.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string printerName, out IntPtr printerHandle, IntPtr defaults);
        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool ClosePrinter(IntPtr printerHandle);
        /// <summary>
        /// Level 1 means docInfo is read as a DOC_INFO_1 structure.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool StartDocPrinter(IntPtr printerHandle, int level, [In][MarshalAs(UnmanagedType.LPStruct)] DocInfo docInfo);
        [DllImport("winspool.drv", EntryPoint = "EndDocPrinter", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool EndDocPrinter(IntPtr printerHandle);
        [DllImport("winspool.drv", EntryPoint = "StartPagePrinter", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool StartPagePrinter(IntPtr printerHandle);
        [DllImport("winspool.drv", EntryPoint = "EndPagePrinter", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool EndPagePrinter(IntPtr printerHandle);
        /// <summary>
        /// bytes must point to unmanaged or pinned memory holding count bytes; written reports how
        /// many bytes the spooler accepted.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "WritePrinter", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WritePrinter(IntPtr printerHandle, IntPtr bytes, int count, out int written);
        /// <summary>
        /// The sequential layout of three string fields matches DOC_INFO_1, so the field order must
        /// not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class DocInfo
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string DocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string OutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string DataType;
        }
    }
}
