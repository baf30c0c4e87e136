// The side-bar e-way bill / e-invoice flows: after the user picks the way the documents are made (portal API or an
// offline file), they open the voucher selection screen, which lists the company's vouchers (choosing them is the
// program's own work). The portal calls and file layouts behind the screen are the stand-ins of
// GSTFunc.EWayBillSelection.cs; no GSP is chosen here (the screen takes its default).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Controller.Constants;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        private static readonly List<string> eWayBillWays = new List<string> { "Automatic", "JSON", "Govt. Template", "Plain Excel" };
        private static readonly List<string> eInvoiceWays = new List<string> { "Automatic", "JSON" };

        /// <summary>
        /// Side-bar e-way bill flow. Delegates: yes/no prompt (title, message), options dialog (repId, message,
        /// options, title) -> chosen index (1-based, 0 when closed), page opener (rows, show), error popup (title,
        /// message). The page gets { used for e-return, the way chosen (1 API, 2 JSON, 3 Govt. template, 4 plain
        /// Excel), GSP code } (FrmSelectEWayBillVchsViewModel.setData4EWayBillDet).
        /// </summary>
        public static Task OpenEWayBillFromSidebar(Func<string, string, bool> askYesNo,
            Func<int, string, List<string>, string, int> showOptions, Action<List<object>, bool> openPage,
            Action<string, string> showError)
        {
            int way = showOptions?.Invoke(RepIDs.RID_GST_EWAY_BILL_ERETURN, "Generate E-Way Bills", eWayBillWays, "E-Way Bill") ?? 0;
            if (way > 0) openPage?.Invoke(new List<object> { true, way, 0 }, true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Side-bar e-invoice flow; delegates as OpenEWayBillFromSidebar. The page gets { used for e-return, the
        /// way chosen (1 API, 2 JSON), with e-way bill, GSP code } (setData4EInvoiceDet).
        /// </summary>
        public static Task OpenEInvoiceFromSidebar(Func<string, string, bool> askYesNo,
            Func<int, string, List<string>, string, int> showOptions, Action<List<object>, bool> openPage,
            Action<string, string> showError)
        {
            return openEInvoiceSelection(showOptions, openPage, false, "E-Invoice");
        }

        /// <summary>Side-bar combined e-invoice and e-way bill flow; delegates and page data as OpenEInvoiceFromSidebar.</summary>
        public static Task OpenCombinedEInvoiceAndEWayFromSidebar(Func<string, string, bool> askYesNo,
            Func<int, string, List<string>, string, int> showOptions, Action<List<object>, bool> openPage,
            Action<string, string> showError)
        {
            return openEInvoiceSelection(showOptions, openPage, true, "E-Invoice & E-Way Bill");
        }

        private static Task openEInvoiceSelection(Func<int, string, List<string>, string, int> showOptions, Action<List<object>, bool> openPage,
            bool withEWayBill, string title)
        {
            int way = showOptions?.Invoke(RepIDs.RID_GST_EINV_GEN_IRN_DET_ERETURN, "Generate " + title, eInvoiceWays, title) ?? 0;
            if (way > 0) openPage?.Invoke(new List<object> { true, way, withEWayBill, 0 }, true);
            return Task.CompletedTask;
        }
    }
}
