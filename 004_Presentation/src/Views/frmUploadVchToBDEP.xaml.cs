/*
 * Sets up a page whose view model supplies option lists for voucher type, series and party filter,
 * plus a party box with a browse helper and two date boxes. Each box and list pair follows the
 * same cycle. Focus opens its popup. Losing focus closes the popup unless keyboard focus has moved
 * into its list. A selection copies the item's text into the box and closes the popup.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Controller.Constants;

namespace Presentation.Views {
    public partial class frmUploadVchToBDEP : Page {
        /// <summary>
        /// Holds the same object as DataContext, typed so the option lists can be read.
        /// </summary>
        private frmUploadVchToBDEPViewModel vm;

        public frmUploadVchToBDEP() {
            InitializeComponent();
            DataContext = new frmUploadVchToBDEPViewModel();
            vm = (frmUploadVchToBDEPViewModel)DataContext;
            // Must run after the view model is set, because it reads the view model's option
            // collections.
            setupPopups();
        }

        private void setupPopups() {
            LstVoucherType.Visibility = Visibility.Visible;
            TxtVoucherType.BoxType = 4;
            TxtVoucherType.MaxChar = 50;
            TxtVoucherType.MaxElmt = 10;
            TxtVoucherType.ShowListAtStartup = true;
            LstVoucherType.Items.Clear();
            // The list is filled once by copying. It is not bound to VoucherTypeOptions, so later
            // changes to that collection are not shown.
            foreach (string d in vm.VoucherTypeOptions) LstVoucherType.Items.Add(d);
            TxtVoucherType.UpdateListBox(LstVoucherType);

            LstVchSeries.Visibility = Visibility.Visible;
            TxtVchSeries.BoxType = 4;
            TxtVchSeries.MaxChar = 50;
            TxtVchSeries.MaxElmt = 10;
            TxtVchSeries.ShowListAtStartup = true;
            LstVchSeries.Items.Clear();
            foreach (string d in vm.VchSeriesOptions) LstVchSeries.Items.Add(d);
            TxtVchSeries.UpdateListBox(LstVchSeries);

            // The date boxes get only a type and a length limit, with no list or popup.
            TxtStartDate.BoxType = 2; TxtStartDate.MaxChar = 10;
            TxtEndDate.BoxType = 2; TxtEndDate.MaxChar = 10;

            LstFilterOnParty.Visibility = Visibility.Visible;
            TxtFilterOnParty.BoxType = 4;
            TxtFilterOnParty.MaxChar = 50;
            TxtFilterOnParty.MaxElmt = 5;
            TxtFilterOnParty.ShowListAtStartup = true;
            LstFilterOnParty.Items.Clear();
            foreach (string d in vm.FilterOnPartyOptions) LstFilterOnParty.Items.Add(d);
            TxtFilterOnParty.UpdateListBox(LstFilterOnParty);

            LstParty.Visibility = Visibility.Visible;
            TxtParty.BoxType = 5;
            TxtParty.MaxChar = 40;
            TxtParty.MaxElmt = 10;
            TxtParty.ShowListAtStartup = true;
            // Unlike the other boxes, the party list comes from a browse helper with MC_MAST,
            // ShowAllMasters off and RecType 10, not from a view model collection.
            TxtParty.MasterType = MasterConstants.MC_MAST;
            var help = new CBrHelp1(); help.MaxElmt = 10; help.ShowAllMasters = false; help.RecType = 10;
            TxtParty.UpdateBrowse(help, false); TxtParty.UpdateListBox(LstParty);
        }

        private void TxtVoucherType_GotFocus(object sender, RoutedEventArgs e) => PopupVoucherType.IsOpen = true;
        /// <summary>
        /// Deferred at Background priority so the new focus target is settled before the check. If
        /// the user tabbed or clicked into the list, the popup stays open so an item can still be
        /// picked.
        /// </summary>
        private void TxtVoucherType_LostFocus(object sender, RoutedEventArgs e) =>
            Dispatcher.BeginInvoke(new System.Action(() => { if (!LstVoucherType.IsKeyboardFocusWithin) PopupVoucherType.IsOpen = false; }), DispatcherPriority.Background);
        private void LstVoucherType_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectedItem can be null, for example after the selection is cleared, so the box
            // text is only overwritten when an item is actually chosen.
            if (LstVoucherType.SelectedItem != null) { TxtVoucherType.Text = LstVoucherType.SelectedItem.ToString(); PopupVoucherType.IsOpen = false; }
        }

        private void TxtVchSeries_GotFocus(object sender, RoutedEventArgs e) => PopupVchSeries.IsOpen = true;
        /// <summary>
        /// Same deferred close as the voucher type box, checked against the series list.
        /// </summary>
        private void TxtVchSeries_LostFocus(object sender, RoutedEventArgs e) =>
            Dispatcher.BeginInvoke(new System.Action(() => { if (!LstVchSeries.IsKeyboardFocusWithin) PopupVchSeries.IsOpen = false; }), DispatcherPriority.Background);
        private void LstVchSeries_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (LstVchSeries.SelectedItem != null) { TxtVchSeries.Text = LstVchSeries.SelectedItem.ToString(); PopupVchSeries.IsOpen = false; }
        }

        private void TxtFilterOnParty_GotFocus(object sender, RoutedEventArgs e) => PopupFilterOnParty.IsOpen = true;
        /// <summary>
        /// Same deferred close, checked against the party filter list.
        /// </summary>
        private void TxtFilterOnParty_LostFocus(object sender, RoutedEventArgs e) =>
            Dispatcher.BeginInvoke(new System.Action(() => { if (!LstFilterOnParty.IsKeyboardFocusWithin) PopupFilterOnParty.IsOpen = false; }), DispatcherPriority.Background);
        private void LstFilterOnParty_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (LstFilterOnParty.SelectedItem != null) { TxtFilterOnParty.Text = LstFilterOnParty.SelectedItem.ToString(); PopupFilterOnParty.IsOpen = false; }
        }

        private void TxtParty_GotFocus(object sender, RoutedEventArgs e) => PopupParty.IsOpen = true;
        /// <summary>
        /// Same deferred close for the party popup, which holds the browse results.
        /// </summary>
        private void TxtParty_LostFocus(object sender, RoutedEventArgs e) =>
            Dispatcher.BeginInvoke(new System.Action(() => { if (!LstParty.IsKeyboardFocusWithin) PopupParty.IsOpen = false; }), DispatcherPriority.Background);
        private void LstParty_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (LstParty.SelectedItem != null) { TxtParty.Text = LstParty.SelectedItem.ToString(); PopupParty.IsOpen = false; }
        }
    }
}
