using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    /// <summary>
    /// frmCreateInterestVch popup page — code-behind.
    /// Drives all behavior off <see cref="FrmCreateInterestVchViewModel"/>.
    /// </summary>
    public partial class FrmCreateInterestVch : Page
    {
        private FrmCreateInterestVchViewModel vm;
        private Window _hostWindow;

        public FrmCreateInterestVch()
        {
            InitializeComponent();
            vm = new FrmCreateInterestVchViewModel();
            DataContext = vm;
            ThemeManager.Attach(this);
            // This page-level hook covers the case where Loaded finds no host window. When the
            // window hook exists it runs first and marks F2/Esc handled, so this one does not
            // repeat the action.
            PreviewKeyDown += frmCreateInterestVch_PreviewKeyDown;
            Loaded += frmCreateInterestVch_Loaded;
            initializeControls();
        }

        public FrmCreateInterestVch(int repId, int interestType, double taxRate1 = 0)
        {
            InitializeComponent();
            vm = new FrmCreateInterestVchViewModel(repId, interestType, taxRate1);
            DataContext = vm;
            ThemeManager.Attach(this);
            PreviewKeyDown += frmCreateInterestVch_PreviewKeyDown;
            Loaded += frmCreateInterestVch_Loaded;
            initializeControls();
        }

        /// <summary>
        /// Static entry point used when posting from a report.
        /// Opens the page in popup mode with the caller's RepOptions and
        /// data list. When the view model asks to close, the popup is closed.
        /// </summary>
        public static void ShowForPosting(Controller.DTOs.RepOptionsDTO repOptions,
                                          int repId, int interestType, double taxRate1,
                                          System.Collections.Generic.List<Controller.DTOs.GeneralDTO> dataCol)
        {
            // A host view model that can show this popup exposes an
            // OpenPopup/ClosePopup pair. Detect them by reflection so this
            // file doesn't have to know each host type.
            var view = new FrmCreateInterestVch(repId, interestType, taxRate1);
            // Both are set before the page is shown, so the view model already holds the report
            // context when it appears.
            view.vm.IsPopupMode = true;
            view.vm.SetPostingContext(repOptions, dataCol);

            view.Title = view.vm.Title;
            var currentView = Presentation.Services.NavigationService.Instance.CurrentContent as FrameworkElement;
            var hostVm = currentView?.DataContext;
            // The host must offer an OpenPopup callable with a Page and a parameterless
            // ClosePopup. If either is missing, neither is used and PopupService takes over.
            var openPopup = hostVm?.GetType().GetMethod("OpenPopup", new System.Type[] { typeof(Page) });
            var closePopup = hostVm?.GetType().GetMethod("ClosePopup", System.Type.EmptyTypes);
            if (openPopup != null && closePopup != null)
            {
                // Closing goes back to the same host object that opened the page.
                view.vm.RequestClose += (s, e) => closePopup.Invoke(hostVm, null);
                openPopup.Invoke(hostVm, new object[] { view });
            }
            else
            {
                // Fallback: route through the global PopupService so the
                // dialog still renders when the host doesn't carry an
                // Open/ClosePopup pair.
                view.vm.RequestClose += (s, e) => PopupService.Instance.Close();
                PopupService.Instance.Show(view);
            }
        }

        // Handler attached to each account field's RequestMasterAction.
        // Opens the add form for the missing account and, on save,
        // populates the field with the newly added name.
        private void onAccountFieldAddMaster(object sender, MasterActionEventArgs e)
        {
            // Only Add requests are taken over. Anything else is left unhandled.
            if (e == null || e.ActionType != "Add") return;
            e.Handled = true;

            var field = sender as QuaraNex;
            // There is one shared callback slot, so assigning it replaces any earlier pending
            // callback. Capturing field sends the new name back to the box that asked. A null or
            // empty name leaves that box as is.
            MasterFormHelper.PendingMasterCallback = (newName) =>
            {
                if (!string.IsNullOrEmpty(newName) && field != null)
                    field.Text = newName;
            };
            Presentation.Services.NavigationService.Instance.NavigateTo(new FrmAccountOther("Account", 1, ""));
        }

        private void initializeControls()
        {
            // Voucher Series drop-down.
            LstVchSeries.Visibility = Visibility.Visible;
            LstVchSeries.Items.Clear();
            // Any failure loading the series is swallowed. The list stays empty and the remaining
            // fields are still set up.
            try
            {
                var serviceObj = new Controller.Services.InvoiceService();
                var series = serviceObj.GetSeriesList(16);
                if (series != null)
                    foreach (var s in series) LstVchSeries.Items.Add(s);
            }
            catch { }
            TxtVchSeries.BoxType       = 4;
            TxtVchSeries.MaxChar       = 10;
            TxtVchSeries.MaxElmt       = 5;
            TxtVchSeries.UpdateListBox(LstVchSeries);
            TxtVchSeries.ShowListAtStartup = true;

            // Voucher Date — refresh the narration when the user leaves the field.
            TxtVchDate.BoxType  = 2;
            TxtVchDate.MaxChar  = 10;
            TxtVchDate.MyLostFocus += (s, e) => vm?.RefreshNarrationFromDate();

            // Each account field gets its own CBrHelp1 instance, even though the settings are
            // identical.
            CBrHelp1 cbrPayable = new CBrHelp1
            {
                MaxElmt = 5,
                RecType = 102,
            };
            LstPayableParty.Visibility = Visibility.Visible;
            TxtIntPayableAcc.MasterType    = MasterConstants.ACC_MAST;
            TxtIntPayableAcc.BoxType       = 5;
            TxtIntPayableAcc.MaxChar       = 40;
            TxtIntPayableAcc.MaxElmt       = 5;
            TxtIntPayableAcc.ShowAddnInfo  = false;
            TxtIntPayableAcc.UpdateBrowse(cbrPayable, false);
            TxtIntPayableAcc.UpdateListBox(LstPayableParty);
            TxtIntPayableAcc.ShowListAtStartup = true;

            CBrHelp1 cbrRec = new CBrHelp1
            {
                MaxElmt = 5,
                RecType = 102,
            };
            LstParty.Visibility = Visibility.Visible;
            TxtIntRecAcc.MasterType    = MasterConstants.ACC_MAST;
            TxtIntRecAcc.BoxType       = 5;
            TxtIntRecAcc.MaxChar       = 40;
            TxtIntRecAcc.MaxElmt       = 5;
            TxtIntRecAcc.ShowAddnInfo  = false;
            TxtIntRecAcc.UpdateBrowse(cbrRec, false);
            TxtIntRecAcc.UpdateListBox(LstParty);
            TxtIntRecAcc.ShowListAtStartup = true;

            // Wire the Add affordance on both account fields to the account
            // add form. MasterFormHelper.PendingMasterCallback handles the
            // post-save populate.
            TxtIntPayableAcc.RequestMasterAction += onAccountFieldAddMaster;
            TxtIntRecAcc.RequestMasterAction     += onAccountFieldAddMaster;

            TxtTDSApplicable.BoxType = 6;
            // The Y/N box carries TdsApplicable ("Y" is on): shown from the view model, which the
            // saved posting configuration may change, and read back as typed.
            TxtTDSApplicable.Text = vm.TdsApplicable ? "Y" : "N";
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(vm.TdsApplicable)) TxtTDSApplicable.Text = vm.TdsApplicable ? "Y" : "N"; };
            TxtTDSApplicable.MyTextChanged += (s, e) => vm.TdsApplicable = TxtTDSApplicable.Text == "Y";

            CBrHelp1 cbrTds = new CBrHelp1
            {
                MaxElmt = 5,
                RecType = 102,
            };
            LstTDSAccount.Visibility = Visibility.Visible;
            TxtTDSAccount.MasterType = MasterConstants.ACC_MAST;
            TxtTDSAccount.BoxType    = 5;
            TxtTDSAccount.MaxChar    = 40;
            TxtTDSAccount.MaxElmt    = 5;
            TxtTDSAccount.UpdateBrowse(cbrTds, false);
            TxtTDSAccount.UpdateListBox(LstTDSAccount);
            TxtTDSAccount.ShowListAtStartup = true;

            LstTDSToBeCalFor.Visibility = Visibility.Visible;
            LstTDSToBeCalFor.Items.Clear();
            LstTDSToBeCalFor.Items.Add("All Account");
            LstTDSToBeCalFor.Items.Add("Acc. Crossing Threshold Limit");
            TxtTDSToBeCalFor.BoxType = 4;
            TxtTDSToBeCalFor.MaxChar = 40;
            TxtTDSToBeCalFor.UpdateListBox(LstTDSToBeCalFor);

            TxtPayableNar.BoxType   = 0;
            TxtPayableNar.MaxChar   = 94;
            TxtReceivableNar.BoxType = 0;
            TxtReceivableNar.MaxChar = 94;
        }

        private void frmCreateInterestVch_Loaded(object sender, RoutedEventArgs e)
        {
            // Hook the host window for global key handling — F2 concludes
            // and Esc quits.
            if (_hostWindow == null)
            {
                // The _hostWindow check stops a repeated Loaded from hooking the window twice.
                // GetWindow can return null, in which case only the page-level hook applies.
                // Unloaded unhooks and clears the field so a later load hooks the window again.
                _hostWindow = Window.GetWindow(this);
                if (_hostWindow != null)
                {
                    _hostWindow.PreviewKeyDown += frmCreateInterestVch_PreviewKeyDown;
                    Unloaded += (s2, e2) =>
                    {
                        if (_hostWindow != null)
                        {
                            _hostWindow.PreviewKeyDown -= frmCreateInterestVch_PreviewKeyDown;
                            _hostWindow = null;
                        }
                    };
                }
            }

            // Push initial focus to the Voucher Series field once the page
            // finishes layout. Uses Loaded priority so the visual tree is
            // fully realised before we move keyboard focus.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // Focus sets logical focus and Keyboard.Focus makes sure keyboard input lands on
                // the field.
                TxtVchSeries.Focus();
                Keyboard.Focus(TxtVchSeries);
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void frmCreateInterestVch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While the confirm dialog is open, leave the keyboard to it.
            if (vm != null && vm.IsConfirmOpen)
                return;

            // While posting is running, ignore Esc / F2 so the user can't
            // interrupt it mid-way.
            if (vm != null && vm.IsPosting)
            {
                // Only F2 and Esc are swallowed. Other keys still go through while posting.
                if (e.Key == Key.Escape || e.Key == Key.F2) e.Handled = true;
                return;
            }

            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm?.OkCommand != null && vm.OkCommand.CanExecute(null))
                    vm.OkCommand.Execute(null);
                // Marked handled even when OK cannot run, so F2 never falls through to the fields.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // If any list popup is open, Esc closes it; otherwise Esc
                // runs the Quit path.
                if (PopupVchSeries.IsOpen || PopupPayableParty.IsOpen
                    || PopupParty.IsOpen || PopupTDSAccount.IsOpen
                    || PopupTDSToBeCalFor.IsOpen)
                {
                    // All lists close together and Esc is consumed, so quitting takes a second
                    // Esc.
                    PopupVchSeries.IsOpen       = false;
                    PopupPayableParty.IsOpen    = false;
                    PopupParty.IsOpen           = false;
                    PopupTDSAccount.IsOpen      = false;
                    PopupTDSToBeCalFor.IsOpen   = false;
                    e.Handled = true;
                    return;
                }
                if (vm?.QuitCommand != null && vm.QuitCommand.CanExecute(null))
                    vm.QuitCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
