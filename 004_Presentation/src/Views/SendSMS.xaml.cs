namespace Presentation.Views;

using System.Windows;
using Presentation.ViewModels;

public partial class SendSMS : System.Windows.Controls.Page
{
    private readonly SendSMSViewModel vm;

    public SendSMS(string pdfPath = "", long vchCode = 0, int repId = 0, int accPrintStyle = 0)
    {
        InitializeComponent();

        /* Register for theme change */
        Presentation.Services.ThemeManager.Attach(this);
        // A Popup's content sits in its own visual tree, so the border cards are attached
        // separately from the page.
        Presentation.Services.ThemeManager.Attach(PopupSmsApiCard);
        Presentation.Services.ThemeManager.Attach(PopupSendSmsToCard);

        vm = new SendSMSViewModel(pdfPath, vchCode, repId, accPrintStyle);
        this.DataContext = vm;
        initializeControls();

        /* Load data and focus SMS API on page load */
        this.Loaded += SendSMS_Loaded;
    }

    /// <summary>
    /// Focusing TxtSmsApi raises its GotFocus, which loads the names again and opens the popup.
    /// </summary>
    private void SendSMS_Loaded(object sender, RoutedEventArgs e)
    {
        vm.loadSmsApiNames();
        TxtSmsApi.Focus();
    }

    private void initializeControls()
    {
        /* SMS API dropdown - use QuaraNex in clickable mode */
        TxtSmsApi.BoxType = 4;
        TxtSmsApi.MaxChar = 50;
        TxtSmsApi.MaxElmt = 5;
        // ItemsSource is not set here. TxtSmsApi_GotFocus fills the list on every focus.
        TxtSmsApi.UpdateListBox(LstSmsApi);
        TxtSmsApi.ShowListAtStartup = true;

        /* Parameter text boxes */
        TxtParamValue1.BoxType = 0;
        TxtParamValue1.MaxChar = 100;
        TxtParamValue2.BoxType = 0;
        TxtParamValue2.MaxChar = 100;
        TxtParamValue3.BoxType = 0;
        TxtParamValue3.MaxChar = 100;

        /* Send SMS To dropdown - use QuaraNex in clickable mode */
        TxtSendSmsTo.BoxType = 4;
        TxtSendSmsTo.MaxChar = 50;
        TxtSendSmsTo.MaxElmt = 5;
        LstSendSmsTo.ItemsSource = vm.SendSmsToList;
        TxtSendSmsTo.UpdateListBox(LstSendSmsTo);
        TxtSendSmsTo.ShowListAtStartup = true;

        /* WhatsApp No */
        TxtWhatsappNo.BoxType = 0;
        TxtWhatsappNo.MaxChar = 80;
    }

    /* SMS API Dropdown Events */
    private void TxtSmsApi_GotFocus(object sender, RoutedEventArgs e)
    {
        /* Refresh the list with current entries before showing popup */
        vm.loadSmsApiNames();

        /* Force ListBox to update with fresh data */
        LstSmsApi.ItemsSource = null;
        LstSmsApi.Items.Clear();
        // Setting ItemsSource to null first makes this assignment refresh the list even when
        // SmsApiList is the same instance.
        LstSmsApi.ItemsSource = vm.SmsApiList;
        TxtSmsApi.UpdateListBox(LstSmsApi);
        PopupSmsApi.IsOpen = true;
    }

    private void TxtSmsApi_LostFocus(object sender, RoutedEventArgs e)
    {
        // Runs on every focus loss, whether or not the selection changed.
        vm.onSmsApiSelected();
    }

    private void LstSmsApi_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        /* Handled by QuaraNex control */
    }

    /* Send SMS To Dropdown Events */
    private void TxtSendSmsTo_GotFocus(object sender, RoutedEventArgs e)
    {
    }

    private void TxtSendSmsTo_LostFocus(object sender, RoutedEventArgs e)
    {
    }

    private void LstSendSmsTo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        /* Handled by QuaraNex control */
    }
}
