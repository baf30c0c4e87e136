using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Presentation.Views
{
    public partial class FrmSelectVch : Page
    {
        private FrmSelectVchViewModel vm;

        public FrmSelectVch()
        {
            InitializeComponent();
            this.DataContext = new FrmSelectVchViewModel();
            vm = (FrmSelectVchViewModel)this.DataContext;
            // Must run after vm is assigned, because initializeControls binds the list to
            // vm.VoucherSeriesList.
            initializeControls();
        }

        private void initializeControls()
        {
            // Voucher Series Field - Editable with suggestion list
            TxtVoucherSeries.BoxType = 4; // 4 = Editable with suggestion list
            TxtVoucherSeries.MaxChar = 50;
            LstVoucherSeries.Visibility = Visibility.Visible;
            // WPF requires Items to be empty before ItemsSource is set, otherwise assigning
            // ItemsSource throws.
            LstVoucherSeries.Items.Clear();
            LstVoucherSeries.ItemsSource = vm.VoucherSeriesList;
            TxtVoucherSeries.UpdateListBox(LstVoucherSeries);
            TxtVoucherSeries.ShowListAtStartup = true;

            // Starting Date Field - Date validated
            TxtStartingDate.BoxType = 2; // 2 = Date validated (DD-MMM-YYYY)
            TxtStartingDate.MaxChar = 10;

            // Ending Date Field - Date validated
            TxtEndingDate.BoxType = 2; // 2 = Date validated (DD-MMM-YYYY)
            TxtEndingDate.MaxChar = 10;

            // Note: DataGrid is display-only, no selection handling needed
        }

        #region Field Event Handlers

        private void TxtVoucherSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            // Open popup when field gets focus
            PopupVoucherSeries.IsOpen = true;


        }

        private void TxtVoucherSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Small delay to check if focus is moving to the dropdown list
            Dispatcher.BeginInvoke(new System.Action(() => {
                // Deferred to Background priority so the focus change has finished. If focus went
                // into the list, the popup stays open so the click can select an item.
                if (!LstVoucherSeries.IsKeyboardFocusWithin)
                {
                    PopupVoucherSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);

        }

        #endregion

        #region ListBox Event Handlers

        /// <summary>
        /// A null selection, such as while the list is being reset, leaves the text and popup
        /// untouched.
        /// </summary>
        private void LstVoucherSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handle voucher series selection from ListBox
            if (LstVoucherSeries.SelectedItem != null)
            {
                // Update the QuaraNex field
                TxtVoucherSeries.Text = LstVoucherSeries.SelectedItem.ToString();

                // Close the popup
                PopupVoucherSeries.IsOpen = false;
            }
        }

        #endregion
    }
}
