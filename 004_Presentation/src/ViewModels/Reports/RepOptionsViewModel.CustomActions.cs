/*
 * Partial view-model methods run report-specific checks on the report options object m_Repopt
 * before a report is produced, reading and rewriting its fields and showing popups through
 * PopupService. Each returns a bool, with false returned after a cancelled choice, a warning or
 * missing data. The Profit & Loss and Balance Sheet checks share one pattern: when Bool8 is set
 * they test branch, date and previous-year conditions, then offer a switch to a vertical format
 * and mirror it into option control 616. The GST reconciliation method works out the period, loads
 * stored JSON filings for it and can route the user to download missing ones.
 */
using Controller;
using Controller.BusyObjects;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Controller.Constants;
using Domain;
using Heimdall;
using Presentation.Helpers;
using Presentation.Interfaces;
using Presentation.Services;
using Presentation.Views;
using Presentation.Views.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Loops over a two-choice popup. Choosing the error check runs a blocking purchase
        /// register report on a modified clone and then shows the popup again. Choice 0 returns
        /// false, and any other choice leaves the loop and returns true.
        /// </summary>
        private bool customAction_PurchaseRegisterEReturn(){
            // An Int1 of 1 labels the output as the government template and every other value
            // labels it plain Excel; the label is reused in the list, the prompt and the title.
            string extraComment = m_Repopt.Int1 == 1 ? "Govt. Template" : "Plain Excel";
            List<string> lst = new List<string>
                {
                    "Check Errors in Purchase Register",
                    "Proceed with " + extraComment
                };

            while (true)
            {
                // Clears any cursor override on each pass, including after a launched report
                // returns, so the popup is not shown under a busy cursor.
                Mouse.OverrideCursor = null;
                int choice = PopupService.Instance.showOptionsGST(
                    3870,
                    "Do you want to proceed with " + extraComment + " creation or check possible errors ?",
                    lst,
                    extraComment + " Creation !"
                );
                if (choice == 0)
                    return false;
                if (choice != 1)
                    break;

                // The check-report settings go on the clone rather than on m_Repopt, so the
                // options kept for the later creation path stay as the user set them.
                RepOptionsDTO copy = m_Repopt.Clone();
                copy.CustomAction = false;
                copy.RepID = 3870;
                copy.CsrName = "CSR_GSTPurchaseRegister";
                copy.ProjectName = "BMBS1";
                copy.UseEReturn = false;
                copy.UnloadScreenAfterPrinting = false;
                copy.Bool2 = true;
                copy.lvwAllowSorting = true;
                copy.ShowOnLV = true;
                copy.UsedForScrRepOnly = true;

                // Blocks until the check report finishes, then control returns to the top of the
                // loop to ask again.
                EReturnLauncher.LaunchReportBlocking(3870, copy);
            }
            return true;
        }

        /// <summary>
        /// Handles the previous-year balance option (Bool8) for report IDs 1 and 5. Null options
        /// and every other report ID pass through with true.
        /// </summary>
        private bool customAction_ProfitLoss(){
            if (m_Repopt==null){
                return true;
            }

            // Report 5 already is the vertical form, so this case only turns on Bool4 and returns
            // true.
            if (m_Repopt.RepID==5 && m_Repopt.Bool8){
                m_Repopt.Bool4 = true;
                return true;            
            }

            if (m_Repopt.Bool8 && m_Repopt.RepID == 1){
                // A non-zero branch or voucher series group code means a branch-wise report, which
                // cannot show previous year balances.
                if (m_Repopt.tmpBranchCode != 0 || m_Repopt.tmpVchSeriesGrpCode != 0){
                    m_Repopt.Bool4 = false;
                    PopupService.Instance.ShowError("Warning", "Previous Year Balances will not be shown in branch wise Report.");
                    return false;
                }

                // The report must start exactly on CompSettings.CurFY; any other start clears both
                // Bool4 and Bool8 before the warning.
                if (m_Repopt.StartDate != CompSettings.CurFY){
                    m_Repopt.Bool4 = false;
                    m_Repopt.Bool8 = false;
                    PopupService.Instance.ShowError("Warning", "Previous Year Balances will not be shown as Start Date and F.Y. beginning Date are not same.");
                    return false;
                }

                // Checks that the year before GlobalVars.curFy exists; when it does not, Int3 is
                // reset to 0.
                if (!BusyObj.fi1.FinYrExist(GlobalVars.curFy - 1)){
                    m_Repopt.Int3 = 0;
                    m_Repopt.Bool8 = false;
                    PopupService.Instance.ShowError("Warning", "Previous Financial Year does not exist.");
                    return false;
                }

                m_Repopt.Int3 = 1;

                // Accepting switches the options to report 5 with FormatType 2. Declining only
                // clears Bool8, and the method still returns true.
                if (PopupService.Instance.AskYesNo("Show previous year balances also is valid for Profit & Loss Vertical Report. Would you like to continue with P&L vertical report?", "Format Switch")){
                    m_Repopt.RepID = 5;
                    m_Repopt.FormatType = 2;
                    m_Repopt.Bool4 = true;
                    m_Repopt.Bool5 = true;
                    m_Repopt.ShowBifurcation = true;
                    m_Repopt.ProportionalFont = false;
                    m_Repopt.Int3 = 1; //IF YES WE CAN SHOW PY OPEN CL

                    // Sets option 616 to IntValue 2 and its second dropdown entry so the on-screen
                    // control matches the switched format. This is skipped if the control is
                    // absent or has fewer than two items.
                    var vertFormatCtrl = OptionControls?.FirstOrDefault(c => c.OptionId == 616);
                    if (vertFormatCtrl != null)
                    {
                        vertFormatCtrl.IntValue = 2;
                        if (vertFormatCtrl.DropdownItems != null && vertFormatCtrl.DropdownItems.Count >= 2)
                            vertFormatCtrl.StringValue = vertFormatCtrl.DropdownItems[1];
                    }
                }
                else{
                    m_Repopt.Bool8 = false;
                }
            }

            return true;
        }

        /// <summary>
        /// Dates are checked only when Bool8, the monthly ITC tagging choice named in the message,
        /// is set.
        /// </summary>
        private bool customAction_GSTSummary(){
            if (m_Repopt==null){
                return true;
            }

            if (m_Repopt.Bool8==true){
                #region Valid EndDate Validation
                // For example, an EndDate in a 30-day month passes only if its Day is 30, and
                // StartDate must always be day 1.
                int lastDay = DateTime.DaysInMonth(m_Repopt.EndDate.Year, m_Repopt.EndDate.Month);

                if (m_Repopt.StartDate.Day != 1 || m_Repopt.EndDate.Day != lastDay){
                    PopupService.Instance.FieldInvalidMsg("If you specify 'Y' in 'Pick Relevant ITC from Monthly ITC Tagging' then Starting and Ending date should be first and last date of a month respectively", "Invalid Date !");
                    // On invalid dates it still returns true but sets SkipInitialDataLoad after
                    // showing the message.
                    SkipInitialDataLoad = true;
                    return true;
                }
            }
            #endregion

            return true;
        }
        /// <summary>
        /// Follows the Profit &amp; Loss check for report 0, switching to report 4. There is no
        /// start-date check here, and the branch-wise case clears Bool8 as well as Bool4.
        /// </summary>
        private bool customAction_BalanceSheet(){
            if (m_Repopt == null) return true;

            // Report 4 needs no check here.
            if (m_Repopt.RepID == 4) 
                return true;

            if (m_Repopt.Bool8 && m_Repopt.RepID == 0){
                if(m_Repopt.tmpBranchCode != 0 || m_Repopt.tmpVchSeriesGrpCode != 0){
                    m_Repopt.Bool4 = false;
                    m_Repopt.Bool8 = false;                                
                    PopupService.Instance.ShowError("Warning", "Previous Year Balances will not be shown in branch wise Report.");
                    return false;
                }

                if (!BusyObj.fi1.FinYrExist(GlobalVars.curFy - 1)){
                    m_Repopt.Int3 = 0;
                    m_Repopt.Bool8 = false;                                
                    PopupService.Instance.ShowError("Warning", "Previous Financial Year does not exist.");
                    return false;
                }

                m_Repopt.Int3 = 1;

                if (Presentation.Services.PopupService.Instance.AskYesNo("Show previous year balances also is valid for Balance Sheet Vertical Report. Would you like to continue with Balance Sheet vertical report?", "Format Switch")){
                    m_Repopt.RepID = 4;
                    m_Repopt.FormatType = 2;
                    m_Repopt.Bool4 = true;
                    // Update the Vertical format control to reflect the change
                    var vertFormatCtrl = OptionControls?.FirstOrDefault(c => c.OptionId == 616);
                    if (vertFormatCtrl != null)
                    {
                        vertFormatCtrl.IntValue = 2;
                        if (vertFormatCtrl.DropdownItems != null && vertFormatCtrl.DropdownItems.Count >= 2)
                            vertFormatCtrl.StringValue = vertFormatCtrl.DropdownItems[1];
                    }
                }
                else{
                    m_Repopt.Bool8 = false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fixes the GSTR-3B reconciliation period and loads the stored GSTR-3B and GSTR-2A/2B JSON
        /// data for it into m_Repopt. Returns false if the repository cannot be resolved or files
        /// are missing.
        /// </summary>
        private bool customAction_ReconBooks3B(){
            IGSTRepository gstRep = ServiceRegistry.Resolve<IGSTRepository>();
            if (gstRep == null) return false;

            m_Repopt.GenListIncludesCol = true;

            // In ReportDateMode 2 the period is given by StartQuarter and EndQuarter.
            if (m_Repopt.ReportDateMode == 2){            
                DateTime startDate, endDate;
                CommonFnc.GetQuarterStartDateEndDate(m_Repopt.StartQuarter, CompSettings.CurFY, out startDate, out _);
                CommonFnc.GetQuarterStartDateEndDate(m_Repopt.EndQuarter, CompSettings.CurFY, out _, out endDate);

                m_Repopt.StartMonth = CommonFnc.Actual2FinMonth(startDate.Month, CompSettings.CurFY, 0);
                m_Repopt.EndMonth = CommonFnc.Actual2FinMonth(endDate.Month, CompSettings.CurFY, 0);
            }

            int startFinMonth = m_Repopt.StartMonth;
            int endFinMonth = m_Repopt.EndMonth;

            if (m_Repopt.ReportDateMode == 2){
                // Converts quarters to financial months: StartQuarter 2 and EndQuarter 3 give
                // months (2-1)*3+1 = 4 to 3*3 = 9. These values replace the StartMonth and
                // EndMonth set above.
                startFinMonth = (m_Repopt.StartQuarter - 1) * 3 + 1;
                endFinMonth = m_Repopt.EndQuarter * 3;
                m_Repopt.StartMonth = startFinMonth;
                m_Repopt.EndMonth = endFinMonth;
                
                DateTime startDate, endDate;
                CommonFnc.GetFinMonthStartDateEndDate(startFinMonth, CompSettings.CurFY, out startDate, out _);
                CommonFnc.GetFinMonthStartDateEndDate(endFinMonth, CompSettings.CurFY, out _, out endDate);
                
                m_Repopt.StartDate = startDate;
                m_Repopt.EndDate = endDate;
            }
            else{
                // In month mode, StartMonth and EndMonth are read as financial month numbers. The
                // dates become the first day of the start month and the last day of the end month.
                CommonFnc.GetFinMonthStartDateEndDate(startFinMonth, CompSettings.CurFY, out DateTime tmpStart, out _);
                CommonFnc.GetFinMonthStartDateEndDate(endFinMonth, CompSettings.CurFY, out _, out DateTime tmpEnd);
                m_Repopt.StartDate = tmpStart;
                m_Repopt.EndDate = tmpEnd;
            }

            OtherServices oService = new OtherServices();
            // Display names convert financial months back to calendar months relative to
            // CompSettings.BegDate.
            m_Repopt.StartMonthName = oService.GetFullMonthStr(CommonFnc.Fin2ActualMonth(startFinMonth, CompSettings.BegDate, 0), 0);
            m_Repopt.EndMonthName = oService.GetFullMonthStr(CommonFnc.Fin2ActualMonth(endFinMonth, CompSettings.BegDate, 0), 0);
            
            // Code 138 is the GSTR-3B data, the same code passed when the GSTR-3B download is
            // offered.
            var gstr3BList = gstRep.loadGSTR2AFileNew(startFinMonth, endFinMonth, 0, 138, false);
            // Reports 4080 and 4083 compare against GSTR-2A (code 135); every other ID uses
            // GSTR-2B (code 143).
            bool gstr2A = m_Repopt.RepID == 4080 || m_Repopt.RepID == 4083;
            int gstr2Code = gstr2A ? 135 : 143;
            string gstr2Name = gstr2A ? "GSTR-2A" : "GSTR-2B";
            
            var gstr2List = gstRep.loadGSTR2AFileNew(startFinMonth, endFinMonth, 0, gstr2Code, false);
            
            // When both lists are empty, choice 1 opens the GSTR-3B download and choice 2 the
            // GSTR-2A/2B one. Cancel or any other value does nothing, and every path returns
            // false.
            if (gstr3BList.Count == 0 && gstr2List.Count == 0){
                List<string> lst = new List<string>
                {
                    "Download GSTR-3B",
                    "Download " + gstr2Name,
                    "Cancel"
                };

                int choice = PopupService.Instance.showOptionsGST(
                    0,
                    "JSON files for GSTR-3B & " + gstr2Name + " not found for the specified period. Would you like to ?", lst,
                    "JSON Files Not Found!!"
                    );
                if (choice == 1)
                    navigateToSaveGSTR2AFormSync(138, "Automatic");
                else if (choice == 2) 
                    navigateToSaveGSTR2AFormSync(gstr2Code, "Automatic");
                return false;
            }
            else if(gstr3BList.Count == 0){
                if (PopupService.Instance.AskYesNo(
                    "GSTR-3B JSON files not found for the specified period. Do you want to download/save now?",
                    "JSON Files Not Found!!"))
                    navigateToSaveGSTR2AFormSync(138, "Automatic");

                return false;
            }
            else if (gstr2List.Count == 0){
                if (PopupService.Instance.AskYesNo(
                    gstr2Name + " JSON files not found for the specified period. Do you want to download/save now?",
                    "JSON Files Not Found!!"))
                    navigateToSaveGSTR2AFormSync(gstr2Code, "Automatic");

                return false;
            }
            
            // GeneralList1Col keeps only each record's I1 as a string, while GeneralList1ColObj
            // keeps the full records.
            m_Repopt.GeneralListCol = gstr3BList.Cast<object>().ToList();
            m_Repopt.GeneralList1Col = gstr2List.Select(x => (object)x.I1.ToString()).ToList();
            m_Repopt.GeneralList1ColObj = gstr2List.Cast<object>().ToList();

            // checkMonthWiseFileExists runs on the GSTR-3B list only in ReportDateMode 1, while
            // the GSTR-2A/2B list is checked in every mode.
            if (m_Repopt.ReportDateMode==1 && !checkMonthWiseFileExists(gstr3BList, startFinMonth, endFinMonth, "GSTR-3B", 138, "Automatic"))
                return false;
            
            if (!checkMonthWiseFileExists(gstr2List, startFinMonth, endFinMonth, gstr2Name, gstr2Code, "Automatic"))
                return false;
            
            return true;
        }
    }
}
