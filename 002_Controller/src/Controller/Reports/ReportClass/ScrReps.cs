// Stand-in part: the e-way bill / e-invoice data checks that run before generation on the GST portal
// (RepOptionsViewModel GST error check, error grid refresh). Their rules are not in this tree and generation
// itself is a stand-in (GSTFunc.EInvoiceGeneration.cs), so the checks do not pass anything: they answer
// "not passed" with a message and no error codes, which the callers show and stop on.
using System.Collections.Generic;
using System.Threading.Tasks;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public static partial class ScrReps
    {
        private const string NotAvailable = " data checks are not available in this build (no GST portal client).";

        /// <summary>
        /// Checks the voucher ({vchCode, "", vchNo, series}) for e-way bill errors. Returns (passed, message, error
        /// codes / id used).
        /// </summary>
        public static Task<(bool passed, string message, string errorCodes)> CheckEWayBillErrorsExists(RepOptionsDTO repOpt, List<object> vchInfo)
        {
            return Task.FromResult((false, "E-Way Bill" + NotAvailable, ""));
        }

        /// <summary>
        /// Checks the voucher ({vchCode, "", vchNo, series}) for e-invoice errors. Returns (passed, message, error
        /// codes / IRN used).
        /// </summary>
        public static Task<(bool passed, string message, string errorCodes)> CheckEInvoiceErrorsExists(RepOptionsDTO repOpt, List<object> vchInfo)
        {
            return Task.FromResult((false, "E-Invoice" + NotAvailable, ""));
        }
    }
}
