/*
 * Prepares report options before specific GST reports run. These are partial-class helpers of
 * RepOptionsViewModel that read and write the shared m_Repopt options object and CompSettings. The
 * two reconcile actions turn the chosen month or quarter range into financial months, dates and
 * month names. They then look up saved return files through IGSTRepository and ask through
 * PopupService whether to download, pick a source or proceed, yielding false when the user cancels
 * or is sent to a download screen. The three e-return actions loop on a prompt that either opens
 * an error-check report on a cloned option set or lets creation proceed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Runs synchronously and returns an already completed task: false when the user cancels,
        /// is sent to the save-files screen or a month-wise check fails, otherwise true. Date mode
        /// 1 uses StartMonth and EndMonth directly, and mode 2 derives them from quarters. Any
        /// other mode leaves the dates and month names as they were.
        /// </summary>
        private Task<bool> customAction_GSTR3BReconcile()
        {
            Task<bool> tskTrue = Task.FromResult(true);
            Task<bool> tskFalse = Task.FromResult(false);

            DateTime innerBound; int startActualMonth, endActualMonth; DateTime startDate; DateTime endDate;
            if (m_Repopt.ReportDateMode == 1)
            {
                CommonFnc.GetFinMonthStartDateEndDate(m_Repopt.StartMonth, CompSettings.CurFY, out startDate, out innerBound);
                // innerBound is overwritten here on purpose: the range takes the start of the first month
                // and the end of the last, so the inner bounds are discarded.
                CommonFnc.GetFinMonthStartDateEndDate(m_Repopt.EndMonth, CompSettings.CurFY, out innerBound, out endDate);
                m_Repopt.StartDate = startDate;
                m_Repopt.EndDate = endDate;
                // The financial month numbers are converted to calendar months only to build the
                // display names used in the prompt below.
                startActualMonth = CommonFnc.Fin2ActualMonth(m_Repopt.StartMonth, CompSettings.CurFY);
                endActualMonth = CommonFnc.Fin2ActualMonth(m_Repopt.EndMonth, CompSettings.CurFY);
                m_Repopt.StartMonthName = CommonFnc.GetFullMonthStr(startActualMonth);
                m_Repopt.EndMonthName = CommonFnc.GetFullMonthStr(endActualMonth);
            }
            else if (m_Repopt.ReportDateMode == 2)
            {
                // Quarters map to financial months by three, for example StartQuarter 2 gives
                // (2-1)*3+1 = 4 and EndQuarter 3 gives 3*3 = 9. Writing them back into StartMonth
                // and EndMonth keeps later code, which reads months, consistent with the quarter
                // choice.
                int iStartMonth = (m_Repopt.StartQuarter - 1) * 3 + 1;
                int iEndMonth = m_Repopt.EndQuarter * 3;
                m_Repopt.StartMonth = iStartMonth;
                m_Repopt.EndMonth = iEndMonth;
                // innerBound is only a discard target for the unused end of the first month and the
                // unused start of the last; the range runs from the start of the first month to
                // the end of the last.
                CommonFnc.GetFinMonthStartDateEndDate(iStartMonth, CompSettings.CurFY, out DateTime dtQuarterStart, out innerBound);
                CommonFnc.GetFinMonthStartDateEndDate(iEndMonth, CompSettings.CurFY, out innerBound, out DateTime dtQuarterEnd);
                m_Repopt.StartDate = dtQuarterStart;
                m_Repopt.EndDate = dtQuarterEnd;
                int iStrtActualMonth = CommonFnc.Fin2ActualMonth(iStartMonth, CompSettings.CurFY);
                int iEndActualMonth = CommonFnc.Fin2ActualMonth(iEndMonth, CompSettings.CurFY);
                m_Repopt.StartMonthName = CommonFnc.GetFullMonthStr(iStrtActualMonth);
                m_Repopt.EndMonthName = CommonFnc.GetFullMonthStr(iEndActualMonth);
            }

            // The saved-file lookup runs only when Int3 is 1 and the range was picked by month, so
            // quarter mode skips it entirely.
            if (m_Repopt.Int3 == 1 && m_Repopt.ReportDateMode == 1)
            {
                var offLd = ServiceRegistry.Resolve<IGSTRepository>();
                if (offLd != null)
                {
                    // Loads the saved files for the month range using the same code (138) that the
                    // GSTR-3B month-wise check below is given.
                    List<GeneralDTO> selectedRows = offLd.loadGSTR2AFileNew(m_Repopt.StartMonth, m_Repopt.EndMonth, 0, 138, false);
                    if (selectedRows.Count() == 0)
                    {
                        string sMsgSaveFiles = "No GSTR-3B Files saved for the Month Range (" + m_Repopt.StartMonthName + " - " + m_Repopt.EndMonthName + "). Do you want to save GSTR-3B Files or Proceed anyway?";
                        List<string> StrList = new List<string> { "Save", "Proceed" };
                        // Option 1 opens the save screen and stops, option 2 proceeds without
                        // files, and any other answer, such as a closed dialog, stops.
                        int iRes = PopupService.Instance.showOptionsGST(0, sMsgSaveFiles, StrList, "Select Option !");
                        if (iRes == 1)
                        {
                            navigateToSaveGSTR2AFormSync(138, "Automatic");
                            return tskFalse;
                        }
                        else if (iRes == 2) { }
                        else return tskFalse;
                    }
                    else
                    {
                        // The found rows are handed on through GeneralListCol before the per-month
                        // check, so they are already set even when that check fails and false is
                        // returned.
                        m_Repopt.GenListIncludesCol = true;
                        m_Repopt.GeneralListCol = selectedRows.Cast<object>().ToList();
                        if (!checkMonthWiseFileExists(selectedRows, m_Repopt.StartMonth, m_Repopt.EndMonth, "GSTR-3B", 138, "Automatic"))
                        {
                            return tskFalse;
                        }
                    }
                }
            }

            if (m_Repopt.Bool5 && CompSettings.ReturnFillingMode == 0)
            {
                // Passes only when the range starts on day 1 and ends on the last day of its
                // month, for example 1 April to 30 June. A range that starts on 5 April fails and
                // shows the message.
                if (!(m_Repopt.StartDate.Day == 1 && m_Repopt.EndDate.Day == DateTime.DaysInMonth(m_Repopt.EndDate.Year, m_Repopt.EndDate.Month)))
                {
                    PopupService.Instance.FieldInvalidMsg("If you specified 'Y' in 'Pick Relevant ITC from Monthly ITC Tagging' then Starting and Ending Date should be first and last date of a month respectively.", "Invalid Date !");
                    // Here no false is returned. SkipInitialDataLoad is set and execution
                    // continues to the end, so the method still returns true.
                    SkipInitialDataLoad = true;
                }
            }

            if (m_Repopt.Bool8)
            {
                // This replaces any file rows stored in GeneralListCol above with the four amount
                // and rate values when Bool8 is set.
                m_Repopt.GeneralListCol = new List<object>() { m_Repopt.Amt1, m_Repopt.Amt2, m_Repopt.Rate, m_Repopt.DoubleWoZero };
            }

            return tskTrue;
        }
        /// <summary>
        /// Decides which GSTR-1 source (Chs1: "A", "M" or empty) and which GSTR-3B source (Chs2:
        /// "A" or empty) the reconciliation uses. It returns false on cancel, on navigation to a
        /// download screen, or when a month-wise check fails.
        /// </summary>
        private Task<bool> customAction_GSTR1_3B_Reconcile()
        {
            IGSTRepository offLd = ServiceRegistry.Resolve<IGSTRepository>();
            Task<bool> tskFalse = Task.FromResult(false);
            Task<bool> tskTrue = Task.FromResult(true);

            if (m_Repopt.ReportDateMode == 2)
            {
                // Same quarter-to-month mapping as the previous method. Unlike there, no dates or
                // month names are set, only StartMonth and EndMonth.
                int iStartMonth = (m_Repopt.StartQuarter - 1) * 3 + 1;
                int iEndMonth = m_Repopt.EndQuarter * 3;
                m_Repopt.StartMonth = iStartMonth;
                m_Repopt.EndMonth = iEndMonth;
            }

            // Lists every month in the range, for example 4..6 gives {4, 5, 6}. If StartMonth is
            // greater than EndMonth the list is empty, every filter below yields nothing, and the
            // not-found prompt appears.
            List<int> months = new List<int>();
            for (int i = m_Repopt.StartMonth; i <= m_Repopt.EndMonth; i++)
            {
                months.Add(i);
            }

            // The three loads differ only in their first two arguments. The list loaded with 0
            // counts as auto-downloaded ("A") and the one loaded with 1 as manually downloaded
            // ("M"), matching the Automatic/Manual source chosen later. Each list is cut down to
            // files whose I1 month lies in the range.
            var ls = offLd.loadGSTR2AFile(0, 136, false).Where(f => months.Contains((int)f.I1)).ToList();
            var lm = offLd.loadGSTR2AFile(1, 136, false).Where(f => months.Contains((int)f.I1)).ToList();
            var gs = offLd.loadGSTR2AFile(0, 138, false).Where(f => months.Contains((int)f.I1)).ToList();

            // With no files of any kind, every answer returns false, including the two that open a
            // download screen.
            if (ls.Count == 0 && lm.Count == 0 && gs.Count == 0)
            {
                List<string> StrOptions = new List<string> { "Download GSTR-1", "Download GSTR-3B", "Cancel" };
                int iResp = PopupService.Instance.showOptionsGST(m_Repopt.RepID, "JSON files for GSTR-1 & GSTR-3B not found for the specified period." +
                     " Would you like to ?", StrOptions, "JSON Files Not Found!!");
                if (iResp == 1) NavigationService.Instance.NavigateTo(new FrmSaveGSTR2A(136, "Automatic"));
                else if (iResp == 2) NavigationService.Instance.NavigateTo(new FrmSaveGSTR2A(138, "Automatic"));
                else if (iResp == 3) { }
                return tskFalse;
            }

            else if (ls.Count > 0 && lm.Count > 0)
            {
                // Both GSTR-1 sources exist, so the user picks one. Any answer other than 1 or 2
                // cancels.
                List<string> StrOpt = new List<string>() { "Auto Downloaded", "Manually-Downloaded" };
                int iRes = PopupService.Instance.showOptionsGST(m_Repopt.RepID, "Do you want to use 'Auto-Downloaded' or 'Manually-Downloaded' GSTR-1 JSON File ?", StrOpt, "GSTR-1 JSON File !");
                if (iRes == 1) m_Repopt.Chs1 = "A";
                else if (iRes == 2) m_Repopt.Chs1 = "M";
                else return tskFalse;
            }

            else if (ls.Count > 0) m_Repopt.Chs1 = "A";
            else if (lm.Count > 0) m_Repopt.Chs1 = "M";
            else
            {
                // This branch is reached only when both GSTR-1 lists are empty but GSTR-3B files
                // exist. Answer 2 falls through and continues with the GSTR-3B side alone, with
                // Chs1 left empty.
                m_Repopt.Chs1 = "";
                List<string> StrOptions = new List<string> { "Download GSTR-1 Files", "Reconcilation of GSTR-3B", "Cancel" };
                int iResp = PopupService.Instance.showOptionsGST(m_Repopt.RepID, "GSTR-1 JSON files not found for the specified period." +
                     " Would you like to ?", StrOptions, "JSON Files Not Found!!");
                if (iResp == 1)
                {
                    NavigationService.Instance.NavigateTo(new FrmSaveGSTR2A(136, "Automatic"));
                    return tskFalse;
                }
                else if (iResp == 3 || iResp == 0) return tskFalse;
            }

            // The else is reached only when some GSTR-1 list is non-empty. Answer 2 continues with
            // GSTR-1 alone and leaves Chs2 empty.
            if (gs.Count > 0) m_Repopt.Chs2 = "A";
            else
            {
                m_Repopt.Chs2 = "";
                List<string> StrOptions = new List<string> { "Download GSTR-3B Files", "Reconcilation of GSTR-R1", "Cancel" };
                int iResp = PopupService.Instance.showOptionsGST(m_Repopt.RepID, "GSTR-3B JSON files not found for the specified period."
                    + " Would you like to ?", StrOptions, "JSON Files Not Found!!");
                if (iResp == 1)
                {
                    NavigationService.Instance.NavigateTo(new FrmSaveGSTR2A(138, "Automatic"));
                    return tskFalse;
                }
                else if (iResp == 3 || iResp == 0) return tskFalse;
            }

            // The per-month completeness checks run only in month mode. A source whose choice is
            // empty is not checked.
            if (m_Repopt.ReportDateMode == 1)
            {
                if (!string.IsNullOrEmpty(m_Repopt.Chs1))
                {
                    // The list checked is the one matching the chosen source, so a manual choice
                    // is checked against the manual files and the source label passed along.
                    var gstr1FilesList = m_Repopt.Chs1 == "M" ? lm : ls;
                    string sSource = m_Repopt.Chs1 == "M" ? "Manual" : "Automatic";
                    if (!checkMonthWiseFileExists(gstr1FilesList, m_Repopt.StartMonth, m_Repopt.EndMonth, "GSTR-1", 136, sSource))
                    {
                        return tskFalse;
                    }
                }
                if (!string.IsNullOrEmpty(m_Repopt.Chs2))
                {
                    if (!checkMonthWiseFileExists(gs, m_Repopt.StartMonth, m_Repopt.EndMonth, "GSTR-3B", 138, "Automatic"))
                    {
                        return tskFalse;
                    }
                }
            }

            return tskTrue;
        }
        /// <summary>
        /// Str1 names the output format from Int1, where 3 and any unknown value both give "JSON".
        /// Answer 0 returns false. Answers 1 and 2 open the matching error report and then ask
        /// again. Any other answer ends the loop with true.
        /// </summary>
        private bool customAction_S01AEReturn()
        {
            string Str1;
            if (m_Repopt.Int1 == 1) Str1 = "Govt. Template";
            else if (m_Repopt.Int1 == 2) Str1 = "Plain Excel";
            else if (m_Repopt.Int1 == 3) Str1 = "JSON";
            else Str1 = "JSON";

            List<string> StrOptions = new List<string> { "Check Errors in Inward Supplies", "Check Errors in Outward Supplies", "Proceed with "+ Str1};
            bool bRetVal = false;
            do
            {
                // Clears any overriding mouse cursor so the prompt is shown with the normal
                // pointer each time round the loop.
                Mouse.OverrideCursor = null;
                int iPickOption = PopupService.Instance.showOptionsGST(3784, "Do you want to proceed with " + Str1 + " creation or check possible errors ?", StrOptions, Str1 + " Creation !");
                if (iPickOption == 0) return false;
                else if (iPickOption == 1 || iPickOption == 2) // goto specific error report
                {
                    // All report changes are made on TempRO, taken from m_Repopt.Clone(), rather
                    // than on m_Repopt itself, which the caller goes on to use for the creation
                    // step.
                    RepOptionsDTO TempRO = m_Repopt.Clone();
                    TempRO.CustomAction = false;
                    TempRO.RepID = 3784;
                    TempRO.CsrName = "CSR_GSTR1A";
                    TempRO.ProjectName = "BMBS1";
                    TempRO.UseEReturn = false;
                    TempRO.UnloadScreenAfterPrinting = false;
                    TempRO.Bool1 = true;
                    TempRO.lvwAllowSorting = true;
                    TempRO.ShowOnLV = true;
                    TempRO.UsedForScrRepOnly = true;
                    // The chosen option (1 inward, 2 outward) is passed in both Int1 and
                    // tmpGeneralList1Pos so the error report knows which side to show.
                    TempRO.Int1 = iPickOption;
                    TempRO.tmpGeneralList1Pos = iPickOption;
                    EReturnLauncher.LaunchReportBlocking(3784, TempRO);
                }
                else bRetVal = true;
            }
            while (!bRetVal);

            // The loop exits only after bRetVal is set to true, so this always returns true. False
            // comes only from the early return.
            return bRetVal;
        }
        /// <summary>
        /// Same prompt loop as the S01A action but with a single error-check option. The prompt is
        /// shown under 3885 while the error report launched is 3884.
        /// </summary>
        private bool customAction_S05EReturn()
        {
            string Str1;
            if (m_Repopt.Int1 == 1) Str1 = "Govt. Template";
            else if (m_Repopt.Int1 == 2) Str1 = "Plain Excel";
            else if (m_Repopt.Int1 == 3) Str1 = "JSON";
            else Str1 = "JSON";

            List<string> StrOptions = new List<string> { "Check Errors in Invoices", "Proceed with " + Str1 };
            bool bRetVal = false;
            do
            {
                Mouse.OverrideCursor = null;
                int iPickOption = PopupService.Instance.showOptionsGST(3885, "Do you want to proceed with " + Str1 + " creation or check possible errors ?", StrOptions, Str1 + " Creation !");
                if (iPickOption == 0) return false;
                else if (iPickOption == 1) // goto specific error report
                {
                    RepOptionsDTO TempRO = m_Repopt.Clone();
                    TempRO.CustomAction = false;
                    TempRO.RepID = 3884;
                    TempRO.CsrName = "CSR_GSTRefund_S05";
                    TempRO.ProjectName = "BMBS1";
                    TempRO.UseEReturn = false;
                    TempRO.UnloadScreenAfterPrinting = false;
                    TempRO.Bool1 = true;
                    TempRO.lvwAllowSorting = true;
                    TempRO.ShowOnLV = true;
                    TempRO.UsedForScrRepOnly = true;
                    EReturnLauncher.LaunchReportBlocking(3884, TempRO);
                }
                else bRetVal = true;
            }
            while (!bRetVal);

            return bRetVal;
        }
        /// <summary>
        /// Same single-option loop as the S05 action. The prompt is shown under 3887 and the error
        /// report under 3886.
        /// </summary>
        private bool customAction_S05BEReturn()
        {
            string Str1;
            if (m_Repopt.Int1 == 1) Str1 = "Govt. Template";
            else if (m_Repopt.Int1 == 2) Str1 = "Plain Excel";
            else if (m_Repopt.Int1 == 3) Str1 = "JSON";
            else Str1 = "JSON";

            List<string> StrOptions = new List<string> { "Check Errors in Invoices", "Proceed with " + Str1 };
            bool bRetVal = false;
            do
            {
                Mouse.OverrideCursor = null;
                int iPickOption = PopupService.Instance.showOptionsGST(3887, "Do you want to proceed with " + Str1 + " creation or check possible errors ?", StrOptions, Str1 + " Creation !");
                if (iPickOption == 0) return false;
                else if (iPickOption == 1) // goto specific error report
                {
                    RepOptionsDTO TempRO = m_Repopt.Clone();
                    TempRO.CustomAction = false;
                    TempRO.RepID = 3886;
                    TempRO.CsrName = "CSR_GSTRefund_S05B";
                    TempRO.ProjectName = "BMBS1";
                    TempRO.UseEReturn = false;
                    TempRO.UnloadScreenAfterPrinting = false;
                    TempRO.Bool1 = true;
                    TempRO.lvwAllowSorting = true;
                    TempRO.ShowOnLV = true;
                    TempRO.UsedForScrRepOnly = true;
                    // When the launch call returns, the loop shows the prompt again until the user
                    // proceeds or answers 0.
                    EReturnLauncher.LaunchReportBlocking(3886, TempRO);
                }
                else bRetVal = true;
            }
            while (!bRetVal);

            return bRetVal;
        }
    }
}
