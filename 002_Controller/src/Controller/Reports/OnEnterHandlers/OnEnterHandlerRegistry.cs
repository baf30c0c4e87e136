/*
 * Maps report ids to Enter handlers and falls back to one shared default handler for any id
 * without its own. The table is built on first use under double-checked locking and starts with
 * the master query handler. Every public method calls Initialize first, so callers need not.
 * Register replaces any handler already set for the id, the built-in one included.
 */
using Controller.Reports.OnEnterHandlers.Handlers;
using System.Collections.Generic;

namespace Controller.Reports.OnEnterHandlers
{
    public static class OnEnterHandlerRegistry
    {
        private static Dictionary<int, IOnEnterHandler> handlers;
        private static IOnEnterHandler defaultHandler;
        private static bool registered;
        private static readonly object lockObj = new object();

        public static void Initialize()
        {
            // Unlocked fast path; the check is repeated under the lock so two threads cannot both
            // build the table.
            if (registered) return;
            lock (lockObj)
            {
                if (registered) return;
                handlers = new Dictionary<int, IOnEnterHandler>();
                defaultHandler = new DefaultOnEnterHandler();
                handlers[QueryMasterOnEnterHandler.REPID_QUERY_MASTER] = new QueryMasterOnEnterHandler();
                registered = true;
            }
        }

        /// <summary>
        /// Gives report repID its own handler in place of the default one.
        /// </summary>
        public static void Register(int repID, IOnEnterHandler handler)
        {
            Initialize();
            lock (lockObj) { handlers[repID] = handler; }
        }

        public static bool HasHandler(int repID)
        {
            Initialize();
            lock (lockObj) { return handlers.ContainsKey(repID); }
        }

        public static IOnEnterHandler GetHandler(int repID)
        {
            Initialize();
            lock (lockObj)
            {
                IOnEnterHandler handler;
                return handlers.TryGetValue(repID, out handler) ? handler : defaultHandler;
            }
        }
    }
}
