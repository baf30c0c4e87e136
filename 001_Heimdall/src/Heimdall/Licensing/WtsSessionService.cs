/*
 * Decides whether the current process runs in a Remote Desktop session. It maps the process ID to
 * a session ID, then looks that ID up in the local server's session list. The native session array
 * is read entry by entry and freed in a finally block. No state is kept between calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Heimdall.Licensing
{
    /// <summary>
    /// Holds the P/Invoke declarations for the Windows Terminal Services session API and the calls
    /// that map a process to its session, and tells whether this process runs over Remote Desktop.
    /// </summary>
    public static class WtsSessionService
    {
        private const int WtsUserName = 5;

        private enum WtsConnectState { Active, Connected, ConnectQuery, Shadow, Disconnected, Idle, Listen, Reset, Down, Init }

        private struct WtsSessionInfo
        {
            /// <summary>
            /// Field order and types must match the native WTS_SESSION_INFOA layout, since
            /// PtrToStructure reads each entry straight from the array.
            /// </summary>
            public uint SessionId; [MarshalAs(UnmanagedType.LPStr)] public string WinStationName; public WtsConnectState State;
        }

        [DllImport("wtsapi32.dll", EntryPoint = "WTSEnumerateSessionsA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern int EnumerateSessions(IntPtr server, int reserved, int version, ref IntPtr sessionInfo, ref int count);
        [DllImport("wtsapi32.dll", EntryPoint = "WTSQuerySessionInformationA", CharSet = CharSet.Ansi)]
        private static extern int QuerySessionInformation(IntPtr server, uint sessionId, int infoClass, out IntPtr buffer, out int bytesReturned);
        [DllImport("wtsapi32.dll", EntryPoint = "WTSFreeMemory")] private static extern void FreeMemory(IntPtr memory);
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId")] private static extern uint GetCurrentProcessId();
        [DllImport("kernel32.dll", EntryPoint = "ProcessIdToSessionId")] private static extern int ProcessIdToSessionId(uint processId, out uint sessionId);

        /// <summary>
        /// True when this process's session sits on a Remote Desktop window station ("RDP-...");
        /// false where the session API is absent.
        /// </summary>
        public static bool IsCurrentSessionRemote()
        {
            try
            {
                // A zero return means failure, which is reported as not remote.
                if (ProcessIdToSessionId(GetCurrentProcessId(), out uint sessionId) == 0)
                    return false;
                IntPtr buffer = IntPtr.Zero;
                int count = 0;
                // A zero server handle targets the local server, and the version argument must be
                // 1. A failure returns before the try block, so nothing is freed.
                if (EnumerateSessions(IntPtr.Zero, 0, 1, ref buffer, ref count) == 0)
                    return false;
                try
                {
                    // The stride is the marshaled struct size, including padding. On 64-bit it is
                    // 24 bytes (4 + 4 padding + 8 pointer + 4 enum + 4 padding), so entry 2 starts
                    // at offset 48.
                    int size = Marshal.SizeOf(typeof(WtsSessionInfo));
                    for (int i = 0; i < count; i++)
                    {
                        var info = (WtsSessionInfo)Marshal.PtrToStructure(buffer + i * size, typeof(WtsSessionInfo));
                        if (info.SessionId == sessionId)
                            return info.WinStationName != null && info.WinStationName.StartsWith("RDP-", StringComparison.OrdinalIgnoreCase);
                    }
                    return false;
                }
                finally
                {
                    // Runs on every exit from the try block, including the early return inside the
                    // loop.
                    FreeMemory(buffer);
                }
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Only a missing DLL or entry point is absorbed here; other exceptions propagate
                // to the caller.
                return false;
            }
        }
    }
}
