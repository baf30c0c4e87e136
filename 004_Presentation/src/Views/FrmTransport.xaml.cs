/*
 * Code-behind for a WPF page that edits a voucher's transport, e-way bill and e-invoice details.
 * The page builds an FrmTransportViewModel from the voucher type and amounts, makes it the
 * DataContext, and then configures only the input boxes for the sections that view model shows.
 * Keyboard handling runs through PreviewKeyDown: F2 saves, Esc closes, F4 opens a value picker for
 * the focused field, and Alt+D checks distance. Pickers, short masters and the transporter ID form
 * open as nested popups through the view model. The fields _shortMasterVm, _currentSelectOFVm and
 * _onSelectOFResult record which nested popup is open and must be cleared when it closes. Each
 * dropdown list opens when its text box gets focus and closes after a deferred focus check.
 */
using Controller.DTOs;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmTransport : System.Windows.Controls.Page
    {
        /// <summary>
        /// Set only while the short master opened with F3 is showing. Esc sends its close request
        /// here, and CloseNestedPopup reads the newly added name from it before clearing it.
        /// </summary>
        private FrmShortMasterViewModel _shortMasterVm;
        /// <summary>
        /// Set by OpenTranOFPopup and read by that picker's RequestClose handler. Both this field
        /// and the callback are reset to null once the picker closes.
        /// </summary>
        private FrmSelectOFViewModel _currentSelectOFVm;
        /// <summary>
        /// Receives the picked value when the picker closes. The F4 callbacks ignore empty strings,
        /// so cancelling leaves the field unchanged.
        /// </summary>
        private Action<string> _onSelectOFResult;

        /// <summary>
        /// Uses voucher type 9, with no amounts and no forced form mode.
        /// </summary>
        public FrmTransport() : this(9) { }

        /// <summary>
        /// Amounts are passed as null and forceFormMode keeps its default, so the view model
        /// decides the form mode.
        /// </summary>
        public FrmTransport(int voucherType) : this(voucherType, null, null, null) { }

        /// <summary>
        /// The main constructor always sets DataContext to an FrmTransportViewModel, so the data
        /// reaches the view model unless DataContext is replaced before this body runs.
        /// </summary>
        public FrmTransport(VchOtherInfoDTO data) : this(9)
        {
            if (DataContext is FrmTransportViewModel vm)
            {
                vm.setData(data);
            }
        }

        /// <summary>
        /// The order matters here. InitializeComponent must create the named controls before they
        /// are themed, and the view model must exist before initializeControls, because that method
        /// reads IsTransportSectionVisible and FormMode.
        /// </summary>
        public FrmTransport(int voucherType, string billAmount, string taxableAmount, string taxAmount, int? forceFormMode = null)
        {
            InitializeComponent();
            // Each popup card and its list box is attached one by one, in addition to the page
            // itself.
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupTransportCard);
            ThemeManager.Attach(LstTransport);
            ThemeManager.Attach(PopupModeCard);
            ThemeManager.Attach(LstMode);
            ThemeManager.Attach(PopupSubTypeCard);
            ThemeManager.Attach(LstSubType);
            ThemeManager.Attach(PopupTransTypeCard);
            ThemeManager.Attach(LstTransType);
            ThemeManager.Attach(PopupStateCard);
            ThemeManager.Attach(LstState);

            // forceFormMode is passed through unchanged and decides vm.FormMode, which controls
            // which sections initializeControls sets up.
            var vm = new FrmTransportViewModel(voucherType, billAmount, taxableAmount, taxAmount, forceFormMode);

            DataContext = vm;

            // Controls are configured before any handlers are attached, so no key handler can run
            // against half-configured boxes.
            initializeControls(vm);
            wireEvents();
        }

        /// <summary>
        /// Attaches handlers in code, in addition to those declared in XAML.
        /// </summary>
        private void wireEvents()
        {
            // Page-level keyboard shortcuts (F2 save, Esc close, F4 popups)
            PreviewKeyDown += page_PreviewKeyDown;

            // Auto-focus first control in nested popup when it opens
            NestedPopupOverlay.IsVisibleChanged += PopupOverlay_IsVisibleChanged;

            // F2 save from popup list controls (focus may be on ListBox inside Popup)
            LstMode.PreviewKeyDown += PopupListBox_PreviewKeyDown;
            // Focus can sit on a ListBox inside a Popup, so each list routes F2 and Esc through
            // PopupListBox_PreviewKeyDown.
            LstSubType.PreviewKeyDown += PopupListBox_PreviewKeyDown;
            LstTransType.PreviewKeyDown += PopupListBox_PreviewKeyDown;
            LstState.PreviewKeyDown += PopupListBox_PreviewKeyDown;
            LstTransport.PreviewKeyDown += PopupListBox_PreviewKeyDown;

            // F3 in the Transport box adds a transporter
            TxtTransport.PreviewKeyDown += TxtTransport_PreviewKeyDown;
        }

        /// <summary>
        /// Moves focus into the search box of a select-OF picker as soon as the nested popup
        /// overlay becomes visible.
        /// </summary>
        private void PopupOverlay_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            bool isVisible = false;
            // A bool value is read directly. A Visibility value counts as visible only when it is
            // Visible, so Hidden and Collapsed both count as not visible.
            if (e.NewValue is System.Windows.Visibility v) isVisible = v == System.Windows.Visibility.Visible;
            else if (e.NewValue is bool b) isVisible = b;

            if (isVisible)
            {
                // Runs at Background priority, after the frame's new content has been loaded and
                // laid out. Otherwise the search box may not yet accept focus.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Only FrmSelectOF pages are focused here. Other nested pages keep whatever
                    // focus they set themselves.
                    if (NestedPopupFrame.Content is FrmSelectOF page)
                    {
                        // The box is found by the name "txtSearch". If it is missing or is not a
                        // QuaraNex, nothing is focused.
                        if (page.FindName("txtSearch") is QuaraNex txt) txt.Focus();
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Uses the tunnelling Preview event, so the page sees keys before the focused child
        /// control does. The nested-popup branch is checked first.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey. Without
            // this, Alt+D would never match Key.D.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            // While a nested popup is open, this block always returns, so the main form's
            // shortcuts cannot fire behind it. Keys other than F2 and Esc are left unhandled and
            // reach the popup's controls.
            if (DataContext is FrmTransportViewModel vmCheck && vmCheck.IsNestedPopupOpen)
            {
                if (NestedPopupFrame.Content is System.Windows.Controls.Page page)
                {
                    // A transporter ID page can host its own short-master popup. When that popup
                    // is open, F2 and Esc go to the inner short master instead of the outer page.
                    var transporterIdVm = page.DataContext as FrmTransporterIDViewModel;
                    if (transporterIdVm != null)
                    {
                        if (transporterIdVm.IsShortMasterPopupOpen)
                        {
                            if (key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                            {
                                // The inner SaveCommand is executed without a CanExecute check,
                                // unlike the outer dispatch below.
                                e.Handled = true;
                                (page as FrmTransporterID)?.GetShortMasterVm()?.SaveCommand?.Execute(null);
                            }
                            else if (key == Key.Escape)
                            {
                                (page as FrmTransporterID)?.GetShortMasterVm()?.RequestClose();
                                e.Handled = true;
                            }
                            // Any other key is left to the inner popup.
                            return; // Let nested popup handle its own navigation Back
                        }
                    }
                }

                // F2 finds the right command from the type of the popup page's DataContext. Each
                // command runs only when CanExecute returns true, and an unknown type does
                // nothing.
                if (key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    e.Handled = true;

                    if (NestedPopupFrame.Content is System.Windows.Controls.Page popupPage)
                    {
                        if (popupPage.DataContext is FrmShortMasterViewModel shortMasterVm)
                        {
                            if (shortMasterVm.SaveCommand?.CanExecute(null) == true)
                                shortMasterVm.SaveCommand.Execute(null);
                        }
                        else if (popupPage.DataContext is FrmSelectOFViewModel selectOfVm)
                        {
                            if (selectOfVm.OkCommand?.CanExecute(null) == true)
                                selectOfVm.OkCommand.Execute(null);
                        }
                        else if (popupPage.DataContext is FrmTransporterIDViewModel transporterVm)
                        {
                            if (transporterVm.SaveCommand?.CanExecute(null) == true)
                                transporterVm.SaveCommand.Execute(null);
                        }
                    }
                }
                else if (key == Key.Escape)
                {
                    // For the F3 short master, RequestClose raises CloseRequested, which leads to
                    // CloseNestedPopup. That path picks up the new transporter name. Any other
                    // popup is closed directly.
                    if (_shortMasterVm != null)
                    {
                        _shortMasterVm.RequestClose();
                    }
                    else
                    {
                        CloseNestedPopup();
                    }
                    e.Handled = true;
                }
                return; // Let nested popup handle Esc
            }

            // From here on no nested popup is open, so F2 saves the whole form.
            if (key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (DataContext is FrmTransportViewModel vm)
                {
                    if (vm.SaveCommand?.CanExecute(null) == true)
                        vm.SaveCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (key == Key.Escape)
            {
                // When the page is hosted in a navigation frame with history, Esc goes back.
                // Otherwise it closes the window that holds the page.
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                }
                else
                {
                    var window = System.Windows.Window.GetWindow(this);
                    window?.Close();
                }
                e.Handled = true;
            }
            else if (key == Key.F4 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F4 chooses a picker from whichever text box has keyboard focus. For example,
                // focus in TxtStation calls OpenTranOFPopup(13, "Station"), titles the popup
                // "Select Station", and writes a non-empty pick to vm.Station. If none of the four
                // boxes has focus, the key stays unhandled.
                var vm = DataContext as FrmTransportViewModel;

                if (TxtTransport.IsKeyboardFocusWithin)
                {
                    OpenTranOFPopup(11, "Transport", result =>
                    {
                        if (!string.IsNullOrEmpty(result) && vm != null)
                            vm.Transport = result;
                    });
                    e.Handled = true;
                }
                else if (TxtStation.IsKeyboardFocusWithin)
                {
                    OpenTranOFPopup(13, "Station", result =>
                    {
                        if (!string.IsNullOrEmpty(result) && vm != null)
                            vm.Station = result;
                    });
                    e.Handled = true;
                }
                else if (TxtGrNo.IsKeyboardFocusWithin)
                {
                    OpenTranOFPopup(12, "GR/RR No.", result =>
                    {
                        if (!string.IsNullOrEmpty(result) && vm != null)
                            vm.GrNo = result;
                    });
                    e.Handled = true;
                }
                else if (TxtVehicleNo.IsKeyboardFocusWithin)
                {
                    OpenTranOFPopup(14, "Vehicle No.", result =>
                    {
                        if (!string.IsNullOrEmpty(result) && vm != null)
                            vm.VehicleNo = result;
                    });
                    e.Handled = true;
                }
            }
            else if (key == Key.D && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                // The distance check runs only when the e-way fields are visible, but Alt+D is
                // marked handled in every case.
                if (DataContext is FrmTransportViewModel vm && vm.IsEWayFieldsVisible)
                {
                    if (vm.CheckDistanceCommand?.CanExecute(null) == true)
                        vm.CheckDistanceCommand.Execute(null);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles keys that reach the dropdown list boxes themselves.
        /// </summary>
        private void PopupListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            // F2 saves the same way as on the page.
            if (key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (DataContext is FrmTransportViewModel vm)
                {
                    if (vm.SaveCommand?.CanExecute(null) == true)
                        vm.SaveCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (key == Key.Escape)
            {
                if (DataContext is FrmTransportViewModel vm)
                {
                    // Esc closes all five dropdown popups at once, whichever list has focus,
                    // because only one is expected to be open.
                    vm.IsModePopupOpen = false;
                    vm.IsSubTypePopupOpen = false;
                    vm.IsTransTypePopupOpen = false;
                    vm.IsStatePopupOpen = false;
                    vm.IsTransportPopupOpen = false;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sets the box type, length and list options of each input. The three regions are
        /// independent. FormMode 0 sets up both the e-way and e-invoice boxes, FormMode 2 only the
        /// e-invoice boxes, and any other mode neither.
        /// </summary>
        private void initializeControls(FrmTransportViewModel vm)
        {
            #region "Transport Section"

            if (vm.IsTransportSectionVisible)
            {
                TxtTransport.MasterType = 0;
                TxtTransport.BoxType = 5;
                TxtTransport.MaxChar = 30;
                TxtTransport.MaxElmt = 5;
                // A CBrHelp1 holds the browse settings. It is handed to UpdateBrowse before the
                // list box is linked.
                var objCBrHelpTran = new CBrHelp1();
                objCBrHelpTran.MaxElmt = 5;
                objCBrHelpTran.RecType1 = 1;
                objCBrHelpTran.RecType2 = 11;
                TxtTransport.UpdateBrowse(objCBrHelpTran);
                TxtTransport.UpdateListBox(LstTransport);
                // The transporter list shows as soon as the box is shown, not only after typing.
                TxtTransport.ShowListAtStartup = true;

                TxtVehicleNo.BoxType = 0;
                TxtVehicleNo.MaxChar = 30;

                TxtGrNo.BoxType = 0;
                TxtGrNo.MaxChar = 30;

                TxtGrDate.BoxType = 2;
                TxtGrDate.MaxChar = 10;

                TxtStation.BoxType = 0;
                TxtStation.MaxChar = 30;

                // Pin codes allow six characters. TxtPinCode_MyPreviewTextInput also filters what
                // is typed.
                TxtPinCode.MaxChar = 6;
            }

            #endregion

            #region "E-Way/E-Invoice Section (FormMode=0)"

            if (vm.FormMode == 0)
            {
                // Mode dropdown
                TxtMode.BoxType = 4;
                TxtMode.MaxChar = 50;
                TxtMode.MaxElmt = 3;
                // ItemsSource is set from the view model's list before UpdateListBox links the
                // list to its box. The same order is used for SubType and TransType.
                LstMode.ItemsSource = vm.ModeList;
                TxtMode.UpdateListBox(LstMode);
                TxtMode.ShowListAtStartup = true;

                // SubType dropdown
                TxtSubType.BoxType = 4;
                TxtSubType.MaxChar = 50;
                TxtSubType.MaxElmt = 3;
                LstSubType.ItemsSource = vm.SubTypeList;
                TxtSubType.UpdateListBox(LstSubType);
                TxtSubType.ShowListAtStartup = true;

                // TransType dropdown
                TxtTransType.BoxType = 4;
                TxtTransType.MaxChar = 50;
                TxtTransType.MaxElmt = 3;
                LstTransType.ItemsSource = vm.TransTypeList;
                TxtTransType.UpdateListBox(LstTransType);
                TxtTransType.ShowListAtStartup = true;

                // State lookup
                var cObjBrhelp2 = new CBrHelp1();
                cObjBrhelp2.MaxElmt = 10;
                cObjBrhelp2.RecType = 56;
                LstState.Visibility = System.Windows.Visibility.Visible;
                // The state list is emptied and made visible before the browse settings and list
                // box are attached.
                LstState.Items.Clear();
                TxtState.BoxType = 5;
                TxtState.MaxChar = 40;
                // The state box uses MasterConstants.STATE_MAST as its master type, while the
                // transport box uses master type 0.
                TxtState.MasterType = MasterConstants.STATE_MAST;
                TxtState.UpdateBrowse(cObjBrhelp2);
                TxtState.UpdateListBox(LstState);
                cObjBrhelp2 = null;

                TxtDistance.BoxType = 1;
                TxtDistance.MaxChar = 10;

                TxtToPinCode.MaxChar = 6;

                TxtGstin.BoxType = 0;
                // GSTIN input is limited to 15 characters, forced to upper case, and passed
                // through the shared GSTIN input filter.
                TxtGstin.MaxChar = 15;
                TxtGstin.MakeTextAllCaps = true;
                CommonFunctions.AttachGSTINInputFilter(TxtGstin);

                TxtName.BoxType = 0;
                TxtName.MaxChar = 100;

                TxtPlace.BoxType = 0;
                TxtPlace.MaxChar = 100;

                TxtEwayBillNo.BoxType = 0;
                TxtEwayBillNo.MaxChar = 50;

                TxtEwayDate.BoxType = 2;
                TxtEwayDate.MaxChar = 10;
            }

            #endregion

            #region "E-Invoice Section (FormMode=0 or 2)"

            if (vm.FormMode == 0 || vm.FormMode == 2)
            {
                // Acknowledgement number, acknowledgement date and IRN are set up for both
                // FormMode 0 and FormMode 2.
                TxtEinvoiceAckNo.BoxType = 0;
                TxtEinvoiceAckNo.MaxChar = 50;

                TxtEinvoiceAckDate.BoxType = 2;
                TxtEinvoiceAckDate.MaxChar = 10;

                TxtEinvoiceIrn.BoxType = 0;
                TxtEinvoiceIrn.MaxChar = 100;
            }

            #endregion
        }

        #region Transport Popup Handlers

        /// <summary>
        /// Opening the transporter list on focus pairs with the deferred close in
        /// TxtTransport_LostFocus.
        /// </summary>
        private void TxtTransport_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is FrmTransportViewModel vm)
                vm.IsTransportPopupOpen = true;
        }

        private void TxtTransport_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F3 first closes the transporter dropdown, then opens a short master in popup mode.
            // SetQuitAfterSaving(true) makes it finish after one save.
            if (e.Key == Key.F3)
            {
                PopupTransport.IsOpen = false;
                var frm = new FrmShortMaster(0, 33, 1, 0);
                if (frm.DataContext is FrmShortMasterViewModel vm)
                {
                    vm.SetQuitAfterSaving(true);
                    vm.IsPopupMode = true;
                    // Saved so that Esc can reach it and so that CloseNestedPopup can read the
                    // name added.
                    _shortMasterVm = vm;
                    // Closing the short master goes through the page's CloseNestedPopup, not the
                    // view model's, so the new name is copied back.
                    vm.CloseRequested += (s, args) => CloseNestedPopup();
                    (DataContext as FrmTransportViewModel)?.OpenNestedPopup(frm, "Transporter Details");
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Reads any newly added transporter before clearing _shortMasterVm and asking the view
        /// model to close the popup. Focus moves to the vehicle number only when a name came back.
        /// </summary>
        private void CloseNestedPopup()
        {
            var vm = DataContext as FrmTransportViewModel;
            bool applyFocus = false;

            if (_shortMasterVm != null)
            {
                // For example, if the short master returns "Transporter A ", the box gets
                // "Transporter A" and focus then jumps to TxtVehicleNo.
                string newTransportName = _shortMasterVm.GetLastAdded();
                if (!string.IsNullOrEmpty(newTransportName))
                {
                    TxtTransport.Text = newTransportName.Trim();
                    applyFocus = true;
                }
                // Cleared on every close path, so a later Esc no longer routes to a closed short
                // master.
                _shortMasterVm = null;
            }

            vm?.CloseNestedPopup();

            if (applyFocus)
            {
                // Deferred at Input priority so the focus change happens after the popup has
                // closed.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtVehicleNo.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// The close button follows the same path as Esc, including picking up a newly added
        /// transporter.
        /// </summary>
        private void BtnCloseNestedPopup_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CloseNestedPopup();
        }

        /// <summary>
        /// The check is deferred at Background priority so that keyboard focus has settled first.
        /// If focus moved into LstTransport, the dropdown stays open so the user can pick from it.
        /// </summary>
        private void TxtTransport_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstTransport.IsKeyboardFocusWithin)
                {
                    if (DataContext is FrmTransportViewModel vm)
                        vm.IsTransportPopupOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// A double-click copies the selected item's ToString into the view model and closes the
        /// list. Nothing happens when no item is selected.
        /// </summary>
        private void LstTransport_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LstTransport.SelectedItem != null && DataContext is FrmTransportViewModel vm)
            {
                vm.Transport = LstTransport.SelectedItem.ToString();
                vm.IsTransportPopupOpen = false;
            }
        }

        /// <summary>
        /// Only the second click of a double-click opens the transporter ID form in a nested popup.
        /// On RequestClose the popup closes and the view model reloads the transporter GSTIN.
        /// </summary>
        private void LblUpdateGSTIN_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var transportVm = DataContext as FrmTransportViewModel;
                var frm = new FrmTransporterID(MasterFormType.Transporter, true);
                var vm = frm.DataContext as FrmTransporterIDViewModel;
                // If the form has no FrmTransporterIDViewModel, the popup still opens, but no
                // close handler is attached.
                if (vm != null)
                {
                    vm.RequestClose += (s, args) => 
                    {
                        CloseNestedPopup();
                        transportVm?.RefreshTransporterGSTIN();
                    };
                }
                transportVm?.OpenNestedPopup(frm, "Input Transporter's GSTIN / ID");
                e.Handled = true;
            }
        }

        #endregion

        #region Mode Popup Handlers

        /// <summary>
        /// The Mode, SubType, TransType and State handlers below follow the same open-on-focus,
        /// deferred-close and double-click pattern as the transporter handlers.
        /// </summary>
        private void TxtMode_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is FrmTransportViewModel vm)
                vm.IsModePopupOpen = true;
        }

        private void TxtMode_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstMode.IsKeyboardFocusWithin)
                {
                    if (DataContext is FrmTransportViewModel vm)
                        vm.IsModePopupOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstMode_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LstMode.SelectedItem != null && DataContext is FrmTransportViewModel vm)
            {
                // The Mode value is the selected item's string form.
                vm.Mode = LstMode.SelectedItem.ToString();
                vm.IsModePopupOpen = false;
            }
        }

        #endregion

        #region SubType Popup Handlers

        private void TxtSubType_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is FrmTransportViewModel vm)
                vm.IsSubTypePopupOpen = true;
        }

        private void TxtSubType_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSubType.IsKeyboardFocusWithin)
                {
                    if (DataContext is FrmTransportViewModel vm)
                        vm.IsSubTypePopupOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstSubType_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LstSubType.SelectedItem != null && DataContext is FrmTransportViewModel vm)
            {
                vm.SubType = LstSubType.SelectedItem.ToString();
                vm.IsSubTypePopupOpen = false;
            }
        }

        #endregion

        #region TransType Popup Handlers

        private void TxtTransType_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is FrmTransportViewModel vm)
                vm.IsTransTypePopupOpen = true;
        }

        private void TxtTransType_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstTransType.IsKeyboardFocusWithin)
                {
                    if (DataContext is FrmTransportViewModel vm)
                        vm.IsTransTypePopupOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstTransType_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LstTransType.SelectedItem != null && DataContext is FrmTransportViewModel vm)
            {
                vm.TransType = LstTransType.SelectedItem.ToString();
                vm.IsTransTypePopupOpen = false;
            }
        }

        #endregion

        #region State Popup Handlers

        private void TxtState_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is FrmTransportViewModel vm)
                vm.IsStatePopupOpen = true;
        }

        private void TxtState_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstState.IsKeyboardFocusWithin)
                {
                    if (DataContext is FrmTransportViewModel vm)
                        vm.IsStatePopupOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// If the dispatch GSTIN fails validation, focus is sent back to the box. This keeps the
        /// user in the field until the value is valid.
        /// </summary>
        private void TxtGstin_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is FrmTransportViewModel vm)
            {
                if (!vm.ValidateDispatchGSTINEntry())
                {
                    // Runs at Input priority so the refocus happens after the focus move that
                    // raised LostFocus has finished.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        TxtGstin.Focus();
                    }), System.Windows.Threading.DispatcherPriority.Input);
                }
            }
        }

        private void LstState_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LstState.SelectedItem != null && DataContext is FrmTransportViewModel vm)
            {
                vm.State = LstState.SelectedItem.ToString();
                vm.IsStatePopupOpen = false;
            }
        }

        #endregion

        #region Data Exchange

        /// <summary>
        /// Returns the view model's result, or false when the DataContext is not an
        /// FrmTransportViewModel. amtCol and stptMast are optional and passed on as given.
        /// </summary>
        public bool setData(VchOtherInfoDTO dto, List<double> amtCol = null, STPTMastDTO stptMast = null)
        {
            if (DataContext is FrmTransportViewModel vm)
                return vm.setData(dto, amtCol, stptMast);
            return false;
        }

        /// <summary>
        /// Returns null when the DataContext is not an FrmTransportViewModel.
        /// </summary>
        public VchOtherInfoDTO getData()
        {
            return (DataContext as FrmTransportViewModel)?.getData();
        }

        /// <summary>
        /// Blocks typed input whose first character is not a digit.
        /// </summary>
        private void TxtPinCode_MyPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Transport OF Popup Handlers

        /// <summary>
        /// Opens an FrmSelectOF picker as a nested popup for one transport field. fieldType and
        /// fieldName go to InitializeData, and fieldName also forms the title. If either view model
        /// is missing, it returns without opening anything.
        /// </summary>
        private void OpenTranOFPopup(int fieldType, string fieldName, Action<string> onResult)
        {
            var vm = DataContext as FrmTransportViewModel;
            if (vm == null) return;

            var frm = new FrmSelectOF();
            var selOfVm = frm.DataContext as FrmSelectOFViewModel;
            if (selOfVm == null) return;

            // The first and third arguments are fixed at 1 and 0 for every field. Only the field
            // type and the label change.
            selOfVm.InitializeData(1, fieldType, 0, fieldName);
            selOfVm.IsPopupMode = true;

            // The picker and callback are kept in fields so that the close handler and
            // BtnClosePopup_Click can reach them.
            _currentSelectOFVm = selOfVm;
            _onSelectOFResult = onResult;

            selOfVm.RequestClose += (s, args) =>
            {
                // An empty string is used when no value was selected, and the F4 callbacks treat
                // that as "leave unchanged".
                string val = _currentSelectOFVm?.SelectedValue ?? "";
                // The callback is copied to a local before the popup closes, so the one invoked is
                // the callback registered for this picker.
                var callback = _onSelectOFResult;
                // This closes through the view model directly, bypassing the page's
                // CloseNestedPopup and its short-master handling.
                vm.CloseNestedPopup();
                callback?.Invoke(val);
                _currentSelectOFVm = null;
                _onSelectOFResult = null;
            };

            // For example, fieldName "GR/RR No." gives the title "Select GR/RR No.".
            vm.OpenNestedPopup(frm, "Select " + fieldName);
        }

        /// <summary>
        /// Clears the picker state before closing, so the stored callback is dropped and never
        /// invoked. Dismissing the popup with this button leaves the field unchanged.
        /// </summary>
        private void BtnClosePopup_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _currentSelectOFVm = null;
            _onSelectOFResult = null;
            CloseNestedPopup();
        }

        #endregion
    }
}
