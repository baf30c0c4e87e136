using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Controller.BusyObjects;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Reports.ReportClass;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels.Reports
{
    /// <summary>
    /// GST file checks and the e-invoice / e-way bill error grid pieces of the options screen (modelled
    /// after the neighbouring custom actions: customAction_GSTR2Reconcile, customAction_GSTR1_3B_Reconcile,
    /// SaveGSTR2AViewModel.saveRec).
    /// </summary>
    public partial class RepOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Saves old-format return files in the new format through the engine (fi1.SaveGSTReturnFiles, as the
        /// save screen does): one entry per file, I1 the financial month, S1 the file.
        /// </summary>
        private bool saveGSTR2AFilesViaFi1(List<GeneralDTO> files, int recType, bool isAutoDownloaded)
        {
            if (files == null || files.Count == 0) return false;
            try
            {
                return Convert.ToBoolean(BusyObj.fi1.SaveGSTReturnFiles(
                    files.Select(f => (object)(int)f.I1).ToArray(),
                    files.Select(f => (object)(f.S1 ?? "")).ToArray(),
                    recType, isAutoDownloaded, false, 0)[0]);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Picks the saved files of one return (recType) for the month range: both sources - the user chooses,
        /// one source - it is used; none - the save screen is offered and the run stops. Returns "A"/"M", or null to stop.
        /// </summary>
        private string pickGSTReturnFileSource(int recType, string caption, out List<GeneralDTO> files)
        {
            files = null;
            var svc = ServiceRegistry.Resolve<IGSTRepository>();
            if (svc == null) return null;
            List<GeneralDTO> auto = svc.loadGSTR2AFileNew(m_Repopt.StartMonth, m_Repopt.EndMonth, 0, recType, false);
            List<GeneralDTO> manual = svc.loadGSTR2AFileNew(m_Repopt.StartMonth, m_Repopt.EndMonth, 1, recType, false);
            if (auto.Count > 0 && manual.Count > 0)
            {
                int res = PopupService.Instance.showOptionsGST(m_Repopt.RepID,
                    "Do you want to use 'Auto-Downloaded' or 'Manually-Downloaded' " + caption + " JSON File ?",
                    new List<string> { "Auto Downloaded", "Manually-Downloaded" }, caption + " JSON File !");
                if (res == 1) { files = auto; return "A"; }
                if (res == 2) { files = manual; return "M"; }
                return null;
            }
            if (auto.Count > 0) { files = auto; return "A"; }
            if (manual.Count > 0) { files = manual; return "M"; }
            if (PopupService.Instance.AskYesNo(caption + " JSON files not found for the specified period. Do you want to download/save now?", "JSON Files Not Found!!"))
                NavigationService.Instance.NavigateTo(new FrmSaveGSTR2A(recType, "Automatic"));
            return null;
        }

        /// <summary>Reconcile GSTR-1: the saved GSTR-1 files (136) of the range; Chs1 = their source.</summary>
        private Task<bool> customAction_GSTR1Reconcile()
        {
            if (m_Repopt.ReportDateMode == 2)
            {
                m_Repopt.StartMonth = (m_Repopt.StartQuarter - 1) * 3 + 1;
                m_Repopt.EndMonth = m_Repopt.EndQuarter * 3;
            }
            string chs = pickGSTReturnFileSource(136, "GSTR-1", out List<GeneralDTO> files);
            if (chs == null) return Task.FromResult(false);
            m_Repopt.Chs1 = chs;
            m_Repopt.GenListIncludesCol = true;
            m_Repopt.GeneralListCol = files.Cast<object>().ToList();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Party-wise reconcile of GSTR-2A with GSTR-2B: the saved GSTR-2A (135) files go to GeneralListCol with their
        /// source in Chs1, the GSTR-2B (143) files to GeneralList1Col with their source in Chs2.
        /// </summary>
        private bool customAction_GSTR2A2BReconcilePartyWise()
        {
            string chs1 = pickGSTReturnFileSource(135, "GSTR-2A", out List<GeneralDTO> files2A);
            if (chs1 == null) return false;
            string chs2 = pickGSTReturnFileSource(143, "GSTR-2B", out List<GeneralDTO> files2B);
            if (chs2 == null) return false;
            m_Repopt.Chs1 = chs1;
            m_Repopt.Chs2 = chs2;
            m_Repopt.GenListIncludesCol = true;
            m_Repopt.GeneralListCol = files2A.Cast<object>().ToList();
            m_Repopt.GeneralList1Col = files2B.Cast<object>().ToList();
            return true;
        }

        /// <summary>Columns of the e-invoice / e-way bill error grid (the error list report's).</summary>
        private List<ReportColumnInfo> getErrorGridColumns() => CSR_Ewb_Einv_ErrList.GetReportColumns();

        /// <summary>
        /// The error grid's rows: one per line of errStr (else of responseStr), with the voucher's date, number and
        /// party; a line "code: text" (or "code - text") fills the error code column.
        /// </summary>
        private DataTable buildErrorDataTable(string responseStr, string errStr, long vchCode, int vchType)
        {
            DataTable dt = CSR_Ewb_Einv_ErrList.CreateErrorDataTable();
            string text = !string.IsNullOrWhiteSpace(errStr) ? errStr : responseStr;
            if (string.IsNullOrWhiteSpace(text)) return dt;
            DateTime vchDate = Controller.Constants.GlobalVars.ActiveEWBWorkflow?.VchDate ?? m_Repopt.StartDate;
            string date = vchDate > DateTime.MinValue ? Controller.Helpers.CommonFnc.formatDate(vchDate) : "";
            var rows = new List<string[]>();
            foreach (string raw in text.Split(new[] { "\r\n", "\n", "|" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string line = raw.Trim();
                if (line.Length == 0) continue;
                string code = "";
                var m = System.Text.RegularExpressions.Regex.Match(line, @"^(\d+)\s*[:\-]\s*(.+)$");
                if (m.Success) { code = m.Groups[1].Value; line = m.Groups[2].Value; }
                rows.Add(new[] { date, m_Repopt.VchNo ?? "", m_Repopt.AccName ?? "", line, code });
            }
            CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(dt, rows);
            return dt;
        }

        /// <summary>Text of the error grid's proceed button for the check that opened it.</summary>
        private string GetEWBProceedButtonText(RepOptionsDTO repOpt) =>
            repOpt != null && repOpt.CustomActionType == EnmCustomActionType.EInvoiceErrorCheck
                ? "Proceed to Generate E-Invoice" : "Proceed to Generate E-Way Bill";
    }
}
