// Stand-in part: the side-bar e-way bill / e-invoice flows (select the pending vouchers, then generate on the GST
// portal). Generation goes through the GST portal client, which is not in this tree (see GSTFunc.EInvoiceGeneration.cs),
// so these flows open no voucher list: they tell the user, through the caller's error popup, that the flow is not
// available. No voucher rows are made up.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// Side-bar e-way bill flow. Delegates: yes/no prompt (title, message), options dialog (repId, message,
        /// options, title) -> chosen index, page opener (rows, show), error popup (title, message).
        /// </summary>
        public static Task OpenEWayBillFromSidebar(Func<string, string, bool> askYesNo,
            Func<int, string, List<string>, string, int> showOptions, Action<List<object>, bool> openPage,
            Action<string, string> showError)
        {
            showError?.Invoke("E-Way Bill", "E-Way Bill generation " + NotAvailable);
            return Task.CompletedTask;
        }

        /// <summary>Side-bar e-invoice flow; delegates as OpenEWayBillFromSidebar.</summary>
        public static Task OpenEInvoiceFromSidebar(Func<string, string, bool> askYesNo,
            Func<int, string, List<string>, string, int> showOptions, Action<List<object>, bool> openPage,
            Action<string, string> showError)
        {
            showError?.Invoke("E-Invoice", "E-Invoice generation " + NotAvailable);
            return Task.CompletedTask;
        }

        /// <summary>Side-bar combined e-invoice and e-way bill flow; delegates as OpenEWayBillFromSidebar.</summary>
        public static Task OpenCombinedEInvoiceAndEWayFromSidebar(Func<string, string, bool> askYesNo,
            Func<int, string, List<string>, string, int> showOptions, Action<List<object>, bool> openPage,
            Action<string, string> showError)
        {
            showError?.Invoke("E-Invoice & E-Way Bill", "E-Invoice and E-Way Bill generation " + NotAvailable);
            return Task.CompletedTask;
        }
    }
}
