/*
 * Code-behind for the e-way bill configuration page. The constructor creates the view model, makes
 * it the DataContext and themes the page and each popup card and list. It then sets up the input
 * boxes: text and number types, length limits, and three list boxes fed from the view model's
 * collections. The PIN code box only accepts digits when typed or pasted, and warns on focus loss
 * unless it holds exactly six characters. Enter in From Place or PIN code moves focus on, asking
 * first if the box is blank, and F2 anywhere on the page runs the view model's save command.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Controller.Enum;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views;

public partial class frmEWayBillConfig : Page
{
    /// <summary>
    /// Created in the constructor before InitializeControls, which reads its list collections, and
    /// used later by the F2 handler.
    /// </summary>
    EWayBillConfigurationViewModel vm;
    /// <summary>
    /// Set while the PIN warning is showing and cleared only after the deferred refocus runs, so
    /// any LostFocus raised in between returns early instead of warning again.
    /// </summary>
    bool _validatingPinCode = false;
    public frmEWayBillConfig()
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        ThemeManager.Attach(PopupApplicableTransactionCard);
        ThemeManager.Attach(LstApplicableTransaction);
        ThemeManager.Attach(PopupAmountApplicableTypeCard);
        ThemeManager.Attach(LstAmountApplicableType);
        ThemeManager.Attach(PopupPrintFormatCard);
        ThemeManager.Attach(LstPrintFormat);

        // Must be built before InitializeControls runs, because the three list boxes take their
        // ItemsSource from this instance.
        vm = new EWayBillConfigurationViewModel();
        DataContext = vm;

        // Initialize controls
        InitializeControls();

        // Set focus on first control
        Loaded += (s, e) => TxtFromPlace.Focus();

        // Add keyboard shortcut for Save (F2)
        PreviewKeyDown += FrmEWayBillConfig_PreviewKeyDown;
    }

    private void InitializeControls()
    {
        // Set up QuaraNex controls
        TxtFromPlace.BoxType = CrossCutting.Enum.enmBoxType.Text;
        TxtFromPlace.MaxChar = 50;

        TxtPinCode.MaxChar = 6;

        // Attach events for PIN code validation
        TxtPinCode.PreviewTextInput += TxtPinCode_PreviewTextInput;
        TxtPinCode.LostFocus += TxtPinCode_LostFocus;

        // Allow only numeric input for PIN code
        DataObject.AddPastingHandler(TxtPinCode, TxtPinCode_Pasting);


        // Set up Amount B2B B2C - Use numeric input
        if (TxtAmountB2BB2C != null)
            TxtAmountB2BB2C.BoxType = CrossCutting.Enum.enmBoxType.Number;

        // Set up Amount B2B B2C 2 - Use numeric input
        if (TxtAmountB2BB2C2 != null)
            TxtAmountB2BB2C2.BoxType = CrossCutting.Enum.enmBoxType.Number;
        if (TxtDistanceKM != null)
            TxtDistanceKM.BoxType = CrossCutting.Enum.enmBoxType.Number;

        // Set up Applicable Transaction (only 3 items)
        if (TxtApplicableTransaction != null && LstApplicableTransaction != null)
        {
            // Clear existing items
            LstApplicableTransaction.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is assigned, since WPF throws
            // InvalidOperationException when ItemsSource is set on a list that still holds direct
            // items.
            LstApplicableTransaction.Items.Clear();

            TxtApplicableTransaction.BoxType = CrossCutting.Enum.enmBoxType.List;
            TxtApplicableTransaction.MaxChar = 25;
            TxtApplicableTransaction.MaxElmt = 3; // Only 3 items
            LstApplicableTransaction.ItemsSource = vm.ApplicableTransactionList;

            // Called after ItemsSource is assigned, so the box is linked to a list that already
            // has its source.
            TxtApplicableTransaction.UpdateListBox(LstApplicableTransaction);
            TxtApplicableTransaction.ShowListAtStartup = true;
        }

        if (TxtAmountApplicableType != null && LstAmountApplicableType != null)
        {
            LstAmountApplicableType.Visibility = Visibility.Visible;
            LstAmountApplicableType.Items.Clear();
            TxtAmountApplicableType.BoxType = CrossCutting.Enum.enmBoxType.List;
            TxtAmountApplicableType.MaxChar = 25;
            TxtAmountApplicableType.MaxElmt = 3;
            LstAmountApplicableType.ItemsSource = vm.AmountApplicableTypeList;
            TxtAmountApplicableType.UpdateListBox(LstAmountApplicableType);
            TxtAmountApplicableType.ShowListAtStartup = true;
        }
        if (TxtPrintFormat != null && LstPrintFormat != null)
        {
            LstPrintFormat.Visibility = Visibility.Visible;
            LstPrintFormat.Items.Clear();
            TxtPrintFormat.BoxType = CrossCutting.Enum.enmBoxType.List;
            TxtPrintFormat.MaxChar = 25;
            TxtPrintFormat.MaxElmt = 3;
            LstPrintFormat.ItemsSource = vm.PrintFormatList;

            TxtPrintFormat.UpdateListBox(LstPrintFormat);
            TxtPrintFormat.ShowListAtStartup = true;
        }
    }

    private void TxtPinCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Allow only numeric input
        e.Handled = !IsNumeric(e.Text);
    }

    private void TxtPinCode_LostFocus(object sender, RoutedEventArgs e)
    {
        if (_validatingPinCode) return;

        // A null Text gives a null value, which the emptiness test below treats like an empty box,
        // so no warning is shown.
        string value = TxtPinCode.Text?.Trim();

        // Only validate if user typed something
        if (!string.IsNullOrEmpty(value) && value.Length > 0 && value.Length != 6)
        {
            // Only length is checked here, because typing and pasting already filter out
            // non-digits. For example, "12345" (5) warns, "123456" passes, and an empty box is
            // allowed.
            _validatingPinCode = true;

            PopupService.Instance.ShowWarning("Validation Error", "Pin Code must be exactly 6 digits.", null);

            // Focus is restored through the dispatcher at Input priority instead of directly, so
            // it runs after the current focus change finishes. The guard flag is cleared only once
            // that has happened.
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    TxtPinCode.Focus();
                    _validatingPinCode = false;
                }),
                System.Windows.Threading.DispatcherPriority.Input);
        }

        // Allow empty → do nothing
    }

    private void TxtPinCode_Pasting(object sender, DataObjectPastingEventArgs e)
    {
        if (e.DataObject.GetDataPresent(typeof(string)))
        {
            // A paste is rejected if the text has any character outside 0-9, is empty, or is
            // longer than six. For example, "560 001" fails because of the space.
            string pastedText = (string)e.DataObject.GetData(typeof(string));
            // Check if pasted text is numeric
            if (!IsNumeric(pastedText) || pastedText.Length > 6)
            {
                e.CancelCommand();
            }
        }
        else
        {
            // Clipboard data with no string form is always refused.
            e.CancelCommand();
        }
    }

    private bool IsNumeric(string text)
    {
        // Needs at least one ASCII digit and nothing else, so an empty string returns false.
        return Regex.IsMatch(text, "^[0-9]+$");
    }

    private void FrmEWayBillConfig_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.F2)
        {
            // Save runs only when its command allows it. The key is still marked handled either
            // way, so F2 never reaches the focused control.
            if (vm.SaveCommand.CanExecute(null))
            {
                vm.SaveCommand.Execute(null);
            }
            e.Handled = true;
        }
    }

    // ─── Additional Event Handlers ───────────────────────────────────────────
    private void TxtFromPlace_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            if (String.IsNullOrWhiteSpace(TxtFromPlace.Text))
            {
                // Answering No leaves focus in From Place and swallows the Enter key.
                if (!PopupService.Instance.AskYesNo("From Place is not specified. Would you like to Continue?", "Warning !"))
                {
                    e.Handled = true;
                    return;
                }
            }

            TxtPinCode.Focus();
            e.Handled = true;
        }
    }

    private void TxtPinCode_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            if (String.IsNullOrWhiteSpace(TxtPinCode.Text))
            {
                if (!PopupService.Instance.AskYesNo("PIN Code is not specified. Would you like to Continue?", "Warning !"))
                {
                    e.Handled = true;
                    return;
                }
            }

            // After the PIN code, focus goes to the first amount box.
            TxtAmountB2BB2C.Focus();
            e.Handled = true;
        }
    }

    private void TxtPinCode_MyPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Only the first character is tested. char.IsDigit also accepts non-ASCII decimal digits,
        // which IsNumeric's 0-9 pattern rejects.
        if (!char.IsDigit(e.Text[0]))
        {
            e.Handled = true;
        }
    }
}
