/*
 * Sets up a page of input fields backed by FrmDirectSMSViewModel. The fields are seven dropdown
 * text boxes, each paired with a list box in a popup, plus parameter, WhatsApp, date and file path
 * boxes. The constructor creates the view model and sets it as DataContext, then
 * initializeControls binds each list box to one of the view model's lists. Every dropdown then
 * follows the same event cycle: focus opens its popup, losing focus closes it unless keyboard
 * focus has moved into the list, and picking an item copies its text into the box and closes the
 * popup. The browse button writes the chosen file to the view model's FilePath instead of to a
 * text box.
 */
namespace Presentation.Views;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using Presentation.ViewModels;

public partial class FrmDirectSMS : Page
{
    /// <summary>
    /// Created once in the constructor; the lists bound in initializeControls and the path set by
    /// the browse handler all belong to this one instance.
    /// </summary>
    private readonly FrmDirectSMSViewModel vm;

    public FrmDirectSMS()
    {
        InitializeComponent();
        vm = new FrmDirectSMSViewModel();
        DataContext = vm;
        // Must run after InitializeComponent, which creates the named controls it configures, and
        // after vm is assigned, because it reads the view model's lists.
        initializeControls();
    }

    /// <summary>
    /// Wires each QuaraNex to its list box. Every dropdown keeps the same order: clear Items, set
    /// ItemsSource, then call UpdateListBox.
    /// </summary>
    private void initializeControls()
    {
        /* SMS API dropdown */
        LstSmsApi.Visibility = Visibility.Visible;
        // WPF throws InvalidOperationException when ItemsSource is set while Items still holds
        // entries, so each dropdown clears Items first.
        LstSmsApi.Items.Clear();
        // Every dropdown box here uses BoxType 4, MaxChar 40 and ShowListAtStartup; plain text
        // boxes use BoxType 0 and the date boxes use 2.
        TxtSmsApi.BoxType = 4;
        TxtSmsApi.MaxChar = 40;
        TxtSmsApi.MaxElmt = 5;
        LstSmsApi.ItemsSource = vm.SmsApiList;
        // Called after ItemsSource is set, so the list box it receives already holds the view
        // model's items.
        TxtSmsApi.UpdateListBox(LstSmsApi);
        TxtSmsApi.ShowListAtStartup = true;

        /* Parameter value text boxes */
        TxtParamValue1.BoxType = 0;
        // All three parameter boxes share the same type and a 100-character limit.
        TxtParamValue1.MaxChar = 100;
        TxtParamValue2.BoxType = 0;
        TxtParamValue2.MaxChar = 100;
        TxtParamValue3.BoxType = 0;
        TxtParamValue3.MaxChar = 100;

        /* Pick Number From dropdown */
        LstPickNumberFrom.Visibility = Visibility.Visible;
        LstPickNumberFrom.Items.Clear();
        TxtPickNumberFrom.BoxType = 4;
        TxtPickNumberFrom.MaxChar = 40;
        TxtPickNumberFrom.MaxElmt = 5;
        LstPickNumberFrom.ItemsSource = vm.PickNumberFromList;
        TxtPickNumberFrom.UpdateListBox(LstPickNumberFrom);
        TxtPickNumberFrom.ShowListAtStartup = true;

        /* Send SMS To dropdown */
        LstSendSmsTo.Visibility = Visibility.Visible;
        LstSendSmsTo.Items.Clear();
        TxtSendSmsTo.BoxType = 4;
        TxtSendSmsTo.MaxChar = 40;
        TxtSendSmsTo.MaxElmt = 5;
        LstSendSmsTo.ItemsSource = vm.SendSmsToList;
        TxtSendSmsTo.UpdateListBox(LstSendSmsTo);
        TxtSendSmsTo.ShowListAtStartup = true;

        /* Account Group dropdown */
        LstAccountGroup.Visibility = Visibility.Visible;
        LstAccountGroup.Items.Clear();
        TxtAccountGroup.BoxType = 4;
        TxtAccountGroup.MaxChar = 40;
        TxtAccountGroup.MaxElmt = 5;
        LstAccountGroup.ItemsSource = vm.AccountGroupList;
        TxtAccountGroup.UpdateListBox(LstAccountGroup);
        TxtAccountGroup.ShowListAtStartup = true;

        /* WhatsApp No */
        TxtWhatsappNo.BoxType = 0;
        // The WhatsApp field allows 80 characters, fewer than the 100 allowed for parameter
        // values.
        TxtWhatsappNo.MaxChar = 80;

        /* Basis dropdown */
        LstBasis.Visibility = Visibility.Visible;
        LstBasis.Items.Clear();
        TxtBasis.BoxType = 4;
        TxtBasis.MaxChar = 40;
        TxtBasis.MaxElmt = 5;
        LstBasis.ItemsSource = vm.BasisList;
        TxtBasis.UpdateListBox(LstBasis);
        TxtBasis.ShowListAtStartup = true;

        /* Voucher Type dropdown */
        LstVoucherType.Visibility = Visibility.Visible;
        LstVoucherType.Items.Clear();
        TxtVoucherType.BoxType = 4;
        TxtVoucherType.MaxChar = 40;
        // Voucher Type is the only dropdown given MaxElmt 10; all the others use 5.
        TxtVoucherType.MaxElmt = 10;
        LstVoucherType.ItemsSource = vm.VoucherTypeList;
        TxtVoucherType.UpdateListBox(LstVoucherType);
        TxtVoucherType.ShowListAtStartup = true;

        /* Voucher Series dropdown */
        LstVoucherSeries.Visibility = Visibility.Visible;
        LstVoucherSeries.Items.Clear();
        TxtVoucherSeries.BoxType = 4;
        TxtVoucherSeries.MaxChar = 40;
        TxtVoucherSeries.MaxElmt = 5;
        LstVoucherSeries.ItemsSource = vm.VoucherSeriesList;
        TxtVoucherSeries.UpdateListBox(LstVoucherSeries);
        TxtVoucherSeries.ShowListAtStartup = true;

        /* Date pickers */
        TxtStartingDate.BoxType = 2;
        // Both date boxes are limited to 10 characters.
        TxtStartingDate.MaxChar = 10;
        TxtEndingDate.BoxType = 2;
        TxtEndingDate.MaxChar = 10;

        /* File path */
        TxtFilePath.BoxType = 0;
        // The file path box allows 255 characters; the browse handler fills the path through the
        // view model, not this box.
        TxtFilePath.MaxChar = 255;
    }

