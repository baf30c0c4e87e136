// Stand-in: whether a GST return of a month (or quarter) is filed is asked of the GST portal through the GST
// web service; that client is not in this tree, so the check reports that it cannot be made. No return is ever
// taken as filed.
using System;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Whether the return (returnName) of the financial month of the GSTIN may be downloaded, i.e. it is
        /// filed on the portal. Returns (proceed, message). Stand-in: never, with the reason.
        /// </summary>
        public static (bool proceed, string errMsg) Check2DownloadReturn4Month(string gstin, DateTime curFY, bool quarterly,
            int finMonth, string returnName, int reportType)
        {
            return (false, "Filing status of " + (returnName ?? "the return") + " cannot be checked: GST return services are not available in this build (no GST portal client).");
        }
    }
}
