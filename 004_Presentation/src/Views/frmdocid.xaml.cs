/*
 * Code-behind for a page that captures a tracking status and a tracking number, backed by
 * FrmDocIDViewModel. The constructor makes the view model the DataContext and then configures both
 * entry boxes and their lists from the view model's collections. Picking a status writes it to the
 * box and the view model, closes its popup, and switches the tracking-number box between list
 * picking and free text. Picking a tracking number likewise writes it to both places and closes
 * its popup.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Status of tracking + tracking number entry; existing trackings are picked from a list.
    /// </summary>
    public partial class FrmDocID : Page
    {
        private FrmDocIDViewModel _viewModel;

        public FrmDocID()
        {
            InitializeComponent();

            _viewModel = new FrmDocIDViewModel();
            DataContext = _viewModel;

            // Must run after _viewModel exists, because the lists are bound to its
            // StatusOfTrackingList and TrackingNoList.
            InitializeControls();
        }

        private void InitializeControls()
        {
            LstStatusOfTracking.Visibility = Visibility.Visible;
            // Items is cleared before ItemsSource is set, since WPF throws
            // InvalidOperationException when ItemsSource is assigned while Items still holds
            // entries.
            LstStatusOfTracking.Items.Clear();
            TxtStatusOfTracking.BoxType = BoxTypeEnum.LISTBOXFIELD;
            TxtStatusOfTracking.MaxChar = 40;
            TxtStatusOfTracking.MaxElmt = 4;
            LstStatusOfTracking.ItemsSource = _viewModel.StatusOfTrackingList;
            TxtStatusOfTracking.UpdateListBox(LstStatusOfTracking);
            TxtStatusOfTracking.ShowListAtStartup = true;

            // The tracking number starts as free text of up to 50 characters; its list is bound
            // below but only attached to the box once a status with existing trackings is chosen.
            TxtTrackingNo.BoxType = BoxTypeEnum.TEXTBOXFIELD;
            TxtTrackingNo.MaxChar = 50;

            LstTrackingNo.Visibility = Visibility.Visible;
            LstTrackingNo.Items.Clear();
            LstTrackingNo.ItemsSource = _viewModel.TrackingNoList;
        }

        private void configureTrackingNoAsDropdown()
        {
            TxtTrackingNo.BoxType = BoxTypeEnum.LISTBOXFIELD;
            TxtTrackingNo.MaxChar = 40;
            TxtTrackingNo.MaxElmt = 10;
            TxtTrackingNo.UpdateListBox(LstTrackingNo);
            TxtTrackingNo.ShowListAtStartup = true;
        }

        private void configureTrackingNoAsTextInput()
        {
            TxtTrackingNo.BoxType = BoxTypeEnum.TEXTBOXFIELD;
            TxtTrackingNo.MaxChar = 50;
            TxtTrackingNo.ShowListAtStartup = false;
        }

        private void TxtStatusOfTracking_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtStatusOfTracking_LostFocus(object sender, RoutedEventArgs e) { }
        private void LstStatusOfTracking_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstStatusOfTracking.SelectedItem != null)
            {
                string selectedValue = LstStatusOfTracking.SelectedItem.ToString() ?? "";
                TxtStatusOfTracking.Text = selectedValue;
                _viewModel.StatusOfTracking = selectedValue;
                PopupStatusOfTracking.IsOpen = false;

                // Only the exact strings Existing Open and Existing Closed turn the tracking
                // number into a pick list (MaxChar 40, MaxElmt 10); any other status, including an
                // empty string, reverts it to free text.
                if (selectedValue == "Existing Open" || selectedValue == "Existing Closed")
                    configureTrackingNoAsDropdown();
                else
                    configureTrackingNoAsTextInput();
            }
        }

        private void TxtTrackingNo_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtTrackingNo_LostFocus(object sender, RoutedEventArgs e) { }
        private void LstTrackingNo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstTrackingNo.SelectedItem != null)
            {
                string selectedValue = LstTrackingNo.SelectedItem.ToString() ?? "";
                TxtTrackingNo.Text = selectedValue;
                _viewModel.TrackingNo = selectedValue;
                PopupTrackingNo.IsOpen = false;
            }
        }
    }
}
