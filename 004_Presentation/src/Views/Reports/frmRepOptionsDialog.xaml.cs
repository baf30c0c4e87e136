using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Controller.DTOs;
using Presentation.ViewModels.Reports;
using Presentation.Controls;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptionsDialog : Window
    {
        private RepOptionsViewModel _viewModel;
        private QuaraNex _masterName1QuaraNex;
        private CBrHelp1 _masterName1BrHelp;
        private QuaraNex _mcNameQuaraNex;
        private CBrHelp1 _mcNameBrHelp;
        private QuaraNex _masterName2QuaraNex;
        private CBrHelp1 _masterName2BrHelp;
        private QuaraNex _masterName3QuaraNex;
        private CBrHelp1 _masterName3BrHelp;
        private bool _isInitialLoad = true; // Track if this is the first load vs. re-entry
        private bool _isTempInstance = false; // Track if this is a temporary instance
        private bool _isProcessingOk = false; // Track if OK button is being processed
        private bool _isUpdatingDropdown = false;
        private List<long> _selectedAccCodes = new List<long>();
        
        public bool DialogConfirmed { get; private set; } = false;

        public frmRepOptionsDialog()
        {
            InitializeComponent();
        }
        
        public frmRepOptionsDialog(RepOptionsViewModel viewModel, bool isTempInstance = false)
            : this()
        {
            _isTempInstance = isTempInstance;
            _viewModel = viewModel;
            DataContext = viewModel;
            
            // Only subscribe to Loaded event for permanent instances
            if (!isTempInstance)
            {
                // Temporary instances never subscribe to Loaded, so none of the restore logic
                // below runs for them and _isInitialLoad stays true.
                Loaded += FrmRepOptionsDialog_Loaded;
            }
        }
        
        /// <summary>
        /// Restores the saved choices into the option controls on first show. Each handler runs
        /// only when its control exists, and a saved value of zero or less falls back to a default:
        /// 1 for most options, 3 for MC and CC range. The order matters: ranges first, then custom
        /// actions, then the critical level options, and MasterName1 last, so the name is restored
        /// after the handlers have rebuilt the controls.
        /// </summary>
        private void FrmRepOptionsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel?.RepOpt != null)
            {
                if (_viewModel?.OptionControls != null)
                {
                    var accRangeControls = _viewModel.OptionControls.Where(c => c.OptionId == 551).ToList();
                    if (accRangeControls.Any())
                    {
                        // Get the current AccRange value from RepOpt
                        int accRange = _viewModel.RepOpt.AccRange > 0 ? _viewModel.RepOpt.AccRange : 1;
                        
                        // Trigger the Acc Range dropdown change to refresh M/C controls
                        handleAccRangeChange(accRange);
                    }

                    var itemRangeControls = _viewModel.OptionControls.Where(c => c.OptionId == 553).ToList();
                    if (itemRangeControls.Any())
                    {
                        // Get the current ItemRange value from RepOpt
                        int itemRange = _viewModel.RepOpt.ItemRange > 0 ? _viewModel.RepOpt.ItemRange : 1;
                        
                        // Trigger the Item Range dropdown change to refresh Item controls
                        handleItemRangeChange(itemRange);
                    }

                    var mcRangeControls = _viewModel.OptionControls.Where(c => c.OptionId == 555).ToList();
                    if (mcRangeControls.Any())
                    {
                        // Get the current MCRange value from RepOpt
                        int mcRange = _viewModel.RepOpt.MCRange > 0 ? _viewModel.RepOpt.MCRange : 3;
                        
                        // Refresh MC controls using MCRange
                        handleMCRangeChange(mcRange, isInit: true);
                    }

                    var ccRangeControls = _viewModel.OptionControls.Where(c => c.OptionId == 557).ToList();
                    if (ccRangeControls.Any())
                    {
                        // Get the current CCRange value from RepOpt
                        int ccRange = _viewModel.RepOpt.CCRange > 0 ? _viewModel.RepOpt.CCRange : 3;
                        
                        // Trigger the CC Range dropdown change to refresh M/C controls
                        handleCCRangeChange(ccRange);
                    }

                    var balanceTypeControls = _viewModel.OptionControls.Where(c => c.OptionId == 617).ToList();
                    if (balanceTypeControls.Any())
                    {
                        // Get the current BalanceType value from RepOpt
                        int balanceType = _viewModel.RepOpt.BalanceType > 0 ? _viewModel.RepOpt.BalanceType : 1;
                        
                        // Trigger the BalanceType dropdown change to refresh M/C controls
                        handleBalanceTypeChange(balanceType);
                    }

                    bool hasCustomAction1Control = _viewModel.OptionControls.Any(c => c.OptionId == 700);
                    bool hasStockStatusUnifiedFormatControl = _viewModel.OptionControls.Any(c => c.OptionId == 702);
                    var isStockStatusReport = isStockStatusUnified(_viewModel.RepOpt?.RepID ?? 0);
                    
                    if (hasCustomAction1Control)
                    {
                        // Get actual saved value from RepOpt.CustomAction1Value (DTO property)
                        // This is the persisted value that should be restored when dialog loads
                        int customAction1Value = _viewModel.RepOpt.CustomAction1Value > 0 ? _viewModel.RepOpt.CustomAction1Value : 1;

                        // CustomAction1 drives one of three handlers: the stock status format when
                        // that unified format control (702) exists on a stock status report, the
                        // CC trial mode for reports 151 and 160, otherwise the generic handler.
                        if (isStockStatusReport && hasStockStatusUnifiedFormatControl)
                        {
                            handleStockStatusFormatTypeChange(customAction1Value);
                        }
                        else if (_viewModel.RepOpt?.RepID == 151 || _viewModel.RepOpt?.RepID == 160)
                        {
                            handleCCTrialModeChange(customAction1Value);
                        }
                        else
                        {
                            // Trigger MC refresh to populate controls properly
                            handleCustomAction1Change(customAction1Value);
                        }
                    }

                    bool hasCustomAction2Control = _viewModel.OptionControls.Any(c => c.OptionId == 701);
                  
                    if (hasCustomAction2Control)
                    {
                        // For reports 1065 to 1067 CustomAction2 feeds the critical level MC
                        // choice and defaults to 3 rather than 1.
                        if (_viewModel.RepOpt?.RepID == 1065 || _viewModel.RepOpt?.RepID == 1066 || _viewModel.RepOpt?.RepID == 1067)
                        {
                            // for critical level report, default to 3
                            
                            // Get actual saved value from RepOpt.CustomAction2Value (DTO property)
                            // This is the persisted value that should be restored when dialog loads
                            int customAction2Value = _viewModel.RepOpt.CustomAction2Value > 0 ? _viewModel.RepOpt.CustomAction2Value : 3;
                            handleCriticalLevelMCChsChange(customAction2Value);
                        }
                        else
                        {
                            // Get actual saved value from RepOpt.CustomAction2Value (DTO property)
                            // This is the persisted value that should be restored when dialog loads
                            int customAction2Value = _viewModel.RepOpt.CustomAction2Value > 0 ? _viewModel.RepOpt.CustomAction2Value : 1;

                            // For report 1064 the generic CustomAction2 handler runs only when
                            // CustomAction1Value is exactly 1. The stored value is compared here,
                            // not the defaulted one, so a saved 0 also skips it.
                            if (_viewModel.RepOpt?.RepID != 1064 || _viewModel.RepOpt?.CustomAction1Value == 1)
                            {
                                // Trigger MC refresh to populate controls properly
                                handleCustomAction2Change(customAction2Value);
                            }
                        }
                    }
                    
                    // This runs after the generic CustomAction2 handling above, so a stock status
                    // report with both controls gets both handlers, with the stock status balance
                    // type applied last.
                    if (isStockStatusReport && hasStockStatusUnifiedFormatControl && hasCustomAction2Control)
                    {
                        // Get actual saved value from RepOpt.CustomAction2Value (DTO property)
                        // This is the persisted value that should be restored when dialog loads
                        int customAction2Value = _viewModel.RepOpt.CustomAction2Value > 0 ? _viewModel.RepOpt.CustomAction2Value : 1;

                        handleStockStatusBalanceTypeChange(customAction2Value);
                    }
                    
                    var hasCriticalLevelFormatControl = _viewModel.OptionControls.Any(c => c.OptionId == 672);
                    var hasCriticalLevelMCControl = _viewModel.OptionControls.Any(c => c.OptionId == 673);
                    var hasCriticalLevelMCChsControl = _viewModel.OptionControls.Any(c => c.OptionId == 674);
                    
                    if (hasCriticalLevelFormatControl || hasCriticalLevelMCControl || hasCriticalLevelMCChsControl)
                    {
                        // When the critical level format control (672) exists, only the PO type is
                        // restored; the primary and secondary master ranges are restored only when
                        // it is absent.
                        if (hasCriticalLevelFormatControl)
                        {
                            // Get actual saved value from RepOpt.POType (DTO property)
                            // This is the persisted value that should be restored when dialog loads
                            int poTypeValue = _viewModel.RepOpt.POType > 0 ? _viewModel.RepOpt.POType : 1;
                            handlePOTypeChange(poTypeValue);
                        }
                        else
                        {
                            if (hasCriticalLevelMCControl)
                            {
                                // Get actual saved value from RepOpt.PrimaryMasterRange (DTO property)
                                // This is the persisted value that should be restored when dialog loads
                                int primaryMasterRangeValue = _viewModel.RepOpt.PrimaryMasterRange > 0 ? _viewModel.RepOpt.PrimaryMasterRange : 1;

                                handlePrimaryMasterRangeChange(primaryMasterRangeValue);
                            }

                            if (hasCriticalLevelMCChsControl)
                            {
                                // Get actual saved value from RepOpt.SecondaryMasterRange (DTO property)
                                // This is the persisted value that should be restored when dialog loads
                                int secondaryMasterRangeValue = _viewModel.RepOpt.SecondaryMasterRange > 0 ? _viewModel.RepOpt.SecondaryMasterRange : 1;
                                handleSecondaryMasterRangeChange(secondaryMasterRangeValue);
                            }
                        }
                    }
                    
                    // Restore MasterName1 from RepOpt.MasterName1 if OptionValue was not available during refresh
                    // This handles the case where the control is created after refresh completes
                    restoreMasterName1FromRepOpt();
                    
                    // Mark initial load as complete
                    _isInitialLoad = false;
                }
            }
        }
       
        /// <summary>
        /// Copies the saved MasterName1 into option 251 and into its text box, if that box exists.
        /// It does nothing when the option is missing or hidden, or when the saved name is null or
        /// empty, so an empty saved name never clears a typed value.
        /// </summary>
        private void restoreMasterName1FromRepOpt()
        {
            // Restore MasterName1 from RepOpt.MasterName1 if OptionValue was not available during refresh
            // This is a fallback in case the control is created after refresh completes
            if (_viewModel?.RepOpt == null || _viewModel?.OptionControls == null)
                return;
                
            var masterName1Info = _viewModel.OptionControls.FirstOrDefault(c => c.OptionId == 251);
            if (masterName1Info == null || !masterName1Info.IsVisible)
                return;
                
            // Only restore if RepOpt.MasterName1 has a value
            if (string.IsNullOrEmpty(_viewModel.RepOpt.MasterName1))
                return;

            // Update OptionValue from RepOpt.MasterName1
            if (masterName1Info.StringValue != _viewModel.RepOpt.MasterName1)
            {
                masterName1Info.StringValue = _viewModel.RepOpt.MasterName1;
            }
            
            // If the control exists and shows a different text, update it
            if (_masterName1QuaraNex != null)
            {
                if (_masterName1QuaraNex.Text != _viewModel.RepOpt.MasterName1)
                {
                    _masterName1QuaraNex.Text = _viewModel.RepOpt.MasterName1;
                }
            }
        }
        
        // Method to update ViewModel without recreating DataContext (preserves window state)
        public void SetViewModel(RepOptionsViewModel viewModel)
        {
            // The flag is set back to true so the handlers below treat this as a restore. It is
            // cleared later on the dispatcher rather than inline, because the window may not have
            // finished loading yet.
            _isInitialLoad = true; // Reset to initial load for new ViewModel
            _viewModel = viewModel;
            DataContext = viewModel; // Set DataContext to ensure visibility converters can resolve ViewModel
            
            // Refresh MC controls for new ViewModel
            if (_viewModel?.RepOpt != null)
            {
                // Refresh Acc Range mode (select Group or Account) and refresh MC boxes
                if (_viewModel?.OptionControls != null)
                {
                    var accControls = _viewModel.OptionControls.Where(c => c.OptionId == 551).ToList();
                    if (accControls.Any())
                    {
                        // Get the current AccRange value from RepOpt and trigger refresh
                        int accRange = _viewModel.RepOpt.AccRange > 0 ? _viewModel.RepOpt.AccRange : 1;
                        // Unlike the Loaded path, only the account range is refreshed when the
                        // view model is swapped; the other range and custom action handlers are
                        // not called again here.
                        handleAccRangeChange(accRange);
                    }
                    
                    // Restore MasterName1 from RepOpt.MasterName1 if OptionValue was not available during refresh
                    // This handles the case where the control is created after refresh completes
                    restoreMasterName1FromRepOpt();
                }
            }

            // Mark as non-initial load after a delay to allow window to show and user to change values
            Dispatcher.BeginInvoke((Action)(() =>
            {
                _isInitialLoad = false;
            }), DispatcherPriority.Loaded);
        }

        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Prevent infinite loop: if already processing OK, ignore this call
            if (_isProcessingOk)
            {
                return;
            }
            
            // The guard is set before any await, so a second click or a re-entrant call that
            // arrives while a custom action is running returns at once instead of running the
            // action again. Every exit path below clears it again.
            _isProcessingOk = true;
            
            // Set flag IMMEDIATELY when OK is clicked
            DialogConfirmed = true;

            if (_viewModel != null)
            {
                // Copy dialog data to ViewModel (validate first)
                string errorMessage;
                int fieldIndex;
                // On failure the dialog stays open with the entered values, and the guard is
                // cleared so OK can be pressed again. fieldIndex is filled but not used here.
                if (!copyData(out errorMessage, out fieldIndex))
                {
                    Presentation.Services.PopupService.Instance.ShowWarning("Validation Error", errorMessage);
                    _isProcessingOk = false;
                    return;
                }
                // The options confirmed here are kept for the next opening of the report.
                _viewModel.SaveCurrentOptions();
                
                // Execute the report action
                try
                {
                    if (_viewModel.RepOpt?.CustomAction ?? false)
                    {
                        // Custom action - disable OK button so user cannot click again while report is running
                        var okBtn = sender as System.Windows.Controls.Button;
                        if (okBtn != null)
                        {
                            // The button is disabled only for the duration of the awaited custom
                            // action and is re-enabled in the finally block even if the action
                            // throws; the exception then reaches the outer catch.
                            okBtn.IsEnabled = false;
                        }
                        bool success;
                        try
                        {
                            success = await _viewModel.ExecuteCustomAction();
                        }
                        finally
                        {
                            if (okBtn != null)
                            {
                                okBtn.IsEnabled = true;
                            }
                        }

                        if (!success)
                        {
                            // A failed custom action closes the dialog with DialogConfirmed false
                            // and never sets DialogResult, so callers see it as not confirmed.
                            DialogConfirmed = false; // Reset flag on error
                            Close();
                            _isProcessingOk = false;
                            return;
                        }
                    }
                    else if (!_viewModel.ExternalDataLoading)
                    {
                        // Execute the report action with the updated options
                        var reportData = _viewModel.Action();
                        
                        // Normal Path: Use ReportGridViewModel and ReportGridView
                        var reportGridViewModel = new ReportGridViewModel()
                        {
                            RepOptionsVM = _viewModel
                          
                        };
                        
                        // A null ReportTitle falls back to "Report". The dates are passed as
                        // nullable values, so a missing RepOpt gives null dates rather than an
                        // exception.
                        reportGridViewModel.SetData(
                           reportData.DataTable, 
                           reportData.FieldsInfo, 
                           reportData.ReportTitle ?? "Report",
                           _viewModel.RepOpt?.StartDate,
                           _viewModel.RepOpt?.EndDate);
                        
                        var reportGridView = new Views.Reports.ReportGridView(reportGridViewModel);
                        
                        Presentation.Services.NavigationService.Instance.NavigateTo(reportGridView);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from building or showing the report keeps the dialog open and
                    // clears the guard so the user can retry.
                    Presentation.Services.PopupService.Instance.ShowWarning("Report Error", $"Error generating report: {ex.Message}");
                    _isProcessingOk = false;
                    return;
                }
            }
        
            // Setting DialogResult throws when the window was not opened with ShowDialog, so the
            // failure is swallowed and Close still runs, letting the same confirm path serve both
            // modal and modeless use.
            try { DialogResult = true; } catch { }
            Close();
            _isProcessingOk = false;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Reset flag when cancelling
            DialogConfirmed = false;
            try { DialogResult = false; } catch { }
        
            Close();
        }
        /// <summary>
        /// Pill click: open custom one-month calendar dialog to select a single date for the clicked pill.
        /// </summary>
        private void DatePillButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button button))
                return;

            if (!(button.Tag is RepOptionControlInfo optionInfo))
                return;

            // Initial month to display is based on the pill's current date, otherwise Today.
            DateTime initialDate;
            string prompt;
            // Option 2 is treated as the end date and every other option id as the start date.
            // Both fall back to today when no date is set, and use the control label as the title
            // when it is not empty.
            if (optionInfo.OptionId == 2)
            {
                // This control represents End Date
                initialDate = optionInfo.DateValue ?? DateTime.Today;
                prompt = !string.IsNullOrEmpty(optionInfo.Label) ? optionInfo.Label : "Select End Date";
            }
            else
            {
                // This control represents Start Date
                initialDate = optionInfo.DateValue ?? DateTime.Today;
                prompt = !string.IsNullOrEmpty(optionInfo.Label) ? optionInfo.Label : "Select Start Date";
            }

            // The same date is passed as both ends of the range because only a single date is
            // picked.
            var dialog = new Presentation.Controls.CustomDateRangeDialog(initialDate, initialDate, singleDateMode: true, title: prompt);

            var ok = dialog.ShowDialog(button);
            if (ok == true)
            {
                // The pill is updated only on confirmation with a date; cancelling leaves the old
                // value, including null, unchanged.
                if (dialog.SelectedFromDate.HasValue)
                {
                    // Update selected date for the clicked pill
                    optionInfo.DateValue = dialog.SelectedFromDate.Value;
                }
            }
        }
    }
}
