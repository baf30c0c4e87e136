// Stand-in: cancelling an e-way bill or an e-invoice (IRN) on the GST portal. The portal is reached through a
// GST Suvidha Provider with the company's portal sign-in; neither that client nor its protocol is in this tree
// (see GSTFunc.EInvoiceGeneration.cs), so nothing is sent: the call fails with its reason and never reports a
// cancellation that did not happen.
using System;
using System.Threading.Tasks;

namespace Controller.Services
{
    public partial class GWSService
    {
        private const string CancelNotAvailable = "Cancellation on the GST portal is not available in this build (no GST portal client).";

        /// <summary>
        /// Cancels the e-way bill on the portal. Returns (success, message, GWS error code, the portal says it is
        /// already cancelled). Stand-in: always fails.
        /// </summary>
        public Task<(bool success, string message, int errorCode, bool alreadyCancelled)> CancelEwayBillFromGWS(string ewbNo,
            int reasonCode, string reasonRemark, DateTime ewbDate, string userId, string invoiceNo)
        {
            return Task.FromResult((false, CancelNotAvailable, -1, false));
        }

        /// <summary>
        /// Cancels the e-invoice (IRN) on the portal. Returns as CancelEwayBillFromGWS. Stand-in: always fails.
        /// </summary>
        public Task<(bool success, string message, int errorCode, bool alreadyCancelled)> CancelEInvoiceFromGWS(string irn,
            int reasonCode, string reasonRemark, DateTime eInvDate, string userId, string invoiceNo)
        {
            return Task.FromResult((false, CancelNotAvailable, -1, false));
        }
    }
}
