// E-invoice step after a voucher is saved. Generation goes through the GST portal (a GST Suvidha Provider with the
// company's portal sign-in); that client is not in this tree, so, like the stand-ins of GSTFunc.EInvoiceGeneration.cs,
// a voucher that asks for an e-invoice gets the "not available" error and no IRN or acknowledgement is made up.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Controller.DTOs;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// Generates the e-invoice of a saved voucher when it needs one (eInvReq, generation asked for,
        /// no acknowledgement yet). Returns (e-invoice message, JSON saved, save time, title, print it,
        /// PDF path, ack. date, done, status "Success"/"Error"/"Warning", status box text and title).
        /// routeToRepOptions shows the portal's error report; showOptions / showError let the portal step ask
        /// and report. Stand-in: the portal is not reachable, so a voucher that needs an e-invoice gets the
        /// error status.
        /// </summary>
        public static Task<(string eInvMsg, bool jsonSaved, DateTime? dtSave, string eInvTitle, bool ifPrint, string pdfFilePath,
            DateTime ackDate, bool arGDone, string arGMsg, string arGMsgBoxMsg, string arGMsgBoxTitle)>
            GenEInvoiceJSON4API(long vchCode, string vchNo, string vchSeries, DateTime vchDate, bool eInvReq, string ackNo, bool genEInvoice,
                STPTMastDTO stptMast, int vchType, int reserved, bool silent, bool fromBulk, int inputMode,
                Func<string, string, bool> askYesNo, Action<RepOptionsDTO, List<int>> routeToRepOptions,
                Action<object> onRepOptionsPageReady = null, Func<int, string, List<string>, string, int> showOptionsForEInvMsg = null,
                Action<string, string> showErrorGSTMsg = null)
        {
            if (!eInvReq || !genEInvoice || !string.IsNullOrWhiteSpace(ackNo))
                return Task.FromResult(("", false, (DateTime?)null, "", false, "", DateTime.MinValue, false, "", "", ""));
            string msg = "E-Invoice of Voucher No. " + vchNo + " could not be generated: E-Invoice generation " + NotAvailable;
            return Task.FromResult((msg, false, (DateTime?)null, "E-Invoice", false, "", DateTime.MinValue, false, "Error", msg, "E-Invoice"));
        }
    }
}
