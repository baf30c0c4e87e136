/*
 * Code-behind for the email page. The constructor builds the view model from the voucher and
 * report arguments, works out whether the "Party Wise" share basis applies, and wires a timer that
 * rotates status captions while the view model reports a send in progress. On Loaded, the ShareAs
 * and ShareBasis lists are filled and focus goes to ShareAs. The focus handlers open each popup on
 * entry and close it on exit unless focus moved into its list. F2 runs the send command, and
 * Escape closes the page after a confirmation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views;

public partial class frmEmail : Page
{
    /// <summary>
    /// Created in the constructor, then started and stopped only by the view model's sending
    /// events.
    /// </summary>
    private DispatcherTimer? _captionTimer;
    private int _captionIndex;
    private static readonly string[] _captions =
    {
        "Sending Email...",
        "Connecting to server...",
        "Preparing attachments...",
        "Delivering message...",
        "Almost there..."
    };

    // ─── Private fields ────────────────────────────────────────────────────────
    private bool showToPartySection;

    // ─── Constructor ───────────────────────────────────────────────────────────
    public frmEmail(
        long vchCode = 0,
        string pdfFilePath = "",
        int repId = 0,
        int accPrintStyle = 0,
        bool isFromReport = false,
        int singleAccCode = 0)
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        ThemeManager.Attach(PopupShareAsCard);
        ThemeManager.Attach(PopupShareBasisCard);

        // -----------------------------
        // VIEWMODEL
        // -----------------------------
        var vm = new frmEmailViewModel(
            vchCode,
            pdfFilePath,
            repId,
            accPrintStyle,
            isFromReport,
            singleAccCode);

        // showToPartySection, computed just below, is read later by InitializeShareBasisDropdown.
        // That works because Loaded fires after the constructor has finished.
        DataContext = vm;

        // -----------------------------
        // SECTION VISIBILITY
        // -----------------------------
        showToPartySection =
            (
                repId == 12 || // Party Ledger
                repId == 3 || // BillWise
                repId == 5 || // BillWiseCumulative
                repId == 4    // BillWiseSummary
            )
            &&
            accPrintStyle == 2; // IndvParty

        // -----------------------------
        // ASYNC DISPATCH CAPTION
        // -----------------------------
        _captionTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
        _captionTimer.Tick += (s, e) =>
        {
            // The index wraps around the five captions. For example, from index 4, (4+1) % 5 = 0
            // brings back "Sending Email...". The first tick after a start shows the second
            // caption two seconds in.
            _captionIndex = (_captionIndex + 1) % _captions.Length;
            SendingCaption.Text = _captions[_captionIndex];
        };

        vm.StartSendingRequested += () =>
        {
            // Resetting the index makes each send start from the first caption, whatever the
            // previous send left behind.
            _captionIndex = 0;
            SendingCaption.Text = _captions[0];
            _captionTimer.Start();
        };
        vm.CompleteSendingRequested += () =>
        {
            // Stopping the timer and restoring the first caption leaves the display ready for the
            // next send.
            _captionTimer.Stop();
            SendingCaption.Text = _captions[0];
        };

        TxtTo.MakeTextAllSmall = true;
        TxtCC.MakeTextAllSmall = true;
        TxtCCPartyWise.MakeTextAllSmall = true;
        TxtBCCPartyWise.MakeTextAllSmall = true;
        TxtBCC.MakeTextAllSmall = true;

        Loaded += FrmEmail_Loaded;
    }

    private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.F2)
        {
            // Execute transmission if the prerequisites are met.
            if (this.DataContext is frmEmailViewModel vm)
            {
                // If sendCommand is null, the null-conditional yields null, which is not equal to
                // true, so nothing runs.
                if (vm.sendCommand?.CanExecute(null) == true)
                {
                    vm.sendCommand.Execute(null);
                }
            }

            e.Handled = true;
        }
        else if (e.Key == Key.Escape)
        {
            // Close this form only if the user answers Yes to a confirmation prompt.
            if (PopupService.Instance.AskYesNo("Would you like to close the form?", "Confirm"))
            {
                // The page is closed by its type only after the user answers Yes. Escape is marked
                // handled either way.
                Presentation.Services.NavigationService.Instance.ClosePage(typeof(frmEmail));
            }

            e.Handled = true;
        }
    }

    // ─── Loaded ────────────────────────────────────────────────────────────────
    private void FrmEmail_Loaded(object sender, RoutedEventArgs e)
    {
        // Initialize ShareAs dropdown
        InitializeShareAsDropdown();

        // Initialize ShareBasis dropdown
        InitializeShareBasisDropdown();

        // Set focus
        TxtShareAs.Focus();
    }

    // ─── ShareAs Combo ──────────────────────────────────────────────────────────
    private void InitializeShareAsDropdown()
    {
        // Clearing first stops repeated Loaded events, such as when the page is shown again, from
        // adding duplicate items.
        LstShareAs.Items.Clear();

        LstShareAs.Items.Add("PDF");

        TxtShareAs.BoxType = CrossCutting.Enum.enmBoxType.List;
        TxtShareAs.MaxChar = 25;
        TxtShareAs.MaxElmt = 2;
        TxtShareAs.UpdateListBox(LstShareAs);
        TxtShareAs.ShowListAtStartup = true;
    }

    // ─── ShareBasis Combo ───────────────────────────────────────────────────────
    private void InitializeShareBasisDropdown()
    {
        LstShareBasis.Items.Clear();

        // For example, repId 12 with accPrintStyle 2 gives two items with "Party Wise" first and
        // MaxElmt 2. Any other combination gives only "As Specified Below" and MaxElmt 1.
        if (showToPartySection)
            LstShareBasis.Items.Add("Party Wise");

        LstShareBasis.Items.Add("As Specified Below");

        TxtShareBasis.BoxType = CrossCutting.Enum.enmBoxType.List;
        TxtShareBasis.MaxChar = 25;
        TxtShareBasis.MaxElmt = LstShareBasis.Items.Count;
        TxtShareBasis.UpdateListBox(LstShareBasis);
        TxtShareBasis.ShowListAtStartup = true;
    }

    private void TxtShareAs_GotFocus(object sender, RoutedEventArgs e)
    {
        PopupShareAs.IsOpen = true;
    }

    private void TxtShareAs_LostFocus(object sender, RoutedEventArgs e)
    {
        // The check is deferred to Background priority so that focus has settled first. If focus
        // moved into the list itself, the popup stays open so an item can be picked.
        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
        {
            if (!LstShareAs.IsKeyboardFocusWithin)
                PopupShareAs.IsOpen = false;
        }), DispatcherPriority.Background);
    }

    private void TxtShareBasis_GotFocus(object sender, RoutedEventArgs e)
    {
        PopupShareBasis.IsOpen = true;
    }


    private void TxtShareBasis_LostFocus(object sender, RoutedEventArgs e)
    {
        // Same deferred check as ShareAs, applied to the share-basis list and popup.
        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
        {
            if (!LstShareBasis.IsKeyboardFocusWithin)
                PopupShareBasis.IsOpen = false;
        }), DispatcherPriority.Background);
    }
}
