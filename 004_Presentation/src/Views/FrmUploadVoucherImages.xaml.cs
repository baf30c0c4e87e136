/*
 * Shows a page for choosing a voucher type and series, with each choice made in a text box backed
 * by a popup list. Both text boxes are bound two-way to the view model, so typing or clicking a
 * list entry updates it at once. The series list is filled item by item and rebuilt whenever the
 * voucher type or the series options change. The page subscribes to the shared popup service only
 * while loaded, closing its own dropdowns when another popup is requested. Escape navigates back,
 * and F2 triggers save, as does the view model's close request.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmUploadVoucherImages : Page
    {
        private FrmUploadVoucherImagesViewModel vm;
        /// <summary>
        /// Kept so the exact delegate added in Loaded can be removed in Unloaded.
        /// </summary>
        private EventHandler<PopupEventArgs> _popupRequestedHandler;

        public FrmUploadVoucherImages() : this(false) { }

        public FrmUploadVoucherImages(bool isMasterMode)
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupVoucherTypeCard);
            Services.ThemeManager.Attach(PopupSeriesCard);

            vm = new FrmUploadVoucherImagesViewModel(isMasterMode);
            DataContext = vm;
            vm.CloseRequested += (s, e) => Services.NavigationService.Instance.GoBack();
            InitializeControls();

            PreviewKeyDown += page_PreviewKeyDown;
            Loaded += FrmUploadVoucherImages_Loaded;
            Unloaded += FrmUploadVoucherImages_Unloaded;
        }

        private void FrmUploadVoucherImages_Loaded(object sender, RoutedEventArgs e)
        {
            TxtVoucherType.Focus();
            // Subscribing on each Loaded and removing on Unloaded keeps the long-lived
            // PopupService instance from holding this page after it leaves the screen.
            _popupRequestedHandler = (s, args) => closeAllDropdowns();
            PopupService.Instance.PopupRequested += _popupRequestedHandler;
        }

        private void FrmUploadVoucherImages_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_popupRequestedHandler != null)
            {
                PopupService.Instance.PopupRequested -= _popupRequestedHandler;
                _popupRequestedHandler = null;
            }
        }

        private void closeAllDropdowns()
        {
            if (PopupVoucherType.IsOpen)
                PopupVoucherType.IsOpen = false;
            if (PopupSeries.IsOpen)
                PopupSeries.IsOpen = false;
        }

        private void InitializeControls()
        {
            // Items must be empty before ItemsSource is assigned, or WPF throws.
            LstVoucherType.Items.Clear();
            TxtVoucherType.BoxType = 4;
            LstVoucherType.ItemsSource = vm.TypeOptions;
            TxtVoucherType.UpdateListBox(LstVoucherType);
            TxtVoucherType.ShowListAtStartup = true;
            TxtVoucherType.SetBinding(QuaraNex.TextProperty, new System.Windows.Data.Binding("VoucherType")
            {
                Source = vm,
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });

            LstSeries.Items.Clear();
            TxtSeries.BoxType = 4;
            TxtSeries.UpdateListBox(LstSeries);
            TxtSeries.ShowListAtStartup = true;
            vm.PropertyChanged += vm_PropertyChanged;
            // The series list holds copied strings rather than a bound source, so
            // vm_PropertyChanged has to rebuild it by hand when the options change.
            foreach (string s in vm.SeriesOptions)
                LstSeries.Items.Add(s);
            TxtSeries.SetBinding(QuaraNex.TextProperty, new System.Windows.Data.Binding("Series")
            {
                Source = vm,
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
        }

        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The rebuild runs at Background priority, after the view model has finished updating.
            // ItemsSource is nulled first so Items can be edited directly, and the filter cache is
            // reset so filtering uses the new entries.
            if (e.PropertyName == "VoucherType" || e.PropertyName == "SeriesOptions")
            {
                // Refresh list only; do not change Series (user/saved value) - updatelistbox triggers Series change/auto-assign
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    LstSeries.ItemsSource = null;
                    LstSeries.Items.Clear();
                    foreach (string s in vm.SeriesOptions)
                        LstSeries.Items.Add(s);
                    TxtSeries.ResetFilterCache();
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape leaves the page without saving.
                Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
            else if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm?.SaveCommand?.CanExecute(null) == true)
                    vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void TxtVoucherType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupVoucherType.IsOpen = true;
        }

        private void TxtVoucherType_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check is deferred because focus has not yet reached the list when LostFocus
            // fires. Checking later keeps the popup open while the user moves into the list.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVoucherType.IsKeyboardFocusWithin)
                    PopupVoucherType.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstVoucherType_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (LstVoucherType.SelectedItem != null && PopupVoucherType.IsOpen)
            {
                // Setting Text pushes the choice to the view model's VoucherType through the
                // two-way binding.
                TxtVoucherType.Text = LstVoucherType.SelectedItem.ToString();
                PopupVoucherType.IsOpen = false;
            }
        }

        private void TxtSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            // The series popup opens only in voucher mode. Otherwise the field takes focus without
            // showing its list.
            if (vm.IsVoucherMode)
                PopupSeries.IsOpen = true;
        }

        private void TxtSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSeries.IsKeyboardFocusWithin)
                    PopupSeries.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstSeries_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (LstSeries.SelectedItem != null && PopupSeries.IsOpen)
            {
                // Through the two-way binding this also updates the view model's Series.
                TxtSeries.Text = LstSeries.SelectedItem.ToString();
                PopupSeries.IsOpen = false;
            }
        }
    }
}