    /* SMS API Events */
    private void TxtSmsApi_GotFocus(object sender, RoutedEventArgs e)
    {
        // The popup opens on every focus gain, whether by keyboard or mouse.
        PopupSmsApi.IsOpen = true;
    }

    private void TxtSmsApi_LostFocus(object sender, RoutedEventArgs e)
    {
        // LostFocus fires before focus settles on its new target. Deferring the check at
        // Background priority lets the focus change finish, so IsKeyboardFocusWithin shows whether
        // the user moved into the list. Closing at once would hide the popup before a click in the
        // list could select anything.
        Dispatcher.BeginInvoke(() =>
        {
            if (!LstSmsApi.IsKeyboardFocusWithin)
                PopupSmsApi.IsOpen = false;
        }, DispatcherPriority.Background);
    }

    private void LstSmsApi_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // SelectionChanged also fires when the selection is cleared, leaving SelectedItem null;
        // the guard skips that case instead of calling ToString on null.
        if (LstSmsApi.SelectedItem != null)
        {
            // The box shows the item's ToString result, so the item type decides the displayed
            // text.
            TxtSmsApi.Text = LstSmsApi.SelectedItem.ToString();
            PopupSmsApi.IsOpen = false;
        }
    }

    /* Pick Number From Events */
    private void TxtPickNumberFrom_GotFocus(object sender, RoutedEventArgs e)
    {
        PopupPickNumberFrom.IsOpen = true;
    }

    private void TxtPickNumberFrom_LostFocus(object sender, RoutedEventArgs e)
    {
        // Same deferred focus check as the SMS API box, applied to this popup.
        Dispatcher.BeginInvoke(() =>
        {
            if (!LstPickNumberFrom.IsKeyboardFocusWithin)
                PopupPickNumberFrom.IsOpen = false;
        }, DispatcherPriority.Background);
    }

    private void LstPickNumberFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (LstPickNumberFrom.SelectedItem != null)
        {
            TxtPickNumberFrom.Text = LstPickNumberFrom.SelectedItem.ToString();
            PopupPickNumberFrom.IsOpen = false;
        }
    }

    /* Send SMS To Events */
    private void TxtSendSmsTo_GotFocus(object sender, RoutedEventArgs e)
    {
        PopupSendSmsTo.IsOpen = true;
    }

    private void TxtSendSmsTo_LostFocus(object sender, RoutedEventArgs e)
    {
        // Deferred for the same reason: an immediate close would swallow clicks into the list.
        Dispatcher.BeginInvoke(() =>
        {
            if (!LstSendSmsTo.IsKeyboardFocusWithin)
                PopupSendSmsTo.IsOpen = false;
        }, DispatcherPriority.Background);
    }

    private void LstSendSmsTo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (LstSendSmsTo.SelectedItem != null)
        {
            TxtSendSmsTo.Text = LstSendSmsTo.SelectedItem.ToString();
            PopupSendSmsTo.IsOpen = false;
        }
    }

    /* Account Group Events */
    private void TxtAccountGroup_GotFocus(object sender, RoutedEventArgs e)
    {
        PopupAccountGroup.IsOpen = true;
    }

    private void TxtAccountGroup_LostFocus(object sender, RoutedEventArgs e)
    {
        Dispatcher.BeginInvoke(() =>
        {
            if (!LstAccountGroup.IsKeyboardFocusWithin)
                PopupAccountGroup.IsOpen = false;
        }, DispatcherPriority.Background);
    }

    private void LstAccountGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A cleared selection leaves the box text as it was.
        if (LstAccountGroup.SelectedItem != null)
        {
            TxtAccountGroup.Text = LstAccountGroup.SelectedItem.ToString();
            PopupAccountGroup.IsOpen = false;
        }
    }

    /* Basis Events */
    private void TxtBasis_GotFocus(object sender, RoutedEventArgs e)
    {
        PopupBasis.IsOpen = true;
    }

    private void TxtBasis_LostFocus(object sender, RoutedEventArgs e)
    {
        Dispatcher.BeginInvoke(() =>
        {
            if (!LstBasis.IsKeyboardFocusWithin)
                PopupBasis.IsOpen = false;
        }, DispatcherPriority.Background);
    }

    private void LstBasis_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (LstBasis.SelectedItem != null)
        {
            TxtBasis.Text = LstBasis.SelectedItem.ToString();
            PopupBasis.IsOpen = false;
        }
    }

    /* Voucher Type Events */
    private void TxtVoucherType_GotFocus(object sender, RoutedEventArgs e)
    {
        PopupVoucherType.IsOpen = true;
    }

    private void TxtVoucherType_LostFocus(object sender, RoutedEventArgs e)
    {
        // Same deferred close as the other dropdowns.
        Dispatcher.BeginInvoke(() =>
        {
            if (!LstVoucherType.IsKeyboardFocusWithin)
                PopupVoucherType.IsOpen = false;
        }, DispatcherPriority.Background);
    }

    private void LstVoucherType_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (LstVoucherType.SelectedItem != null)
        {
            TxtVoucherType.Text = LstVoucherType.SelectedItem.ToString();
            PopupVoucherType.IsOpen = false;
        }
    }

    /* Voucher Series Events */
    private void TxtVoucherSeries_GotFocus(object sender, RoutedEventArgs e)
    {
        PopupVoucherSeries.IsOpen = true;
    }

    private void TxtVoucherSeries_LostFocus(object sender, RoutedEventArgs e)
    {
        Dispatcher.BeginInvoke(() =>
        {
            if (!LstVoucherSeries.IsKeyboardFocusWithin)
                PopupVoucherSeries.IsOpen = false;
        }, DispatcherPriority.Background);
    }

    private void LstVoucherSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (LstVoucherSeries.SelectedItem != null)
        {
            // Choosing an item overwrites any text already typed into the box.
            TxtVoucherSeries.Text = LstVoucherSeries.SelectedItem.ToString();
            PopupVoucherSeries.IsOpen = false;
        }
    }

    /* Browse File */
    private void BtnBrowseFile_Click(object sender, RoutedEventArgs e)
    {
        // PDF is the first filter entry and so the one preselected; the second entry lets any file
        // be chosen.
        var openFileDialog = new OpenFileDialog
        {
            Filter = "PDF Files (*.pdf)|*.pdf|All Files (*.*)|*.*",
            Title = "Select PDF File"
        };

        // ShowDialog returns a nullable bool, and only true counts as confirmed; cancelling or
        // closing the dialog leaves FilePath unchanged.
        if (openFileDialog.ShowDialog() == true)
        {
            // Only the view model property is set here; the text box is never written by this
            // handler.
            vm.FilePath = openFileDialog.FileName;
        }
    }
}
