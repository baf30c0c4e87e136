/*
 * Shows the clear-account-balances form as a WPF page and connects its entry controls to a
 * FrmClearAccBalViewModel that holds all state and commands. ShowForPosting is the popup entry
 * point. It builds the page, gives the view model the posting options and data, and picks a host.
 * If the current navigation content's data context exposes OpenPopup(Page) and ClosePopup(), the
 * page is shown through those methods found by reflection; otherwise PopupService shows it. When
 * the view model raises CloseRequested, the page runs the matching close action in popup mode, or
 * navigates back otherwise. F2 and Escape are caught both on the page and on its host window while
 * the page is loaded.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmClearAccBal : Page
    {
        /// <summary>
        /// Created in each constructor before WireUp runs and used as the DataContext; the key
        /// handlers reach OK, Quit and the confirm state only through it.
        /// </summary>
        private FrmClearAccBalViewModel _vm;
        /// <summary>
        /// Assigned only by ShowForPosting, so a page built directly through a constructor has none
        /// and closes by navigating back.
        /// </summary>
        private Action _onClosePopup;
        /// <summary>
        /// Window that received the extra PreviewKeyDown handler in Loaded. It is kept so Unloaded
        /// can remove that handler; null means no handler is currently attached.
        /// </summary>
        private Window _hostWindow;

        public FrmClearAccBal()
        {
            this.InitializeComponent();
            _vm = new FrmClearAccBalViewModel();
            this.DataContext = _vm;
            WireUp();
        }

       
        /// <summary>
        /// All three arguments go straight to the view model; showInfoNote defaults to true, the
        /// same fallback ShowForPosting uses.
        /// </summary>
        public FrmClearAccBal(int repId, int amtType, bool showInfoNote = true)
        {
            this.InitializeComponent();
            _vm = new FrmClearAccBalViewModel(repId, amtType, showInfoNote);
            this.DataContext = _vm;
            WireUp();
        }

        /// <summary>
        /// A null repOptions still opens the form, with RepID 0, amtType 0 and showInfoNote true.
        /// </summary>
        public static void ShowForPosting(Controller.DTOs.RepOptionsDTO repOptions, System.Collections.Generic.List<Controller.DTOs.GeneralDTO> dataCol, System.Action onPostedSuccess = null)
        {
            int amtType = repOptions?.tmpAmtType ?? 0;
            bool showInfoNote = repOptions?.Bool5 ?? true;
            var dialog = new FrmClearAccBal(repOptions?.RepID ?? 0, amtType, showInfoNote);
            // Popup mode must be on before the page can raise CloseRequested, or that handler
            // would call GoBack instead of closing the popup.
            dialog._vm.IsPopupMode = true;
            dialog._vm.SetPostingContext(repOptions, dataCol);
            dialog._vm.OnPostedSuccess = onPostedSuccess;
            dialog.Title = "Clear Account Balances";

            var currentContent = Presentation.Services.NavigationService.Instance.CurrentContent as System.Windows.FrameworkElement;
            var hostVm = currentContent?.DataContext;
            // GetMethod needs an exact signature: OpenPopup must take exactly one Page and
            // ClosePopup must take no arguments. If either is missing, the PopupService path is
            // used.
            var openMi = hostVm?.GetType().GetMethod("OpenPopup", new Type[] { typeof(Page) });
            var closeMi = hostVm?.GetType().GetMethod("ClosePopup", Type.EmptyTypes);
            if (openMi != null && closeMi != null)
            {
                // The close action is stored before OpenPopup is invoked, so it is already in
                // place whenever the view model asks to close.
                dialog._onClosePopup = () => closeMi.Invoke(hostVm, null);
                openMi.Invoke(hostVm, new object[] { dialog });
                return;
            }
            dialog._onClosePopup = () => PopupService.Instance.Close();
            PopupService.Instance.Show(dialog);
        }

        /// <summary>
        /// Called by both constructors after DataContext is set, so the handlers and controls it
        /// sets up always see a view model.
        /// </summary>
        private void WireUp()
        {
            ThemeManager.Attach(this);

            // Popup mode with no close action, which happens if IsPopupMode is set outside
            // ShowForPosting, falls through to GoBack.
            _vm.CloseRequested += (s, e) =>
            {
                if (_vm.IsPopupMode && _onClosePopup != null) _onClosePopup();
                else Presentation.Services.NavigationService.Instance.GoBack();
            };
            this.PreviewKeyDown += frmClearAccBal_PreviewKeyDown;
            this.Loaded += frmClearAccBal_Loaded;
            this.initializeControls();
        }

        private void initializeControls()
        {
            //=================     initialize ControlsControl Journal Voucher Series ---------------
            LstJournalVoucherSeries.Visibility = Visibility.Visible;
            LstJournalVoucherSeries.Items.Clear();
            // The series list is filled before UpdateListBox links it to the text box below.
            foreach (var item in OtherServices.getVchSeriesNames(16))
            {
                LstJournalVoucherSeries.Items.Add(item);
            }
            TxtJournalVoucherSeries.BoxType = 4;
            TxtJournalVoucherSeries.MaxChar = 10;
            TxtJournalVoucherSeries.MaxElmt = 5;
            TxtJournalVoucherSeries.UpdateListBox(LstJournalVoucherSeries);
            TxtJournalVoucherSeries.ShowListAtStartup = true;

            //=================     initialize ControlsControl Voucher Date ---------------
            TxtVoucherDate.MaxChar = 10;
            // Each time the date box loses focus, the view model rebuilds the narration from the
            // date it now holds.
            TxtVoucherDate.MyLostFocus += (s, e) => _vm?.RefreshNarrationFromDate();

            //=================     initialize ControlsControl Adjustment Account ---------------
            CBrHelp1 cBrHelp1 = new CBrHelp1 { MaxElmt = 5, RecType = 102 };
            LstAdjustmentAccount.Visibility = Visibility.Visible;
            TxtAdjustmentAccount.BoxType = 5;
            TxtAdjustmentAccount.MasterType = MasterConstants.ACC_MAST;
            TxtAdjustmentAccount.MaxChar = 40;
            TxtAdjustmentAccount.MaxElmt = 5;
            TxtAdjustmentAccount.UpdateBrowse(cBrHelp1);
            TxtAdjustmentAccount.UpdateListBox(LstAdjustmentAccount);
            TxtAdjustmentAccount.ShowListAtStartup = true;

            //=================     initialize Amount To be Considered ---------------
            TxtAmountToBeConsidered.MaxDecimal = CompSettings.CurDecimal;

            //=================     initialize Narration ---------------
            TxtNarration.MaxChar = 94;
        }

        //----( Controllescontrol Events )----------------------------------

        private void frmClearAccBal_Loaded(object sender, RoutedEventArgs e)
        {
            // Listen for keys on the host window as well.
            if (_hostWindow == null)
            {
                // GetWindow returns null while the page is not in a window's tree; in that case
                // the application's main window takes the handler.
                _hostWindow = Window.GetWindow(this) ?? Application.Current?.MainWindow;
                if (_hostWindow != null)
                {
                    // The last argument true makes the handler run even for keys another element
                    // has already marked handled. Tunnelling reaches the window before the page,
                    // so this copy usually runs first.
                    _hostWindow.AddHandler(UIElement.PreviewKeyDownEvent,
                        new KeyEventHandler(frmClearAccBal_PreviewKeyDown), true);
                    this.Unloaded += (s2, e2) =>
                    {
                        if (_hostWindow != null)
                        {
                            // A new delegate built from the same method and target compares equal,
                            // so this removes the handler added in Loaded. Resetting to null lets
                            // a later Loaded attach it again.
                            _hostWindow.RemoveHandler(UIElement.PreviewKeyDownEvent,
                                new KeyEventHandler(frmClearAccBal_PreviewKeyDown));
                            _hostWindow = null;
                        }
                    };
                }
            }

            // Initial focus on Journal Voucher Series.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtJournalVoucherSeries.Focus();
                System.Windows.Input.Keyboard.Focus(TxtJournalVoucherSeries);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Shared by the page and the host window, so F2 and Escape are handled even when focus is
        /// outside the page.
        /// </summary>
        private void frmClearAccBal_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the confirm dialog is on screen, leave the key to it.
            if (_vm != null && _vm.IsConfirmOpen) return;

            // F2 -> OK
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (_vm?.OkCommand != null && _vm.OkCommand.CanExecute(null))
                    _vm.OkCommand.Execute(null);
                e.Handled = true;
                return;
            }
            // Esc -> Cancel, but if one of the browse popups is open let it
            // close first.
            if (e.Key == Key.Escape)
            {
                // The first Escape only closes any open browse list; a second Escape reaches Quit.
                if (PopupJournalVoucherSeries.IsOpen || PopupAdjustmentAccount.IsOpen)
                {
                    PopupJournalVoucherSeries.IsOpen = false;
                    PopupAdjustmentAccount.IsOpen = false;
                    e.Handled = true;
                    return;
                }
                if (_vm?.QuitCommand != null && _vm.QuitCommand.CanExecute(null))
                    _vm.QuitCommand.Execute(null);
                e.Handled = true;
            }
        }

        // ── Label MouseLeftButtonUp → Focus() the paired QuaraNex ──
        private void LblVchSeries_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { TxtJournalVoucherSeries.Focus(); }
        private void LblVchDate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { TxtVoucherDate.Focus(); }
        private void LblAdjustmentAC_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { TxtAdjustmentAccount.Focus(); }
        private void LblAmtConsider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { TxtAmountToBeConsidered.Focus(); }
        /// <summary>
        /// The two toggle labels move focus to their toggles in the same way the other labels do
        /// for their text boxes.
        /// </summary>
        private void LblClearRef_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { TglClearRef.Focus(); }
        private void LblSeparateVch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { TglSeparateVch.Focus(); }
        private void LblNarration_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) { TxtNarration.Focus(); }

    }
}
