/*
 * Prepares the voucher-import detail page with three length-limited text inputs and a series
 * input. The series choices come from vm.SeriesList through LstSelectTheSeries, which is shown in
 * PopupSelectTheSeries. The popup opens when the series input gains focus and closes when focus
 * leaves both the input and the list. Picking an item copies its text into the input and closes
 * the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.ViewModels;
using CommonText = Presentation.Controls.QuaraNex;

namespace Presentation.Views
{
    public partial class FrmImportVchFromBDEPDet : Page
    {
        private FrmImportVchFromBDEPDetViewModel vm;

        public FrmImportVchFromBDEPDet()
        {
            InitializeComponent();
            vm = new FrmImportVchFromBDEPDetViewModel();
            DataContext = vm;
            initializeControls();
        }

        private void initializeControls()
        {
            TxtVoucherToBeSavedAs.BoxType = Presentation.Controls.QuaraNex.InputBoxType.TextBox;
            TxtVoucherToBeSavedAs.MaxChar = 100;
            // Items is cleared before ItemsSource is set, since WPF rejects ItemsSource while
            // Items holds entries.
            LstSelectTheSeries.Visibility = Visibility.Visible;
            LstSelectTheSeries.Items.Clear();
            TxtSelectTheSeries.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
            TxtSelectTheSeries.MaxChar = 100;
            TxtSelectTheSeries.MaxElmt = 10;
            LstSelectTheSeries.ItemsSource = vm.SeriesList;
            TxtSelectTheSeries.UpdateListBox(LstSelectTheSeries);
            TxtSelectTheSeries.ShowListAtStartup = true;
            TxtSpecifyPath.BoxType = Presentation.Controls.QuaraNex.InputBoxType.TextBox;
            TxtSpecifyPath.MaxChar = 40;
            TxtSpecifyReasonForRejection.BoxType = Presentation.Controls.QuaraNex.InputBoxType.TextBox;
            TxtSpecifyReasonForRejection.MaxChar = 250;
        }

        private void TxtSelectTheSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectTheSeries.IsOpen = true;
        }

        private void TxtSelectTheSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Waits for Background priority so the focus change has finished. If focus went into
            // the list itself, the popup stays open so the item can still be chosen.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSelectTheSeries.IsKeyboardFocusWithin)
                {
                    PopupSelectTheSeries.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void LstSelectTheSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null SelectedItem, as when the selection is cleared, changes nothing.
            if (LstSelectTheSeries.SelectedItem != null)
            {
                TxtSelectTheSeries.Text = LstSelectTheSeries.SelectedItem.ToString();
                PopupSelectTheSeries.IsOpen = false;
            }
        }

        private void DgVoucherList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
