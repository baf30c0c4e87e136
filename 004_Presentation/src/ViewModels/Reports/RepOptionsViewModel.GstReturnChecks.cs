/*
 * Checks and prepares report options before a GST-related report runs, then turns a failed
 * E-Invoice or E-Way Bill response into an error grid page. CustomActionNew picks a branch from
 * the report ID in m_Repopt. Depending on the report, it checks the date span, turns a month,
 * quarter or month name into start and end dates, or loads saved JSON return files from the GST
 * repository and asks the user which source to use. It writes the chosen files and flags back onto
 * m_Repopt, and several failure paths offer to open the download form before returning false.
 * confirmSeriesAllowsPrint reads the voucher series configuration to decide whether printing may
 * go ahead. showGSTErrorList builds the error grid and wires its proceed, refresh and
 * modify-and-return callbacks through the navigation service and the active workflow contexts held
 * in GlobalVars.
 */
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Controller.DTOs;
using Controller.Registry;
using Domain.Enums;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views.Reports;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Controller.Interfaces.Reports;
using LiveChartsCore;
using System.Security.RightsManagement;
using System.Security.Policy;
using System.CodeDom;
using PdfSharp;
using SreeGSTR2.Views;
using System.Security.Principal;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel : ViewModelBase
    {
        #region Methods
        /// <summary>
        /// Branches are tested in order and most return at once, so a report ID handled by an
        /// earlier branch never reaches the later GSTR-2B checks. A true result tells the caller it
        /// may go on and run the report with whatever this method wrote into m_Repopt.
        /// </summary>
        public bool CustomActionNew()
        {
            // With no options object there is nothing to check, so the run is allowed.
            if (m_Repopt == null) return true;

            // Custom action type 7 must pass the columnar format check before any report-specific
            // branch is tried.
            if (m_Repopt.CustomActionType == 7 && !customAction_ColumnarFormatCheck())
                return false;

            // For report 4018 in filing mode 0, with the general list on a position past the
            // first, the range must span three financial months. On success this branch does not
            // return, so control falls through to the later checks.
            if (m_Repopt.RepID == 4018 && CompSettings.ReturnFillingMode == 0 && m_Repopt.tmpGenralListPos > 1)
            {
                int mth1, mth2, yy, dd;
                // Only the two months are used from these calls. The day and year outputs are
                // scratch values.
                CommonFnc.GetDayMonthYear(out yy, out mth1, out dd, m_Repopt.StartDate, CompSettings.DateType);
                CommonFnc.GetDayMonthYear(out dd, out mth2, out yy, m_Repopt.EndDate, CompSettings.DateType);
                // Actual2FinMonth puts both months in financial order, so the range passes only
                // when their difference is exactly 2. For example, financial months 1 and 3 pass,
                // while 1 and 2 give 1 and are rejected.
                if (CommonFnc.Actual2FinMonth(mth2, CompSettings.BegDate, 0) - CommonFnc.Actual2FinMonth(mth1, CompSettings.BegDate, 0) != 2)
                {
                    PopupService.Instance.ShowError("Invalid Data!", "Date range must cover three months for skipping IFF Invoices.");
                    return false;
                }
            }

            // Report 4021 repeats the same three-month check but keeps the result in allOk. The
            // dates, subtitle and sub-ID are then set only when the check passes.
            if (m_Repopt.RepID == 4021)
            {
                var allOk = true;
                if (CompSettings.ReturnFillingMode == 0 && m_Repopt.tmpGenralListPos > 1)
                {
                    CommonFnc.GetDayMonthYear(out int yy, out int mth1, out int _, m_Repopt.StartDate, CompSettings.DateType);
                    CommonFnc.GetDayMonthYear(out int _, out int mth2, out yy, m_Repopt.EndDate, CompSettings.DateType);
                    if (CommonFnc.Actual2FinMonth(mth2, CompSettings.BegDate, 0) - CommonFnc.Actual2FinMonth(mth1, CompSettings.BegDate, 0) != 2)
                    {
                        PopupService.Instance.ShowError("Invalid Data!", "Date range must cover three months for skipping IFF Invoices.");
                        allOk = false;
                    }
                }
                if (allOk)
                {
                    // Mode 1 replaces the entered dates with the bounds of financial month
                    // FinMonthNo, and mode 2 with those of quarter QuarterNo, both in the current
                    // financial year. Any other mode keeps the dates as entered.
                    if (m_Repopt.ReportDateMode == 1)
                    {
                        CommonFnc.GetFinMonthStartDateEndDate(m_Repopt.FinMonthNo, CompSettings.CurFY, out DateTime md1, out DateTime md2);
                        m_Repopt.StartDate = md1;
                        m_Repopt.EndDate = md2;
                    }
                    else if (m_Repopt.ReportDateMode == 2)
                    {
                        CommonFnc.GetQuarterStartDateEndDate(m_Repopt.QuarterNo, CompSettings.CurFY, out DateTime qd1, out DateTime qd2);
                        m_Repopt.StartDate = qd1;
                        m_Repopt.EndDate = qd2;
                    }
                    // Int2 picks the subtitle text. Values 2 and anything outside 0, 1, 3, 4 and 5
                    // leave the subtitle empty.
                    var fileFlg = m_Repopt.Int2 == 0 ? "Proceed with Govt. Template" :
                                  m_Repopt.Int2 == 1 ? "Proceed with Plain Excel" :
                                  m_Repopt.Int2 == 3 ? "Proceed with CSV" :
                                  m_Repopt.Int2 == 4 ? "Proceed with JSON" :
                                  m_Repopt.Int2 == 5 ? "Proceed with Direct Upload" : "";
                    // Clearing CustomAction and setting RepSubID and UsedForSyteRia here decides
                    // how the caller runs the report after this method returns true.
                    m_Repopt.CustomAction = false;
                    m_Repopt.RepSubTitle = fileFlg;
                    m_Repopt.RepSubID = 4021;
                    m_Repopt.UsedForSyteRia = true;
                }
                return allOk;
            }

            // Report 4006 runs with no checks; it only switches off the custom action and sets the
            // UsedForSyteRia flag.
            if (m_Repopt.RepID == 4006)
            {
                m_Repopt.CustomAction = false;
                m_Repopt.UsedForSyteRia = true;
                return true;
            }

            // Report 4033 always returns true. Only Int2 values 3, 4 and 5 give a subtitle, and
            // only date mode 1 recalculates the dates.
            if (m_Repopt.RepID == 4033)
            {
                var fileFlgIFF = m_Repopt.Int2 == 3 ? "Proceed with CSV" :
                                 m_Repopt.Int2 == 4 ? "Proceed with JSON" :
                                 m_Repopt.Int2 == 5 ? "Proceed with Direct Upload" : "";
                if (m_Repopt.ReportDateMode == 1)
                {
                    CommonFnc.GetFinMonthStartDateEndDate(m_Repopt.FinMonthNo, CompSettings.CurFY, out DateTime md1, out DateTime md2);
                    m_Repopt.StartDate = md1;
                    m_Repopt.EndDate = md2;
                }
                m_Repopt.CustomAction = false;
                m_Repopt.RepSubTitle = fileFlgIFF;
                m_Repopt.RepSubID = 4033;
                m_Repopt.UsedForSyteRia = true;
                return true;
            }

            // A month name is turned into a calendar month number and then into a financial month.
            // When the name is empty or not recognised (index 0 or below), the dates stay
            // unchanged and the run still goes ahead.
            if (m_Repopt.RepID == 4027)
            {
                if (!string.IsNullOrEmpty(m_Repopt.MonthName))
                {
                    int calIndex = CommonFnc.fullMonthStr2No(m_Repopt.MonthName);
                    if (calIndex > 0)
                    {
                        int fin = CommonFnc.Actual2FinMonth(calIndex, CompSettings.CurFY, 0);
                        m_Repopt.FinMonthNo = fin;
                        CommonFnc.GetFinMonthStartDateEndDate(fin, CompSettings.CurFY, out DateTime finStart, out DateTime finEnd);
                        m_Repopt.StartDate = finStart;
                        m_Repopt.EndDate = finEnd;
                    }
                }
                return true;
            }

            // Reports 4055 and 4057 need two file columns. Column one holds the files checked
            // below under the GSTR-2A label, and column two holds those checked under the GSTR-2B
            // label.
            if (m_Repopt.RepID == 4055 || m_Repopt.RepID == 4057)
            {
                bool _actionResult = true;
                m_Repopt.GenListIncludesCol = true;
                var gstr2Repo0 = ServiceRegistry.Resolve<IGSTRepository>();
                if (gstr2Repo0 is null) return false;

                // Four loads over StartMonth..EndMonth. The third argument picks the set (0 is
                // recorded as "A" and 1 as "M" further down), and 135 and 143 are the file kinds
                // the later checks label GSTR-2A and GSTR-2B.
                var filesGSTR2A = gstr2Repo0.loadGSTR2AFileNew(m_Repopt.StartMonth, m_Repopt.EndMonth, 0, 135, false);
                var filesGSTR2AM = gstr2Repo0.loadGSTR2AFileNew(m_Repopt.StartMonth, m_Repopt.EndMonth, 1, 135, false);
                var filesGSTR2B = gstr2Repo0.loadGSTR2AFileNew(m_Repopt.StartMonth, m_Repopt.EndMonth, 0, 143, false);
                var filesGSTR2BM = gstr2Repo0.loadGSTR2AFileNew(m_Repopt.StartMonth, m_Repopt.EndMonth, 1, 143, false);

                // When all four lists are empty, choice 1 opens the save form for kind 135 and
                // choice 2 for kind 143. Every choice, Cancel included, stops this run.
                if (filesGSTR2A.Count == 0 && filesGSTR2AM.Count == 0 && filesGSTR2B.Count == 0 && filesGSTR2BM.Count == 0)
                {
                    var capMsg0 = new List<string> { "Download GSTR-2A", "Download GSTR 2B", "Cancel" };
                    int reop0 = PopupService.Instance.showOptionsGST(0, "JSON files for GSTR-2A & GSTR-2B not found for the specified period. Would you like to ?", capMsg0, "JSON Files Not Found!!");
                    if (reop0 == 1) navigateToSaveGSTR2AFormSync(135, "Automatic");
                    else if (reop0 == 2) navigateToSaveGSTR2AFormSync(143, "Automatic");
                    _actionResult = false;
                }

                if (_actionResult)
                {
                    // The source prompt appears only when some kind has both sets, and that single
                    // answer applies to both columns. Any answer other than 1 or 2 stops the run.
                    bool bothGstr2a = filesGSTR2A.Count > 0 && filesGSTR2AM.Count > 0;
                    bool bothGstr2b = filesGSTR2B.Count > 0 && filesGSTR2BM.Count > 0;
                    bool genChsA0 = true;  // true = automatic

                    if (bothGstr2a || bothGstr2b)
                    {
                        var capMsgM0 = new List<string> { "Auto Downloaded", "Manually-Downloaded" };
                        int reopM0 = PopupService.Instance.showOptionsGST(0, "Do you want to use 'Auto-Downloaded' or 'Manually-Downloaded' JSON File ?", capMsgM0, "GSTR-2A & GSTR-2B JSON File !");
                        if (reopM0 == 1) genChsA0 = true;
                        else if (reopM0 == 2) genChsA0 = false;
                        else _actionResult = false;
                    }

                    // Column 1: GSTR-2A
                    if (_actionResult)
                    {
                        // Chs1 records which set filled GeneralListCol. When only one set exists
                        // it is used without asking; with none, the user may open the download
                        // form and the run stops.
                        if (bothGstr2a)
                        {
                            m_Repopt.Chs1 = genChsA0 ? "A" : "M";
                            m_Repopt.GeneralListCol = (genChsA0 ? filesGSTR2A : filesGSTR2AM).Cast<object>().ToList();
                        }
                        else if (filesGSTR2A.Count > 0)
                        {
                            m_Repopt.Chs1 = "A";
                            m_Repopt.GeneralListCol = filesGSTR2A.Cast<object>().ToList();
                        }
                        else if (filesGSTR2AM.Count > 0)
                        {
                            m_Repopt.Chs1 = "M";
                            m_Repopt.GeneralListCol = filesGSTR2AM.Cast<object>().ToList();
                        }
                        else
                        {
                            m_Repopt.Chs1 = "";
                            if (PopupService.Instance.AskYesNo("GSTR-2A JSON files not found for the specified period. Do you want to download/save now?", "JSON Files Not Found!!"))
                                navigateToSaveGSTR2AFormSync(135, "Automatic");
                            _actionResult = false;
                        }
                    }

                    // Column 2: GSTR-2B
                    if (_actionResult)
                    {
                        // Column two follows the same rules as column one, filling
                        // GeneralList1ColObj and Chs2 from the kind 143 lists.
                        if (bothGstr2b)
                        {
                            m_Repopt.Chs2 = genChsA0 ? "A" : "M";
                            m_Repopt.GeneralList1ColObj = (genChsA0 ? filesGSTR2B : filesGSTR2BM).Cast<object>().ToList();
                        }
                        else if (filesGSTR2B.Count > 0)
                        {
                            m_Repopt.Chs2 = "A";
                            m_Repopt.GeneralList1ColObj = filesGSTR2B.Cast<object>().ToList();
                        }
                        else if (filesGSTR2BM.Count > 0)
                        {
                            m_Repopt.Chs2 = "M";
                            m_Repopt.GeneralList1ColObj = filesGSTR2BM.Cast<object>().ToList();
                        }
                        else
                        {
                            m_Repopt.Chs2 = "";
                            if (PopupService.Instance.AskYesNo("GSTR-2B JSON files not found for the specified period. Do you want to download/save now?", "JSON Files Not Found!!"))
                                navigateToSaveGSTR2AFormSync(143, "Automatic");
                            _actionResult = false;
                        }
                    }
                }
                // Any Chs value other than "M", the empty string included, gives the "Automatic"
                // flag. The 2B month-wise check runs only after the 2A check has passed.
                string fileFlg2A = m_Repopt.Chs1 == "M" ? "Manual" : "Automatic";
                if (_actionResult && !checkMonthWiseFileExists(m_Repopt.GeneralListCol, m_Repopt.StartMonth, m_Repopt.EndMonth, "GSTR-2A", 135, fileFlg2A))
                    _actionResult = false;
                string fileFlg2B = m_Repopt.Chs2 == "M" ? "Manual" : "Automatic";
                if (_actionResult && !checkMonthWiseFileExists(m_Repopt.GeneralList1ColObj, m_Repopt.StartMonth, m_Repopt.EndMonth, "GSTR-2B", 143, fileFlg2B))
                    _actionResult = false;
                return _actionResult;
            }

            // Report 4054 loads kind 176 with 12 as both the start and end month. Finding any file
            // at all is enough to run the report.
            if (m_Repopt.RepID == 4054)
            {
                var gstrRepoIMS = ServiceRegistry.Resolve<IGSTRepository>();
                if (gstrRepoIMS is null) return false;
                var imsFiles = gstrRepoIMS.loadGSTR2AFileNew(12, 12, 0, 176, false);
                if (imsFiles.Count == 0)
                {
                    if (PopupService.Instance.AskYesNo("IMS data not downloaded. Do you want to download it?", "IMS Data Not Found!!"))
                        navigateToSaveGSTR2AFormSync(176, "Automatic");
                    return false;
                }
                return true; // Run the report normally
            }

            // For report 4092, if the repository cannot be resolved the method returns true and
            // the report runs without loading files. Otherwise only the automatic set (0) of kind
            // 191 is used.
            if (m_Repopt.RepID == 4092)
            {
                var gstrRepoTDS = ServiceRegistry.Resolve<IGSTRepository>();
                if (gstrRepoTDS is null) return true;
                var filesTDS = gstrRepoTDS.loadGSTR2AFileNew(m_Repopt.StartMonth, m_Repopt.EndMonth, 0, 191, false);
                if (filesTDS.Count > 0) { m_Repopt.Chs1 = "A"; m_Repopt.GeneralListCol = filesTDS.Cast<object>().ToList(); }
                else { m_Repopt.Chs1 = ""; if (PopupService.Instance.AskYesNo("TDS & TCS JSON files not found for the specified period. Do you want to download/save now?", "JSON Files Not Found!!")) navigateToSaveGSTR2AFormSync(191, "Automatic"); return false; }
                string fileFlgTDS = "Automatic";
                if (!checkMonthWiseFileExists(m_Repopt.GeneralListCol, m_Repopt.StartMonth, m_Repopt.EndMonth, "TDS & TCS", 191, fileFlgTDS)) return false;
                return true;
            }

            // Report 4056 only marks that the general list includes columns.
            if (m_Repopt.RepID == 4056)
            {
                m_Repopt.GenListIncludesCol = true;
                return true;
            }

            // These IDs feed the gate below. Two of them are compared with RepSubID and the others
            // with RepID.
            const int GSTR3B_StandardFormat         = 4028;
            const int GSTR1_StandardFormat_Advanced = 4043;
            const int GSTR1_StandardFormat_Core     = 4022;
            const int GSTR3B_Reconciliation         = 4025;
            const int GSTR3B_Reconciliation_Sec8    = 4026;
            const int GSTR1_HSN_SubHead_Report10    = 4030;
            const int GSTR1_HSN_SubHead_Report1213  = 4029;
            const int GSTR1_Standard_Format         = 4038;

            // Reports outside this set need no GSTR-2B files and go ahead at once.
            if (!(m_Repopt.RepSubID == GSTR3B_StandardFormat || m_Repopt.RepSubID == GSTR1_StandardFormat_Advanced
                || m_Repopt.RepID == GSTR1_StandardFormat_Core || m_Repopt.RepID == GSTR3B_Reconciliation
                || m_Repopt.RepID == GSTR3B_Reconciliation_Sec8 || m_Repopt.RepID == GSTR1_HSN_SubHead_Report10
                || m_Repopt.RepID == GSTR1_HSN_SubHead_Report1213))
                return true;

            // The two reconciliation reports need files only when Bool1 is set; without it they
            // run straight away.
            bool isGetR2BRecon = m_Repopt.RepID == GSTR3B_Reconciliation || m_Repopt.RepID == GSTR3B_Reconciliation_Sec8;
            if (isGetR2BRecon && !m_Repopt.Bool1) return true;
            if (!(m_Repopt.Bool1 && isGetR2BRecon || m_Repopt.RepID == GSTR1_StandardFormat_Core || m_Repopt.RepSubID == GSTR3B_StandardFormat || m_Repopt.RepID == GSTR1_HSN_SubHead_Report10 || m_Repopt.RepID == GSTR1_HSN_SubHead_Report1213 || m_Repopt.RepID == GSTR1_Standard_Format)) return true;

            int jsonStart, jsonEnd;
            if (isGetR2BRecon)
            {
                // tmpGeneralList2Pos is a one-based position into GeneralList2Col. A null list or
                // an out-of-range position gives "", which takes the entered-range path. "As Per
                // Books" widens the range to months 1 through 12.
                var s2lIndex = m_Repopt.tmpGeneralList2Pos >= 1 && m_Repopt.GeneralList2Col != null && m_Repopt.tmpGeneralList2Pos <= m_Repopt.GeneralList2Col.Count
                    ? m_Repopt.GeneralList2Col[m_Repopt.tmpGeneralList2Pos - 1] : "";
                if (s2lIndex == "As Per Books") { jsonStart = 1; jsonEnd = 12; }
                else { jsonStart = m_Repopt.StartMonth; jsonEnd = m_Repopt.EndMonth; }
            }
            else
            {
                jsonStart = m_Repopt.StartMonth;
                jsonEnd = m_Repopt.EndMonth;
            }
            // From 1st October 2024, GSTR-2B json structure has been changed by the govt.
            // So, two structure formats will not be merged and handled properly.
            if (m_Repopt.RepID == GSTR1_StandardFormat_Core || m_Repopt.RepSubID == GSTR3B_StandardFormat)
            {
                // For these two reports in the financial year this check names, a range that
                // crosses from below month 7 to month 7 or later is refused. For example, 1–6 and
                // 7–12 pass, but 1–7 is blocked.
                if (jsonEnd >= 7 && jsonStart < 7)
                {
                    if (CompSettings.CurFY.Year == 2024)
                    {
                        PopupService.Instance.ShowError("Can't Proceed !!", "Please generate report from 'April-September' as GSTR-2B format was different till September-2024 and now w.e.f October-2024 new GSTR-2B format is introduced. So, these two formats can not be overlapped.");
                        return false;
                    }
                }
            }
            m_Repopt.GenListIncludesCol = true;
            var gstr2Repo = ServiceRegistry.Resolve<IGSTRepository>();
            if (gstr2Repo is null) return false;
            var filesGSTR2B0 = gstr2Repo.loadGSTR2AFileNew(jsonStart, jsonEnd, 0, 143, false);
            var filesGSTR2BM0 = gstr2Repo.loadGSTR2AFileNew(jsonStart, jsonEnd, 1, 143, false);
            // When isGSTR3B is true, the full file records go into GeneralListCol. Otherwise only
            // the non-empty S1 strings of the chosen files go into OtherInfoCol, which is the path
            // the reconciliation reports take.
            bool isGSTR3B = m_Repopt.RepID == GSTR1_StandardFormat_Core || m_Repopt.RepSubID == GSTR3B_StandardFormat || m_Repopt.RepSubID == GSTR1_StandardFormat_Advanced || m_Repopt.RepID == GSTR1_HSN_SubHead_Report10 || m_Repopt.RepID == GSTR1_HSN_SubHead_Report1213;
            // The source prompt appears only when both the automatic and the manual set exist. Any
            // answer other than 1 or 2 stops the run.
            if (filesGSTR2B0.Count > 0 && filesGSTR2BM0.Count > 0)
            {
                var capMsgM0 = new List<string> { "Auto Downloaded", "Manually-Downloaded" };
                int reopM0 = PopupService.Instance.showOptionsGST(0, "Do you want to use 'Auto-Downloaded' or 'Manually-Downloaded' JSON File ?", capMsgM0, "GSTR-2B JSON File !");
                if (reopM0 == 1)
                {
                    m_Repopt.Chs1 = "A";
                    if (isGSTR3B) m_Repopt.GeneralListCol = filesGSTR2B0.Cast<object>().ToList();
                    else m_Repopt.OtherInfoCol = filesGSTR2B0.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
                }
                else if (reopM0 == 2)
                {
                    m_Repopt.Chs1 = "M";
                    if (isGSTR3B) m_Repopt.GeneralListCol = filesGSTR2BM0.Cast<object>().ToList();
                    else m_Repopt.OtherInfoCol = filesGSTR2BM0.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
                }
                else return false;
            }
            else if (filesGSTR2B0.Count > 0)
            {
                m_Repopt.Chs1 = "A";
                if (isGSTR3B) m_Repopt.GeneralListCol = filesGSTR2B0.Cast<object>().ToList();
                else m_Repopt.OtherInfoCol = filesGSTR2B0.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
            }
            else if (filesGSTR2BM0.Count > 0)
            {
                m_Repopt.Chs1 = "M";
                if (isGSTR3B) m_Repopt.GeneralListCol = filesGSTR2BM0.Cast<object>().ToList();
                else m_Repopt.OtherInfoCol = filesGSTR2BM0.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
            }
            else
            {
                m_Repopt.Chs1 = "";
                if (PopupService.Instance.AskYesNo("GSTR-2B JSON files not found for the specified period. Do you want to download/save now?", "JSON Files Not Found!!"))
                    navigateToSaveGSTR2AFormSync(143, "Automatic");
                return false;
            }
            // The month-wise check uses the same jsonStart..jsonEnd range as the load, so with "As
            // Per Books" all twelve months are checked.
            var gstr2BFiles0 = m_Repopt.Chs1 == "M" ? filesGSTR2BM0 : filesGSTR2B0;
            string fileFlg2B0 = m_Repopt.Chs1 == "M" ? "Manual" : "Automatic";
            if (!checkMonthWiseFileExists(gstr2BFiles0, jsonStart, jsonEnd, "GSTR-2B", 143, fileFlg2B0)) return false;
            return true;
        }
        // ──────────────────────────────────────────────────────────
        // Warns when printing is turned off for the voucher series.
        // Returns true if printing is allowed for the series.
        // ──────────────────────────────────────────────────────────
        private bool confirmSeriesAllowsPrint(long seriesCode, bool isEWayBill)
        {
            string feature = isEWayBill ? "E-Way Bill" : "E-Invoice";
            VchConfigDTO cfg = null;
            try { cfg = new VchConfigService().Load((int)seriesCode); } catch { }
            bool allowed = cfg != null && (isEWayBill ? cfg.PrintEWayBill : cfg.PrintEInv);
            if (!allowed)
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning,
                    "Print " + feature,
                    "Print " + feature + " is turned off for this voucher series. "
                    + "Please enable it in Voucher Series Configuration to print.",
                    "OK", "", false);
            return allowed;
        }

        // ──────────────────────────────────────────────────────────
        // Error handler: build DataTable of errors and show in ReportGridView
        // ──────────────────────────────────────────────────────────
        private void showGSTErrorList(string responseStr, string errStr, bool isEWayBill)
        {
            // Only the first selected voucher and the first voucher type are used. They default to
            // 0 and 9 when a list is null or empty.
            long vchCode = (m_Repopt.SelectedVchCol?.Count > 0) ? m_Repopt.SelectedVchCol[0] : 0L;
            int vchType  = (m_Repopt.tmpVchTypeCol?.Count > 0) ? (int)m_Repopt.tmpVchTypeCol[0] : 9;
            string title   = isEWayBill ? "E-Way Bill" : "E-Invoice";

            // A table with rows opens the error grid page. An empty table falls back to a plain
            // error popup.
            var dt = buildErrorDataTable(responseStr, errStr, vchCode, vchType);

            if (dt.Rows.Count > 0)
            {
                // Mark that the error grid is now active.
                EWBErrorGridShown = true;
                var cols = getErrorGridColumns();

                ReportGridViewModel gridVmRef = null;
                Func<System.Threading.Tasks.Task> onProceed = null;
                // Each callback reads the view model from the navigation service's current content
                // at the moment it runs, casts it to the E-Way Bill or E-Invoice type, and saves
                // using m_Repopt.
                if (isEWayBill)
                    onProceed = async () => { await ((EWayBillViewModel3)((System.Windows.FrameworkElement)NavigationService.Instance.CurrentContent).DataContext).SaveBillEwbDetails(m_Repopt); };
                else
                    onProceed = async () => { await ((EInvViewModel)((System.Windows.FrameworkElement)NavigationService.Instance.CurrentContent).DataContext).SaveBillEwbDetails(m_Repopt); };

                // Copying the field into locals ties the later callbacks to this options object,
                // even if m_Repopt is assigned again before they run.
                var capturedRepOpt = m_Repopt;
                var refreshRepOpt  = m_Repopt;
                // The refresh arguments, in order, are the voucher code (0 when none), an empty
                // string, the voucher number, and the series (defaulting to "Main").
                var refreshICol = new System.Collections.Generic.List<object> {
                    (refreshRepOpt.SelectedVchCol?.Count > 0) ? refreshRepOpt.SelectedVchCol[0] : 0L,
                    "",
                    refreshRepOpt.VchNo ?? "",
                    refreshRepOpt.VchSeries ?? "Main"
                };
                System.Func<System.Threading.Tasks.Task<System.Data.DataTable>> onRefreshError = () =>
                    new SaleEinvoiceReportHandler().GetVchReportAsync(refreshICol);

                // Retain context for the error dialog (grid viewmodel set after construction).
                var wfCtx = GlobalVars.ActiveEWBWorkflow;
                // The E-Way Bill workflow is marked as showing the error grid before the grid is
                // built, and it keeps these options.
                if (wfCtx != null) { wfCtx.State = Controller.Helpers.EWBWorkflowState.ErrorGridShown; wfCtx.RepOpt = m_Repopt; }

                // CR 4094 = EWB Error List,  CR 4095 = EInvoice Error List
                int crId = isEWayBill ? 4094 : 4095;
                ReportGridViewModel reportGridVM = new ReportGridViewModel(dt, cols, title + " Error List", crId, onProceed, onRefreshError);
                // gridVmRef is set after the view model is built so the modify callback can read
                // IsEmailed later. The post-close action is passed on from this view model.
                reportGridVM.ProceedButtonText = GetEWBProceedButtonText(m_Repopt);
                gridVmRef = reportGridVM;
                reportGridVM.PostCloseAction = PostCloseAction;
                var reportPage = new ReportGridView(reportGridVM);
                // ClosePrinting becomes true only when the grid reports the data was emailed. Each
                // path puts its workflow into edit mode with the captured options and then
                // navigates to the matching editor page.
                reportGridVM.OnModifyReturnCallback = () =>
                {
                    capturedRepOpt.ClosePrinting = gridVmRef?.IsEmailed == true;

                    if (!isEWayBill)
                    {
                        var ctx = GlobalVars.ActiveEInvWorkflow;
                        if (ctx != null) { ctx.State = Controller.Helpers.EInvWorkflowState.EditMode; ctx.EditRepOpt = capturedRepOpt; }
                        // The voucher type name comes from Int3. Credit and debit notes open the
                        // note variant of the E-Invoice page.
                        string vt = FetchHandler.BusyVchType2Str(capturedRepOpt.Int3);
                        if (vt == "Credit Note" || vt == "Debit Note") NavigationService.Instance.NavigateTo(new EInvPage(isCNote: true));
                        else NavigationService.Instance.NavigateTo(new EInvPage());
                        // Pre-populate buyer email AFTER navigation so the fresh EInvPage uses
                        // DataContext (the new EInvViewModel) - setting before NavigateTo would be
                        // overwritten by the constructor's own load.
                        if (gridVmRef?.IsEmailed == true)
                        {
                            // The buyer email is set only when the report window title contains
                            // "E-Invoice". It takes the ledger's first mail id, or an empty string
                            // if there is none.
                            var uploadrep = DbConnectionDTO.ReportWindowTitle ?? "";
                            if (uploadrep.Contains("E-Invoice"))
                                LocalConfig.Sender_BuyerEmail = BalanceHandler.Balance_Ledger.MailIdsCol.FirstOrDefault() ?? "";
                        }
                    }
                    else
                    {
                        var ctx = GlobalVars.ActiveEWBWorkflow;
                        if (ctx != null) { ctx.State = Controller.Helpers.EWBWorkflowState.EditMode; ctx.EditRepOpt = capturedRepOpt; }
                        NavigationService.Instance.NavigateTo(new EWayBill());
                    }
                };
                // The grid page is shown only after all of its callbacks and options are wired.
                NavigationService.Instance.NavigateTo(reportPage);
            }
            else
            {
                // When errStr is null, a generic message naming the feature is shown instead.
                PopupService.Instance.ShowError(title + " !!", errStr ?? "Errors found in " + title + " data.");
            }
        }
        #endregion Methods
    }
}
