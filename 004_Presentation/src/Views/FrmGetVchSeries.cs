/*
 * Lets the user pick a voucher series from a popup list attached to a text box, and keeps the
 * chosen value in FrmGetVchSeriesViewModel.SelectedSeries, whether it was typed or picked from the
 * list. The constructor binds the box to the view model's default series list. configure, called
 * afterwards, can swap in captions, a new list and a box type, where type 0 stops the popup from
 * opening on focus. A close request from the view model navigates back through the shared
 * navigation service.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmGetVchSeries : Page
    {
        private FrmGetVchSeriesViewModel vm;
        /// <summary>
        /// Cleared by configure when boxType is 0. Nothing in this class sets it back to true, so a
        /// later configure call with another type still leaves the popup suppressed.
        /// </summary>
        private bool _showPopup = true;

        public FrmGetVchSeries()
        {
            InitializeComponent();
            
            vm = new FrmGetVchSeriesViewModel();
            this.DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            
            // Has to run after the view model exists, because it binds the list to vm.SeriesList.
            initializeControls();
        }

        /// <summary>
        /// Configure the page dynamically for different voucher types
        /// </summary>
        public void configure(string titleText, string voucherTypeCaption, string selectSeriesLabel, 
            ObservableCollection<string> seriesList = null, int boxType = 4)
        {
            vm.TitleText = titleText;
            vm.VoucherTypeCaption = voucherTypeCaption;
            vm.SelectSeriesLabel = selectSeriesLabel;
            
            if (seriesList != null)
            {
                vm.SeriesList = seriesList;
                // The list was bound to the previous SeriesList instance in initializeControls, so
                // it is rebound to the new collection and the text box is given the list again.
                LstSelectSeries.ItemsSource = vm.SeriesList;
                TxtSelectSeries.UpdateListBox(LstSelectSeries);
            }

            TxtSelectSeries.BoxType = boxType;
            if (boxType == 0)
            {
                _showPopup = false;
                PopSelectSeries.IsOpen = false;
            }
        }

        private void initializeControls()
        {
            LstSelectSeries.Visibility = System.Windows.Visibility.Visible;
            LstSelectSeries.Items.Clear();

            TxtSelectSeries.BoxType = 4;
            TxtSelectSeries.MaxChar = 50;
            TxtSelectSeries.MaxElmt = 10;
            LstSelectSeries.ItemsSource = vm.SeriesList;

            TxtSelectSeries.UpdateListBox(LstSelectSeries);
            TxtSelectSeries.ShowListAtStartup = true;

            TxtSelectSeries.MyTextChanged += (s, e) =>
            {
                // Typed text is pushed on every change, so SelectedSeries can hold text that is
                // not in the list.
                vm.SelectedSeries = TxtSelectSeries.Text;
            };
        }

        private void TxtSelectSeries_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_showPopup)
            {
                PopSelectSeries.IsOpen = true;
            }
        }

        private void TxtSelectSeries_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void LstSelectSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstSelectSeries.SelectedItem != null)
            {
                TxtSelectSeries.Text = LstSelectSeries.SelectedItem.ToString();
                vm.SelectedSeries = LstSelectSeries.SelectedItem.ToString();
                PopSelectSeries.IsOpen = false;
            }
        }
    }
}
