using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Presentation.ViewModels;
using Presentation.ViewModels.Reports;
using Presentation.Controls;
using Controller.Constants;
using static Controller.Helpers.CommonFnc;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// Interaction logic for frmRepOptionsDialog.xaml
    /// </summary>
    public partial class frmRepOptionsDialog : Window
    {
        // Method: handleColPymtRcptRepType
        private void handleColPymtRcptRepType(int repType)
        {
            // Update RepOpt first
            if (_viewModel.RepOpt != null)
            {
                // Int1 is stored before the control lookup, so the report type is saved even when
                // option 251 is not present.
                _viewModel.RepOpt.Int1 = repType;
            }
            
            // Find the Account Group name control (Option 251)
            var accGrNameControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            if (accGrNameControl != null)
            {
                // Report types other than 1 and 2 leave the control and the master selection
                // unchanged.
                if (repType == 1) // Detailed report
                {
                    // Hide Account Group Name for detailed report
                    accGrNameControl.IsVisible = false;
                    if (_viewModel.RepOpt != null)
                    {
                        // A detailed report clears the chosen master name and code, so a hidden
                        // selection cannot filter the report.
                        _viewModel.RepOpt.MasterName1 = "";
                        _viewModel.RepOpt.tmpMasterCode1 = 0;
                    }
                }
                else if (repType == 2) // Summarised report
                {
                    // Show Account Group Name for summarised report
                    accGrNameControl.Label = "Account Name";
                    accGrNameControl.MasterType = MasterConstants.ACC_MAST; // Account
                    accGrNameControl.RecType = 101;  // Account Ledger
                    // On initial load the restored selection is kept. Only an interactive switch
                    // clears it.
                    if (!_isInitialLoad)
                    {
                        accGrNameControl.StringValue = ""; // Clear previous selection
                    }
                    accGrNameControl.IsVisible = true;
                    if (_viewModel.RepOpt != null)
                    {
                        // strMasterName1 holds the caption label, not the selected master name.
                        _viewModel.RepOpt.strMasterName1 = "Account Name";
                    }
                }
            }
        }

        // Method: handleBatchOnAccountBasisChange
        private void handleBatchOnAccountBasisChange(int basisType)
        {
            if (_viewModel?.RepOpt == null)
                return;

            // Store the basis type
            _viewModel.RepOpt.CustomAction1Value = basisType;

            // Call the pending report format switching (similar to VB6's rogOptions_Click)
            _viewModel.applyPendingReportFormatSwitching();

            // Now update the dropdown items based on the new basis (Item vs Group)
            var itemRangeCombo = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 553);
            if (itemRangeCombo != null)
            {
                // This flag is raised while the combo's items and value are replaced. It is
                // cleared in finally, so it drops even if the reset or the visibility update
                // throws.
                _isUpdatingDropdown = true;
                
                try
                {
                    // Update the dropdown items
                    itemRangeCombo.DropdownItems = new List<string>(_viewModel.RepOpt.ItemRangeItems);
                    
                    // Reset to first value if current value is not in the new list
                    int currentValue = _viewModel.RepOpt.ItemRange;
                    // A null ItemRangeValues list yields -1, which takes the reset branch below.
                    int currentIndex = _viewModel.RepOpt.ItemRangeValues?.IndexOf(currentValue) ?? -1;
                    
                    // The index must also fit ItemRangeItems, because the values and captions are
                    // kept as two parallel lists that could differ in length.
                    if (currentIndex >= 0 && currentIndex < _viewModel.RepOpt.ItemRangeItems.Count)
                    {
                        // Keep the current value if it's valid in the new context
                        itemRangeCombo.StringValue = _viewModel.RepOpt.ItemRangeItems[currentIndex];
                        itemRangeCombo.IntValue = currentValue;
                    }
                    else
                    {
                        // Reset to first item. Without a values list the value is the one-based
                        // position, so the first item is 1.
                        int firstValue = _viewModel.RepOpt.ItemRangeValues?[0] ?? 1;
                        _viewModel.RepOpt.ItemRange = firstValue;
                        itemRangeCombo.IntValue = firstValue;
                        itemRangeCombo.StringValue = _viewModel.RepOpt.ItemRangeItems[0];
                    }
                    
                    // Trigger the appropriate visibility update for Item/ItemGroup selection
                    handleItemRangeChange(_viewModel.RepOpt.ItemRange);
                }
                finally
                {
                    _isUpdatingDropdown = false;
                }
            }
        }


        // Method: handleRCMPaidVsClaimedModeChange
        private void handleRCMPaidVsClaimedModeChange(int masterChs)
        {
            if (_viewModel?.RepOpt == null)
                return;

            // Claimed mode (1) = Date AsOn, Recd/Paid mode (2) = From/To
            
            // Set ReportDateMode
            bool isClaimedMode = masterChs == 1;
            // ReportDateMode is 1 for Claimed (date as on) and 2 for Received/Paid (From/To). Any
            // masterChs other than 1 is treated as Received/Paid.
            _viewModel.RepOpt.ReportDateMode = isClaimedMode ? 1 : 2;
            
            // Fin Date Option (StartMonth/EndMonth) - Visible in Claimed mode only
            setOptionVisibility(262, isClaimedMode);
            
            // FY Option (StartMonthName/EndMonthName labels) - Visible in Claimed mode only
            setOptionVisibility(266, isClaimedMode);
            
            // From/To Date Option (StartDate/EndDate) - Visible in Recd/Paid mode only
            setOptionVisibility(298, !isClaimedMode);
            
            // Start/End Dates Option - Visible in Recd/Paid mode only
            setOptionVisibility(299, !isClaimedMode);
        }
        
        // Method: handleReconBooks3B2A2BModeChange
        private void handleReconBooks3B2A2BModeChange(int masterChs)
        {
            if (_viewModel?.RepOpt == null)
                return;

            // Claimed mode (1) = Date AsOn, Recd/Paid mode (2) = From/To
            
            // Set ReportDateMode
            bool isClaimedMode = masterChs == 1;
            _viewModel.RepOpt.ReportDateMode = isClaimedMode ? 1 : 2;
            
            // Set Text10Len for mode tracking
            _viewModel.RepOpt.Text10Len = isClaimedMode ? 1 : 2;
            
            // Calculate dates based on mode
            if (isClaimedMode)
            {
                // CLAIMED MODE: Calculate dates from StartMonth/EndMonth (Fin month properties)
                // VB6: GetFinMonthStartDateEndDate (StartMonth, CompSetting.CurFY, StartDate, endDateNotUsed)
                // VB6: GetFinMonthStartDateEndDate (EndMonth, CompSetting.CurFY, startDateNotUsed, EndDate)
                
                GetFinMonthStartDateEndDate(_viewModel.RepOpt.StartMonth, CompSettings.CurFY, out DateTime startDate, out DateTime endDateNotUsed);
                // Two calls are needed. The first keeps only the start date of the first financial
                // month, the second only the end date of the last financial month, so the range
                // covers whole months from StartMonth through EndMonth.
                GetFinMonthStartDateEndDate(_viewModel.RepOpt.EndMonth, CompSettings.CurFY, out DateTime startDateNotUsed, out DateTime endDate);
                
                _viewModel.RepOpt.StartDate = startDate;
                _viewModel.RepOpt.EndDate = endDate;
                
                // VB6: StartMonthName.Caption = objOtherServices.GetFullMonthStr(Fin2ActualMonth(StartMonth, CompSetting.BegDate), 0)
                var otherServices = new Controller.Helpers.OtherServices();
                // Month numbers here are financial-year positions. Fin2ActualMonth maps them
                // through CompSettings.BegDate before asking for the calendar month name.
                _viewModel.RepOpt.StartMonthName = otherServices.GetFullMonthStr(Fin2ActualMonth(_viewModel.RepOpt.StartMonth, CompSettings.BegDate), 0);
                _viewModel.RepOpt.EndMonthName = otherServices.GetFullMonthStr(Fin2ActualMonth(_viewModel.RepOpt.EndMonth, CompSettings.BegDate), 0);
            }
            else
            {
                // RECEIVED/PAID MODE: Convert Quarters to Fin year Months
                // VB6: StartMonth = (StartQuarter - 1) * 3 + 1
                // VB6: EndMonth = EndQuarter * 3
                int convertedStartMonth = ((_viewModel.RepOpt.StartQuarter > 0 ? _viewModel.RepOpt.StartQuarter : 1) - 1) * 3 + 1;
                // Quarter-to-month mapping treats a StartQuarter or EndQuarter of zero or less as
                // quarter 1. Example: StartQuarter 2 and EndQuarter 3 give StartMonth 4 and
                // EndMonth 9.
                int convertedEndMonth = (_viewModel.RepOpt.EndQuarter > 0 ? _viewModel.RepOpt.EndQuarter : 1) * 3;
                
                // Update StartMonth and EndMonth properties
                _viewModel.RepOpt.StartMonth = convertedStartMonth;
                // StartMonth and EndMonth are overwritten with the month values derived from the
                // quarters, so a later switch back to Claimed mode starts from these months rather
                // than the ones chosen before.
                _viewModel.RepOpt.EndMonth = convertedEndMonth;
                
                // Calculate dates from Fin months
                // VB6: GetFinMonthStartDateEndDate (((StartQuar - 1) * 3) + 1, CompSetting.CurFY, StartDate, endDateNotused)
                // VB6: GetFinMonthStartDateEndDate ((EndQuar * 3), CompSetting.CurFY, startDateNotUsed, EndDate)
                GetFinMonthStartDateEndDate(convertedStartMonth, CompSettings.CurFY, out DateTime startDate, out DateTime endDateNotUsed);
                GetFinMonthStartDateEndDate(convertedEndMonth, CompSettings.CurFY, out DateTime startDateNotUsed, out DateTime endDate);
                
                _viewModel.RepOpt.StartDate = startDate;
                _viewModel.RepOpt.EndDate = endDate;
                
                // Set month names
                var otherServices = new Controller.Helpers.OtherServices();
                _viewModel.RepOpt.StartMonthName = otherServices.GetFullMonthStr(Fin2ActualMonth(convertedStartMonth, CompSettings.BegDate), 0);
                _viewModel.RepOpt.EndMonthName = otherServices.GetFullMonthStr(Fin2ActualMonth(convertedEndMonth, CompSettings.BegDate), 0);
                
                // VB6: TopLabel1.Caption = " From " & QuarterNo2Name (StartQuar) & " To " & QuarterNo2Name(EndQuar) & " (" & GetFinyrStr() & ")"
                _viewModel.RepOpt.TopLabel1 = " From " + QuarterNo2Name(_viewModel.RepOpt.StartQuarter) + 
                                              " To " + QuarterNo2Name(_viewModel.RepOpt.EndQuarter) + 
                                              " (" + GetFinYrStr() + ")";
            }
            
            // Fin Date Option (Dates & Month) - Visible in Claimed mode only
            setOptionVisibility(262, isClaimedMode);
            
            // Fin Mth Option (Date/FYear Month Labels) - Visible in Claimed mode only
            setOptionVisibility(266, isClaimedMode);
            
            // From/To Date Option (FROMDATE, TODATE) - Visible in Recd/Paid mode only
            setOptionVisibility(298, !isClaimedMode);
            
            // Start/End Dates Option (DATESOPT) - Visible in Recd/Paid mode only
            setOptionVisibility(299, !isClaimedMode);
        }


        // Method: handleAmountRecPayMasterChsChange
        private void handleAmountRecPayMasterChsChange(int masterChs)
        {
            var masterName3 = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 260);
            if (masterName3 == null)
                return;
            
            // masterChs values other than 1 and 2 leave the control as it is, but the QuaraNex
            // below is still synced to its current MasterType and RecType.
            switch (masterChs)
            {
                case 1: // Party
                    masterName3.IsVisible = false;
                    masterName3.StringValue = ""; // Clear selection
                    break;
                    
                case 2: // Group
                    masterName3.IsVisible = true;
                    masterName3.Label = "Select Group";
                    masterName3.MasterType = MasterConstants.AGRP_MAST; // Account Group
                    masterName3.RecType = 2; // Account Group
                    break;
            }
            
            // Update QuaraNex MasterType and BrHelp dynamically
            if (_masterName3QuaraNex != null)
            {
                // The QuaraNex and its browse help are synced from the option control, so the
                // browse list matches the chosen master kind.
                _masterName3QuaraNex.MasterType = masterName3.MasterType;
                
                if (_masterName3BrHelp != null)
                {
                    _masterName3BrHelp.RecType = masterName3.RecType; // Update RecType based on selection
                    _masterName3QuaraNex.UpdateBrowse(_masterName3BrHelp);
                }
                
                // Clear text when switching
                if (masterChs == 1)
                {
                    // The text is cleared only for Party, because the field is hidden in that
                    // case. Switching to Group keeps any typed text.
                    _masterName3QuaraNex.Text = "";
                }
            }
        }

        private void handleGSTExpenseMasterChsChange(int masterChs, RepOptionControlInfo accNameControl, RepOptionControlInfo agrpNameControl) => optionRules().handleGSTExpenseMasterChsChange(masterChs, accNameControl, agrpNameControl);

        private void handleInvalidTaxRateVchTypeChange(int vchTypeChoice, RepOptionControlInfo localeControl) => optionRules().handleInvalidTaxRateVchTypeChange(vchTypeChoice, localeControl);

        #region Bills RecPay FIFO Handlers
        
        /// <summary>
        /// Handles Bills RecPay FIFO MasterChs selection change (Party/Group/All)
        /// Mirrors VB6's rogMasterChsBR_Click
        /// </summary>
        private void handleBillsRecPayFIFOMasterChsChange(int chs, RepOptionControlInfo customAction2Control)
        {
            if (_viewModel == null) return;
            
            // Option 251 is the master-name picker shared by the Bills, Ageing and Stock Ageing
            // handlers.
            var masterName1 = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            
            switch (chs)
            {
                case 3: // All Parties
                    // Hide MasterName1
                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = false;
                        masterName1.StringValue = "";
                    }
                    
                    // Show CustomAction2 (All Parties / Only Balance, ReportID=213)
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = true;
                    }

                    // VB6: CSRName="CSR_BillsRecPay_FIFO", Int1=1
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.Int1 = 1;
                        // MasterRange = Chs (3 = All)
                        _viewModel.RepOpt.MasterRange = 3;
                        _viewModel.RepOpt.MasterName1 = "";
                        _viewModel.RepOpt.tmpMasterCode1 = 0;
                        // Restore CSR to default when switching back to All Parties
                        restoreBillsFIFOCsr();
                    }
                    
                    // All: ReportDate visible (269)
                    setOptionVisibility(269, true);
                    break;

                case 2: // Group
                    // Update MasterName1 for Group selection
                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = true;
                        masterName1.Label = "Select Party Group";
                        masterName1.MasterType = MasterConstants.AGRP_MAST; // Account Group
                        masterName1.RecType = 203; // Account Group for selection
                        masterName1.ShowAsDropdown = false;
                        masterName1.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            masterName1.StringValue = "";
                            // The browse QuaraNex is refreshed only on interactive switches, after
                            // Label, MasterType and RecType are set, so the browse uses the new
                            // master kind.
                            updateMasterName1QuaraNex(masterName1);
                        }
                    }

                    // Show CustomAction2 (All Pending /Only Balance / Bills group wise All) (ReportID=214)
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = true;
                    }

                    // VB6: CSRName="CSR_BillsRecPay_FIFO", Int1=2, CustomAction2Value
                    // Set MasterType and RecType dynamically
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.Int1 = 2;
                        // VB6: MasterRange = Chs (2 = Group)
                        _viewModel.RepOpt.MasterRange = 2;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 203;  // Account Group
                        
                        // VB6: Clear MasterName when switching to group (only in interactive mode, not initial load)
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                        
                        // VB6: CSRName = "CSR_BillsRecPay_FIFO"
                        restoreBillsFIFOCsr();
                    }

                    // Group: ReportDate visible (269)
                    setOptionVisibility(269, true);
                    break;

                case 1: // Party
                    // Update MasterName1 for Party selection
                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = true;
                        masterName1.Label = "Select Party";
                        masterName1.MasterType = MasterConstants.ACC_MAST; // Account
                        masterName1.RecType = 103; // Account Ledger for selection
                        masterName1.ShowAsDropdown = false;
                        masterName1.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            masterName1.StringValue = "";
                            updateMasterName1QuaraNex(masterName1);
                        }
                    }

                    // Hide CustomAction2 (VB6: fraWithPartyOption.Visible = False)
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = false;
                    }

                    // VB6: CSRName="CSR_BillsRecPay_FIFO", Int1=3
                    // Set MasterType and RecType dynamically
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.Int1 = 3;
                        // VB6: MasterRange = 1 (Party)
                        _viewModel.RepOpt.MasterRange = 1;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 103; // Account Ledger
                        
                        // VB6: Clear MasterName when switching to party (only in interactive mode, not initial load)
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                        
                        // VB6: CSRName = "CSR_BillsRecPay_FIFO"
                        _viewModel.RepOpt.CsrName = "CSR_BillsRecPay_FIFO";
                        // Party always uses report 214 and ignores CustomAction2Value, because
                        // that option is hidden for Party.
                        _viewModel.RepOpt.RepID = 214;
                    }

                    // Party: ReportDate visible (269)
                    setOptionVisibility(269, true);
                    break;
            }
        }

        /// <summary>
        /// Restore CSR after CustomAction2 handler temporarily changed it for Bills summary.
        /// When Bills RecPay is selected (CustomAction2Value == 2), the CSR must stay as
        /// "CSR_BillsRecPay_FIFO" with ReportID 215. Otherwise ReportID 213 is used.
        /// </summary>
        private void restoreBillsFIFOCsr()
        {
            if (_viewModel?.RepOpt == null) return;
            
            // Bills RecPay mode (CustomAction2Value == 2)
            if (_viewModel.RepOpt.CustomAction2Value == 2)
            {
                _viewModel.RepOpt.CsrName = "CSR_BillsRecPay_FIFO";
                // Both branches use the same CSR name. Only RepID depends on CustomAction2Value,
                // with 215 for value 2 and 213 for anything else.
                _viewModel.RepOpt.RepID = 215; // REP_BillsRecPay_FIFO
            }
            else
            {
                // Default: All Pending / Only Balance (ReportID = 213)
                _viewModel.RepOpt.CsrName = "CSR_BillsRecPay_FIFO";
                _viewModel.RepOpt.RepID = 213;
            }
        }

        /// <summary>
        /// Handles Ageing FIFO Report Format change (Only Party Balance or Bills RecPay)
        /// </summary>
        private void handleAgeingFIFOReportTypeChange(int repChs, RepOptionControlInfo customAction2Control)
        {
            if (_viewModel == null) return;
            
            var masterName1 = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            if (_viewModel.RepOpt != null)
            {
                // Int2 records the format choice. Any value other than 1 or 2 changes only Int2.
                _viewModel.RepOpt.Int2 = repChs;
            }

            // Dispatch to appropriate display-format handler
            switch (repChs)
            {
                case 1: // OnlyPartyBalance — VB6 Shw(3)
                    if (customAction2Control != null)
                        customAction2Control.IsVisible = true;

                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.RepID = 66;
                        _viewModel.RepOpt.CsrName = "CSR_AccAgeing_FIFO";
                        _viewModel.RepOpt.DirectChildOnly = false;
                        _viewModel.RepOpt.strRepDate = "Party Status as on";
                    }

                    // Int1 follows Chs (ALL/GROUP/PARTY) — set by the party choice handler
                    int currentPartyChoice = _viewModel.RepOpt?.CustomAction2Value ?? 1;
                    handleAgeingFIFOPartyChsChange(currentPartyChoice);
                    break;

                case 2: // BillsRecPay — VB6 Shw(1), Hid(2,3)
                    if (customAction2Control != null)
                        customAction2Control.IsVisible = false;
                    
                    // VB6: MasterChs.IsVisible = False, fraWithPartyOption.Visible = False
                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = false;
                        masterName1.StringValue = "";
                    }
                    
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.RepID = 71;
                        _viewModel.RepOpt.CsrName = "CSR_AccAgeing_FIFO";
                        // The Bills RecPay format shows direct children only and drops any
                        // selected master, because the picker is hidden.
                        _viewModel.RepOpt.DirectChildOnly = true;
                        _viewModel.RepOpt.strRepDate = "Party Group Status as on";
                        _viewModel.RepOpt.MasterName1 = "";
                        _viewModel.RepOpt.tmpMasterCode1 = 0;
                    }
                    
                    // These are hidden after the party handler may have shown them, so the Bills
                    // RecPay format ends with 600, 601 and 269 hidden.
                    setOptionVisibility(600, false);
                    setOptionVisibility(601, false);
                    setOptionVisibility(269, false);
                    break;
            }
        }
        
        /// <summary>
        /// Handles Ageing FIFO Party choice change (All Parties / Party Group / Party).
        /// VB6: rogChoice_Click inside Display_Summary — sets MasterRange, Int1 and Shw params.
        /// </summary>
        private void handleAgeingFIFOPartyChsChange(int chs)
        {
            if (_viewModel == null) return;
            
            var masterName1 = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            
            switch (chs)
            {
                case 3: // All Parties
                    // All Parties does not set MasterRange here, so the previous MasterRange is
                    // kept.
                    if (_viewModel.RepOpt != null)
                    {
                        // In this handler Int1 is 1 for All, 2 for Group and 3 for Party, the
                        // reverse of the choice values.
                        _viewModel.RepOpt.Int1 = 1; // AccAgeingFIFO Choice (All)
                    }
                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = false;
                        masterName1.StringValue = "";
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterName1 = "";
                        _viewModel.RepOpt.tmpMasterCode1 = 0;
                    }
                    // VB6: Shw(0,0,0,0,0,0,BillsAsonDate, LblAsOn, True, True)
                    setOptionVisibility(600, true);  // BillsAsonDate
                    setOptionVisibility(601, true);  // LblAsOnDate "as on"
                    setOptionVisibility(269, true);  // ReportDate
                    break;

                case 2: // Party Group
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.Int1 = 2; // AccAgeingFIFO Choice (Group)
                    }
                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = true;
                        masterName1.Label = "Select Party Group";
                        masterName1.MasterType = MasterConstants.AGRP_MAST; // Account Group
                        masterName1.RecType = 203;
                        masterName1.ShowAsDropdown = false;
                        masterName1.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            masterName1.StringValue = "";
                            updateMasterName1QuaraNex(masterName1);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 2; // Group
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 203;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // VB6: Shw(MasterName1, BillsAsonDate, True, True, , , DatesOpt)
                    setOptionVisibility(600, true);  // BillsAsonDate
                    setOptionVisibility(601, true);  // LblAsOnDate "as on"
                    setOptionVisibility(269, true);  // ReportDate
                    break;

                case 1: // Party
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.Int1 = 3; // AccAgeingFIFO Choice (Party)
                    }
                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = true;
                        masterName1.Label = "Select Party";
                        masterName1.MasterType = MasterConstants.ACC_MAST; // Account
                        masterName1.RecType = 103;
                        masterName1.ShowAsDropdown = false;
                        masterName1.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            masterName1.StringValue = "";
                            updateMasterName1QuaraNex(masterName1);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 1; // Party
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 103;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // VB6: Hid(0,0,0,0,0,0,BillsAsonDate,LblAsOn,True,True)
                    setOptionVisibility(600, false);  // BillsAsonDate hidden for Party
                    setOptionVisibility(601, false);  // LblAsOnDate hidden
                    setOptionVisibility(269, false);  // ReportDate hidden
                    break;
            }
        }

        #endregion

        #region Stock Ageing FIFO Handlers

        /// <summary>
        /// Handles Stock Ageing FIFO Report Format change (All Pending / Only Balance).
        /// Mirrors VB6's CmdReportTypeStock_Click.
        /// First branch (rogChoice(1), MasterRange=1): show item choice + item/group/item selector
        /// Second branch (rogChoice(2), MasterRange=2): hide item choice + item selector
        /// rogChoice(0): not tracked, no branch.
        /// </summary>
        private void handleStockAgeingFIFOReportTypeChange(int repChs, RepOptionControlInfo customAction2Control)
        {
            if (_viewModel == null) return;

            var masterName1 = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            if (_viewModel.RepOpt != null)
            {
                // MasterRange takes the format choice directly. Values other than 1 and 2 change
                // only MasterRange.
                _viewModel.RepOpt.MasterRange = repChs;
            }

            switch (repChs)
            {
                case 1: // StockOnlyBalance — VB6: rogChoice(1) (MasterRange=1)
                        // VB6: lblMCChoice.Visible = True, rogMCChoice1 & rogMCChoice2 .Visible = True
                    if (customAction2Control != null) customAction2Control.IsVisible = true;
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.DirectChildOnly = false;
                    }
                    // Init choice pair + item controls based on current choice
                    int stockPartyChoice = _viewModel.RepOpt?.CustomAction2Value ?? 3;
                    handleStockAgeingFIFOItemChsChange(stockPartyChoice);
                    break;

                case 2: // StockItemWise — VB6: rogChoice(2) (MasterRange=2)
                        // VB6: MasterChs.Visible = False, lblMCChoice.Visible = False,
                        //   rogMCChoice1 & rogMCChoice2 .Visible = False
                        // VB6: setFraPartyOption = False
                    if (customAction2Control != null) customAction2Control.IsVisible = false;

                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = false;
                        masterName1.StringValue = "";
                    }

                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.DirectChildOnly = true;
                        // Reset to default state (like Bills FIFO Itemwise)
                        _viewModel.RepOpt.Int1 = 0; // reset party choice CSR choice
                        _viewModel.RepOpt.MasterName1 = "";
                        _viewModel.RepOpt.tmpMasterCode1 = 0;
                    }
                    // VB6: Hid(0, 0, 0, 0, 0, 0, AccAgeingStock, LblAsOn, True, True)
                    setOptionVisibility(292, false);  // ReportDate
                    setOptionVisibility(602, false);  // AccAgeingStock
                    setOptionVisibility(603, false);  // LblAsOn
                    setOptionVisibility(583, false);  // lblMCChoice
                    setOptionVisibility(268, false);  // ItemChoice group
                    break;
            }
        }

        /// <summary>
        /// Handles Stock Ageing FIFO item choice change (All Items / Item Group / Item).
        /// Mirrors VB6's rogStockBalance_Click (Chs = ItemWise / ItemNameWise).
        /// </summary>
        private void handleStockAgeingFIFOItemChsChange(int chs)
        {
            if (_viewModel == null) return;

            var masterName1 = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            switch (chs)
            {
                case 3: // All Items (ItemWise)
                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = false;
                        masterName1.StringValue = "";
                    }
                    // All Items always clears the master selection and leaves tmpMasterType1 and
                    // tmpRecType1 as they were.
                    if (_viewModel.RepOpt != null)
                    {
                        // Int1 runs 1 for All, 2 for Group and 3 for Item, the reverse of the
                        // choice values.
                        _viewModel.RepOpt.Int1 = 1; // All items
                        _viewModel.RepOpt.MasterName1 = "";
                        _viewModel.RepOpt.tmpMasterCode1 = 0;
                    }
                    // VB6: Shw(0, 0, 0, 0, 0, 0, AccAgeingStock, LblAsOn, True, True)
                    setOptionVisibility(602, true);   // AccAgeingStock
                    setOptionVisibility(603, true);   // LblAsOnDate
                    setOptionVisibility(583, true);   // lblMCChoice
                    setOptionVisibility(268, true);   // ItemChoice group
                    setOptionVisibility(292, true);
                    break;

                case 2: // Item Group
                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = true;
                        masterName1.Label = "Select Item Group";
                        masterName1.MasterType = MasterConstants.IGRP_MAST; // Item Group
                        masterName1.RecType = 4;    // Item Group
                        masterName1.ShowAsDropdown = false;
                        masterName1.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            masterName1.StringValue = "";
                            updateMasterName1QuaraNex(masterName1);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.Int1 = 2; // Item group wise
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 4;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // VB6: Shw(MasterName1, AccAgeingStock, True, True, , , MasterChs)
                    setOptionVisibility(602, true);   // AccAgeingStock
                    setOptionVisibility(603, true);   // LblAsOnDate
                    setOptionVisibility(583, true);   // lblMCChoice
                    setOptionVisibility(268, true);   // ItemChoice group
                    setOptionVisibility(292, true);
                    break;

                case 1: // Item
                    if (masterName1 != null)
                    {
                        masterName1.IsVisible = true;
                        masterName1.Label = "Select Item";
                        masterName1.MasterType = MasterConstants.ITEM_MAST; // Item
                        masterName1.RecType = 3;    // Item
                        masterName1.ShowAsDropdown = false;
                        masterName1.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            masterName1.StringValue = "";
                            updateMasterName1QuaraNex(masterName1);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.Int1 = 3; // Item wise
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 3;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(602, false);  // AccAgeingStock
                    setOptionVisibility(603, false);  // LblAsOnDate
                    setOptionVisibility(583, false);  // lblMCChoice
                    // The item choice group stays visible so the user can switch back from Item to
                    // All or Group.
                    setOptionVisibility(268, true);   // ItemChoice group
                    // ReportDate visible only when MCRange is 3
                    bool isItemWise = _viewModel.RepOpt?.MCRange == 3;
                    setOptionVisibility(292, isItemWise);
                    break;
            }
        }
        #endregion
    }
}
