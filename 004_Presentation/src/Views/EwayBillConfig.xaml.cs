/*
 * Code-behind for a configuration page whose three dropdown fields are each a text box paired with
 * a popup list. The constructor creates the view model, then fills each list from the view model's
 * option collections and sets input kinds on the text boxes. Focusing a text box opens its popup,
 * and losing focus closes it unless the list now holds keyboard focus. Double-clicking a list item
 * writes it to both the text box and the matching view model property, and the pin code box gets a
 * digit check on typed input.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class EwayBillConfig : Page
    {
        /// <summary>
        /// Kept as a field so the event handlers can push selections into the same instance that
        /// serves as the DataContext.
        /// </summary>
        private EwayBillConfigViewModel viewModel;

        public EwayBillConfig()
        {
            InitializeComponent();
            
            // Must be assigned before PopulateDropdowns, which returns early while this field is
            // null and reads its option lists.
            viewModel = new EwayBillConfigViewModel();
            this.DataContext = viewModel;
            
            PopulateDropdowns();

            // Set BoxType for Custom Controls
            TxtPinCode.MaxChar = 8;
            TxtAmountB2BB2C.BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.Amount;
            TxtAmountB2BB2C2.BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.Amount;
            TxtDistanceKM.BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.Amount;
        }

        private void PopulateDropdowns()
        {
            // Nothing is filled if the view model is missing, so the lists stay empty.
            if (viewModel == null) return;

            // Populate Applicable Transactions Dropdown
            LstApplicableTransactions.Visibility = Visibility.Visible;
            TxtApplicableTransactions.BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.Dropdown;
            TxtApplicableTransactions.MaxElmt = 10;
            TxtApplicableTransactions.ShowListAtStartup = true;
            // Cleared first so that a repeated call replaces the entries rather than appending
            // duplicates.
            LstApplicableTransactions.Items.Clear();
            foreach (var item in viewModel.ApplicableTransactionsOptions)
            {
                LstApplicableTransactions.Items.Add(item);
            }
            // Handed the list only after it is filled, so the control receives the complete set of
            // options.
            TxtApplicableTransactions.UpdateListBox(LstApplicableTransactions);

            // Populate Amount Applicable Dropdown
            LstAmountApplicable.Visibility = Visibility.Visible;
            TxtAmountApplicable.BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.Dropdown;
            TxtAmountApplicable.MaxElmt = 10;
            TxtAmountApplicable.ShowListAtStartup = true;
            LstAmountApplicable.Items.Clear();
            foreach (var item in viewModel.AmountApplicableOptions)
            {
                LstAmountApplicable.Items.Add(item);
            }
            // Same sequence as above: configure the box, refill the list, then hand it over.
            TxtAmountApplicable.UpdateListBox(LstAmountApplicable);

            // Populate Print Format Dropdown
            LstPrintFormat.Visibility = Visibility.Visible;
            TxtPrintFormat.BoxType = Presentation.Controls.QuaraNex.BoxTypeEnum.Dropdown;
            TxtPrintFormat.MaxElmt = 10;
            TxtPrintFormat.ShowListAtStartup = true;
            LstPrintFormat.Items.Clear();
            foreach (var item in viewModel.PrintFormatOptions)
            {
                LstPrintFormat.Items.Add(item);
            }
            TxtPrintFormat.UpdateListBox(LstPrintFormat);
        }

        private void TxtApplicableTransactions_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opening on focus shows the options as soon as the user enters the field.
            PopupApplicableTransactions.IsOpen = true;
        }

        private void TxtApplicableTransactions_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check is queued at Background priority so it runs after focus has moved. If it
            // ran immediately, focus would not yet be in the list and the popup would close before
            // the user could pick an item.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                // Leaves the popup open when focus went into the list itself, for example when the
                // user clicks an item.
                if (!LstApplicableTransactions.IsKeyboardFocusWithin)
                {
                    PopupApplicableTransactions.IsOpen = false;
                }
            }));
        }

        private void LstApplicableTransactions_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Ignores the double-click when nothing is selected.
            if (LstApplicableTransactions.SelectedItem != null)
            {
                string selected = LstApplicableTransactions.SelectedItem.ToString();
                TxtApplicableTransactions.Text = selected;
                // Both the visible text and the view model property are updated before the popup
                // closes.
                if (viewModel != null) viewModel.ApplicableTransactions = selected;
                PopupApplicableTransactions.IsOpen = false;
            }
        }

        private void TxtAmountApplicable_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupAmountApplicable.IsOpen = true;
        }

        private void TxtAmountApplicable_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                if (!LstAmountApplicable.IsKeyboardFocusWithin)
                {
                    PopupAmountApplicable.IsOpen = false;
                }
            }));
        }

        private void LstAmountApplicable_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (LstAmountApplicable.SelectedItem != null)
            {
                string selected = LstAmountApplicable.SelectedItem.ToString();
                TxtAmountApplicable.Text = selected;
                if (viewModel != null) viewModel.AmountApplicable = selected;
                PopupAmountApplicable.IsOpen = false;
            }
        }

        private void TxtPrintFormat_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupPrintFormat.IsOpen = true;
        }

        private void TxtPrintFormat_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                if (!LstPrintFormat.IsKeyboardFocusWithin)
                {
                    PopupPrintFormat.IsOpen = false;
                }
            }));
        }

        private void LstPrintFormat_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (LstPrintFormat.SelectedItem != null)
            {
                string selected = LstPrintFormat.SelectedItem.ToString();
                TxtPrintFormat.Text = selected;
                if (viewModel != null) viewModel.PrintFormat = selected;
                PopupPrintFormat.IsOpen = false;
            }
        }

        private void TxtPinCode_MyPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the composed text is examined, and when it is not a
            // digit the event is marked handled.
            if (!char.IsDigit(e.Text[0])) e.Handled = true;
        }
    }
}
