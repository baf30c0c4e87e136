/*
 * Code-behind for a WPF page whose data lives in an AdvanceRCMJVViewModel set as its DataContext;
 * the page sets up its QuaraNex input boxes, their list popups and window-level keys. The
 * parameterized constructor stores report options and data collections on the view model, sets up
 * the voucher type, series, narration, date and ten account browse boxes, then initializes the
 * view model and narrows the browse filter of the five account boxes without Adv in their names.
 * While the page is loaded it hooks its window's PreviewKeyDown, so Escape closes an open option
 * popup or navigates back, and F2 runs the view model's create command. Each list or browse box
 * opens its Popup on focus and closes it after focus leaves, unless focus went into that popup's
 * list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.ViewModels;
using Presentation.Services;
using Controller.DTOs;
using Controller.Constants;
using Microsoft.VisualBasic;

namespace Presentation.Views
{
    public partial class frmAdvanceRCMJV : Page
    {
        /// <summary>
        /// View model created in the constructor and used as DataContext; every handler reads state
        /// from it, and the keyboard handler checks it for null before use.
        /// </summary>
        private AdvanceRCMJVViewModel vm;
        /// <summary>
        /// Window whose PreviewKeyDown is hooked in Page_Loaded; it is kept so Page_Unloaded can
        /// unhook the same instance, since Window.GetWindow may no longer find it once the page is
        /// detached.
        /// </summary>
        private System.Windows.Window _attachedWindow;

        /// <summary>
        /// Builds the view model and wires Loaded/Unloaded but sets no report options and does not
        /// call Initialize; the parameterized constructor chains here and does that work.
        /// </summary>
        public frmAdvanceRCMJV()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            // Popup content is rendered in its own window, so each popup card is registered with
            // ThemeManager separately from the page itself.
            ThemeManager.Attach(PopupVchTypeCard);
            ThemeManager.Attach(PopupVchSeriesCard);

            ThemeManager.Attach(PopupIGSTAdvAccCard);
            ThemeManager.Attach(PopupCGSTAdvAccCard);
            ThemeManager.Attach(PopupSGSTAdvAccCard);
            ThemeManager.Attach(PopupACessAdvAccCard);
            ThemeManager.Attach(PopupCessAdvAccCard);

            ThemeManager.Attach(PopupIGSTAccCard);
            ThemeManager.Attach(PopupCGSTAccCard);
            ThemeManager.Attach(PopupSGSTAccCard);
            ThemeManager.Attach(PopupACessAccCard);
            ThemeManager.Attach(PopupCessAccCard);

            vm = new AdvanceRCMJVViewModel();
            this.DataContext = vm;
            // Loaded and Unloaded can each fire more than once as the page is navigated away from
            // and back to, so the key hook is added and removed in these handlers rather than in
            // the constructor.
            this.Loaded += Page_Loaded;
            this.Unloaded += Page_Unloaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Navigated back from voucher → go back immediately
            if (vm != null && vm.HasNavigatedToVoucher)
            {
                // The flag is cleared before GoBack so the next time this page loads it stays
                // instead of bouncing back again.
                vm.HasNavigatedToVoucher = false;
                Presentation.Services.NavigationService.Instance.GoBack();
                return;
            }

            // The window is looked up on each load because the page may be hosted in a different
            // window, or in none, when Loaded fires.
            System.Windows.Window window = System.Windows.Window.GetWindow(this);
            if (window != null)
            {
                _attachedWindow = window;
                // PreviewKeyDown tunnels from the window down, so this page sees Escape and F2
                // before the focused input box can handle them.
                _attachedWindow.PreviewKeyDown += Window_PreviewKeyDown;
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_attachedWindow != null)
            {
                // Unhooking here keeps a page that has left the window from reacting to keys and
                // stops repeated loads from stacking duplicate handlers.
                _attachedWindow.PreviewKeyDown -= Window_PreviewKeyDown;
                _attachedWindow = null;
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // Closes whatever PopupService currently shows; it does not touch the page's own list
            // Popups.
            PopupService.Instance.Close();
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The handler is attached to the whole window, so keys are ignored while the page is
            // not loaded or not visible.
            if (!this.IsLoaded || !this.IsVisible) return;

            // Resolve which popup VM is active — nested first
            Frm2OptionViewModel popupVm = null;
            if (vm != null && vm.IsPopupOpen)
                popupVm = (vm.CurrentPopupPage as Page)?.DataContext as Frm2OptionViewModel;
            if (popupVm == null)
                popupVm = findActiveGlobalPopupVm();

            if (e.Key == Key.Escape)
            {
                // Escape order: close the active option popup if one is found; if a window popup
                // is visible but has no such view model, leave the key unhandled and stay; only
                // with no popup at all does the page navigate back.
                if (popupVm != null)
                {
                    popupVm.CloseCommand?.Execute(null);
                    e.Handled = true;
                }
                else if (isGlobalPopupVisible())
                {
                    return; // global popup still visible — don't go back
                }
                else
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.F2)
            {
                var focused = Keyboard.FocusedElement as FrameworkElement;
                // TextBox.Text bindings normally push to the source on LostFocus, and F2 does not
                // move focus, so the focused box's binding is pushed by hand; without it the last
                // typed value would not reach the view model before CreateCommand runs. Elements
                // with no such binding are skipped by the null checks.
                focused?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

                // F2 stays unhandled when CreateCommand is missing or CanExecute returns false, so
                // other handlers still see it.
                if (vm != null && vm.CreateCommand != null && vm.CreateCommand.CanExecute(null))
                {
                    vm.CreateCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Wheel events over a popup border scroll the outer page instead of being lost in the
        /// popup; already-handled events are left alone.
        /// </summary>
        private void PopupBorder_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Handled) return;
            
            // Scroll outer edit screen so the whole screen shifts
            if (OuterScroller == null)
            {
                return;
            }

            // Delta is positive when the wheel turns up, so subtracting it scrolls up: an offset
            // of 300 with a Delta of 120 becomes 180, and a Delta of -120 gives 420.
            OuterScroller.ScrollToVerticalOffset(OuterScroller.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// Order matters: the view model must hold RepOptions before setInputControls decides
        /// voucher type visibility, the PropertyChanged handler is attached before Initialize so
        /// any change raised there reaches it, and the browse filters are set last so they see the
        /// voucher type name left by Initialize.
        /// </summary>
        public frmAdvanceRCMJV(RepOptionsDTO repOptions, GeneralDTO dataCol, Collection itemGSTDetCol)
            : this()
        {
            vm.RepOptions = repOptions;
            vm.DataCol = dataCol;
            vm.ItemGSTDetCol = itemGSTDetCol;
            setInputControls();
            vm.PropertyChanged += Vm_PropertyChanged;
            vm.Initialize();
            updateAdvAccBrowseFilters();
        }

        private void setInputControls()
        {
            // Input controls initialization - replacing inp1, inp2, BrHelp1 (using QuaraNex with ListBox)

            // Setup Voucher Type input (Index = 2) using QuaraNex
            LstVchType.Visibility = System.Windows.Visibility.Visible;
            // WPF requires the Items collection to be empty before ItemsSource is assigned, so it
            // is cleared first.
            LstVchType.Items.Clear();
            TxtVchType.BoxType = Presentation.Controls.QuaraNex.boxTypes.Listinput;
            TxtVchType.MaxChar = 15;
            LstVchType.ItemsSource = vm.VoucherTypeList;
            TxtVchType.UpdateListBox(LstVchType);
            TxtVchType.ShowListAtStartup = true;

            // Setup Series input (Index = 3) using QuaraNex
            LstVchSeries.Visibility = System.Windows.Visibility.Visible;
            LstVchSeries.Items.Clear();
            TxtVchSeries.BoxType = Presentation.Controls.QuaraNex.boxTypes.Listinput;
            TxtVchSeries.MaxChar = 40;
            // The series box uses the same MaxElmt of 5 as the browse boxes, while the voucher
            // type box keeps the control's default.
            TxtVchSeries.MaxElmt = 5;
            LstVchSeries.ItemsSource = vm.JournalVoucherSeriesList;
            TxtVchSeries.UpdateListBox(LstVchSeries);
            TxtVchSeries.ShowListAtStartup = true;

            // Setup Narration (Index = 10) using QuaraNex
            TxtNarration.BoxType = Presentation.Controls.QuaraNex.boxTypes.Normalinput;
            TxtNarration.MaxChar = 94;

            // Date (Index = 15) using QuaraNex
            TxtVchDate.BoxType = Presentation.Controls.QuaraNex.boxTypes.Dateinput;
            TxtVchDate.MaxChar = 10;

            // IGST Account (Index = 22) - using QuaraNex
            TxtIGSTAcc.MaxChar = 40;
            TxtIGSTAcc.BoxType = Presentation.Controls.QuaraNex.boxTypes.Browse;
            TxtIGSTAcc.MasterType = MasterConstants.ACC_MAST; // Ledger
            TxtIGSTAcc.ShowAddnInfo = false;
            TxtIGSTAcc.ShowAddnInfoBt = false;
            TxtIGSTAcc.MaxElmt = 5;
            TxtIGSTAcc.ShowListAtStartup = true;
            // Every account box starts with RecType 102 here; updateAdvAccBrowseFilters may later
            // replace it on the five boxes without Adv in their names.
            TxtIGSTAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = 102 }, false);
            // Each browse box owns a list control that is made visible and handed to it through
            // UpdateListBox, the same pattern as the voucher type and series lists.
            LstIGSTAcc.Visibility = System.Windows.Visibility.Visible;
            TxtIGSTAcc.UpdateListBox(LstIGSTAcc);

            // IGST Adv Account (Index = 32) - using QuaraNex
            TxtIGSTAdvAcc.MaxChar = 40;
            TxtIGSTAdvAcc.BoxType = Presentation.Controls.QuaraNex.boxTypes.Browse;
            TxtIGSTAdvAcc.MasterType = MasterConstants.ACC_MAST; // Ledger
            TxtIGSTAdvAcc.ShowAddnInfo = false;
            TxtIGSTAdvAcc.ShowAddnInfoBt = false;
            TxtIGSTAdvAcc.MaxElmt = 5;
            TxtIGSTAdvAcc.ShowListAtStartup = true;
            // Adv account boxes keep RecType 102 in every case, because updateAdvAccBrowseFilters
            // never updates them.
            TxtIGSTAdvAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = 102 }, false);
            LstIGSTAdvAcc.Visibility = System.Windows.Visibility.Visible;
            TxtIGSTAdvAcc.UpdateListBox(LstIGSTAdvAcc);

            // CGST Account (Index = 24) - using QuaraNex
            TxtCGSTAcc.MaxChar = 40;
            TxtCGSTAcc.BoxType = Presentation.Controls.QuaraNex.boxTypes.Browse;
            TxtCGSTAcc.MasterType = MasterConstants.ACC_MAST; // Ledger
            TxtCGSTAcc.ShowAddnInfo = false;
            TxtCGSTAcc.ShowAddnInfoBt = false;
            TxtCGSTAcc.MaxElmt = 5;
            TxtCGSTAcc.ShowListAtStartup = true;
            TxtCGSTAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = 102 }, false);
            LstCGSTAcc.Visibility = System.Windows.Visibility.Visible;
            TxtCGSTAcc.UpdateListBox(LstCGSTAcc);

            // CGST Adv Account (Index = 28) - using QuaraNex
            TxtCGSTAdvAcc.MaxChar = 40;
            TxtCGSTAdvAcc.BoxType = Presentation.Controls.QuaraNex.boxTypes.Browse;
            TxtCGSTAdvAcc.MasterType = MasterConstants.ACC_MAST; // Ledger
            TxtCGSTAdvAcc.ShowAddnInfo = false;
            TxtCGSTAdvAcc.ShowAddnInfoBt = false;
            TxtCGSTAdvAcc.MaxElmt = 5;
            TxtCGSTAdvAcc.ShowListAtStartup = true;
            TxtCGSTAdvAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = 102 }, false);
            LstCGSTAdvAcc.Visibility = System.Windows.Visibility.Visible;
            TxtCGSTAdvAcc.UpdateListBox(LstCGSTAdvAcc);

            // SGST Account (Index = 26) - using QuaraNex
            TxtSGSTAcc.MaxChar = 40;
            TxtSGSTAcc.BoxType = Presentation.Controls.QuaraNex.boxTypes.Browse;
            TxtSGSTAcc.MasterType = MasterConstants.ACC_MAST; // Ledger
            TxtSGSTAcc.ShowAddnInfo = false;
            TxtSGSTAcc.ShowAddnInfoBt = false;
            TxtSGSTAcc.MaxElmt = 5;
            TxtSGSTAcc.ShowListAtStartup = true;
            TxtSGSTAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = 102 }, false);
            LstSGSTAcc.Visibility = System.Windows.Visibility.Visible;
            TxtSGSTAcc.UpdateListBox(LstSGSTAcc);

            // SGST Adv Account (Index = 30) - using QuaraNex
            TxtSGSTAdvAcc.MaxChar = 40;
            TxtSGSTAdvAcc.BoxType = Presentation.Controls.QuaraNex.boxTypes.Browse;
            TxtSGSTAdvAcc.MasterType = MasterConstants.ACC_MAST; // Ledger
            TxtSGSTAdvAcc.ShowAddnInfo = false;
            TxtSGSTAdvAcc.ShowAddnInfoBt = false;
            TxtSGSTAdvAcc.MaxElmt = 5;
            TxtSGSTAdvAcc.ShowListAtStartup = true;
            TxtSGSTAdvAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = 102 }, false);
            LstSGSTAdvAcc.Visibility = System.Windows.Visibility.Visible;
            TxtSGSTAdvAcc.UpdateListBox(LstSGSTAdvAcc);

            // Cess Account (Index = 51) - using QuaraNex
            TxtCessAcc.MaxChar = 40;
            TxtCessAcc.BoxType = Presentation.Controls.QuaraNex.boxTypes.Browse;
            TxtCessAcc.MasterType = MasterConstants.ACC_MAST; // Ledger
            TxtCessAcc.ShowAddnInfo = false;
            TxtCessAcc.ShowAddnInfoBt = false;
            TxtCessAcc.MaxElmt = 5;
            TxtCessAcc.ShowListAtStartup = true;
            TxtCessAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = 102 }, false);
            LstCessAcc.Visibility = System.Windows.Visibility.Visible;
            TxtCessAcc.UpdateListBox(LstCessAcc);

            // Cess Adv Account (Index = 47) - using QuaraNex
            TxtCessAdvAcc.MaxChar = 40;
            TxtCessAdvAcc.BoxType = Presentation.Controls.QuaraNex.boxTypes.Browse;
            TxtCessAdvAcc.MasterType = MasterConstants.ACC_MAST; // Ledger
            TxtCessAdvAcc.ShowAddnInfo = false;
            TxtCessAdvAcc.ShowAddnInfoBt = false;
            TxtCessAdvAcc.MaxElmt = 5;
            TxtCessAdvAcc.ShowListAtStartup = true;
            TxtCessAdvAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = 102 }, false);
            LstCessAdvAcc.Visibility = System.Windows.Visibility.Visible;
            TxtCessAdvAcc.UpdateListBox(LstCessAdvAcc);

            // Handle STSurcharge for Cess
            if (!CompSettings.STSurcharge)
            {
                vm.IsCessLabelEnabled = false;
                vm.IsCessTextBoxVisible = false;
            }

            // ACess Account (Index = 54) - using QuaraNex
            TxtACessAcc.MaxChar = 40;
            TxtACessAcc.BoxType = Presentation.Controls.QuaraNex.boxTypes.Browse;
            TxtACessAcc.MasterType = MasterConstants.ACC_MAST; // Ledger
            TxtACessAcc.ShowAddnInfo = false;
            TxtACessAcc.ShowAddnInfoBt = false;
            TxtACessAcc.MaxElmt = 5;
            TxtACessAcc.ShowListAtStartup = true;
            TxtACessAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = 102 }, false);
            LstACessAcc.Visibility = System.Windows.Visibility.Visible;
            TxtACessAcc.UpdateListBox(LstACessAcc);

            // ACess Adv Account (Index = 45) - using QuaraNex
            TxtACessAdvAcc.MaxChar = 40;
            TxtACessAdvAcc.BoxType = Presentation.Controls.QuaraNex.boxTypes.Browse;
            TxtACessAdvAcc.MasterType = MasterConstants.ACC_MAST; // Ledger
            TxtACessAdvAcc.ShowAddnInfo = false;
            TxtACessAdvAcc.ShowAddnInfoBt = false;
            TxtACessAdvAcc.MaxElmt = 5;
            TxtACessAdvAcc.ShowListAtStartup = true;
            TxtACessAdvAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = 102 }, false);
            LstACessAdvAcc.Visibility = System.Windows.Visibility.Visible;
            TxtACessAdvAcc.UpdateListBox(LstACessAdvAcc);

            // Voucher type dropdown visibility
            if (vm.RepOptions != null)
            {
                // The voucher type picker is shown only when RepID is 3701 or 3748 and tmpRecType
                // is 1; for example RepID 3748 with tmpRecType 2, any other RepID, or null
                // RepOptions all hide it.
                if (vm.RepOptions.RepID == 3701 || vm.RepOptions.RepID == 3748)
                {
                    if (vm.RepOptions.tmpRecType == 1)
                    {
                        vm.IsVchTypeVisible = true;
                    }
                    else
                    {
                        vm.IsVchTypeVisible = false;
                    }
                }
                else
                {
                    vm.IsVchTypeVisible = false;
                }
            }
            else
            {
                vm.IsVchTypeVisible = false;
            }
        }

        /// <summary>
        /// Runs for every view model property change but acts only on the two names tested below.
        /// </summary>
        private void Vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AdvanceRCMJVViewModel.VoucherTypeName))
            {
                // A new voucher type name may change the RecType filter of the account boxes, so
                // filters are rebuilt each time it changes.
                updateAdvAccBrowseFilters();
            }
            if (e.PropertyName == nameof(AdvanceRCMJVViewModel.JournalVoucherSeriesList))
            {
                // A new series list instance must be rebound: ItemsSource is cleared first because
                // Items.Clear throws while ItemsSource is set, and the filter cache is reset so
                // TxtVchSeries does not keep filtering the old list.
                LstVchSeries.ItemsSource = null;
                LstVchSeries.Items.Clear();
                LstVchSeries.ItemsSource = vm.JournalVoucherSeriesList;
                TxtVchSeries.ResetFilterCache();
            }
        }

        /// <summary>
        /// Rebuilds the browse filter of TxtIGSTAcc, TxtCGSTAcc, TxtSGSTAcc, TxtCessAcc and
        /// TxtACessAcc; it returns early when the view model or its RepOptions is null, and for
        /// other RepIDs the boxes keep the RecType 102 set in setInputControls.
        /// </summary>
        private void updateAdvAccBrowseFilters()
        {
            if (vm?.RepOptions == null) return;

            // Only when the voucher type is selectable: the filter follows the chosen voucher type
            switch (vm.RepOptions.RepID)
            {
                case 3701:
                case 3748:
                    // This is the same condition that makes the voucher type picker visible in
                    // setInputControls.
                    if (vm.RepOptions.tmpRecType != 1) return;

                    // The comparison is exact and case-sensitive: "Payment" gives 101, while any
                    // other value, including null or empty, gives 107.
                    int advFilter = vm.VoucherTypeName == "Payment" ? 101 : 107;

                    TxtIGSTAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = advFilter }, false);
                    TxtCGSTAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = advFilter }, false);
                    TxtSGSTAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = advFilter }, false);
                    TxtCessAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = advFilter }, false);
                    TxtACessAcc.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, RecType = advFilter }, false);
                    break;
            }
        }

        /// <summary>
        /// Finds the view model of the window-level popup: the window's name scope must hold a
        /// visible PopupOverlay and a PopupFrame whose content is a Page with a Frm2OptionViewModel
        /// DataContext; any missing piece gives null.
        /// </summary>
        private Frm2OptionViewModel findActiveGlobalPopupVm()
        {
            var win = System.Windows.Window.GetWindow(this);
            if (win == null) return null;
            var overlay = win.FindName("PopupOverlay") as FrameworkElement;
            // Both Collapsed and Hidden count as not shown.
            if (overlay == null || overlay.Visibility != System.Windows.Visibility.Visible) return null;
            var frame = win.FindName("PopupFrame") as Frame;
            return (frame?.Content as Page)?.DataContext as Frm2OptionViewModel;
        }

        /// <summary>
        /// Checks only the overlay, regardless of what the frame holds, so Escape can tell an open
        /// popup of another kind from no popup at all.
        /// </summary>
        private bool isGlobalPopupVisible()
        {
            var win = System.Windows.Window.GetWindow(this);
            var overlay = win?.FindName("PopupOverlay") as FrameworkElement;
            return overlay != null && overlay.Visibility == System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Each list or browse box opens its Popup whenever it gets keyboard focus, including focus
        /// arriving from Tab.
        /// </summary>
        private void TxtVchType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupVchType.IsOpen = true;
        }

        private void TxtVchType_LostFocus(object sender, RoutedEventArgs e)
        {
            // Closing is deferred at Background priority so the focus change finishes first; if
            // focus went into LstVchType, for example by clicking an item, the popup stays open,
            // and checking without the deferral would see focus in neither place.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVchType.IsKeyboardFocusWithin)
                {
                    PopupVchType.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtVchSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same open-on-focus rule for the series box.
            PopupVchSeries.IsOpen = true;
        }

        private void TxtVchSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The series popup stays open while LstVchSeries holds keyboard focus, so an item
                // can be picked with the mouse.
                if (!LstVchSeries.IsKeyboardFocusWithin)
                {
                    PopupVchSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtIGSTAdvAcc_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the IGST Adv account list on focus.
            PopupIGSTAdvAcc.IsOpen = true;
        }

        private void TxtIGSTAdvAcc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as the voucher type box, against LstIGSTAdvAcc.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstIGSTAdvAcc.IsKeyboardFocusWithin)
                {
                    PopupIGSTAdvAcc.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtCGSTAdvAcc_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the CGST Adv account list on focus.
            PopupCGSTAdvAcc.IsOpen = true;
        }

        private void TxtCGSTAdvAcc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Closes only when focus ended outside LstCGSTAdvAcc, checked after the focus change
            // completes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstCGSTAdvAcc.IsKeyboardFocusWithin)
                {
                    PopupCGSTAdvAcc.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtSGSTAdvAcc_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the SGST Adv account list on focus.
            PopupSGSTAdvAcc.IsOpen = true;
        }

        private void TxtSGSTAdvAcc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred close, kept open while LstSGSTAdvAcc has focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSGSTAdvAcc.IsKeyboardFocusWithin)
                {
                    PopupSGSTAdvAcc.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtCessAdvAcc_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the Cess Adv account list on focus.
            PopupCessAdvAcc.IsOpen = true;
        }

        private void TxtCessAdvAcc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred close, kept open while LstCessAdvAcc has focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstCessAdvAcc.IsKeyboardFocusWithin)
                {
                    PopupCessAdvAcc.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtIGSTAcc_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the IGST account list, whose RecType may have been changed by
            // updateAdvAccBrowseFilters.
            PopupIGSTAcc.IsOpen = true;
        }

        private void TxtIGSTAcc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred close, kept open while LstIGSTAcc has focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstIGSTAcc.IsKeyboardFocusWithin)
                {
                    PopupIGSTAcc.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtCGSTAcc_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the CGST account list on focus.
            PopupCGSTAcc.IsOpen = true;
        }

        private void TxtCGSTAcc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred close, kept open while LstCGSTAcc has focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstCGSTAcc.IsKeyboardFocusWithin)
                {
                    PopupCGSTAcc.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtSGSTAcc_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the SGST account list on focus.
            PopupSGSTAcc.IsOpen = true;
        }

        private void TxtSGSTAcc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred close, kept open while LstSGSTAcc has focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSGSTAcc.IsKeyboardFocusWithin)
                {
                    PopupSGSTAcc.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtCessAcc_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the Cess account list on focus; while the view model hides the Cess box it is
            // unlikely to get focus.
            PopupCessAcc.IsOpen = true;
        }

        private void TxtCessAcc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred close, kept open while LstCessAcc has focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstCessAcc.IsKeyboardFocusWithin)
                {
                    PopupCessAcc.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtACessAdvAcc_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the ACess Adv account list on focus.
            PopupACessAdvAcc.IsOpen = true;
        }

        private void TxtACessAdvAcc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred close, kept open while LstACessAdvAcc has focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstACessAdvAcc.IsKeyboardFocusWithin)
                {
                    PopupACessAdvAcc.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtACessAcc_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens the ACess account list on focus.
            PopupACessAcc.IsOpen = true;
        }

        private void TxtACessAcc_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred close, kept open while LstACessAcc has focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstACessAcc.IsKeyboardFocusWithin)
                {
                    PopupACessAcc.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
