// Stand-in part: the client of the dashboard refresher, a background host that recomputes the dashboard metrics of the
// logged-in company into the dashboard cache and reports each refresh. That host is not in this tree, so the client
// keeps the session's hand-off (Current) and logs it; no refresh runs and Refreshed is raised by nothing here. The
// dashboard then reads the cache (IDashboardCacheRepository) or computes its tiles itself.
using System;
using Controller.Caching.DashboardRefresher;

namespace Controller.Services
{
    public static class DashboardRefresherClient
    {
        /// <summary>
        /// Raised after a refresh of (current-range start, end, voucher series group).
        /// </summary>
        public static event Action<DateTime, DateTime, int> Refreshed;

        /// <summary>
        /// The hand-off of the running session; null before the first login.
        /// </summary>
        public static HandoffPayload Current { get; private set; }

        public static void StartForCurrentSession(HandoffPayload handoff)
        {
            Current = handoff;
            ClientLog.Info("StartForCurrentSession: company " + handoff?.CompCode + " year " + handoff?.FinYear
                + "; no dashboard refresher host in this build, metrics come from the cache or the dashboard itself.");
        }

    }
}
