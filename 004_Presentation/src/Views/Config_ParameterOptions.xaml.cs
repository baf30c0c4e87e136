/*
 * Runs the parameter-options page. It creates the view model, optionally in popup mode, sets up
 * the entry boxes and list pickers, and routes keyboard shortcuts. Themes and controls are set up
 * once in the constructor. On Loaded the page hooks the host window's PreviewKeyDown so F2 saves
 * and Escape goes back, and on Unloaded it removes that hook. Focus returns to the parameter-count
 * box on load, when the popup overlay closes and when a nested popup is dismissed, so shortcuts
 * keep reaching the page. While the overlay is open, both key handlers ignore input.
 */
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;


namespace Presentation.Views
{
    public partial class Config_ParameterOptions : Page
    {
        /// <summary>
        /// Set on Loaded and cleared on Unloaded, so the handler is removed from the same window it
        /// was added to.
        /// </summary>
        private Window _hostWindow;
        /// <summary>
        /// Null whenever DataContext holds anything other than this page's view model, which is why
        /// every use checks it first.
        /// </summary>
        private Config_ParameterOptionsViewModel vm => DataContext as Config_ParameterOptionsViewModel;

        public Config_ParameterOptions(bool isPopupMode = false)
        {
            InitializeComponent();

            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupAdjWarningCard);
            ThemeManager.Attach(LstAdjWarning);
            ThemeManager.Attach(PopupModeCard);
            ThemeManager.Attach(LstMode);
            ThemeManager.Attach(PopupBasisCard);
            ThemeManager.Attach(LstBasis);
            ThemeManager.Attach(PopupStructureCard);
            ThemeManager.Attach(LstStructure);
            ThemeManager.Attach(PopupBCNFormatCard);
            ThemeManager.Attach(LstBCNFormat);
            ThemeManager.Attach(PopupBCNSourceDeletionCard);
            ThemeManager.Attach(LstBCNSourceDeletion);

            // Create ViewModel with isPopupMode flag
            DataContext = new Config_ParameterOptionsViewModel(isPopupMode);

            initializeControls();

            // Needed so restoreFocus can fall back to focusing the page itself when the text box
            // refuses focus.
            Focusable = true;

            // Initial focus when page loads
            Loaded += (s, e) => restoreFocus();

            // Restore focus when popup overlay closes
            if (vm != null)
            {
                vm.PropertyChanged += (s, e) =>
                {
                    // Only the change to closed restores focus; opening the overlay does nothing
                    // here.
                    if (e.PropertyName == "IsPopupOverlayOpen" && !vm.IsPopupOverlayOpen)
                    {
                        restoreFocus();
                    }
                };

                // Restore focus when a nested popup inside the overlay is
                // dismissed, so the page can accept window-level shortcuts
                // like F2 again.
                vm.NestedPopupDismissed += (s, e) => restoreFocus();
            }

            // A second Loaded subscriber, separate from the focus one; the constructor hooks no
            // window because none is reachable before the page loads.
            Loaded += Config_ParameterOptions_Loaded;
            Unloaded += Config_ParameterOptions_Unloaded;
        }

        private void Config_ParameterOptions_Loaded(object sender, RoutedEventArgs e)
        {
            // GetWindow returns null when the page is not in a window, and then no window-level
            // shortcuts are wired.
            _hostWindow = Window.GetWindow(this);
            if (_hostWindow != null)
            {
                _hostWindow.PreviewKeyDown += HostWindow_PreviewKeyDown;
            }
        }

