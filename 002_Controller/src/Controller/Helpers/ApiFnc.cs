/*
 * Binds Windows APIs through P/Invoke: process and session ids, user and computer names, Remote
 * Desktop client-session queries, ARP lookup of a network address, screen metrics and
 * device-context capabilities. Some calls come in pairs that must both run. Memory from
 * WTSQuerySessionInformation goes back through WTSFreeMemory, and a DC from GetDC goes back
 * through ReleaseDC.
 */
using System;
using System.Net.NetworkInformation;
using System.Text;
using Microsoft.Win32;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Controller.Helpers
{
    public static class ApiFnc
    {
        private const int WTS_CLIENT_NAME = 14;

        private const int WTS_CURRENT_SERVER = 0;

        /// <summary>
        /// For both name calls, nSize goes in as the buffer size in characters. On return,
        /// GetUserName's count includes the terminating null and GetComputerName's does not.
        /// </summary>
        private const int NAME_BUFFER_SIZE = 31;

        private const int HORZRES = 8;

        /// <summary>
        /// Under display scaling these report the physical desktop size, while HORZRES on the same
        /// DC reports the scaled one, e.g. 1920 against 1536 at 125%.
        /// </summary>
        private const int DESKTOP_VERT_RES = 117;

        private const int DESKTOP_HORZ_RES = 118;

        [DllImport("Kernel32.dll")]
        private static extern uint GetCurrentProcessId();

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool GetUserName(StringBuilder lpBuffer, ref int nSize);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ProcessIdToSessionId(uint dwProcessId, out uint sessionId);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, uint sessionId, int wtsInfoClass,
            out IntPtr ppBuffer, out uint pBytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool GetComputerName(StringBuilder lpBuffer, ref int nSize);

        [DllImport("IPHlpAPI.dll", ExactSpelling = true)]
        private static extern int SendARP(uint destIp, uint srcIP, [Out] byte[] pMacAddr, ref uint phyAddrLen);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hdc);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int i);

        private struct SessionBuffer
        {
            public uint BufferSize;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] BufferData;
        }
    }
}
