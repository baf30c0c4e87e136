using System;
using System.Runtime.InteropServices;

namespace Controller.Helpers
{
    public class ComMessageFilter : IComFrameNotifier
    {
        /// <summary>
        /// Only one message filter is active per thread. The old filter comes back through
        /// oldMessageFilter and is needed to restore it.
        /// </summary>
        [DllImport("Ole32.dll")]
        private static extern int CoRegisterMessageFilter(IComFrameNotifier newFilter,
            out IComFrameNotifier oldMessageFilter);

        private const int SERVERCALL_ISHANDLED = 0;
        private const int SERVERCALL_RETRYLATER = 2;
        private const int PENDINGMSG_WAITDEFPROCESS = 2;

        /// <summary>
        /// Installs the filter on the calling (STA) thread, so calls that a busy COM server
        /// (Excel) rejects are retried instead of failing.
        /// </summary>
        public static void Register()
        {
            try
            {
                CoRegisterMessageFilter(new ComMessageFilter(), out IComFrameNotifier oldFilter);
            }
            catch (DllNotFoundException)
            {
                // No OLE on this system, so no COM calls to filter.
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        /// <summary>
        /// Removes the filter from the calling thread.
        /// </summary>
        public static void Revoke()
        {
            try
            {
                CoRegisterMessageFilter(null, out IComFrameNotifier oldFilter);
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        int IComFrameNotifier.HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
        {
            return SERVERCALL_ISHANDLED;
        }

        /// <summary>
        /// A call the server rejected as busy is retried at once (a value from 0 to 99); a call
        /// it refused outright is cancelled (-1).
        /// </summary>
        int IComFrameNotifier.RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            return dwRejectType == SERVERCALL_RETRYLATER ? 99 : -1;
        }

        int IComFrameNotifier.MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
        {
            return PENDINGMSG_WAITDEFPROCESS;
        }
    }
}
