/*
 * Collects the transport details for one voucher by building a view model from the voucher code,
 * date, type and number, setting it as DataContext, then configuring the input boxes and wiring
 * the focus and key handlers. The transporter and mode-of-transport boxes are each paired with a
 * list popup that opens on focus and closes after focus leaves, unless the list itself holds
 * keyboard focus. F2 runs the view model's update command. Esc closes the host window or raises
 * the view model's close request, but waits while any list is open. Double-clicking a GSTIN label
 * opens the transporter ID form and refreshes the GSTIN when navigation returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using VchType = Domain.Enums.VchType;

namespace Presentation.Views;

/// <summary>
/// Transport Details form — code-behind.
/// </summary>
public partial class frmGetTransportDet : Page
{
    #region Private members

    /// <summary>
    /// Created in the constructor before initializeControls, which reads its mode list and
    /// e-invoice flag.
    /// </summary>
    private frmGetTransportDetViewModel vm;

    #endregion

    /// <summary>
    /// Delegates with voucher code 0, the current time, the Invoice type and an empty number, so
    /// the optional codes stay 0 and e-invoice stays off.
    /// </summary>
    public frmGetTransportDet()
        : this(0, DateTime.Now, (int)VchType.Invoice, "")
    {
    }

    public frmGetTransportDet(long vchCode, DateTime vchDate, int vchType, string vchNo,
                               long mcCode = 0, long mcCode1 = 0,
                               bool useForEInvoice = false)
    {
        // Must run first so the named controls exist before ThemeManager and initializeControls
        // touch them.
        InitializeComponent();
        ThemeManager.Attach(this);
        ThemeManager.Attach(PopupTransporterCard);
        ThemeManager.Attach(PopupModeOfTransportCard);

        // ViewModel
        vm = new frmGetTransportDetViewModel(vchCode, vchDate, vchType, vchNo,
                                              mcCode, mcCode1, useForEInvoice);
        DataContext = vm;

        // Wire ViewModel close event
        vm.RequestClose += (s, e) =>
        {
            // For popup window, close the window
            Window host = Window.GetWindow(this);
            // Only a separate host window is closed; when the page sits in the main window, this
            // handler does nothing.
            if (host != null && host != Application.Current.MainWindow)
                host.Close();
        };

        // Runs after vm is assigned, since it reads vm.ModeOfTransportList and
        // vm.IsEInvoiceVisible.
        initializeControls();
        wireEvents();

        this.Loaded += (s, ev) =>
        {
            // Deferred at Loaded priority so focus is set once the visual tree is ready rather
            // than during the Loaded event itself.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtTransporter.Focus();
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        };
    }

    #region Initialization

    private void initializeControls()
    {
        // Transporter QuaraNex with CBrHelp1 browse
        CBrHelp1 browse = new CBrHelp1();
        // Six elements, matching TxtTransporter.MaxElmt below.
        browse.MaxElmt = 6;
        browse.RecType1 = 1;
        browse.RecType2 = 11;

        TxtTransporter.MasterType = (int)MasterType.BooksAccount;
        TxtTransporter.BoxType = (int)BusyBox.BrowseMaster;
        TxtTransporter.MaxChar = 30;
        TxtTransporter.MaxElmt = 6;
        TxtTransporter.UpdateBrowse(browse, false);
        TxtTransporter.UpdateListBox(LstTransporter, PopupTransporter);
        TxtTransporter.ShowListAtStartup = true;

        // GR No QuaraNex
        TxtGRNo.BoxType = (int)BusyBox.EditBox;
        TxtGRNo.MaxChar = 30;

        // GR Date QuaraNex — Date box
        TxtGRDate.BoxType = (int)BusyBox.Date;

        // Vehicle No QuaraNex
        TxtVehicleNo.BoxType = (int)BusyBox.EditBox;
        TxtVehicleNo.MaxChar = 30;
        TxtVehicleNo.MakeTextAllCaps = true;

        // Station QuaraNex
        TxtStation.BoxType = (int)BusyBox.EditBox;
        TxtStation.MaxChar = 30;

        // PIN Code QuaraNex
        TxtPINCode.MaxChar = 6;

        // Mode of Transport QuaraNex with BrowseList
        TxtModeOfTransport.BoxType = (int)BusyBox.BrowseList;
        TxtModeOfTransport.MaxChar = 4;
        TxtModeOfTransport.ShowListAtStartup = true;

        // Populate mode-of-transport options
        foreach (string s in vm.ModeOfTransportList)
            LstModeOfTransport.Items.Add(s);
        TxtModeOfTransport.UpdateListBox(LstModeOfTransport, PopupModeOfTransport);

        // Distance QuaraNex — numeric
        TxtDistance.BoxType = (int)BusyBox.NumericBox;
        // Zero decimals with 12 characters allows whole distances only, up to 12 digits.
        TxtDistance.MaxDecimal = 0;
        TxtDistance.MaxChar = 12;

        // EWayBillNo QuaraNex
        TxtEWayBillNo.BoxType = (int)BusyBox.EditBox;
        TxtEWayBillNo.MaxChar = 20;

        // EWayBillDate QuaraNex
        TxtEWayBillDate.BoxType = (int)BusyBox.Date;

        // When e-invoice is hidden, these three boxes keep their defaults.
        if (vm.IsEInvoiceVisible)
        {
            // EInvoiceAckNo QuaraNex
            TxtEInvoiceAckNo.BoxType = (int)BusyBox.EditBox;
            TxtEInvoiceAckNo.MaxChar = 20;

            // EInvoiceAckDate QuaraNex
            TxtEInvoiceAckDate.BoxType = (int)BusyBox.Date;

            // EInvoiceIRN QuaraNex
            TxtEInvoiceIRN.BoxType = (int)BusyBox.EditBox;
            TxtEInvoiceIRN.MaxChar = 65;
        }
    }

    private void wireEvents()
    {
        TxtTransporter.GotFocus += txtTransporter_gotFocus;
        TxtTransporter.LostFocus += txtTransporter_lostFocus;
        TxtModeOfTransport.GotFocus += txtModeOfTransport_gotFocus;
        TxtModeOfTransport.LostFocus += txtModeOfTransport_lostFocus;
        // Page-level F2/Esc handling (focus may sit on a child QuaraNex).
        PreviewKeyDown += page_PreviewKeyDown;
    }

    private void page_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Fires only for bare F2 with no view model popup open, so Shift+F2 or Ctrl+F2 pass
        // through. It is marked handled even when the command cannot execute.
        if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None && vm != null && !vm.IsPopupOpen)
        {
            if (vm.UpdateCommand?.CanExecute(null) == true)
                vm.UpdateCommand.Execute(null);
            e.Handled = true;
        }
        else if (e.Key == Key.Escape)
        {
            // Not marked handled, so the QuaraNex can close its list first. The page closes only
            // on a later Esc.
            if ((vm != null && vm.IsPopupOpen) || PopupTransporter.IsOpen || PopupModeOfTransport.IsOpen)
                return; // list popup open — let the QuaraNex collapse it first
            // Reached only when no list is open. In the main window, FireRequestClose raises
            // RequestClose, whose handler from the constructor skips the main window, so only
            // other listeners act.
            Window host = Window.GetWindow(this);
            if (host != null && host != Application.Current.MainWindow)
                host.Close();
            else if (vm != null)
                vm.FireRequestClose();
            // Marked handled only on the closing path.
            e.Handled = true;
        }
    }

    #endregion

    private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
    {
        vm.ClosePopup();
        // The GSTIN is refreshed after the popup closes, so any change made in it is shown.
        vm.RefreshTransporterGSTIN();
    }

    #region Transporter AccountMaster events

    private void txtTransporter_gotFocus(object sender, RoutedEventArgs e)
    {
        PopupTransporter.IsOpen = true;
    }

    private void txtTransporter_lostFocus(object sender, RoutedEventArgs e)
    {
        // Background priority runs after focus has moved. If the user has gone into the list, the
        // popup stays open; otherwise it closes.
        Dispatcher.BeginInvoke(new Action(() =>
        {
            if (!LstTransporter.IsKeyboardFocusWithin)
                PopupTransporter.IsOpen = false;
        }), System.Windows.Threading.DispatcherPriority.Background);
    }

    #endregion

    #region Mode of Transport events

    private void txtModeOfTransport_gotFocus(object sender, RoutedEventArgs e)
    {
        PopupModeOfTransport.IsOpen = true;
    }

    /// <summary>
    /// Same deferred close as the transporter box, checked against LstModeOfTransport.
    /// </summary>
    private void txtModeOfTransport_lostFocus(object sender, RoutedEventArgs e)
    {
        Dispatcher.BeginInvoke(new Action(() =>
        {
            if (!LstModeOfTransport.IsKeyboardFocusWithin)
                PopupModeOfTransport.IsOpen = false;
        }), System.Windows.Threading.DispatcherPriority.Background);
    }

    #endregion

    #region Transporter GSTIN

    /// <summary>
    /// Shared launcher for the GSTIN label handlers. Opens FrmTransporterID
    /// and asks the VM to refresh the GSTIN display on return.
    /// </summary>
    private void OpenTransporterIDPopup()
    {
        FrmTransporterID popup = new FrmTransporterID(MasterFormType.Transporter, false);

        // The refresh runs only when navigation returns to this page, and vm?. skips it if no view
        // model is set.
        Presentation.Services.NavigationService.Instance.NavigateToAndOnReturn(popup, () =>
        {
            vm?.RefreshTransporterGSTIN();
        });
    }

    private void LblGSTINID_DoubleClick(object sender, MouseButtonEventArgs e)
    {
        // A ClickCount of exactly 2 ignores single clicks, and also triple clicks.
        if (e.ClickCount == 2) OpenTransporterIDPopup();
    }

    private void LblGSTINValue_DoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (e.ClickCount == 2) OpenTransporterIDPopup();
    }

    private void LblUpdateGSTIN_DoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (e.ClickCount == 2) OpenTransporterIDPopup();
    }

    #endregion
}
