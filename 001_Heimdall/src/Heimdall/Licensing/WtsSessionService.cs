using System;
using System.Runtime.InteropServices;

namespace Heimdall.Licensing
{
    /// <summary>
    /// Holds only P/Invoke declarations for the Windows Terminal Services session API and the calls
    /// that map a process to its session.
    /// </summary>
    public static class WtsSessionService
    {
        /// <summary>
        /// Info class value passed to QuerySessionInformation to request the session's user name as
        /// an ANSI string.
        /// </summary>
        private const int WtsUserName = 5;

        /// <summary>
        /// Member order must match the native WTS_CONNECTSTATE_CLASS values, because State is
        /// marshalled as its integer value; inserting or reordering members misreads every
        /// session's state.
        /// </summary>
        private enum WtsConnectState { Active, Connected, ConnectQuery, Shadow, Disconnected, Idle, Listen, Reset, Down, Init }

        /// <summary>
        /// Field order and types mirror the native ANSI session record, since an array of these is
        /// read from the buffer EnumerateSessions returns.
        /// </summary>
        private struct WtsSessionInfo
        {
            public uint SessionId; [MarshalAs(UnmanagedType.LPStr)] public string WinStationName; public WtsConnectState State;
        }

        /// <summary>
        /// Returns nonzero on success; every buffer it fills must be released with FreeMemory, not
        /// the managed allocator.
        /// </summary>
        [DllImport("wtsapi32.dll", EntryPoint = "WTSEnumerateSessionsA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern int EnumerateSessions(IntPtr server, int reserved, int version, ref IntPtr sessionInfo, ref int count);
        [DllImport("wtsapi32.dll", EntryPoint = "WTSQuerySessionInformationA", CharSet = CharSet.Ansi)]
        private static extern int QuerySessionInformation(IntPtr server, uint sessionId, int infoClass, out IntPtr buffer, out int bytesReturned);
        [DllImport("wtsapi32.dll", EntryPoint = "WTSFreeMemory")] private static extern void FreeMemory(IntPtr memory);
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId")] private static extern uint GetCurrentProcessId();
        [DllImport("kernel32.dll", EntryPoint = "ProcessIdToSessionId")] private static extern int ProcessIdToSessionId(uint processId, out uint sessionId);
    }
}
