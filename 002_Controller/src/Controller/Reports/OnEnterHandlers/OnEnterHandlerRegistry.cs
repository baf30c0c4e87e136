using Controller.Reports.OnEnterHandlers.Handlers;
using System.Collections.Generic;

namespace Controller.Reports.OnEnterHandlers
{
    /// <summary>
    /// Finds the Enter handler for a report id, falling back to defaultHandler when no entry
    /// exists.
    /// </summary>
    public static class OnEnterHandlerRegistry
    {
        private static Dictionary<int, IOnEnterHandler> handlers;
        private static IOnEnterHandler defaultHandler;
        /// <summary>
        /// Registration runs once; lockObj stops two threads from registering at the same time.
        /// </summary>
        private static bool registered;
        private static readonly object lockObj;

    }
}
