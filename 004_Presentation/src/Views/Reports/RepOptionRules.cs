// The stock status, GST expense and invalid-tax-rate option rules that both report option windows
// (frmRepOptionsDialog and frmRepOptions) apply to their view model: the methods of frmRepOptionsDialog.CustomAction2
// and .FifoAgeing, moved here so that the two windows share one copy. Each window hands in its view model, its
// setOptionVisibility and whether it is still loading.
using System;
using System.Collections.Generic;
using System.Linq;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    internal sealed class RepOptionRules
    {
        private readonly RepOptionsViewModel _viewModel;
        private readonly Action<int, bool> setOptionVisibility;
        private readonly bool _isInitialLoad;

        internal RepOptionRules(RepOptionsViewModel viewModel, Action<int, bool> setOptionVisibility, bool isInitialLoad)
        {
            _viewModel = viewModel;
            this.setOptionVisibility = setOptionVisibility;
            _isInitialLoad = isInitialLoad;
        }

        internal void handleStockStatusFormatTypeChange(int formatType)
        {
            if (_viewModel == null || _viewModel.RepOpt == null)
            {
                return;
            }

            _viewModel.RepOpt.CustomAction1Value = formatType;
            // A CustomAction3Value of 0 or less counts as view 1, so the detailed view is chosen
            // only when it is exactly 2.
            bool isDetailedView = ((_viewModel.RepOpt.CustomAction3Value > 0) ? _viewModel.RepOpt.CustomAction3Value : 1) == 2;
            if (formatType == 1)
            {
                if (isDetailedView)
                {
                    _viewModel.RepOpt.CsrName = "CSR_ItemConSum";
                    _viewModel.RepOpt.RepID = 1054;
                    _viewModel.RepOpt.SmallFont = true;
                    _viewModel.RepOpt.MasterRange = 6;
                }
                else
                {
                    _viewModel.RepOpt.CsrName = "CSR_StockAlpha";
                    _viewModel.RepOpt.RepID = 502;
                    // Non-consolidated reports take the warehouse range from MCRange, while the
                    // consolidated item summary forces MasterRange to 6.
                    _viewModel.RepOpt.MasterRange = _viewModel.RepOpt.MCRange;
                    _viewModel.RepOpt.SmallFont = false;
                }

                _viewModel.RepOpt.FullDet = isDetailedView;
            }
            else if (formatType == 2)
            {
                _viewModel.RepOpt.CsrName = "CSR_StockGrouped";
                _viewModel.RepOpt.RepID = 501;
                _viewModel.RepOpt.FullDet = false;
                _viewModel.RepOpt.SmallFont = false;
                // The grouped format has no detailed view, so the view is reset to 1 and isDetailedView is
                // cleared to keep the option fields in step.
                _viewModel.RepOpt.CustomAction3Value = 1;
                isDetailedView = false;
                _viewModel.RepOpt.MasterRange = _viewModel.RepOpt.MCRange;
                bool isOpeningBalance = _viewModel.RepOpt.CustomAction2Value == 2;
                // Balance type 2 is the opening balance, so the date is read as the start of the
                // period. Otherwise it is read as the end.
                _viewModel.RepOpt.strRepDate = (isOpeningBalance ? "At the Start of" : "At the End of");
            }

            // Format 1 always uses a plain report date. Other format values change neither the CSR
            // nor the label.
            if (formatType == 1)
            {
                _viewModel.RepOpt.strRepDate = "Report Date";
            }

            updateStockStatusOptionsForFormat(formatType, isDetailedView);
        }

        internal void handleStockStatusBalanceTypeChange(int balanceType)
        {
            if (_viewModel == null || _viewModel.RepOpt == null)
            {
                return;
            }

            _viewModel.RepOpt.CustomAction2Value = balanceType;
            bool isOpeningBalance = balanceType == 2;
            _viewModel.RepOpt.tmpOpTrial = isOpeningBalance;
            // The opening-balance type forces the summary view and returns to the non-detailed CSR
            // for the current format. A format of 0 or less is treated as 1.
            if (isOpeningBalance)
            {
                _viewModel.RepOpt.CustomAction3Value = 1;
                _viewModel.RepOpt.FullDet = false;
                if (((_viewModel.RepOpt.CustomAction1Value > 0) ? _viewModel.RepOpt.CustomAction1Value : 1) == 1)
                {
                    _viewModel.RepOpt.CsrName = "CSR_StockAlpha";
                    _viewModel.RepOpt.RepID = 502;
                    _viewModel.RepOpt.MasterRange = _viewModel.RepOpt.MCRange;
                    _viewModel.RepOpt.SmallFont = false;
                }
                else
                {
                    _viewModel.RepOpt.CsrName = "CSR_StockGrouped";
                    _viewModel.RepOpt.RepID = 501;
                    _viewModel.RepOpt.MasterRange = _viewModel.RepOpt.MCRange;
                    _viewModel.RepOpt.SmallFont = false;
                }
            }

            // Option 134 is hidden for the opening balance here, and again in
            // updateStockStatusOptionsForFormat, which also looks at the format and view.
            setOptionVisibility(134, !isOpeningBalance);
            int formatType = ((_viewModel.RepOpt.CustomAction1Value > 0) ? _viewModel.RepOpt.CustomAction1Value : 1);
            if (formatType == 2)
            {
                _viewModel.RepOpt.strRepDate = (isOpeningBalance ? "At the Start of" : "At the End of");
            }

            int reportView = ((_viewModel.RepOpt.CustomAction3Value > 0) ? _viewModel.RepOpt.CustomAction3Value : 1);
            updateStockStatusOptionsForFormat(formatType, reportView == 2);
        }

        internal void handleStockStatusReportViewChange(int reportView)
        {
            if (_viewModel == null || _viewModel.RepOpt == null)
            {
                return;
            }

            _viewModel.RepOpt.CustomAction3Value = reportView;
            bool isDetailed = reportView == 2;
            int formatType = ((_viewModel.RepOpt.CustomAction1Value > 0) ? _viewModel.RepOpt.CustomAction1Value : 1);
            if (formatType == 1)
            {
                if (isDetailed)
                {
                    _viewModel.RepOpt.CsrName = "CSR_ItemConSum";
                    _viewModel.RepOpt.RepID = 1054;
                    _viewModel.RepOpt.SmallFont = true;
                    _viewModel.RepOpt.MasterRange = 6;
                    // Copies the warehouse range into Int3 for the consolidated report. Values
                    // other than 1 to 3 leave Int3 unchanged.
                    switch (_viewModel.RepOpt.MCRange)
                    {
                        case 3:
                            _viewModel.RepOpt.Int3 = 3;
                            break;
                        case 1:
                            _viewModel.RepOpt.Int3 = 1;
                            break;
                        case 2:
                            _viewModel.RepOpt.Int3 = 2;
                            break;
                    }
                }
                else
                {
                    _viewModel.RepOpt.CsrName = "CSR_StockAlpha";
                    _viewModel.RepOpt.RepID = 502;
                    _viewModel.RepOpt.MasterRange = _viewModel.RepOpt.MCRange;
                    _viewModel.RepOpt.SmallFont = false;
                }

                _viewModel.RepOpt.FullDet = isDetailed;
            }
            else if (formatType == 2)
            {
                _viewModel.RepOpt.CsrName = "CSR_StockGrouped";
                if (isDetailed)
                {
                    // The grouped detailed view has its own RepID (506) and shares the CSR with
                    // 501.
                    _viewModel.RepOpt.RepID = 506;
                    _viewModel.RepOpt.FullDet = true;
                    _viewModel.RepOpt.SmallFont = true;
                }
                else
                {
                    _viewModel.RepOpt.RepID = 501;
                    _viewModel.RepOpt.FullDet = false;
                    _viewModel.RepOpt.SmallFont = false;
                }

                _viewModel.RepOpt.MasterRange = _viewModel.RepOpt.MCRange;
            }

            updateStockStatusOptionsForFormat(formatType, isDetailed);
        }

        /// <summary>
        /// Central visibility rules for stock status. The grouped format (formatType 2) can never
        /// be detailed, so isDetailed is forced to false. An MCRange that cannot be read counts as
        /// 3 and an Int1 that cannot be read counts as 1.
        /// </summary>
        internal void updateStockStatusOptionsForFormat(int formatType, bool isDetailed)
        {
            bool isGrouped = formatType == 2;
            bool isOpeningBalance = _viewModel?.RepOpt?.CustomAction2Value == 2;
            int mcRange = _viewModel?.RepOpt?.MCRange ?? 3;
            setOptionVisibility(702, !isGrouped && !isOpeningBalance);
            if (isGrouped)
            {
                isDetailed = false;
            }

            Presentation.ViewModels.Reports.RepOptionControlInfo repOptionControlInfo = _viewModel?.OptionControls?.FirstOrDefault((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 2);
            if (repOptionControlInfo != null)
            {
                repOptionControlInfo.Label = (isDetailed ? "End Date" : "As on Date");
            }

            Presentation.ViewModels.Reports.RepOptionControlInfo repOptionControlInfo2 = _viewModel?.OptionControls?.FirstOrDefault((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 110);
            if (repOptionControlInfo2 != null)
            {
                repOptionControlInfo2.Label = (isGrouped ? "Show Zero Balance Items/Groups ?" : "Show Zero Stock Items ?");
            }

            Presentation.ViewModels.Reports.RepOptionControlInfo repOptionControlInfo3 = _viewModel?.OptionControls?.FirstOrDefault((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 401);
            if (repOptionControlInfo3 != null)
            {
                repOptionControlInfo3.Label = (isDetailed ? "Show Sale/Purchase Separately ?" : "Show MRP Also ?");
            }

            setOptionVisibility(602, !isGrouped);
            setOptionVisibility(603, !isGrouped);
            setOptionVisibility(583, !isGrouped);
            setOptionVisibility(116, !isGrouped);
            // Option 163 shows only for the non-grouped summary view. Option 134 additionally
            // needs a balance type other than 2.
            setOptionVisibility(163, !isGrouped && !isDetailed);
            setOptionVisibility(401, !isGrouped);
            setOptionVisibility(134, !isGrouped && !isDetailed && !isOpeningBalance);
            int iut = _viewModel?.RepOpt?.IUT ?? 0;
            setOptionVisibility(160, !isGrouped && iut == 2);
            setOptionVisibility(1, isDetailed);
            setOptionVisibility(2, isDetailed || isGrouped);
            setOptionVisibility(3, !isDetailed && !isGrouped);
            // Option 400 shows only for the detailed view with MCRange 3.
            setOptionVisibility(400, isDetailed && mcRange == 3);
            setOptionVisibility(282, isDetailed && !isGrouped);
            setOptionVisibility(149, isDetailed && !isGrouped);
            bool applyTaxRateFilter = _viewModel?.RepOpt?.ApplyTaxRateFilter == true;
            setOptionVisibility(205, isDetailed && !isGrouped && applyTaxRateFilter);
            // Option 351 shows in every summary view except the non-grouped one with MCRange 1.
            setOptionVisibility(351, !isDetailed && (isGrouped || mcRange != 1));
            setOptionVisibility(110, !isDetailed);
            if (isGrouped || isDetailed)
            {
                Presentation.ViewModels.Reports.RepOptionControlInfo repOptionControlInfo4 = _viewModel?.OptionControls?.FirstOrDefault((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 553);
                if (repOptionControlInfo4 != null)
                {
                    _viewModel.RepOpt.ItemRangeItems = new List<string> { "All Items", "Group of Items" };
                    _viewModel.RepOpt.ItemRangeValues = new List<int> { 1, 2 };
                    repOptionControlInfo4.DropdownItems = _viewModel.RepOpt.ItemRangeItems;
                    repOptionControlInfo4.DropdownItemValues = _viewModel.RepOpt.ItemRangeValues;
                    // "One Item" (3) is not offered in the grouped or detailed views, so a current
                    // selection of 3 is reset to all items (1) in ItemRange, Int1 and the control.
                    if (_viewModel.RepOpt.ItemRange == 3)
                    {
                        _viewModel.RepOpt.ItemRange = 1;
                        _viewModel.RepOpt.Int1 = 1;
                        repOptionControlInfo4.IntValue = 1;
                    }
                }
            }
            else
            {
                Presentation.ViewModels.Reports.RepOptionControlInfo repOptionControlInfo5 = _viewModel?.OptionControls?.FirstOrDefault((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 553);
                if (repOptionControlInfo5 != null)
                {
                    _viewModel.RepOpt.ItemRangeItems = new List<string> { "All Items", "Group of Items", "One Item" };
                    _viewModel.RepOpt.ItemRangeValues = new List<int> { 1, 2, 3 };
                    repOptionControlInfo5.DropdownItems = _viewModel.RepOpt.ItemRangeItems;
                    repOptionControlInfo5.DropdownItemValues = _viewModel.RepOpt.ItemRangeValues;
                }
            }

            Presentation.ViewModels.Reports.RepOptionControlInfo repOptionControlInfo6 = _viewModel?.OptionControls?.FirstOrDefault((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 555);
            // The grouped format drops "Group of WH" (2) and forces MCRange 2 to 3. The values are
            // 3, 1 and 2 in that order, not positions in the list.
            if (repOptionControlInfo6 != null && isGrouped)
            {
                repOptionControlInfo6.DropdownItems = new List<string> { "All WH", "One WH" };
                repOptionControlInfo6.DropdownItemValues = new List<int> { 3, 1 };
                if (_viewModel.RepOpt.MCRange == 2)
                {
                    _viewModel.RepOpt.MCRange = 3;
                    repOptionControlInfo6.IntValue = 3;
                }
            }
            else if (repOptionControlInfo6 != null && !isGrouped && repOptionControlInfo6.DropdownItems != null && repOptionControlInfo6.DropdownItems.Count == 2)
            {
                repOptionControlInfo6.DropdownItems = new List<string> { "All WH", "One WH", "Group of WH" };
                repOptionControlInfo6.DropdownItemValues = new List<int> { 3, 1, 2 };
            }

            int itemRange = _viewModel?.RepOpt?.Int1 ?? 1;
            bool isOneItem = itemRange == 3;
            // Option 292 is hidden only when the single-item range (Int1 3) is combined with
            // MCRange 1.
            setOptionVisibility(292, !isOneItem || mcRange != 1);
        }

        // Method: handleGSTExpenseMasterChsChange
        internal void handleGSTExpenseMasterChsChange(int masterChs, RepOptionControlInfo accNameControl, RepOptionControlInfo agrpNameControl)
        {
            // Visibility and clearing happen for each control on its own. A null control is
            // skipped without affecting the other.
            switch (masterChs)
            {
                case 1: // All
                    if (accNameControl != null)
                    {
                        accNameControl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            accNameControl.StringValue = "";
                        }
                    }
                    if (agrpNameControl != null)
                    {
                        agrpNameControl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            agrpNameControl.StringValue = "";
                        }
                    }
                    break;

                case 2: // Account Group
                    if (accNameControl != null)
                    {
                        accNameControl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            accNameControl.StringValue = "";
                        }
                    }
                    if (agrpNameControl != null)
                    {
                        agrpNameControl.IsVisible = true;
                    }
                    break;

                case 3: // Account
                    if (accNameControl != null)
                    {
                        accNameControl.IsVisible = true;
                        // RecType 107 here matches tmpRecType1 set for the Account choice below.
                        accNameControl.RecType = 107;
                    }
                    if (agrpNameControl != null)
                    {
                        agrpNameControl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            agrpNameControl.StringValue = "";
                        }
                    }
                    break;
            }

            if (_viewModel.RepOpt != null)
            {
                // Int1 and MasterRange both carry the choice: 1 is All, 2 is Account Group, 3 is
                // Account. A value outside 1 to 3 sets them but leaves tmpMasterType1 and
                // tmpRecType1 unchanged.
                _viewModel.RepOpt.Int1 = masterChs;
                _viewModel.RepOpt.MasterRange = masterChs;

                switch (masterChs)
                {
                    case 1: // All
                        _viewModel.RepOpt.tmpMasterType1 = 0;
                        _viewModel.RepOpt.tmpRecType1 = 0;
                        break;

                    case 2: // Account Group
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 2;
                        break;

                    case 3: // Account
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 107;
                        break;
                }
            }
        }

        // Method: handleInvalidTaxRateVchTypeChange
        internal void handleInvalidTaxRateVchTypeChange(int vchTypeChoice, RepOptionControlInfo localeControl)
        {
            // Any choice other than 4 and 3 is handled as Sales.
            if (_viewModel?.RepOpt == null) return;

            // Update CSR Name based on selection
            if (vchTypeChoice == 4) // Account vouchers only
            {
                _viewModel.RepOpt.CsrName = "CSR_InvalidTaxRateAccVch";
                // Account vouchers use their own report source, so the voucher type and Int1 are
                // zeroed to keep them out of that report.
                _viewModel.RepOpt.tmpVchType = 0; // Reset temp value, not used for account vouchers
                _viewModel.RepOpt.Int1 = 0; // Reset - not used for account vouchers
                _viewModel.RepOpt.Caption = "Invalid Tax Rate in Acc. Vouchers";
                
                // Hide locale control for account vouchers
                if (localeControl != null)
                {
                    localeControl.IsVisible = false;
                }
            }
            else // Purchase (3) or Sales vouchers
            {
                _viewModel.RepOpt.CsrName = "CSR_ReconVchWiseVAT";
                
                // Map purchase/sales choices to voucher types: Purchase (3) = 2, otherwise Sales = 9
                _viewModel.RepOpt.tmpVchType = (vchTypeChoice == 3) ? VoucherConstants.PURCHASE : VoucherConstants.SALE; // VchType.Purch=2, VchType.Sales=9
                
                // Dynamically set caption based on voucher type selection
                string vchTypeName = (vchTypeChoice == 3) ? "Purchase" : "Sales";
                _viewModel.RepOpt.Caption = "Invalid Tax Rate in " + vchTypeName + " Vouchers";
                
                // Show locale control for purchase/sales vouchers
                if (localeControl != null)
                {
                    localeControl.IsVisible = true;
                }
            }
        }
    }
}
