// Stand-in: e-invoice (IRN) and e-way bill generation and printing through the GST portal. The portal is reached
// through a GST Suvidha Provider with the company's portal sign-in; neither that client nor its protocol is in this
// tree, so these members do not call anything: they report that generation is not available (status "Error"),
// and no IRN, acknowledgement or e-way bill number is ever made up.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Controller.DTOs;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        private const string NotAvailable = "is not available in this build (no GST portal client).";

        /// <summary>
        /// Generates the e-way bill of the options' voucher. Returns (success, e-way bill no., its date, status
        /// "Success"/"Error"/"Warning", status title, status message). Stand-in: always fails.
        /// </summary>
        public static Task<(bool success, string ewbNo, DateTime ewbDate, string status, string statusTitle, string statusMsg)>
            ProceedEWayBillGeneration(RepOptionsDTO repOpt, Func<string, string, bool> askYesNo)
        {
            return Task.FromResult((false, "", DateTime.MinValue, "Error", "E-Way Bill", "E-Way Bill generation " + NotAvailable));
        }

        /// <summary>
        /// Generates the e-invoice (IRN) of the options' voucher, with its e-way bill when the portal returns one.
        /// Returns (success, IRN, ack. no., ack. date, signed QR code, e-way bill no., its date, status, title, message).
        /// Stand-in: always fails.
        /// </summary>
        public static Task<(bool success, string irn, string ackNo, DateTime ackDate, string signedQRCode, string ewbNo, DateTime ewbDate,
            string status, string statusTitle, string statusMsg)>
            ProceedEInvoiceGeneration(RepOptionsDTO repOpt, Func<string, string, bool> askYesNo)
        {
            return Task.FromResult((false, "", "", DateTime.MinValue, "", "", DateTime.MinValue, "Error", "E-Invoice", "E-Invoice generation " + NotAvailable));
        }

        /// <summary>
        /// Prints an e-way bill from the portal. Returns (status, title, message). Stand-in: always "Error".
        /// </summary>
        public Task<(string status, string title, string message)> printEWayBill(string ewbNo, DateTime ewbDate, DateTime vchDate, string vchNo,
            string vchSeries, string irn, bool fromEInvoice, Func<string, string, bool> askYesNo)
        {
            return Task.FromResult(("Error", "Print E-Way Bill", "E-Way Bill printing " + NotAvailable));
        }

        /// <summary>
        /// Prints the e-invoice of a voucher ({vchCode, series, vchNo}). Returns (success, reason, message, SSL
        /// expired). Stand-in: always fails.
        /// </summary>
        public Task<(bool success, string reason, string message, bool sslExpired)> PrintEInvoice4API(List<object> vchInfo, int copies, bool silent)
        {
            return Task.FromResult((false, "GST portal not reachable", "E-Invoice printing " + NotAvailable, false));
        }
    }
}
