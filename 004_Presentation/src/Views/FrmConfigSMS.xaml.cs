/*
 * Code-behind for an SMS format configuration page. It creates a FrmConfigSMSViewModel, makes it
 * the DataContext, and links the view model's events and callbacks to page controls for the
 * progress bar, format list refresh and focus moves. initializeControls sets each QuaraNex box's
 * type and limits and binds the three list boxes to view-model lists. On Loaded the format names
 * are reloaded, and the add-format overlay opens when there are none. Focus handlers refresh lists
 * or run validation commands, and a PreviewKeyDown handler maps Escape, F2, F8, Alt+M and Enter to
 * view-model commands depending on whether the add-format overlay is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Presentation.ViewModels;
using Presentation.Services;
using Presentation.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Presentation.Views
{
    public partial class FrmConfigSMS : Page
    {
        /// <summary>
        /// The one view model for this page, created in the constructor and used by every handler.
        /// Handlers read it without a null check except in PreviewKeyDown, so it must be set before
        /// any control event can fire.
        /// </summary>
        private FrmConfigSMSViewModel vm;
        
        /// <summary>
        /// Order matters here: InitializeComponent creates the named controls before anything
        /// touches them, and the view model is created before initializeControls, which reads its
        /// FormatNameList, ServiceProviderServerList and TreatmentOfMobileNumberList.
        /// </summary>
        public FrmConfigSMS()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            
            // The page passes itself to the view model, so the view model holds a reference back
            // to this page.
            vm = new FrmConfigSMSViewModel(this);
            DataContext = vm;
            
            // Wire up progress bar events
            vm.StartProgressRequested += (duration) => BusyPG.Start(duration, false);
            vm.CompleteProgressRequested += () => BusyPG.Complete();
            
            // Reset cache when ViewModel requests it
            vm.ResetFormatFilterCache = () =>
            {
                // ItemsSource is set to null before Items.Clear because WPF throws
                // InvalidOperationException if Items is changed while ItemsSource is set.
                // Reassigning the same collection afterwards forces the list to rebuild even when
                // the reference has not changed.
                LstFormatName.ItemsSource = null;
                LstFormatName.Items.Clear();
                LstFormatName.ItemsSource = vm.FormatNameList;
                // Called last, after LstFormatName is bound again to the current FormatNameList.
                TxtFormatName.ResetFilterCache();
            };

            // Set focus to TxtFormatName when a format has been added
            vm.FormatAdded += () =>
            {
                // Focus is queued at Input priority rather than set inside the event, so it runs
                // after queued dispatcher work of higher priority, such as layout and rendering.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtFormatName.Focus();
                }), DispatcherPriority.Input);
            };

            // Set focus to TxtNewFormatName when overlay opens
            vm.PropertyChanged += (s, e) =>
            {
                // Reacts only when ShowAddFormatOverlay changes to true; closing the overlay and
                // changes to other properties do nothing here.
                if (e.PropertyName == nameof(FrmConfigSMSViewModel.ShowAddFormatOverlay)
                    && vm.ShowAddFormatOverlay)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        TxtNewFormatName.Focus();
                    }), DispatcherPriority.Input);
                }
            };

            // PreviewKeyDown tunnels from the page down, so these shortcuts are seen before the
            // focused QuaraNex or TextBox gets the key. Setting e.Handled stops the key from
            // reaching that control.
            this.PreviewKeyDown += FrmConfigSMS_PreviewKeyDown;
            
            // Runs after the view model is set as DataContext and its callbacks are wired, so list
            // bindings see the view model's collections.
            initializeControls();
            
            // Handle Loaded event to load data when page is displayed
            this.Loaded += FrmConfigSMS_Loaded;
        }
        
        /// <summary>
        /// WPF can raise Loaded more than once, for example each time the page is shown again after
        /// navigation, so the format list is reloaded and rebound each time.
        /// </summary>
        private void FrmConfigSMS_Loaded(object sender, RoutedEventArgs e)
        {
            // Load format names when page is displayed
            vm.loadFormatNames();
            // Clear ItemsSource first to force refresh
            LstFormatName.ItemsSource = null;
            // Same null-then-clear-then-rebind order as ResetFormatFilterCache, for the same WPF
            // rule about Items and ItemsSource.
            LstFormatName.Items.Clear();
            LstFormatName.ItemsSource = vm.FormatNameList;
            // UpdateListBox is called after ItemsSource is reassigned so the QuaraNex works with
            // the refreshed list.
            TxtFormatName.UpdateListBox(LstFormatName);
            
            // If no formats exist, show AddNewFormat popup and select Add
            if (vm.FormatNameList == null || vm.FormatNameList.Count == 0)
            {
                // Example: on a first run FormatNameList has Count 0, so AddNewFormatCommand is
                // queued. If CanExecute is true it runs, ShowAddFormatOverlay becomes true, and
                // the PropertyChanged handler then moves focus to TxtNewFormatName.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Execute AddNewFormatCommand to properly show the overlay
                    if (vm.AddNewFormatCommand?.CanExecute(null) == true)
                    {
                        vm.AddNewFormatCommand.Execute(null);
                    }
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Pairs each list-type QuaraNex box TxtX with its ListBox LstX by setting BoxType List,
        /// MaxChar, MaxElmt 3, ItemsSource and UpdateListBox. All other boxes get only a Text or
        /// Int BoxType and a MaxChar.
        /// </summary>
        private void initializeControls()
        {
            // ── FormatName QuaraNex setup ──
            LstFormatName.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is assigned, or WPF throws
            // InvalidOperationException.
            LstFormatName.Items.Clear();
            TxtFormatName.BoxType = Presentation.Controls.QuaraNex.eBoxType.List;
            TxtFormatName.MaxChar = 100;
            TxtFormatName.MaxElmt = 3;
            LstFormatName.ItemsSource = vm.FormatNameList;
            // UpdateListBox is called after ItemsSource is assigned, the same order used in Loaded
            // and GotFocus.
            TxtFormatName.UpdateListBox(LstFormatName);
            TxtFormatName.ShowListAtStartup = true;

            // FormatName EntryDone event to auto-load format and trigger MSMS loading
            TxtFormatName.EntryDone += async (s, e) =>
            {
                // The handler is an async lambda on an event, so an unhandled exception from
                // configureFormatAsync would reach the dispatcher instead of a caller. It is
                // caught and logged here. The focus move below runs whether configuring the format
                // succeeded or failed.
                try
                {
                    // Uses the FormatName value that is bound in the view model when EntryDone
                    // fires.
                    await vm.configureFormatAsync(vm.FormatName);
                }
                catch (Exception ex)
                {
                    Controller.Helpers.CommonFnc.logErrorToFile(
                        "FrmConfigSMS.TxtFormatName_EntryDone",
                        "error : " + ex.Message, ex, "", "", 0);
                }

                // Move cursor to TxtWhatsAppSMSAPI after pressing Enter
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // After the await the lambda continues on the UI thread, and the focus change
                    // is queued at Input priority like the other focus moves.
                    TxtWhatsAppSMSAPI.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            };

            // ── ServiceProviderServer QuaraNex setup ──
            LstServiceProviderServer.Visibility = Visibility.Visible;
            // Same list setup as FormatName, bound to ServiceProviderServerList.
            LstServiceProviderServer.Items.Clear();
            TxtServiceProviderServer.BoxType = Presentation.Controls.QuaraNex.eBoxType.List;
            TxtServiceProviderServer.MaxChar = 100;
            TxtServiceProviderServer.MaxElmt = 3;
            LstServiceProviderServer.ItemsSource = vm.ServiceProviderServerList;
            TxtServiceProviderServer.UpdateListBox(LstServiceProviderServer);
            TxtServiceProviderServer.ShowListAtStartup = true;

            // ── Text field configurations ──
            TxtUserNameParam.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtUserNameParam.MaxChar = 100;

            TxtUserNameValue.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtUserNameValue.MaxChar = 100;

            TxtPasswordParam.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtPasswordParam.MaxChar = 100;

            TxtPasswordValue.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtPasswordValue.MaxChar = 100;

            TxtSenderIDParam.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtSenderIDParam.MaxChar = 100;

            TxtSenderIDValue.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtSenderIDValue.MaxChar = 100;

            TxtMobileParam.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtMobileParam.MaxChar = 100;

            TxtMessageParam.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtMessageParam.MaxChar = 100;

            // Int box, and the only one among the parameter fields with a MaxChar of 5.
            TxtNoOfOtherParameters.BoxType = Presentation.Controls.QuaraNex.eBoxType.Int;
            TxtNoOfOtherParameters.MaxChar = 5;

            // The three other-parameter name and value boxes take up to 70 characters, while the
            // fixed parameter boxes above take 100.
            TxtOtherParam1Name.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtOtherParam1Name.MaxChar = 70;

            TxtOtherParam1Value.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtOtherParam1Value.MaxChar = 70;

            TxtOtherParam2Name.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtOtherParam2Name.MaxChar = 70;

            TxtOtherParam2Value.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtOtherParam2Value.MaxChar = 70;

            TxtOtherParam3Name.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtOtherParam3Name.MaxChar = 70;

            TxtOtherParam3Value.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtOtherParam3Value.MaxChar = 70;

            TxtIPAddress.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtIPAddress.MaxChar = 40;

            TxtPortNo.BoxType = Presentation.Controls.QuaraNex.eBoxType.Int;
            TxtPortNo.MaxChar = 40;

            TxtMaxCharactersPerSMS.BoxType = Presentation.Controls.QuaraNex.eBoxType.Int;
            TxtMaxCharactersPerSMS.MaxChar = 3;

            // ── TreatmentOfMobileNumber QuaraNex setup ──
            LstTreatmentOfMobileNumber.Visibility = Visibility.Visible;
            LstTreatmentOfMobileNumber.Items.Clear();
            // Same list setup as FormatName, bound to TreatmentOfMobileNumberList.
            TxtTreatmentOfMobileNumber.BoxType = Presentation.Controls.QuaraNex.eBoxType.List;
            TxtTreatmentOfMobileNumber.MaxChar = 100;
            TxtTreatmentOfMobileNumber.MaxElmt = 3;
            LstTreatmentOfMobileNumber.ItemsSource = vm.TreatmentOfMobileNumberList;
            TxtTreatmentOfMobileNumber.UpdateListBox(LstTreatmentOfMobileNumber);
            TxtTreatmentOfMobileNumber.ShowListAtStartup = true;

            TxtMobileNumberLength.BoxType = Presentation.Controls.QuaraNex.eBoxType.Int;
            TxtMobileNumberLength.MaxChar = 5;

            TxtPrefix.BoxType = Presentation.Controls.QuaraNex.eBoxType.Text;
            TxtPrefix.MaxChar = 10;
        }

        // ===== Focus/LostFocus Handlers =====

        // ── FormatName ──
        private void TxtFormatName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Format names are reloaded and rebound every time the box gets focus, in the same
            // order as Loaded, before the popup opens. This lets the list show formats added or
            // removed since the last load.
            vm.loadFormatNames();
            // Clear ItemsSource first to force refresh
            LstFormatName.ItemsSource = null;
            LstFormatName.Items.Clear();
            LstFormatName.ItemsSource = vm.FormatNameList;
            TxtFormatName.UpdateListBox(LstFormatName);
            PopupFormatName.IsOpen = true;
        }

        private void TxtFormatName_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        // ── ServiceProviderServer ──
        private void TxtServiceProviderServer_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtServiceProviderServer_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        // ── TreatmentOfMobileNumber ──
        private void TxtTreatmentOfMobileNumber_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the popup only when it is closed, so it is not set again while already open.
            if (!PopupTreatmentOfMobileNumber.IsOpen)
            {
                PopupTreatmentOfMobileNumber.IsOpen = true;
            }
        }

        private void TxtTreatmentOfMobileNumber_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        // ===== SelectionChanged ============
        private void LstServiceProviderServer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void LstTreatmentOfMobileNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        // ===== LostFocus validation handlers ==========================================================
        private void TxtUserNameParam_LostFocus(object sender, RoutedEventArgs e)
        {
            // The name box and the value box of each pair run the same command, so leaving either
            // one checks the pair again. The null-conditional call makes this do nothing when the
            // command is null.
            vm.ValidateUserNameCommand?.Execute(null);
        }

        private void TxtUserNameValue_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateUserNameCommand?.Execute(null);
        }

        private void TxtPasswordParam_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidatePasswordCommand?.Execute(null);
        }

        private void TxtPasswordValue_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidatePasswordCommand?.Execute(null);
        }

        private void TxtSenderIDParam_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateSenderIDCommand?.Execute(null);
        }

        private void TxtSenderIDValue_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateSenderIDCommand?.Execute(null);
        }

        private void TxtMobileParam_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateMobileCommand?.Execute(null);
        }

        private void TxtMessageParam_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateMessageCommand?.Execute(null);
        }

        private void TxtOtherParam1Name_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateOtherParam1Command?.Execute(null);
        }

        private void TxtOtherParam1Value_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateOtherParam1Command?.Execute(null);
        }

        private void TxtOtherParam2Name_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateOtherParam2Command?.Execute(null);
        }

        private void TxtOtherParam2Value_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateOtherParam2Command?.Execute(null);
        }

        private void TxtOtherParam3Name_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateOtherParam3Command?.Execute(null);
        }

        private void TxtOtherParam3Value_LostFocus(object sender, RoutedEventArgs e)
        {
            vm.ValidateOtherParam3Command?.Execute(null);
        }

        private void TxtNoOfOtherParameters_LostFocus(object sender, RoutedEventArgs e)
        {
            // Validates the count of other parameters when the box loses focus.
            vm.ValidateNoOfOtherParametersCommand?.Execute(null);
        }

        // ===== Keyboard Shortcuts ==========================================================
        private void FrmConfigSMS_PreviewKeyDown(object s, System.Windows.Input.KeyEventArgs e)
        {
            // Read once at the start and false when the view model is null. Every branch that runs
            // a command returns, so a change to the overlay made by that command is not seen later
            // in this handler.
            bool overlayVisible = vm?.ShowAddFormatOverlay ?? false;

            // ── Escape: close overlay (no save), or go back ──────────────────
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (overlayVisible)
                {
                    // Example: if the overlay is open but AddFormatCancelCommand cannot execute,
                    // control falls through and Escape navigates back instead.
                    if (vm.AddFormatCancelCommand?.CanExecute(null) == true)
                    {
                        vm.AddFormatCancelCommand.Execute(null);
                        e.Handled = true;
                        return;
                    }
                }

                // Escape is always marked handled, so the focused control never receives it.
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
                return;
            }

            // ── F2: Save overlay + Save configuration ─────────────────────
            if (e.Key == System.Windows.Input.Key.F2)
            {
                // Priority 1: Save overlay
                if (overlayVisible)
                {
                    // Example: with the overlay open and AddFormatOkCommand unable to execute, the
                    // closed-overlay branch is skipped too, and F2 returns unhandled, so the
                    // focused control still receives it.
                    if (vm.AddFormatOkCommand?.CanExecute(null) == true)
                    {
                        vm.AddFormatOkCommand.Execute(null);
                        e.Handled = true;
                        return;
                    }
                }

                // Priority 2: Save configuration (only when overlay is closed)
                if (!overlayVisible)
                {
                    if (vm?.SaveCommand?.CanExecute(null) == true)
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
                // F2 always stops here, and other shortcuts are not checked for it.
                return;
            }

            // ── F8: Delete format (only when overlay is closed) ───────────────
            if (!overlayVisible && e.Key == System.Windows.Input.Key.F8)
            {
                // F8 while the overlay is open skips this branch and is left to the focused
                // control.
                if (vm?.DeleteFormatCommand?.CanExecute(null) == true)
                {
                    vm.DeleteFormatCommand.Execute(null);
                    e.Handled = true;
                }
                return;
            }

            // ── Alt+M: Modify format (only when overlay is closed) ───────────────
            if (!overlayVisible && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt)
            {
                // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
                // The Modifiers check needs Alt alone, so a combination such as Ctrl+Alt+M does
                // not match.
                var altKey = (e.Key == System.Windows.Input.Key.System ? e.SystemKey : e.Key);
                if (altKey == System.Windows.Input.Key.M)
                {
                    if (vm?.ModifyFormatCommand?.CanExecute(null) == true)
                    {
                        vm.ModifyFormatCommand.Execute(null);
                        e.Handled = true;
                    }
                    return;
                }
            }

            // ── Return / Enter: Save overlay (only when overlay is open) ─────────
            if ((e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return) && overlayVisible)
            {
                // Enter confirms the overlay only when AddFormatOkCommand can execute. Otherwise
                // e.Handled stays false and the focused control gets the key.
                if (vm.AddFormatOkCommand?.CanExecute(null) == true)
                {
                    vm.AddFormatOkCommand.Execute(null);
                    e.Handled = true;
                    return;
                }
            }
        }

    }
}