        private void Config_ParameterOptions_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_hostWindow != null)
            {
                // Unhooking keeps the window from calling into a page that has been navigated away
                // from.
                _hostWindow.PreviewKeyDown -= HostWindow_PreviewKeyDown;
                _hostWindow = null;
            }
        }

        private void HostWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Guards against a key event that reaches this handler after the page has left the
            // visual tree.
            if (!IsLoaded) return;
            if (vm != null && vm.IsPopupOverlayOpen) return;

            // F2 saves only when the command allows it; marking the key handled and returning
            // keeps the Escape check from also running.
            if (e.Key == Key.F2 && vm?.SaveCommand?.CanExecute(null) == true)
            {
                vm.SaveCommand.Execute(null);
                e.Handled = true;
                return;
            }

            // Preview events tunnel from the window downward, so this runs before
            // Page_PreviewKeyDown, and marking the key handled stops the page handler from running
            // the back command a second time.
            if (e.Key == Key.Escape && vm?.TopMenu?.BackCommand?.CanExecute(null) == true)
            {
                vm.TopMenu.BackCommand.Execute(null);
                e.Handled = true;
            }
        }
        private void restoreFocus()
        {
            // ContextIdle runs after pending layout and data binding work, so the focus request is
            // not lost to controls that are still loading.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Focus a known UI element instead of trying to reconstruct binding source
                if (Keyboard.Focus(TxtNoOfParameters) != TxtNoOfParameters)
                {
                    // Keyboard.Focus returns the element that actually got focus. If that is not
                    // the box, for example because it is disabled or hidden, the page itself takes
                    // focus.
                    Focus();
                }
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Initialize QuaraNex controls
        /// </summary>
        private void initializeControls()
        {
            TxtNoOfParameters.BoxType = 1;
            // Limits the parameter count to a single character, so with the always-valid rule
            // below it accepts one digit.
            TxtNoOfParameters.MaxChar = 1;

            // Number of Parameters accepts any entry.
            TxtNoOfParameters.ValidateEntry += (s, e) =>
            {
                e.IsValid = true;
            };

            TxtPrefix.BoxType = 0;
            TxtPrefix.MaxChar = 3;

            TxtBCNLength.BoxType = 1;
            TxtBCNLength.MaxChar = 2;

            // Add a minimum validation rule for Barcode No. Length
            TxtBCNLength.ValidateEntry += (s, e) =>
            {
                int val = 0;
                // A failed parse leaves val at 0, so empty or non-numeric text gets the zero
                // warning. For example, "ab" gives the zero warning, "3" the minimum-length
                // warning, and "12" leaves e.IsValid as it arrived.
                int.TryParse(TxtBCNLength.Text, out val);

                if (val == 0)
                {
                    PopupService.Instance.ShowWarning("Validation", "Barcode No. field can not be zero.");
                    e.IsValid = false;
                }
                else if (val < 5)
                {
                    PopupService.Instance.ShowWarning("Validation", "Minimum no. of characters for Barcode No. field is 5.");
                    e.IsValid = false;
                }
            };

            // Pick Parameter (Mode) QuaraNex
            TxtMode.BoxType = 4;
            // The four single-list pickers share these settings; the adjustment-warning and
            // source-deletion pickers below differ only in MaxElmt 3.
            TxtMode.MaxChar = 40;
            TxtMode.MaxElmt = 2;
            // Each picker gets the list that was attached to the theme in the constructor.
            TxtMode.UpdateListBox(LstMode);
            TxtMode.ShowListAtStartup = true;

            // Basis (Parameter Basis) QuaraNex
            TxtBasis.BoxType = 4;
            TxtBasis.MaxChar = 40;
            TxtBasis.MaxElmt = 2;
            TxtBasis.UpdateListBox(LstBasis);
            TxtBasis.ShowListAtStartup = true;

            // Structure (Parameter Structure) QuaraNex
            TxtStructure.BoxType = 4;
            TxtStructure.MaxChar = 40;
            TxtStructure.MaxElmt = 2;
            TxtStructure.UpdateListBox(LstStructure);
            TxtStructure.ShowListAtStartup = true;

            // BCN Format QuaraNex
            TxtBCNFormat.BoxType = 4;
            TxtBCNFormat.MaxChar = 40;
            TxtBCNFormat.MaxElmt = 2;
            TxtBCNFormat.UpdateListBox(LstBCNFormat);
            TxtBCNFormat.ShowListAtStartup = true;

            // Adjustment Warning QuaraNex
            TxtAdjWarning.BoxType = 4;
            TxtAdjWarning.MaxChar = 40;
            TxtAdjWarning.MaxElmt = 3;
            TxtAdjWarning.UpdateListBox(LstAdjWarning);
            TxtAdjWarning.ShowListAtStartup = true;

            // BCN Source Deletion QuaraNex
            TxtBCNSourceDeletion.BoxType = 4;
            TxtBCNSourceDeletion.MaxChar = 40;
            TxtBCNSourceDeletion.MaxElmt = 3;
            TxtBCNSourceDeletion.UpdateListBox(LstBCNSourceDeletion);
            TxtBCNSourceDeletion.ShowListAtStartup = true;

            // Set initial toggle states - barcode is always OFF at start
            ToggleBarcode.IsChecked = false;
            ToggleUniqueBCN.IsChecked = false;
            ToggleDuplicateBCN.IsChecked = false;
            ToggleMultipleMRP.IsChecked = false;
        }

        private void ToggleBarcode_Changed(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                // The view model decides which barcode fields show; the page changes no visibility
                // itself.
                vm.updateBarcodeVisibility();
            }
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Also inactive while the overlay is open. It goes back only when the window-level
            // handler did not already handle Escape, for example when the page has no host window.
            if (vm != null && vm.IsPopupOverlayOpen) return;

            if (e.Key == Key.Escape)
            {
                if (vm?.TopMenu?.BackCommand?.CanExecute(null) == true)
                {
                    vm.TopMenu.BackCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // The view model owns the popup state; closing it here is what makes
            // IsPopupOverlayOpen change.
            vm?.ClosePopup();
        }
    }
}
