/*
 * Routes a change of the first custom action selector on the report options panel to handling for
 * the current report, then adjusts option controls and stored report settings to match.
 * handleCustomAction1Change stores the new choice in RepOpt.CustomAction1Value and tests
 * tmpOrgRepID, RepID, CsrName, CustomActionType, the size of CustomAction1Items and tmpMasterType1
 * in a fixed order, so the first matching test wins. The handlers shown here find option controls
 * by OptionId in OptionControls, toggle their IsVisible, switch their master type and rec type,
 * and write the choice into RepOpt integer fields. They share the _isInitialLoad flag: while it is
 * set they still change visibility and types but keep entered text and stored master names and
 * codes, so saved options survive the first fill of the form. The GST sales register handlers pair
 * CustomAction1/2/3Value with Int1, Int3 and Int2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controller.DTOs;
using CrossCutting;
using Presentation.Helpers;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions : UserControl
    {
        #region Event Handlers - User Control Management
        /// <summary>
        /// Dispatches on report identity first and on the item count of the selector second;
        /// masterChs is the chosen selector value and is passed on unchanged, or copied into RepOpt
        /// fields for the reports handled inline.
        /// </summary>
        private void handleCustomAction1Change(int masterChs)
        {
            // With no view model there is nothing to read or update, so the change is dropped.
            if (_repOptionsVM == null)
            {
                return;
            }

            // Option 701 is looked up once and passed to several handlers below; it is null when
            // the report has no such option, and those handlers receive it as is.
            var generalModeControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 701);
            // The four flags classify the selector only by how many entries it lists (5, 4, 3 or
            // 2), so at most one of them is true, and all are false when the list is null or has
            // another length.
            bool hasModeItems = _repOptionsVM.RepOpt?.CustomAction1Items != null && _repOptionsVM.RepOpt.CustomAction1Items.Count == 5;
            bool hasItemResPacItems = _repOptionsVM.RepOpt?.CustomAction1Items != null && _repOptionsVM.RepOpt.CustomAction1Items.Count == 4;
            bool hasOrganizeByItems = _repOptionsVM.RepOpt?.CustomAction1Items != null && _repOptionsVM.RepOpt.CustomAction1Items.Count == 3;
            bool hasDueType = _repOptionsVM.RepOpt?.CustomAction1Items != null && _repOptionsVM.RepOpt.CustomAction1Items.Count == 2;

            // The choice is stored before any dispatch, so a handler that reads CustomAction1Value
            // sees the new value; this also holds for report 3855, which returns further down
            // without other work.
            if (_repOptionsVM.RepOpt != null)
                _repOptionsVM.RepOpt.CustomAction1Value = masterChs;

            // tmpOrgRepID is tested before RepID, so reports 1827 and 1837 reach the profitability
            // handling whatever their current RepID is.
            if (_repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.tmpOrgRepID == 1827 || _repOptionsVM.RepOpt.tmpOrgRepID == 1837))
            {
                handleProfitabilityMasterChsChange(masterChs);
            }
            else if (_repOptionsVM.RepOpt?.RepID == 1810)
            {
                handleCreditLimitMasterChsChange(masterChs);
            }
            else if (_repOptionsVM.RepOpt?.RepID == 48)
            {
                handleUnbilledPartiesMasterChsChange(masterChs);
            }
            else if (_repOptionsVM.RepOpt?.RepID == 75)
            {
                // Report 75 uses the choice directly as both the voucher type and the report sub
                // id; RepOpt is not null here because the null-conditional comparison with 75 was
                // true.
                _repOptionsVM.RepOpt.tmpVchType = masterChs;
                _repOptionsVM.RepOpt.RepSubID = masterChs;
            }
            else if (_repOptionsVM.RepOpt?.RepID == 1157)
            {
                //masterCombo
                _repOptionsVM.RepOpt.Int2 = masterChs;
                // For report 1157 the customer ledger option 252 is shown only for choice 2; for
                // example choice 1 hides it and choice 2 shows it.
                var ledCustomerControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
                if (ledCustomerControl != null)
                {
                    ledCustomerControl.IsVisible = masterChs == 2;
                }
            }
            else if (_repOptionsVM.RepOpt?.RepID == 1156 || _repOptionsVM.RepOpt?.RepID == 1158)
            {
                _repOptionsVM.RepOpt.Int1 = masterChs;
                // Reports 1156 and 1158 mirror 1157 but write Int1 and toggle the supplier ledger
                // option 251 instead.
                var ledSupplierControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
                if (ledSupplierControl != null)
                {
                    ledSupplierControl.IsVisible = masterChs == 2;
                }
            }
            else if (_repOptionsVM.RepOpt?.RepID == 3661)
            {
                    // Report 3661 keeps the choice as a list position and changes no controls.
                    _repOptionsVM.RepOpt.tmpGenralListPos = masterChs;
            }
            else if (_repOptionsVM.RepOpt?.RepID == 1801 || (_repOptionsVM.RepOpt?.CsrName == "CSR_CashFlowDet" && _repOptionsVM.RepOpt?.CustomAction1Items?.Count == 2 && _repOptionsVM.RepOpt?.CustomAction1Items[0] == "Summary for All Months"))
            {
                // Cash Flow Forecast level change
                handleCashFlowLevelChange(masterChs);
            }
            else if (_repOptionsVM.RepOpt?.RepID == 142 || _repOptionsVM.RepOpt?.tmpOrgRepID == 142)
            {
                // The audit trail refresh takes no argument; the new choice reaches it only
                // through state such as CustomAction1Value set above.
                _repOptionsVM.refreshAuditTrailControls();
            }
            else if (_repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 3856 || _repOptionsVM.RepOpt.RepID == 3857))
            {
                //B2B & B2C
                var ExpenseCode = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 559);
                // Options 559 and 560 are passed as found, so either may be null when the report
                // lacks that control.
                var ExpenseName = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 560);

                handleGSTExpenseMasterChsChange(masterChs, ExpenseCode, ExpenseName);
            }

            else if (_repOptionsVM.RepOpt?.RepID == 1104 || _repOptionsVM.RepOpt?.RepID == 1103)
            {
                //Batchwise, Itemwise & OtherStock
                handleBatchOnAccountBasisChange(masterChs);
            }
            else if (_repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 1065 || _repOptionsVM.RepOpt.RepID == 1066 || _repOptionsVM.RepOpt.RepID == 1067))
            {
                //Stock Reconciliation
                handleCriticalLevelItemChsChange(masterChs);
            }
            else
            {
                // These flags feed only the fallback chain below; for example RepID 65 with a
                // two-entry selector makes repIdIs65or64 and hasDueType true and reaches the PDC
                // details handler.
                bool masterType1Is6Or5 = _repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.tmpMasterType1 == MasterConstants.ITEM_MAST || _repOptionsVM.RepOpt.tmpMasterType1 == MasterConstants.IGRP_MAST);
                bool masterType1Is19 = _repOptionsVM.RepOpt != null && _repOptionsVM.RepOpt.tmpMasterType1 == MasterConstants.BROKER_MAST;
                bool repIdIs209or210 = _repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 209 || _repOptionsVM.RepOpt.RepID == 210);
                bool repIdIs65or64 = _repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 65 || _repOptionsVM.RepOpt.RepID == 64);

                // RepID 73, RepID 120 and the two CustomActionType values are tested before any
                // item count, so they win whatever the selector lists.
                if (_repOptionsVM.RepOpt?.RepID == 73)
                {
                    handlePANAuditModeChange(masterChs);
                }
                else if (_repOptionsVM.RepOpt?.RepID == 120)
                {
                    handleApprovalCA1Change(masterChs);
                }
                else if (_repOptionsVM.RepOpt?.CustomActionType == 111)
                {
                    handleAccountRegisterMasterChsChange(masterChs);
                }
                else if (_repOptionsVM.RepOpt?.CustomActionType == 7)
                {
                    handleColAccRegSTChs(masterChs);
                }
                else if (hasModeItems && _repOptionsVM.RepOpt?.RepID == 141)
                {
                    // A five-entry selector is handled only for report 141; with any other RepID
                    // no later test matches and the final fallback to the amount
                    // receivable/payable handler runs.
                    handleMSMEAuditInfoMasterChsChange(masterChs);
                }
                else if (hasItemResPacItems)
                {
                    // RepID 73 with a four-entry selector has already matched the test further up,
                    // so this flag does not steer the outcome.
                    bool isPANAudit = _repOptionsVM.RepOpt != null && _repOptionsVM.RepOpt.RepID == 73;
                    bool isBillsRecPayFIFO = _repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 213 || _repOptionsVM.RepOpt.RepID == 214 || _repOptionsVM.RepOpt.RepID == 215);
                    if (isPANAudit)
                    {
                        handlePANAuditModeChange(masterChs);
                    }
                    else if (isBillsRecPayFIFO)
                    {
                        handleBillsRecPayFIFOMasterChsChange(masterChs, generalModeControl);
                    }
                    else
                    {
                        // Four-entry selectors for reports other than 73 and 213 to 215 go to the
                        // sub account ledger handling.
                        handleSubAccLedgerMasterChsChange(masterChs);
                    }
                }
                else if (hasOrganizeByItems)
                {
                    bool isBillsRecPayFIFO = _repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 213 || _repOptionsVM.RepOpt.RepID == 214 || _repOptionsVM.RepOpt.RepID == 215);
                    bool isAgeing = _repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 204 || _repOptionsVM.RepOpt.RepID == 205);
                    bool isAccTranSum = _repOptionsVM.RepOpt != null && _repOptionsVM.RepOpt.RepID == 54;
                    bool isSupplyOutwardReg = _repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 3747 || _repOptionsVM.RepOpt.RepID == 3746);
                    bool isBCNStock = _repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 1121 || _repOptionsVM.RepOpt.RepID == 1122);

                    // Within the three-entry group, report-specific tests come before the
                    // item/item-group master test, so a listed report keeps its own handler even
                    // if its first master type is an item master.
                    if (_repOptionsVM.RepOpt != null && _repOptionsVM.RepOpt.RepID == 301)
                    {
                        //Bank Reconciliation Register showManual
                        handleBankRecoEntriesTypeChange(masterChs);
                    }
                    else if (isBillsRecPayFIFO)
                    {
                        handleBillsRecPayFIFOMasterChsChange(masterChs, generalModeControl);
                    }
                    else if (isSupplyOutwardReg)
                    {
                        // Supply Outword Register - Vertical/Horizontal View
                        handleSupplyOutwardRegMasterChsChange(masterChs);
                    }
                    else if (isAccTranSum)
                    {
                        handleAccTranSumMasterChsChange(masterChs);
                    }
                    else if (isBCNStock)
                    {
                        //Batchwise,GroupWtiseItems
                        handleBCNStockMasterChsChange(masterChs);
                    }
                    else if (_repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 1480 || _repOptionsVM.RepOpt.RepID == 1481))
                    {
                        handleInvalidTaxRateVchTypeChange(masterChs, generalModeControl);
                    }
                    else if (masterType1Is6Or5)
                    {
                        // Reached only by three-entry reports not matched above whose first master
                        // type is the item or item group master.
                        handleBatchWiseStockMasterChsChange(masterChs, generalModeControl);
                    }
                    else if (isAgeing)
                    {
                        handleAgeingMasterChsChange(masterChs);
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 3855)
                    {
                        // Convert.ToInt32 turns a null RepID result into 0, which matches none of
                        // the ids; report 3855 returns with only CustomAction1Value updated.
                        return;
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 1004)  // Inventory Register
                    {
                        handleInvRegisterMasterChsChange(masterChs);
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 76 || Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 77)
                    {
                        // Party - Cash Summary (76) / Cash Summary (Accounts) (77) — Cash Book + Bank Statement detail checkboxes
                        handlePartyCashSummaryMasterChsChange(masterChs);
                    }
                    else
                    {
                        // Any other three-entry selector is treated as bills receivable/payable
                        // and gets the option 701 control.
                        handleBillsRecPayMasterChsChange(masterChs, generalModeControl);
                    }
                }
                else if (hasDueType && Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 54)
                {
                    // Report 54 reaches the account transaction summary handling with either a
                    // three-entry or a two-entry selector.
                    handleAccTranSumMasterChsChange(masterChs);
                }
                else if (hasDueType && masterType1Is19)
                {
                    // Two-entry selectors test the broker master, reports 209/210 and reports
                    // 65/64 in that order before the per-report list below.
                    handleBrokerageMasterChsChange(masterChs);
                }
                else if (hasDueType && repIdIs209or210)
                {
                    handleSalesmanWiseMasterChsChange(masterChs);
                }
                else if (hasDueType && repIdIs65or64)
                {
                    handlePDCDetailsMasterChsChange(masterChs);
                }
                else if (hasDueType)
                {
                    // Report 354 only records the choice in Int1; RepOpt is not null here because
                    // the converted id equals 354 and not 0.
                    if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 354)
                    {
                        _repOptionsVM.RepOpt.Int1 = masterChs;
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 55)  // Monthly Summary Horizontal
                    {
                        handleMonthlySummaryHorizontalMasterChsChange(masterChs);
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 50)  // Monthly Summary Vertical
                    {
                        handleMonthlySummaryVerticalMasterChsChange(masterChs);
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 1056)  // Inventory Monthly Summary Horizontal
                    {
                        handleInvMonthlySummaryHorizontalMasterChsChange(masterChs);
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 1051)  // Inventory Monthly Summary Vertical
                    {
                        handleInvMonthlySummaryVerticalMasterChsChange(masterChs);
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 63 || Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 80)  // Settlement Details (Bills Receivable / Payable)
                    {
                        // Settlement details also get the option 701 control; settlement summary
                        // does not.
                        handleSettlementDetailsTypeChange(masterChs, generalModeControl);
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 62 || Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 81)  // Settlement Summary (MultiLevel) (Bills Receivable / Payable)
                    {
                        handleSettlementSummaryTypeChange(masterChs);
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 4082 || Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 4079)  // ITC RCM Paid vs Claimed (Voucher Wise / Section Wise)
                    {
                        handleRCMPaidVsClaimedModeChange(masterChs);
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 4054)  // ITC IMS Filing Dashboard (Month-wise / FY Overview)
                    {
                        handleIMSFilingModeChange(masterChs);
                    }
                    else if (Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 4080
                             || Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 4081
                             || Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 4083
                             || Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 4084
                             || Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 3992
                             || Convert.ToInt32(_repOptionsVM.RepOpt?.RepID) == 3994)  // Reconcile Books vs 3B / 2A / 2B (all share handler)
                    {
                        // Six report ids share one reconciliation handler for the two-entry mode
                        // selector.
                        handleReconBooks3B2A2BModeChange(masterChs);
                    }
                    else
                    {
                        bool isReportStockAgeingFifo = _repOptionsVM.RepOpt != null && _repOptionsVM.RepOpt.RepID == 1064;
                        bool isReportAgeingFifo = _repOptionsVM.RepOpt != null && (_repOptionsVM.RepOpt.RepID == 66 || _repOptionsVM.RepOpt.RepID == 71);
                        // Stock ageing (1064) and account ageing (66, 71) get the option 701
                        // control; other two-entry reports fall through to the amount handler.
                        if (isReportStockAgeingFifo)
                        {
                            handleStockAgeingFIFOReportTypeChange(masterChs, generalModeControl);
                        }
                        else if (isReportAgeingFifo)
                        {
                            handleAgeingFIFOReportTypeChange(masterChs, generalModeControl);
                        }
                        else
                        {
                            handleAmountRecPayMasterChsChange(masterChs);
                        }
                    }
                }
                else
                {
                    // Reached when no selector size matched, such as a null list or one with one
                    // or six entries.
                    handleAmountRecPayMasterChsChange(masterChs);
                }
            }
        }
        #endregion


        /// <summary>
        /// Handles visibility logic for Supply Outward Register master change, hsnHSNSACPartyBased.
        /// masterChs values: 1=Party, 2=HSN/SAC, 3=Product
        /// </summary>
        private void handleSupplyOutwardRegMasterChsChange(int masterChs)
        {
            // Choices are 1, 2 and 3; other values change no controls but are still stored in Int1
            // at the end.
            if (_repOptionsVM == null)
            {
                return;
            }
            var ledCustomerControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
            // This report's general mode control is option 306, not option 701 used by the
            // dispatcher.
            var generalModeControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 306);

            switch (masterChs)
            {
                case 1: // Party
                    if (ledCustomerControl != null)
                    {
                        ledCustomerControl.IsVisible = false;
                        // Typed text is cleared only after the first load, so restoring saved
                        // options does not wipe the value.
                        if (!_isInitialLoad) ledCustomerControl.StringValue = "";
                    }
                    if (generalModeControl != null)
                    {
                        generalModeControl.IsVisible = false;
                        if (!_isInitialLoad) generalModeControl.StringValue = "";
                    }
                    break;
                case 2: // HSN/SAC
                    if (ledCustomerControl != null)
                    {
                        ledCustomerControl.IsVisible = true;
                        // The ledger lookup is set to the account master with rec type 1, and the
                        // same pair is written to tmpMasterType2 and tmpRecType2 below so the
                        // lookup and the stored filter refer to the same master.
                        ledCustomerControl.MasterType = MasterConstants.ACC_MAST;
                        ledCustomerControl.RecType = 1;
                    }
                    if (generalModeControl != null)
                    {
                        generalModeControl.IsVisible = false;
                        if (!_isInitialLoad) generalModeControl.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.ACC_MAST;
                        _repOptionsVM.RepOpt.tmpRecType2 = 1;
                        // The previously picked second master is dropped after load because it may
                        // belong to a different master type.
                        if (!_isInitialLoad) {
                            _repOptionsVM.RepOpt.MasterName2 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                        }
                    }
                    break;
                case 3: // Product
                    if (ledCustomerControl != null)
                    {
                        ledCustomerControl.IsVisible = false;
                        if (!_isInitialLoad) ledCustomerControl.StringValue = "";
                    }
                    if (generalModeControl != null)
                    {
                        // The general mode control is shown for Product without clearing its text,
                        // so a value entered earlier stays.
                        generalModeControl.IsVisible = true;
                    }
                    if (_repOptionsVM.RepOpt != null && !_isInitialLoad)
                    {
                        _repOptionsVM.RepOpt.MasterName2 = "";
                        _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                    }
                    break;
            }
            // Int1 holds the raw choice in all cases, including values the switch ignores.
            if (_repOptionsVM.RepOpt != null)
                _repOptionsVM.RepOpt.Int1 = masterChs;
        }
        /// <summary>
        /// Sets localeType: 1=Intrastate, 2=Interstate
        /// </summary>
        private void handleGSTSalesRegLocaleTypeChange(int localeType)
        {
            // Returns early when either the view model or its options object is missing.
            if (_repOptionsVM?.RepOpt == null) return;

            // The locale choice is kept both as the selector value and in Int1.
            _repOptionsVM.RepOpt.CustomAction1Value = localeType;
            _repOptionsVM.RepOpt.Int1 = localeType;
        }

        /// <summary>
        /// Sets grouping: 1=Voucherwise, 2=HSN-Wise, 3=Sales Ledger-Wise
        /// </summary>
        private void handleGSTSalesRegGroupingChange(int grouping)
        {
            if (_repOptionsVM?.RepOpt == null) return;

            // The grouping is stored in CustomAction2Value and Int3; values other than 1 to 3
            // change no visibility.
            _repOptionsVM.RepOpt.CustomAction2Value = grouping;
            _repOptionsVM.RepOpt.Int3 = grouping;

            switch (grouping)
            {
                case 1: // Voucherwise
                    setOptionVisibility(164, false);
                    setOptionVisibility(663, false);
                    setOptionVisibility(403, false);
                    setOptionVisibility(252, false);
                    break;

                case 2: // HSN-Wise
                    setOptionVisibility(164, true);  // HSN Code filter
                    // In HSN-wise grouping the HSN type checkbox appears only when IncludeHSNCode
                    // is already true.
                    setOptionVisibility(663, _repOptionsVM.RepOpt.IncludeHSNCode); // HSN type checkbox
                    setOptionVisibility(403, false);
                    setOptionVisibility(252, false);
                    break;

                case 3: // Sales Ledger-Wise
                    setOptionVisibility(164, false);
                    setOptionVisibility(663, false);
                    setOptionVisibility(403, true);  // Sales Ledger dropdown
                    // In sales ledger grouping option 252 follows Bool4 rather than being fixed
                    // on.
                    setOptionVisibility(252, _repOptionsVM.RepOpt.Bool4);
                    break;
            }
        }

        /// <summary>
        /// Sets B2BFilter: 1=B2B Only, 2=B2C Only, 3=Both
        /// </summary>
        private void handleGSTSalesRegB2BFilterChange(int b2bFilter)
        {
            if (_repOptionsVM?.RepOpt == null) return;

            // The B2B filter goes to CustomAction3Value and Int2; no controls change here.
            _repOptionsVM.RepOpt.CustomAction3Value = b2bFilter;
            _repOptionsVM.RepOpt.Int2 = b2bFilter;
        }


        /// <summary>
        /// Handles Batchwise/Itemwise/Other Stock master combo box change.
        /// Applies pending report format switching, then updates ItemRange dropdown items and value.
        /// </summary>
        private void handleBatchOnAccountBasisChange(int basisType)
        {
            // Returns early when either the view model or its options object is missing.
            if (_repOptionsVM?.RepOpt == null) return;

            // The basis is stored first, then pending format switching is applied, and only after
            // that is the range dropdown rebuilt from ItemRangeItems as it stands at that point.
            _repOptionsVM.RepOpt.CustomAction1Value = basisType;
            _repOptionsVM.applyPendingReportFormatSwitching();
            var generalModeControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 553);

            if (generalModeControl != null)
            {
                // A new list is built so the control does not hold the same list instance as
                // RepOpt.
                generalModeControl.DropdownItems =
                    new List<string>(_repOptionsVM.RepOpt.ItemRangeItems);

                int            selectedRange = _repOptionsVM.RepOpt.ItemRange;
                // The stored range is matched by value, not position; with no values list the
                // index is -1 and the reset path runs.
                int            matchIndex    = _repOptionsVM.RepOpt.ItemRangeValues?.IndexOf(selectedRange) ?? -1;

                // The bound check against ItemRangeItems guards against a values list longer than
                // the item list. For example values [1, 3, 5] and ItemRange 3 give index 1, so the
                // control shows the second item with IntValue 3.
                if (matchIndex >= 0 && matchIndex < _repOptionsVM.RepOpt.ItemRangeItems.Count)
                {
                    generalModeControl.StringValue = _repOptionsVM.RepOpt.ItemRangeItems[matchIndex];
                    generalModeControl.IntValue    = selectedRange;
                }
                else
                {
                    // When the stored range is not in the new list, the range resets to the first
                    // entry. Without a values list the value is the one-based position, so the
                    // first entry is 1.
                    int firstValue = _repOptionsVM.RepOpt.ItemRangeValues?[0] ?? 1;
                    // Both RepOpt and the control take the reset value, so they agree before the
                    // range handler runs.
                    _repOptionsVM.RepOpt.ItemRange = firstValue;
                    generalModeControl.IntValue    = firstValue;
                    generalModeControl.StringValue = _repOptionsVM.RepOpt.ItemRangeItems[0];
                }

                // The range handler runs on both paths with the final ItemRange and the current
                // load flag, so it follows any reset made above.
                handleItemRangeChange(_repOptionsVM.RepOpt.ItemRange, _isInitialLoad);
            }
        }



        /// <summary>
        /// Handles visibility logic for account Transaction Summary master change
        /// masterChs values: 1=Party, 2=Group, 3=BroadGroup
        /// </summary>
        private void handleAccTranSumMasterChsChange(int masterChs)
        {
            // Choices are 1 Party, 2 Group and 3 Broad Group; other values leave everything
            // unchanged, with no default case.
            if (_repOptionsVM == null)
            {
                return;
            }
            // Option 251 is reused as the group lookup for choice 2 and hidden for the other
            // choices.
            var ledSupplierControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            switch (masterChs)
            {
                case 1: //Party
                    if (ledSupplierControl != null)
                    {
                        ledSupplierControl.IsVisible = false;
                        if (!_isInitialLoad) ledSupplierControl.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        // MasterRange always equals the handled choice, 1 to 3.
                        _repOptionsVM.RepOpt.MasterRange = 1;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Options 600 and 601 are shown for Party and Group and hidden for Broad
                    // Group.
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    break;

                case 2: //AcGroup
                    if (ledSupplierControl != null)
                    {
                        // The control is relabelled and pointed at the account group master with
                        // rec type 2, matching tmpMasterType1 and tmpRecType1 set below.
                        ledSupplierControl.Label = "Group Name";
                        ledSupplierControl.MasterType = MasterConstants.AGRP_MAST;
                        ledSupplierControl.RecType = 2;
                        if (!_isInitialLoad) ledSupplierControl.StringValue = "";
                        ledSupplierControl.IsVisible = true;
                        // The master name update runs only after load and after the control has
                        // been switched to the group master.
                        if (!_isInitialLoad) updateMasterName1QuaraNex(ledSupplierControl);
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 2;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 2;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    break;

                case 3: //AcBroadGroup
                    if (ledSupplierControl != null)
                    {
                        ledSupplierControl.IsVisible = false;
                        if (!_isInitialLoad) ledSupplierControl.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        // Broad Group hides the lookup and clears the first master after load,
                        // like Party.
                        _repOptionsVM.RepOpt.MasterRange = 3;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(600, false);
                    setOptionVisibility(601, false);
                    break;
            }
        }
    }
}
