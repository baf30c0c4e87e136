/*
 * Hosts the option controls for one report, bound to a RepOptionsViewModel, and is shown inside a
 * Popup that it finds by walking its logical parents. When it loads or gets a new view model,
 * initializeDependentControls reads the saved RepOpt values and report IDs and calls the matching
 * handlers, which set which option controls are visible. Apply, from the button or F2, first
 * commits the focused TextBox binding. It then checks the rate of interest and the interest slabs,
 * sets Applied, raises ApplyClicked and closes the popup. Enter moves focus to the next control
 * and opens a ComboBox's dropdown when focus lands on one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Presentation.ViewModels.Reports;
using Presentation.Controls;
using Presentation.Services;
using Controller.Services;
using Controller.DTOs;
using Controller.Helpers;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// Interaction logic for frmRepOptions.xaml
    /// </summary>
    public partial class frmRepOptions : UserControl
    {
        /// <summary>
        /// Set by the constructor overload or by SetViewModel; it stays null after the
        /// parameterless constructor until SetViewModel runs, so every use below null-checks it.
        /// </summary>
        private RepOptionsViewModel _repOptionsVM;
        private QuaraNex _masterName1QuaraNex;
        private CBrHelp1 _masterName1BrHelp;
        private QuaraNex _mcNameQuaraNex;
        private CBrHelp1 _mcNameBrHelp;
        private QuaraNex _masterName2QuaraNex;
        private CBrHelp1 _masterName2BrHelp;
        private QuaraNex _masterName3QuaraNex;
        private CBrHelp1 _masterName3BrHelp;
        private RepOptionControlInfo _scaleFactorCtrl;
        private double _baselineWidth;
        private double _baselineHeight;
        /// <summary>
        /// Becomes true only after both validations in ApplyButton_Click pass, just before
        /// ApplyClicked is raised.
        /// </summary>
        public bool Applied { get; private set; } = false;
        /// <summary>
        /// Raised before the popup is closed, so handlers run while the view is still inside its
        /// Popup.
        /// </summary>
        public event EventHandler? ApplyClicked;
        /// <summary>
        /// Set to true by SetViewModel and initializeDependentControls, and cleared by a dispatcher
        /// callback queued after the dependent controls are set up.
        /// </summary>
        private bool _isInitialLoad = true;
        private List<long> _selectedAccCodes = new List<long>();

        /// <summary>
        /// Subscribes the load, key and visibility handlers. Dependent controls are set up on
        /// Loaded, not here, because the view model may not be assigned yet.
        /// </summary>
        public frmRepOptions()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            this.Loaded += FrmRepOptions_Loaded;
            this.KeyDown += FrmRepOptions_KeyDown;
            this.IsVisibleChanged += FrmRepOptions_IsVisibleChanged;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so InitializeComponent and the event
        /// subscriptions run before the DataContext is set.
        /// </summary>
        public frmRepOptions(RepOptionsViewModel repOptionsVM) : this()
        {
            _repOptionsVM = repOptionsVM;
            this.DataContext = repOptionsVM;
        }

        /// <summary>
        /// Set the view model after construction
        /// </summary>
        public void SetViewModel(RepOptionsViewModel repOptionsVM)
        {
            _repOptionsVM = repOptionsVM;
            // Marks a fresh initialization so the handlers below run under the initial-load flag.
            _isInitialLoad = true;
            this.DataContext = repOptionsVM;
            // Reinitializes at once rather than waiting for Loaded. If the view is not loaded yet,
            // Loaded will run the same setup again later.
            initializeDependentControls();
        }

        /// <summary>
        /// Filter invalid characters for Choice type text boxes: only entries of the
        /// control's comma-separated choice list are accepted.
        /// </summary>
        private void ChoiceTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only text boxes whose DataContext is a RepOptionControlInfo are filtered; other
            // senders pass input through unchanged.
            if (sender is TextBox tb && tb.DataContext is RepOptionControlInfo ctrl)
            {
                // A null or empty ChoiceList leaves input unrestricted.
                if (!string.IsNullOrEmpty(ctrl.ChoiceList))
                {
                    var allowed = ctrl.ChoiceList.Split(',');
                    // Matching is exact and case-sensitive against each split entry. With
                    // ChoiceList "Y,N", typing "Y" is accepted and "y" is rejected. Entries are
                    // not trimmed, so "Y, N" only accepts "Y" and " N".
                    if (Array.IndexOf(allowed, e.Text) < 0)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Also reached from FrmRepOptions_KeyDown on F2. If either check fails, the popup is
        /// closed without setting Applied or raising ApplyClicked, so listeners only hear about
        /// accepted options.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Force-commit any pending TextBox text to the ViewModel before reading values.
            // This ensures text entered via on-screen keyboard (which may not trigger
            // KeyDown Enter) is not lost when Apply is clicked directly.
            var focused = Keyboard.FocusedElement as TextBox;
            focused?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            // Validate Rate of Interest (reports 250/251/252/253)
            if (!validateRateOfInterest())
            {
                var popup = FindParentPopup();
                if (popup != null) popup.IsOpen = false;
                return;
            }

            // Interest calculation needs configured interest slabs (1 = type 24, 2 = type 25)
            var repOpt = _repOptionsVM?.RepOpt;
            // The slab check only runs for InterestCalType 1 or 2; any other value skips it.
            if (repOpt != null && (repOpt.InterestCalType == 1 || repOpt.InterestCalType == 2))
            {
                // Maps calculation type 2 to slab type 25 and everything else reaching here, which
                // is only 1, to type 24.
                int interestType = repOpt.InterestCalType == 2 ? 25 : 24;
                var slabService = new InterestSlabService();
                // A new InterestSlabService is created on every Apply, so slabs are reloaded each
                // time rather than cached in this view.
                var slabs = slabService.loadSlabs(interestType);

                // Both a null result and an empty list count as not configured.
                if (slabs == null || slabs.Count == 0)
                {
                    PopupService.Instance.ShowWarning("Invalid Data !", "Interest Slabs Not Configured");
                    var slabPopup = FindParentPopup();
                    if (slabPopup != null) slabPopup.IsOpen = false;
                    return;
                }
            }
            
            Applied = true;
            ApplyClicked?.Invoke(this, EventArgs.Empty);

            // Close the popup
            var parentPopup = FindParentPopup();
            // When the view is not hosted in a Popup, FindParentPopup returns null and the view
            // simply stays as it is.
            if (parentPopup != null)
                parentPopup.IsOpen = false;
        }

        /// <summary>
        /// Validate the Rate of Interest option (203) for interest reports 250-253.
        /// Negative values and values that format as the all-'*' placeholder are invalid.
        /// </summary>
        private bool validateRateOfInterest()
        {
            var repOpt = _repOptionsVM?.RepOpt;
            // Any other report, or a missing RepOpt, passes without checks.
            if (repOpt == null || (repOpt.RepID != 250 && repOpt.RepID != 252 && repOpt.RepID != 251 && repOpt.RepID != 253)) return true;

            var roiCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 203);
            // An absent, disabled or zero-width option (MaxChar not positive) is not validated.
            if (roiCtrl == null || !roiCtrl.IsEnabled || roiCtrl.MaxChar <= 0)
                return true;

            bool isInvalid = roiCtrl.DoubleValue < 0;
            if (!isInvalid)
            {
                // A value that formats as the all-'*' placeholder (see CommonFnc.FormatNum) counts as missing input.
                if (roiCtrl.MaxDecimal >= 0 && roiCtrl.MaxDecimal <= 15)
                {
                    // Rounds the stored value in place, so the control keeps the rounded number
                    // even if later checks fail. The 0 to 15 bound matches the digit range
                    // Math.Round accepts. With MaxDecimal 0, 2.5 becomes 3 because of
                    // AwayFromZero, where the default rounding would give 2.
                    roiCtrl.DoubleValue = Math.Round(roiCtrl.DoubleValue, roiCtrl.MaxDecimal, MidpointRounding.AwayFromZero);
                }
                string formattedRoi = CommonFnc.FormatNum(roiCtrl.DoubleValue, roiCtrl.MaxChar, roiCtrl.MaxDecimal, false, false);
                string trimmed = (formattedRoi ?? "").Trim();
                // An empty or blank result is not treated as invalid; only a non-empty string made
                // entirely of '*' is.
                isInvalid = trimmed.Length > 0 && trimmed.All(ch => ch == '*');
            }

            if (isInvalid)
            {
                // Falls back to a fixed label when the control has none, so the warning always
                // names the field.
                string label = string.IsNullOrWhiteSpace(roiCtrl.Label) ? "Rate of Interest (%)" : roiCtrl.Label;
                PopupService.Instance.ShowWarning("Invalid Data !", $"Invalid {label}.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handle date pill button click - opens CustomDateRangeDialog for a single date selection
        /// </summary>
        private void DatePillButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var ctrl = button?.Tag as RepOptionControlInfo;
            if (ctrl == null) return;

            // The popup is kept open while the modal dialog is shown, so clicks in the dialog,
            // which lie outside the popup, do not close it. Its previous StaysOpen setting is
            // restored in finally.
            var popup = FindParentPopup();
            bool wasStaysOpen = popup?.StaysOpen ?? false;
            if (popup != null) popup.StaysOpen = true;

            try
            {
                // A control with no date starts the dialog on today.
                var initialDate = ctrl.DateValue ?? DateTime.Today;
                // The dialog is used in single-date mode with the same initial from and to dates.
                // The title falls back to an end-date caption for option 2 and a start-date
                // caption for any other option.
                var dialog = new Controls.CustomDateRangeDialog(
                    initialFrom: initialDate,
                    initialTo: initialDate,
                    singleDateMode: true,
                    title: !string.IsNullOrEmpty(ctrl.Label) ? ctrl.Label : (ctrl.OptionId == 2 ? "Select End Date" : "Select Start Date")
                );

                // Cancelling, or a result without a from-date, leaves DateValue unchanged.
                bool? result = dialog.ShowDialog(button);
                if (result == true)
                {
                    // Use FromDate which now holds the single date selection
                    if (dialog.SelectedFromDate.HasValue)
                        ctrl.DateValue = dialog.SelectedFromDate.Value;
                }
            }
            finally
            {
                // Runs even if the dialog throws, so the popup never keeps StaysOpen stuck at
                // true.
                if (popup != null) popup.StaysOpen = wasStaysOpen;
            }
        }

        /// <summary>
        /// Walk the logical tree upward to find the Popup that contains this view
        /// </summary>
        private Popup? FindParentPopup()
        {
            // Uses the logical Parent chain, not the visual tree, because a Popup's content is not
            // visually parented to the Popup itself.
            DependencyObject current = this.Parent;
            while (current != null)
            {
                if (current is Popup popup)
                    return popup;
                // The walk stops at the first parent that is not a FrameworkElement and returns
                // null.
                if (current is FrameworkElement fe)
                    current = fe.Parent;
                else
                    break;
            }
            return null;
        }

        private void FrmRepOptions_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded, so re-adding the view to the tree re-applies the dependent
            // visibility.
            initializeDependentControls();
        }

        private void FrmRepOptions_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // F2 applies from anywhere in the view, passing the key arguments as the routed
                // event arguments.
                ApplyButton_Click(sender, e);
                e.Handled = true;
                return;
            }

            // Only Enter presses not already handled by a child control are turned into focus
            // moves.
            if (e.Key == Key.Return && !e.Handled)
            {
                // Move focus to next element
                (e.OriginalSource as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                // Auto-open the dropdown if focus landed on a ComboBox
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
                {
                    // The check is queued at Input priority so it runs after the focus change has
                    // completed; checking right away would still see the old focused element.
                    if (Keyboard.FocusedElement is ComboBox cb)
                    {
                        cb.IsDropDownOpen = true;
                    }
                }));
                // Marks Enter handled so it does not also activate default buttons or reach outer
                // handlers.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called from Loaded and SetViewModel. It needs both RepOpt and OptionControls; without
        /// them only the flag reset at the end runs.
        /// </summary>
        private void initializeDependentControls()
        {
            if (_repOptionsVM?.RepOpt != null && _repOptionsVM?.OptionControls != null)
            {
                _isInitialLoad = true;

                // Initialize account range controls (Option ID 551)
                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 551)) {
                    // A stored range of zero or less falls back to a default; here and for items
                    // it is 1, while the MC and CC ranges below default to 3.
                    int accRange = _repOptionsVM.RepOpt.AccRange > 0 ? _repOptionsVM.RepOpt.AccRange : 1;
                    handleAccRangeChange(accRange);
                }

                // Initialize item range controls (Option ID 553)
                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 553)) {
                    int itemRange = _repOptionsVM.RepOpt.ItemRange > 0 ? _repOptionsVM.RepOpt.ItemRange : 1;
                    handleItemRangeChange(itemRange, true);
                }

                // Initialize marketing coordinator range controls (Option ID 555)
                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 555))
                {
                    int mcRange = _repOptionsVM.RepOpt.MCRange > 0 ? _repOptionsVM.RepOpt.MCRange : 3;
                    handleMCRangeChange(mcRange, true);
                }

                // Initialize cost center range controls (Option ID 557)
                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 557))
                {
                    int ccRange = _repOptionsVM.RepOpt.CCRange > 0 ? _repOptionsVM.RepOpt.CCRange : 3;
                    handleCCRangeChange(ccRange);
                }
                
                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 673)) // 673 is the option ID for the primary master name
                {
                    int primaryMasterRange = _repOptionsVM.RepOpt.PrimaryMasterRange > 0 ? _repOptionsVM.RepOpt.PrimaryMasterRange : 1;
                    handlePrimaryMasterRangeChange(primaryMasterRange);
                }

                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 674)) // 674 is the option ID for the secondary master name
                {
                    int seconddaryMasterRange = _repOptionsVM.RepOpt.SecondaryMasterRange > 0 ? _repOptionsVM.RepOpt.SecondaryMasterRange : 1;
                    handleSecondaryMasterRangeChange(seconddaryMasterRange);
                }

                // Initialize Balance Type controls (Option ID 617)
                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 617))
                {
                    int balanceType = _repOptionsVM.RepOpt.BalanceType > 0 ? _repOptionsVM.RepOpt.BalanceType : 1;
                    handleBalanceTypeChange(balanceType);
                }

                // Initialize Custom1 handler (Option ID 700)
                bool isCustom1Found = _repOptionsVM.OptionControls.Any(c => c.OptionId == 700);
                bool isTrialBalance = _repOptionsVM.OptionControls.Any(c => c.OptionId == 702);
                bool isGSTSalesReg = _repOptionsVM.RepOpt.RepID == 3801 || _repOptionsVM.RepOpt.RepID == 3870;
                bool isStockStatus = isStockStatusUnified(_repOptionsVM.RepOpt?.RepID ?? 0);
                bool isAuditTrail = _repOptionsVM.RepOpt?.RepID == 142 || _repOptionsVM.RepOpt?.tmpOrgRepID == 142;
                bool isSalePurchaseRegBT = _repOptionsVM.RepOpt?.RepID == 1156 || _repOptionsVM.RepOpt?.RepID == 1158;
                // Branch order decides which handler gets Custom1, and the first match wins. For
                // example, RepID 3801 with option 702 present goes to the GST locale handler, not
                // the trial-balance one. Reports 1156 and 1158 reach the generic handler before
                // the trial-balance check.
                if (isCustom1Found)
                {
                    // CustomAction1Value of zero or less is treated as 1.
                    int c1Value = _repOptionsVM.RepOpt.CustomAction1Value > 0 ? _repOptionsVM.RepOpt.CustomAction1Value : 1;
                    if (isGSTSalesReg)
                        handleGSTSalesRegLocaleTypeChange(c1Value);
                    else if (isStockStatus && isTrialBalance)
                        handleStockStatusFormatTypeChange(c1Value);
                    else if (isAuditTrail)
                        _repOptionsVM.refreshAuditTrailControls();
                    else if (isSalePurchaseRegBT)
                        handleCustomAction1Change(c1Value);
                    else if (isTrialBalance)
                        handleTrialBalanceFormatTypeChange(c1Value);
                    else if (_repOptionsVM.RepOpt?.RepID == 151 || _repOptionsVM.RepOpt?.RepID == 160)
                        handleCCTrialModeChange(c1Value);
                    else if (isCCSummaryReport())
                        handleCCSummaryDirectionChange(c1Value);
                    else
                        handleCustomAction1Change(c1Value);
                }

                // Initialize Custom2 handler (Option ID 701)
                bool isCustom2Found = _repOptionsVM.OptionControls.Any(c => c.OptionId == 701);
                if (isCustom2Found)
                {
                    // If no branch below matches, no Custom2 handler is called.
                    int c2Value = _repOptionsVM.RepOpt.CustomAction2Value > 0 ? _repOptionsVM.RepOpt.CustomAction2Value : 1;
                    if (isGSTSalesReg)
                        handleGSTSalesRegGroupingChange(c2Value);
                    else if (_repOptionsVM.RepOpt.RepID == 50 || _repOptionsVM.RepOpt.RepID == 55)
                        handleMonthlySummaryFormatChange(c2Value);
                    else if (_repOptionsVM.RepOpt.RepID == 1051 || _repOptionsVM.RepOpt.RepID == 1056)
                        handleInvMonthlySummaryFormatChange(c2Value);
                    else if (_repOptionsVM.RepOpt.RepID == 152 || _repOptionsVM.RepOpt.RepID == 155)
                        handleCCMonthlySummaryFormatChange(c2Value);
                    else if (isCCSummaryReport()) {
                        // The CC summary branch uses a default of 3 instead of c2Value's default
                        // of 1.
                        int msValue = _repOptionsVM.RepOpt.CustomAction2Value > 0 ? _repOptionsVM.RepOpt.CustomAction2Value : 3;
                        handleCCSummaryMasterChsChange(msValue);
                    }
                    else if (_repOptionsVM.RepOpt?.tmpOrgRepID == 1837)
                        handleCustomAction2Change(c2Value);
                    else if (_repOptionsVM.RepOpt?.CustomActionType == 111)
                        handleSalePurchaseTypeRangeChange(c2Value);
                    else if (_repOptionsVM.RepOpt?.RepID == 1065 || _repOptionsVM.RepOpt?.RepID == 1066 || _repOptionsVM.RepOpt?.RepID == 1067)
                        handleCriticalLevelMCChsChange(c2Value);
                    else if (_repOptionsVM.RepOpt?.CustomActionType == 7)
                        handleCustomAction2Change(c2Value);
                    else if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 616))
                        handleBatchDateModeChange(c2Value);
                    else if ((_repOptionsVM.RepOpt?.RepID == 1064 && _repOptionsVM.RepOpt?.CustomAction1Value == 1))
                    {
                        handleCustomAction2Change(c2Value);
                    }
                    else if (_repOptionsVM.RepOpt?.RepID == 63)
                    {
                        handleCustomAction2Change(c2Value);
                    }
                }

                // Initialize B2B filter handler - GST Sales Register (3801, 3870)
                if (isGSTSalesReg && isTrialBalance)
                {
                    // Runs only when the report is a GST sales register and option 702 is present;
                    // CustomAction3Value of zero or less defaults to 1.
                    int valueINVRegTypeBSUnderGroup = _repOptionsVM.RepOpt.CustomAction3Value > 0 ? _repOptionsVM.RepOpt.CustomAction3Value : 1;
                    handleGSTSalesRegB2BFilterChange(valueINVRegTypeBSUnderGroup);
                }

                // Amount date mode: swap Single/Range date controls
                bool isAmtModeCtrl = _repOptionsVM.OptionControls.Any(c => c.OptionId == 298);
                bool hasSingleDateControl = _repOptionsVM.OptionControls.Any(c => c.OptionId == 262);
                // Both the amount-mode option 298 and the single-date option 262 must exist.
                // ReportDateMode 2 shows 298 and 299 and hides 262 and 266, and any other mode
                // does the reverse.
                if (isAmtModeCtrl && hasSingleDateControl)
                {
                    bool isAmtMode = _repOptionsVM.RepOpt.ReportDateMode == 2;
                    setOptionVisibility(262, !isAmtMode);
                    setOptionVisibility(266, !isAmtMode);
                    setOptionVisibility(298, isAmtMode);
                    setOptionVisibility(299, isAmtMode);
                }

                // Report 75 — custom dependency on group value (Int1)
                if (_repOptionsVM.RepOpt.RepID == 75)
                {
                    // Int1 of zero or less is treated as 1. Value 1 shows options 1 and 2, value 2
                    // shows 262 and 266, and value 3 shows 298 and 299. Any other value, such as
                    // 4, hides all six.
                    int groupVal = _repOptionsVM.RepOpt.Int1 <= 0 ? 1 : _repOptionsVM.RepOpt.Int1;
                    setOptionVisibility(1, groupVal == 1);
                    setOptionVisibility(2, groupVal == 1);
                    setOptionVisibility(262, groupVal == 2);
                    setOptionVisibility(266, groupVal == 2);
                    setOptionVisibility(298, groupVal == 3);
                    setOptionVisibility(299, groupVal == 3);
                }

                // Initialize master name visibility controls (Option ID 119, 120, 124, 125, 144, 145)
                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 119))
                {
                    // Each include flag controls the visibility of its paired master-name option,
                    // and only when the flag option itself exists.
                    setOptionVisibility(251, _repOptionsVM.RepOpt.IncludeMaster1);
                }

                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 120))
                {
                    setOptionVisibility(252, _repOptionsVM.RepOpt.IncludeMaster2);
                }

                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 124))
                {
                    setOptionVisibility(260, _repOptionsVM.RepOpt.IncludeMaster3);
                }

                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 125))
                {
                    setOptionVisibility(261, _repOptionsVM.RepOpt.IncludeMaster4);
                }

                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 144))
                {
                    setOptionVisibility(285, _repOptionsVM.RepOpt.IncludeMaster5);
                }

                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 145))
                {
                    setOptionVisibility(286, _repOptionsVM.RepOpt.IncludeMaster6);
                }

                // Initialize account range handler (Option ID 703)
                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 703))
                {
                    int valueBSIS = _repOptionsVM.RepOpt.CustomAction1Value > 0 ? _repOptionsVM.RepOpt.CustomAction1Value : 1;
                    // The account-range handler runs for non-trial-balance reports, or for trial
                    // balances whose CustomAction1Value, defaulting to 1, equals 1.
                    if (!isTrialBalance || valueBSIS == 1)
                    {
                        int accRangeValue = _repOptionsVM.RepOpt.CustomAction4Value > 0 ? _repOptionsVM.RepOpt.CustomAction4Value : 1;
                        handleTrialBalanceAccountRangeChange(accRangeValue);
                    }
                }

                // Initialize balance type (Option ID 702 together with 701)
                if (isTrialBalance && isCustom2Found && !isGSTSalesReg && !isAuditTrail && !isSalePurchaseRegBT)
                {
                    // This runs after the Custom2 chain. For a trial-balance report that is not
                    // excluded here, both the chain's handler, if any, and this balance-type
                    // handler receive CustomAction2Value.
                    int balanceType = _repOptionsVM.RepOpt.CustomAction2Value > 0 ? _repOptionsVM.RepOpt.CustomAction2Value : 1;
                    if (isStockStatus)
                        handleStockStatusBalanceTypeChange(balanceType);
                    else
                        handleTrialBalanceBalanceTypeChange(balanceType);
                }

                // Initialize format-type handler (Option ID 616)
                if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 616) && _repOptionsVM.RepOpt.FormatType > 0)
                {
                    // A FormatType of zero or less leaves the format-dependent controls as they
                    // are.
                    handleReportFormatTypeChange(_repOptionsVM.RepOpt.FormatType);
                }

                // Initialize master name text box content from ViewModel (reports that have Option ID 251)
                var masterName1Ctrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
                // This depends on the visibility of option 251 set by the option 119 block above.
                // A hidden control or an empty saved name leaves the text alone.
                if (masterName1Ctrl != null && masterName1Ctrl.IsVisible && !string.IsNullOrEmpty(_repOptionsVM.RepOpt.MasterName1))
                {
                    // Writes only when the values differ, so unchanged text raises no further
                    // updates.
                    if (masterName1Ctrl.StringValue != _repOptionsVM.RepOpt.MasterName1)
                        masterName1Ctrl.StringValue = _repOptionsVM.RepOpt.MasterName1;
                    if (_masterName1QuaraNex != null && _masterName1QuaraNex.Text != _repOptionsVM.RepOpt.MasterName1)
                        _masterName1QuaraNex.Text = _repOptionsVM.RepOpt.MasterName1;
                }

                // Initialize scheme visibility (Report 1251 only)
                if (_repOptionsVM.RepOpt.RepID == 1251)
                    applySchemeUsedVisibility();

                // Runs for every report with a RepOpt and option controls, after all
                // report-specific handlers.
                _repOptionsVM.refreshAccLedgerYearWiseBalVisibility();
            }

            // The reset is queued at Loaded priority instead of done here, so _isInitialLoad stays
            // true until pending work of higher priority has run, such as binding updates caused
            // by the handlers above. It is queued even when no initialization happened.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                _isInitialLoad = false;
            }));
        }
    }
}
