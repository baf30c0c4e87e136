/*
 * Switches the report options panel between account, group, all-accounts and selected-accounts
 * modes when the account range changes. handleAccRangeChange either hands off to a report-specific
 * handler or reconfigures option 251, shows and hides related options, and rewrites RepOpt fields
 * such as CsrName, RepID, tmpMasterType1 and tmpRecType1. _isInitialLoad decides throughout
 * whether values restored from RepOpt are kept or cleared. openSelectAccDialog is shared by range
 * 4 and BrowseButton_Click; it keeps the picked codes in _selectedAccCodes and
 * RepOpt.AccRangeSelectedCol, after which ApplyClicked may be raised. The visibility handler
 * subscribes to SizeChanged and to the scale-factor control, and removes both subscriptions again,
 * so the panel size is pinned while that factor is not 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controller;
using Controller.DTOs;
using Controller.Services;
using Presentation.Services;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// User control for report options
    /// </summary>
    public partial class frmRepOptions : System.Windows.Controls.UserControl
    {
        #region Accounting Report: Account Selection Handler

        // Applies option visibility and report settings when the account range option changes.
        private void handleAccRangeChange(int accRange)
        {
            // Without a view model there are no option controls or report settings to change, so
            // the whole method does nothing.
            if (_repOptionsVM == null)
                return;

            // Handle Monthly Summary (RepID=50) Vertical range visibility
            if (_repOptionsVM.RepOpt?.RepID == 50)
            {
                // RepID 50 is handled entirely by its own method; the return keeps the default
                // account-selection logic below from also rewriting its options.
                handleMonthlySummaryVerticalRangeChange(accRange);
                return;
            }
            // Handle Scheme Used (RepID=1251)
            if (_repOptionsVM.RepOpt?.RepID == 1251)
            {
                // RepID 1251 is handed off the same way, so the else-if chain below is only
                // reached for other reports.
                applySchemeUsedAccRangeVisibility(accRange);
                return;
            }
            // Handle Balance Listing: Sorting On for Regular, Multi Account for Selected Accounts
            else if (_repOptionsVM.RepOpt?.RepID == 150)
            {
                // Balance Listing: Sorting On uses group list
                var sortOn = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 559);
                // RecType 1 is reapplied on every range change, not only at load, so the Sorting
                // On list is always the group list.
                if (sortOn != null) sortOn.RecType = 1; // Group list for Sorting On
                // Range 1 shows only option 559 and range 2 shows only option 560; any other range
                // hides both.
                setOptionVisibility(559, accRange == 1); // Sorting On: Regular
                setOptionVisibility(560, accRange == 2); // Multi Account: Selected Accounts
                // Clear value when moving to the other option so no stale selection applies
                if (!_isInitialLoad)
                {
                    // During initial load nothing is cleared, so restored values survive;
                    // afterwards the option that has just become visible is emptied.
                    if (accRange == 2)
                    {
                        // Just selected Selected Accounts → clear Multi Account
                        var sortOn2 = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 560);
                        if (sortOn2 != null) sortOn2.StringValue = "";
                    }
                    else if (accRange == 1 && sortOn != null)
                    {
                        // Just selected Regular → clear Sorting On
                        sortOn.StringValue = "";
                    }
                }
                // For Balance Listing, a stored MasterName1 with no code yet is looked up against
                // CC_MAST; a nonzero tmpMasterCode1 is left as it is.
                var r = _repOptionsVM.RepOpt;
                if (r != null && !string.IsNullOrEmpty(r.MasterName1) && r.tmpMasterCode1 == 0)
                    r.tmpMasterCode1 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(r.MasterName1, MasterConstants.CC_MAST);
            }
            else if (isCCAccountSummaryReport()) // Cost center account summary report
            {
                // The cost-centre summary path fixes RecType 1 on option 559 and RecType 2 on
                // option 560, but leaves their visibility to applyCCSummaryVisibility.
                var sortOn = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 559);
                if (sortOn != null) sortOn.RecType = 1; // Group list for Sorting On
                var multiAccount = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 560);
                if (multiAccount != null) multiAccount.RecType = 2;
                // Clearing follows the same rule as Balance Listing: skipped on initial load, then
                // the option matching the new range is emptied.
                if (!_isInitialLoad)
                {
                    if (accRange == 2 && multiAccount != null) // Just selected Selected Accounts → clear Multi Account
                        multiAccount.StringValue = "";
                    else if (accRange == 1 && sortOn != null) // Just selected Regular → clear Sorting On
                        sortOn.StringValue = "";
                }
                // The new range is written to RepOpt before applyCCSummaryVisibility is called.
                _repOptionsVM.RepOpt!.AccRange = accRange;
                applyCCSummaryVisibility();
            }
            else
            {
                // Default accounting report handling - account selection controls
                var option251 = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
                // Range 4 is neither isAccount nor isGroup, so it gets the !isAccount visibility
                // set but not the group-only options.
                bool isAccount = accRange == 1; // Regular/Account selection
                bool isGroup = accRange == 2 || accRange == 3; // Group selection
                // Raising ApplyClicked is deferred until the end of this branch, after RepOpt has
                // been updated.
                bool applyAfterUpdate = false;

                if (option251 != null)
                {
                    // Only range 4 gets the browse button; BrowseButton_Click acts on option 251
                    // only when its IntValue is 4.
                    option251.HasBrowseButton = accRange == 4; // Show Browse button for Selected Accounts
                    switch (accRange)
                    {
                        case 1: // Regular/Account selection
                            option251.IsVisible = true;
                            option251.IsEnabled = true;
                            option251.Label = "Select Account";
                            option251.MasterType = MasterConstants.ACC_MAST; // Account only
                            option251.RecType = 107;
                            option251.ShowAsDropdown = false;
                            option251.DropdownItems = null;
                            // Only clear if not initial load (keep value restored from RepOpt)
                            if (!_isInitialLoad)
                            {
                                // Switching back to account mode after load drops any group name
                                // left in the field.
                                option251.StringValue = "";
                            }
                            break;

                        case 2: // Group selection
                            option251.IsVisible = true;
                            option251.IsEnabled = true;
                            option251.Label = "Select Account Group Name";
                            option251.MasterType = MasterConstants.AGRP_MAST; // Group only
                            option251.ShowAsDropdown = false;
                            option251.DropdownItems = null;
                            // A nonzero tmpRecType1 on RepOpt wins over the default group RecType
                            // 2; for example, a stored 204 stays 204.
                            if (_repOptionsVM.RepOpt != null && _repOptionsVM.RepOpt.tmpRecType1 != 0)
                                option251.RecType = _repOptionsVM.RepOpt.tmpRecType1;
                            else
                                option251.RecType = 2;
                            // Only clear if not initial load (keep value restored from RepOpt)
                            if (!_isInitialLoad)
                            {
                                option251.StringValue = "";
                            }
                            break;

                        case 3: // All accounts
                            // Range 3 hides and disables the control and always clears its text,
                            // even on initial load, since no single account or group is picked.
                            option251.IsVisible = false;
                            option251.IsEnabled = false;
                            option251.Label = "Select Account Group Name";
                            option251.StringValue = "";
                            break;

                        case 4: // Selected Accounts
                            option251.ShowAsDropdown = false;
                            option251.IsVisible = true;
                            option251.IsEnabled = true;
                            option251.Label = "Selected Accounts";
                            // Load the user's prior selection
                            _selectedAccCodes = new List<long>(_repOptionsVM.RepOpt?.AccRangeSelectedCol ?? new List<long>());
                            if (!_isInitialLoad)
                            {
                                // The dialog opens on its own only when the user switches to range
                                // 4 after load with no saved codes; otherwise the count is just
                                // shown.
                                if (_selectedAccCodes == null || _selectedAccCodes.Count == 0)
                                {
                                    // Open popup to select
                                    if (openSelectAccDialog())
                                    {
                                        applyAfterUpdate = true;
                                    }
                                }
                            }
                            // Show count
                            var count = _selectedAccCodes == null ? 0 : _selectedAccCodes.Count;
                            // For example, 3 saved codes give "3 accounts selected (click ... to
                            // modify)" and 0 gives the prompt text.
                            option251.StringValue = count > 0
                                ? $"{count} accounts selected (click ... to modify)"
                                : "Click ... to select accounts";
                            break;
                    }
                }

                // Show/hide related controls based on account/group selection
                setOptionVisibility(404, isAccount);
                // Options 404 and 166 are shown only for range 1; 292, 282 and 141 for ranges 2, 3
                // and 4; 600, 601 and 584 only for ranges 2 and 3.
                setOptionVisibility(166, isAccount);
                setOptionVisibility(292, !isAccount);
                setOptionVisibility(282, !isAccount);
                setOptionVisibility(141, !isAccount);
                setOptionVisibility(600, isGroup);
                setOptionVisibility(601, isGroup);
                setOptionVisibility(584, isGroup);

                if (isAccount)
                {
                    // In account mode, options 156 and 610 follow the ledger type and reconcile
                    // settings; in every other mode both are hidden.
                    updateReconciliationVisibility();
                }
                else
                {
                    setOptionVisibility(156, false);
                    setOptionVisibility(610, false);
                }

                // Update report repOpt
                var report = _repOptionsVM.RepOpt;
                if (report != null)
                {
                    // AccRange and MasterRange always receive the same value here.
                    report.AccRange = accRange;
                    report.MasterRange = accRange;

                    // isAcLedger is read before CsrName is rewritten below, so it matches both
                    // ledger cursor names and the switch works in either direction.
                    bool isAcLedger = report.CsrName == "CSR_AccLedger" ||
                        report.CsrName == "CSR_AccLedgerSelected";

                    // Clear the selected master when switching between account and group
                    if (!_isInitialLoad && (isAcLedger || report.RepID == 5231) && (accRange == 1 || accRange == 2))
                    {
                        // After load, a switch to range 1 or 2 on an account ledger or RepID 5231
                        // drops the master name and code, so a pick made under the other master
                        // type is not carried over.
                        report.MasterName1 = "";
                        report.tmpMasterCode1 = 0;
                    }

                    // Update CsrName based on account/group selection
                    if (isAccount)
                    {
                        // Account selection
                        if (isAcLedger)
                        {
                            // Account mode turns the ledger into RepID 19 with cursor
                            // CSR_AccLedger and allows list sorting.
                            report.CsrName = "CSR_AccLedger";
                            report.RepID = 19;
                            report.tmpOrgRepID = 19;
                            report.lvwAllowSorting = true;
                            report.BlockItemMastInReportForCustomColumn = false;
                        }
                        report.tmpMasterType1 = MasterConstants.ACC_MAST; // Account
                        // The same five RepIDs are also excluded from the RecType push to option
                        // 251 further down.
                        bool isSubLedgerRecTypeExclusion = report.RepID == 74 ||
                            report.RepID == 1610 || report.RepID == 1609 || report.RepID == 1612 || report.RepID == 1620;
                        if (!isSubLedgerRecTypeExclusion)
                            report.tmpRecType1 = 107; // Account
                    }
                    else
                    {
                        // Group selection
                        if (isAcLedger)
                        {
                            // Group mode switches to RepID 15 with sorting off, while tmpOrgRepID
                            // stays 19 in both modes.
                            report.CsrName = "CSR_AccLedgerSelected";
                            report.RepID = 15; // Change to report when group selected
                            report.tmpOrgRepID = 19;
                            report.BlockItemMastInReportForCustomColumn = true;
                            report.lvwAllowSorting = false;
                        }
                        if (accRange == 2)
                        {
                            // For example, RepID 3801 with tmpRecType1 204 is forced to 2, while
                            // another non-ledger report keeps 204, or gets 2 if its value was 0.
                            report.tmpMasterType1 = MasterConstants.AGRP_MAST; // Group
                            // Account ledgers and RepID 3801, 3870, 5231 use 2 (Account Group Name); others prefer tmpRecType1 or 2
                            if (!isAcLedger && report.RepID != 3801 && report.RepID != 3870 && report.RepID != 5231)
                                report.tmpRecType1 = report.tmpRecType1 != 0 ? report.tmpRecType1 : 2;
                            else
                                report.tmpRecType1 = 2;
                        }
                        else if (accRange == 3 || accRange == 4)
                        {
                            // Ranges 3 and 4 reset tmpMasterCode1 to 0 and leave tmpMasterType1
                            // and tmpRecType1 unchanged.
                            report.tmpMasterCode1 = 0;
                        }
                    }

                    // Interest reports: switch between detail and summary
                    bool isIntProd = report.CsrName == "CSR_IntProd" ||
                        report.CsrName == "CSR_IntProdSum";
                    // Matching on tmpOrgRepID 251, which is set below, means a report already
                    // switched to summary RepID 253 is still recognised and can switch back to
                    // detail.
                    bool isSubLedgerInt = report.CsrName == "CSR_IntBills" ||
                        report.CsrName == "CSR_IntBillsSum" ||
                        report.tmpOrgRepID == 251;
                    if (isIntProd || isSubLedgerInt)
                    {
                        if (isSubLedgerInt)
                        {
                            // Account mode uses the detail cursor and RecType 111; other modes use
                            // the summary cursor.
                            if (isAccount)
                            {
                                report.CsrName = "CSR_IntBills";
                                report.RepID = 251;
                                report.tmpMasterType1 = MasterConstants.ACC_MAST;
                                report.tmpRecType1 = 111;
                                report.strMasterName1 = "Select Account";
                                report.lvwAllowSorting = true;
                            }
                            else
                            {
                                report.CsrName = "CSR_IntBillsSum";
                                report.RepID = 253;
                                // Only range 2 sets a group master and label; ranges 3 and 4 get
                                // the summary cursor but keep their previous master type, RecType
                                // and label.
                                if (accRange == 2)
                                {
                                    report.tmpMasterType1 = MasterConstants.AGRP_MAST;
                                    report.tmpRecType1 = 204;
                                    report.strMasterName1 = "Select Group";
                                }
                            }
                            // tmpOrgRepID is 251 in both branches, which keeps isSubLedgerInt true
                            // on the next range change.
                            report.tmpOrgRepID = 251;
                        }
                        else
                        {
                            if (isAccount)
                            {
                                report.CsrName = "CSR_IntProd";
                                report.RepID = 250;
                                report.tmpMasterType1 = MasterConstants.ACC_MAST;
                                report.tmpRecType1 = 107;
                                report.strMasterName1 = "Select Account";
                                report.lvwAllowSorting = true;
                            }
                            else
                            {
                                // The interest-product pair follows the same pattern as the bills
                                // pair, with RepIDs 250 and 252 and group RecType 2.
                                report.CsrName = "CSR_IntProdSum";
                                report.RepID = 252;
                                if (accRange == 2)
                                {
                                    report.tmpMasterType1 = MasterConstants.AGRP_MAST;
                                    report.tmpRecType1 = 2;
                                    report.strMasterName1 = "Select Group";
                                }
                            }
                            report.tmpOrgRepID = 250;
                        }
                        // Option 251 is hidden only for range 3; option 269 is shown for every
                        // non-account range.
                        setOptionVisibility(251, accRange != 3);
                        setOptionVisibility(269, !isAccount);
                    }

                    // Update RecType for browse control unless the report keeps its own
                    bool blockMaster = report.RepID == 74 ||
                        report.RepID == 1610 || report.RepID == 1609 || report.RepID == 1612 || report.RepID == 1620;
                    // RecType is pushed to option 251 only after load and never for range 4, whose
                    // field shows a count rather than a master.
                    if (option251 != null && accRange != 4 && !_isInitialLoad)
                    {
                        if (!blockMaster)
                            option251.RecType = report.tmpRecType1 != 0 ? report.tmpRecType1 : 2;
                        // Called after the RecType change, so it works with the RecType just set.
                        updateMasterName1QuaraNex(option251);
                    }
                }
                else if (option251 != null && accRange != 4 && !_isInitialLoad)
                {
                    // Without RepOpt, the master control is still refreshed, but with the RecType
                    // it already had.
                    updateMasterName1QuaraNex(option251);
                }

                if (applyAfterUpdate)
                {
                    // Reached only when case 4 opened the dialog by itself and the user completed
                    // the entry.
                    this.Applied = true;
                    this.ApplyClicked?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        /// <summary>
        /// Option 156 is shown for LedgerType 0, and option 610 needs both that and
        /// ReconcileLedger; if RepOpt is null, neither visibility is changed.
        /// </summary>
        private void updateReconciliationVisibility()
        {
            if (_repOptionsVM?.RepOpt == null) return;

            // Show if ledger type is regular ledger
            bool isRegularLedger = _repOptionsVM.RepOpt.LedgerType == 0;
            setOptionVisibility(156, isRegularLedger);

            bool isReconcileEnabled = _repOptionsVM.RepOpt.ReconcileLedger;
            setOptionVisibility(610, isRegularLedger && isReconcileEnabled);
        }

        // Open the Select Accounts popup for AccRange=4, collect codes into AccRangeSelectedCol.
        // Returns true if the user completed entry.
        private bool openSelectAccDialog()
        {
            // The dialog starts from a copy of the current selection, so cancelling cannot change
            // _selectedAccCodes through a shared list.
            var seed = new List<long>(_selectedAccCodes ?? new List<long>());
            var selectMast = new SelectMast(2, seed, 0, 0, false, "");

            // Create modal window for selection
            var detailWindow = new Window
            {
                Title = "Select Accounts",
                Content = selectMast,
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Width = 650,
                Height = 550,
                ResizeMode = ResizeMode.CanResize
            };

            // Close window when dialog requests close
            if (selectMast.ViewModel is not null)
            {
                // ShowDialog blocks until this handler closes the window or the user closes it
                // directly.
                selectMast.ViewModel.RequestClose += (s, e) =>
                {
                    detailWindow.Close();
                };
            }

            detailWindow.ShowDialog();

            // Get selected account codes from ViewModel
            if (selectMast.ViewModel is not null && selectMast.ViewModel.EntryDone)
            {
                // Codes are taken only when EntryDone is set; any other close leaves
                // _selectedAccCodes and RepOpt untouched and returns false.
                _selectedAccCodes = selectMast.ViewModel.GetSelectedCodes();

                if (this._repOptionsVM?.RepOpt != null)
                {
                    // RepOpt gets its own list, separate from _selectedAccCodes.
                    this._repOptionsVM.RepOpt.AccRangeSelectedCol = new List<long>(_selectedAccCodes);
                }

                var ctrl = this._repOptionsVM?.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
                if (ctrl != null)
                {
                    int cnt = _selectedAccCodes?.Count ?? 0;
                    // Uses the same text as the range 4 case, so the field looks the same whether
                    // it was filled at load or after the dialog.
                    ctrl.StringValue = cnt > 0
                        ? $"{cnt} accounts selected (click ... to modify)"
                        : "Click ... to select accounts";
                }

                return true;
            }
            return false;
        }

        private void SlabPicker_Click(object sender, RoutedEventArgs e)
        {
            // Falls back to calculation type 1 when there are no report settings.
            int iType = _repOptionsVM?.RepOpt?.InterestCalType ?? 1;
            // The hosting popup, if any, is closed before the slab form is shown.
            var parentPopup = System.Windows.LogicalTreeHelper.GetParent(this) as System.Windows.Controls.Primitives.Popup;
            if (parentPopup != null)
                parentPopup.IsOpen = false;
            // The host overlay is tried first; the standalone popup is used only when the overlay
            // call returns false.
            if (frmIntCalSlabs.ShowInHostOverlay(iType))
                return;
            frmIntCalSlabs.ShowAsPopup(iType, null);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // Handle browse button click for master selection
            var control = (sender as System.Windows.Controls.Button)?.Tag as RepOptionControlInfo;
            // Only buttons whose Tag holds a RepOptionControlInfo are handled.
            if (control == null)
                return;

            // Check if this is option 251 with IntValue = 4 (Selected Accounts)
            if (control.OptionId == 251 && control.IntValue == 4)
            {
                // Open selection window for selected accounts only
                if (openSelectAccDialog())
                {
                    // The options form stays open after the apply, so the user can keep changing
                    // other options.
                    this.Applied = true;
                    this.ApplyClicked?.Invoke(this, EventArgs.Empty);
                    // Don't close the form - let user continue with other options
                }
            }
            else
            {
                PopupService.Instance.ShowInfo(
                    "Information",
                    "Master browse is currently only implemented for Selected Accounts filtering."
                );
            }
        }

        #region Event Handlers

        private void FrmRepOptions_IsVisibleChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            bool visible = (bool)e.NewValue;

            // Focus is only moved for range 2, and only when the master name control exists.
            if (visible)
            {
                // When form becomes visible, focus on master name control for acc range 2 (Account Group Name)
                if (_repOptionsVM?.RepOpt?.AccRange == 2 && _masterName1QuaraNex != null)
                {
                    // Use Dispatcher to ensure focus happens after UI is fully rendered
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Background priority runs the focus call after pending layout and render
                        // work.
                        _masterName1QuaraNex.Focus();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }

            if (!visible)
            {
                // Unlock size subscription when form is hidden
                this.SizeChanged -= FrmRepOptions_SizeChanged;
                // The baseline is reset to 0 on hide, so the next show measures a fresh size
                // before it can pin anything.
                if (_scaleFactorCtrl != null)
                {
                    _scaleFactorCtrl.PropertyChanged -= ScaleFactorCtrl_PropertyChanged;
                    _scaleFactorCtrl = null;
                    _baselineWidth = 0;
                    _baselineHeight = 0;
                    this.ClearValue(FrameworkElement.WidthProperty);
                    this.ClearValue(FrameworkElement.HeightProperty);
                }
                return;
            }

            // When form becomes visible, lock size only for reports that need it (Scale Factor option)
            if (_repOptionsVM?.FixesPanelHeightForCurString == true)
            {
                // The size lock applies only when FixesPanelHeightForCurString is true and option
                // 211 exists.
                _scaleFactorCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 211);
                if (_scaleFactorCtrl != null)
                {
                    // Any pinned size is cleared first, so the form lays out at its natural size
                    // before a baseline is taken.
                    this.ClearValue(FrameworkElement.WidthProperty);
                    this.ClearValue(FrameworkElement.HeightProperty);

                    this.SizeChanged -= FrmRepOptions_SizeChanged;
                    // Removing before adding keeps a single subscription even if the handler runs
                    // repeatedly.
                    this.SizeChanged += FrmRepOptions_SizeChanged;

                    _scaleFactorCtrl.PropertyChanged -= ScaleFactorCtrl_PropertyChanged;
                    _scaleFactorCtrl.PropertyChanged += ScaleFactorCtrl_PropertyChanged;

                    applyScaleFactorSizeLock();
                }
            }
        }

        private void FrmRepOptions_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // If user drags window while value is 1, update baseline to current unpinned size so size is retained when they return to 1
            if (_scaleFactorCtrl != null && _scaleFactorCtrl.DoubleValue == 1.0 && double.IsNaN(this.Width) && this.ActualWidth > 0 && this.ActualHeight > 0)
            {
                // The baseline is captured only while the factor is 1.0 and Width is unpinned
                // (NaN); for example, resizing to 800x600 at factor 1 stores 800x600, which later
                // factors pin.
                _baselineWidth = this.ActualWidth;
                _baselineHeight = this.ActualHeight;
            }
        }

        private void ScaleFactorCtrl_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only DoubleValue changes matter; other property changes on the control are ignored.
            if (e.PropertyName == nameof(RepOptionControlInfo.DoubleValue))
                applyScaleFactorSizeLock();
        }

        private void applyScaleFactorSizeLock()
        {
            if (_scaleFactorCtrl == null) return;
            // With a factor other than 1 and a captured baseline the size is pinned; with a
            // baseline of 0 it stays free even for factors other than 1.
            if (_scaleFactorCtrl.DoubleValue != 1.0 && _baselineWidth > 0 && _baselineHeight > 0)
            {
                this.Width = _baselineWidth;
                this.Height = _baselineHeight;
            }
            else
            {
                this.ClearValue(FrameworkElement.WidthProperty);
                this.ClearValue(FrameworkElement.HeightProperty);
            }
        }

        #endregion
    }
}
