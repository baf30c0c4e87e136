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
    }
}
