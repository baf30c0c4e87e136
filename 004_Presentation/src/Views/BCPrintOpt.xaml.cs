/*
 * Sets up a print-options page with two pop-up list inputs, format and item range, filled from
 * BCPrintOptViewModel, plus a numeric copies box. The constructor creates the view model and sets
 * it as DataContext before configuring the controls, which read its lists. Each list box follows
 * one pattern: focus opens its popup, leaving closes it unless focus moved into the list, and a
 * pick copies the text and closes it.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class BCPrintOpt : Page
    {
        /// <summary>
        /// Kept in a field so initializeControls can read its lists without casting DataContext.
        /// </summary>
        private BCPrintOptViewModel _viewModel;

        public BCPrintOpt()
        {
            InitializeComponent();

            _viewModel = new BCPrintOptViewModel();
            DataContext = _viewModel;

            initializeControls();

        }

        private void initializeControls()
        {
            LstFormat.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is set, or WPF throws
            // InvalidOperationException.
            LstFormat.Items.Clear();
            TxtFormat.BoxType = 4;
            TxtFormat.MaxChar = 40;
            TxtFormat.MaxElmt = 6;
            LstFormat.ItemsSource = _viewModel.FormatList;   // ← bind
            TxtFormat.UpdateListBox(LstFormat);
            TxtFormat.ShowListAtStartup = true;

            LstItemRange.Visibility = Visibility.Visible;
            LstItemRange.Items.Clear();
            TxtItemRange.BoxType = 4;
            TxtItemRange.MaxChar = 40;
            TxtItemRange.MaxElmt = 4;
            LstItemRange.ItemsSource = _viewModel.ItemRangeList;   // ← bind
            TxtItemRange.UpdateListBox(LstItemRange);
            TxtItemRange.ShowListAtStartup = true;


            // Same BoxType as the Qty column on the stock-status grid; input is capped at four
            // characters.
            TxtNoOfCopies.BoxType = 1;
            TxtNoOfCopies.MaxChar = 4;


        }

        private void TxtFormat_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupFormat.IsOpen = true;
        }

        private void TxtFormat_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred to Background priority so the check sees where focus has settled; a click
            // into the list keeps the popup open.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstFormat.IsKeyboardFocusWithin)
                {
                    PopupFormat.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstFormat.SelectedItem != null)
            {
                // Unlike the stock-status page, focus is not returned to the box after a pick.
                TxtFormat.Text = LstFormat.SelectedItem.ToString();
                PopupFormat.IsOpen = false;
            }
        }

        private void TxtItemRange_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupItemRange.IsOpen = true;
        }

        private void TxtItemRange_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as the format box, applied to the item-range list.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!LstItemRange.IsKeyboardFocusWithin)
                {
                    PopupItemRange.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstItemRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstItemRange.SelectedItem != null)
            {
                TxtItemRange.Text = LstItemRange.SelectedItem.ToString();
                PopupItemRange.IsOpen = false;
            }
        }
    }
}
