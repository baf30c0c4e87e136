using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmCompConfigGeneral : Page
    {
        private frmCompConfigGeneralViewModel _viewModel;
        private CBrHelp1 brHelp1;

        public frmCompConfigGeneral()
        {
            InitializeComponent();

            // Attach ThemeManager to page, popup cards, and listboxes
            Presentation.Services.ThemeManager.Attach(this);
            Presentation.Services.ThemeManager.Attach(this.PopupCountryCard);
            Presentation.Services.ThemeManager.Attach(this.LstCountry);
            Presentation.Services.ThemeManager.Attach(this.PopupStateCard);
            Presentation.Services.ThemeManager.Attach(this.LstState);
            Presentation.Services.ThemeManager.Attach(this.PopupNumberFormatCard);
            Presentation.Services.ThemeManager.Attach(this.LstNumberFormat);

            // Create ViewModel and bind DataContext (DIRECT, no DI)
            _viewModel = new frmCompConfigGeneralViewModel();
            // The view model must exist before initializeControls runs, because that method binds
            // LstState to its StateList. The progress handlers below are attached only after
            // construction, so any progress event raised inside the view model's constructor is
            // not seen.
            this.DataContext = _viewModel;

            // Subscribe to ViewModel Progress Bar events
            _viewModel.StartProgressRequested += (duration) => BusyPG.Start(duration, false);
            _viewModel.CompleteProgressRequested += () => BusyPG.Complete();

            // Initialize controls
            initializeControls();

            // Wire events
            wireEvents();
        }

        /// <summary>
        /// Initialize QuaraNex controls with BoxType, MaxChar, ItemsSource, and wire form navigation
        /// </summary>
        private void initializeControls()
        {
            // === TEXT BOXES (No MainForms - just BoxType, MaxChar, ItemsSource) ===
            TxtCountry.BoxType = 0;   // TextBox
            TxtCountry.MaxChar = 40;
            TxtCountry.IsEnabled = false;  // Disabled per VB6
            LstState.Visibility = Visibility.Visible;  // Preload hidden fix
            // Items must be empty before ItemsSource is assigned; WPF throws
            // InvalidOperationException when a ListBox that already holds directly added items is
            // given an ItemsSource.
            LstState.Items.Clear();
            // Simple initialization: bind ItemsSource ONCE to StateList
            LstState.ItemsSource = _viewModel.StateList;
            
            
            TxtState.BoxType = 4;     // ComboMandatory
            TxtState.MaxChar = 40;
            TxtState.MaxElmt = 3;     // Generic 3-item dropdown
            TxtState.UpdateListBox(LstState);  // Connect TextBox to ListBox (same as elsewhere!)
            TxtState.ShowListAtStartup = true;  // Show dropdown when focused (VB6: MyBase.MainForm)

            TxtNumberFormat.BoxType = 4;  // ComboMandatory (dropdown)
            TxtNumberFormat.MaxChar = 20;
            TxtNumberFormat.UpdateListBox(LstNumberFormat);
            TxtNumberFormat.ShowListAtStartup = true;  // Show dropdown when focused (VB6: MyBase.MainForm)

            TxtCurrSymbol.BoxType = 0;  // TextBox
            TxtCurrSymbol.MaxChar = 15;

            TxtCurrString.BoxType = 0;
            TxtCurrString.MaxChar = 15;

            TxtCurrSubString.BoxType = 0;
            TxtCurrSubString.MaxChar = 15;

            TxtCurrDecimalPlaces.BoxType = 1;  // Numeric
            // One character with the numeric box type keeps decimal places to a single digit, 0 to
            // 9.
            TxtCurrDecimalPlaces.MaxChar = 1;
        }

        /// <summary>
        /// Wire event handlers for popup interactions and form navigation
        /// </summary>
        private void wireEvents()
        {
        }

        // ========== FORM ACTIVATION & KEYBOARD ==========

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is queued at Input priority so it is requested after the Loaded pass has
            // finished rather than during it.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
            {
                TxtCountry.Focus();
                System.Windows.Input.Keyboard.Focus(TxtCountry);
            }));
        }

        private void Page_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                var vm = this.DataContext as Presentation.ViewModels.frmCompConfigGeneralViewModel;
                // While the popup overlay is open, Escape is left unhandled here so it does not
                // navigate away from under the overlay.
                if (vm != null && vm.IsPopupOverlayOpen) return; // let Section 1 handle

                // NavigationService is null when the page is not hosted by a navigation container,
                // and CanGoBack is false on the first page; in both cases Escape stays unhandled.
                if (this.NavigationService != null && this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                    e.Handled = true;
                }
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as Presentation.ViewModels.frmCompConfigGeneralViewModel;
            if (vm != null)
            {
                // Both the open flag and the hosted page are reset; with any other DataContext the
                // click changes nothing.
                vm.IsPopupOverlayOpen = false;
                vm.CurrentPopupPage = null;
            }
        }
    }
}
