/*
 * Opens the voucher audit trail report for one voucher. It fills a fresh report options object
 * with fixed settings for report 1207 and the voucher's code, type, series, number and date, then
 * passes it to the report launcher as a direct sub-report. A code of zero or below returns without
 * opening anything.
 */
using Controller.DTOs;
using Controller.Helpers;
using Controller.Reports;
using Presentation.Services;

namespace Presentation.Services
{
    public static class ObjectHistoryLauncher
    {
        public static void ShowForVoucher(long vchCode, int vchType, long vchSeriesCode, string vchNo, System.DateTime vchDate)
        {
            if (vchCode <= 0) return;

            var repOpts = new RepOptionsDTO();
            // Runs before the explicit assignments below, so those values replace whatever this
            // call sets.
            CommonFnc.initRepOptFields(repOpts, false);

            repOpts.CsrName = "CSR_ObjectHistory";
            repOpts.ProjectName = "BMBR1";
            repOpts.RepID = 1207;
            repOpts.tmpOrgRepID = 1207;
            repOpts.tmpVchCode = vchCode;
            repOpts.Int1 = 2;
            repOpts.tmpVchType = vchType;
            repOpts.tmpVchSeriesCode = (int)vchSeriesCode;
            // A null voucher number is stored as an empty string.
            repOpts.VchNo = vchNo ?? "";
            repOpts.StartDate = vchDate;
            repOpts.AllowAllUsers = true;
            repOpts.UserName = "--All Users--";
            repOpts.ShowOnLV = true;
            repOpts.lvwAllowSorting = true;
            repOpts.UsedForScrRepOnly = true;
            repOpts.SmallFont = true;
            repOpts.Caption = "Voucher Audit Trail";
            repOpts.RepTitle = "Voucher Audit Trail";
            repOpts.DoNotLoadSavedRepopt = true;

            ReportLauncher.LaunchSubReportDirect(1207, repOpts);
        }
    }
}
