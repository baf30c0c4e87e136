/*
 * Code-behind for a WPF page that sets up bulk voucher sync. It follows the master page's pattern,
 * and also listens to each row in VoucherLeft and VoucherRight. When a row's SeriesMode becomes
 * "Selected Series", it asks the view model to open the series picker. When the view model reports
 * IsPopupOpen as false, focus is put back on the page so that its key handler receives keys again.
 * Escape and F2 check the popup state before acting on the page.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmDataSyncBulkVouchers : Page
    {
        private frmDataSyncBulkVouchersViewModel vm;

        public frmDataSyncBulkVouchers()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new frmDataSyncBulkVouchersViewModel();
            DataContext = vm;

            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // Subscribe each row's PropertyChanged to detect mode changes
            foreach (var row in vm.VoucherLeft)  row.PropertyChanged += voucherRow_PropertyChanged;
            // Only rows already in the two collections at this point get the handler.
            foreach (var row in vm.VoucherRight) row.PropertyChanged += voucherRow_PropertyChanged;

            vm.PropertyChanged += (s, e) =>
            {
                // Runs only on a change to false, so opening the popup does not move focus.
                if (e.PropertyName == "IsPopupOpen" && !vm.IsPopupOpen)
                    restorePageFocus();
            };

            KeyDown += page_KeyDown;
        }

        // ── Series popup QuaraNex init ────────────────────────────────

        private void seriesText_Loaded(object sender, RoutedEventArgs e)
        {
            // Configured like the master page's scope boxes, but fed from the row's SeriesOptions.
            if (sender is not QuaraNex txt || txt.DataContext is not VoucherSyncItem item) return;

            txt.BoxType    = 4;
            txt.MaxElmt    = 5;
            txt.ShowListAtStartup = true;

            var lb = findSeriesListBox(txt);
            if (lb == null) return;
            lb.Items.Clear();
            // Items are cleared first, so a repeated Loaded does not add the options twice.
            foreach (string opt in item.SeriesOptions) lb.Items.Add(opt);
            txt.UpdateListBox(lb);
        }

        private void seriesText_GotFocus(object sender, RoutedEventArgs e)
        {

            var popup = findSeriesPopup(sender as QuaraNex);
            if (popup != null) popup.IsOpen = true;
        }

        private void seriesText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Defer one dispatcher cycle before checking whether
            // popup content is still focused.
            var popup = findSeriesPopup(sender as QuaraNex);
            if (popup == null) return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (popup.Child is FrameworkElement f && f.IsKeyboardFocusWithin)
                    return; // focus moved into popup content
                popup.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        // ── Series row PropertyChanged — open series picker on "Selected Series" ──

        private void voucherRow_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Any other property, a sender that is not a VoucherSyncItem, or any other mode value
            // is ignored. The picker is then opened on a later dispatcher pass, not inside the
            // property change notification.
            if (e.PropertyName != "SeriesMode") return;
            if (sender is not VoucherSyncItem item) return;
            if (item.SeriesMode != "Selected Series") return;
            // Defer one dispatcher cycle
            Dispatcher.BeginInvoke(new Action(() => vm.OpenSeriesPicker(item)),
                System.Windows.Threading.DispatcherPriority.Background);
        }

        // ── Popup helpers ─────────────────────────────────────────────

        private static Popup? findSeriesPopup(QuaraNex? txt)
        {
            // Expects the QuaraNex and its Popup to share a parent Grid, and takes the first Popup
            // in it.
            if (txt?.Parent is Grid grid)
                foreach (var child in grid.Children)
                    if (child is Popup p) return p;
            return null;
        }

        private static ListBox? findSeriesListBox(QuaraNex txt)
        {
            var popup = findSeriesPopup(txt);
            // Requires the Popup's child to be a Border holding a ListBox; otherwise null.
            if (popup?.Child is Border border && border.Child is ListBox lb) return lb;
            return null;
        }


        /// <summary>
        /// Closing goes through the view model, which in turn triggers the focus restore in the
        /// constructor handler.
        /// </summary>
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e) =>
            vm.ClosePopup();

        // After the popup closes, return focus to the page.
        private void restorePageFocus()
        {
            // Focus() and Keyboard.Focus have no effect on an element that is not focusable, so
            // Focusable is set first. Input priority lets the closing popup finish before focus
            // moves.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Focusable = true;
                Focus();
                Keyboard.Focus(this);
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void page_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // While a popup is open, Escape only closes it. A second Escape is needed to leave
                // the page.
                if (vm.IsPopupOpen) { vm.ClosePopup(); e.Handled = true; return; }
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                // Returns without setting Handled, so F2 keeps routing while a popup is open.
                if (vm.IsPopupOpen) return;
                if (vm.OkCommand.CanExecute(null)) vm.OkCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
