/*
 * Builds the broker configuration page around a FrmBrokerConfigViewModel, which serves as data
 * context, option source and save command. Both constructors run the same order: load XAML, theme
 * the page and its three popups, create the view model, fill the option lists, then hook F2. Only
 * the popup-mode constructor also focuses the first field once loaded. Each of the three option
 * fields is paired with a list box that shows the view model's options and is kept open at
 * startup.
 */
using Domain.DTOs;
using Microsoft.Win32;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmBrokerConfig : Page
    {
        private FrmBrokerConfigViewModel vm;

        public FrmBrokerConfig()
        {
            InitializeComponent();
            // Runs after InitializeComponent because the popup cards and lists it themes exist
            // only once the XAML is loaded.
            attachTheme();

            vm = new FrmBrokerConfigViewModel(false);
            this.DataContext = vm;

            // Must follow the view model's creation, since it binds the lists to the view model's
            // option collections.
            InitializeControls();
            wireF2();
        }

        public FrmBrokerConfig(bool isPopupMode)
        {
            InitializeComponent();
            attachTheme();

            vm = new FrmBrokerConfigViewModel(isPopupMode);
            this.DataContext = vm;

            InitializeControls();

            // Auto-focus the first field on popup open
            this.Loaded += (s, e) =>
            {
                TxtSalesmanBroker.Focus();
            };

            wireF2();
        }

        private void attachTheme()
        {
            // The popup cards and their lists are attached one by one in addition to the page
            // itself.
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupAppliedAtCard);
            ThemeManager.Attach(LstAppliedAt);
            ThemeManager.Attach(PopupDefaultPickedFromCard);
            ThemeManager.Attach(LstDefaultPickedFrom);
            ThemeManager.Attach(PopupCommissionModeCard);
            ThemeManager.Attach(LstCommissionMode);
        }

        private void wireF2()
        {
            // PreviewKeyDown tunnels from the page down, so F2 reaches this handler before any
            // focused child control sees it.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    // F2 is marked handled only when the save actually runs; if the command is
                    // missing or cannot execute, the key continues to the focused control.
                    if (vm?.SaveCommand?.CanExecute(null) == true)
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            };
        }

        private void InitializeControls()
        {
            // Applied At ListBox
            LstAppliedAt.Visibility = Visibility.Visible;
            // WPF throws if ItemsSource is set while Items still holds entries, so the list is
            // cleared before being bound.
            LstAppliedAt.Items.Clear();
            TxtAppliedAt.BoxType = QuaraNex.BoxTypes.LISTBOX;
            TxtAppliedAt.MaxElmt = 3;
            LstAppliedAt.ItemsSource = vm.AppliedAtOptions;
            // Called after ItemsSource is set, so the box is linked to a list that already has its
            // options.
            TxtAppliedAt.UpdateListBox(LstAppliedAt);
            TxtAppliedAt.ShowListAtStartup = true;

            // Default Picked From ListBox
            LstDefaultPickedFrom.Visibility = Visibility.Visible;
            LstDefaultPickedFrom.Items.Clear();
            TxtDefaultPickedFrom.BoxType = QuaraNex.BoxTypes.LISTBOX;
            TxtDefaultPickedFrom.MaxElmt = 3;
            LstDefaultPickedFrom.ItemsSource = vm.DefaultPickedFromOptions;
            TxtDefaultPickedFrom.UpdateListBox(LstDefaultPickedFrom);
            TxtDefaultPickedFrom.ShowListAtStartup = true;

            // Commission Mode ListBox
            LstCommissionMode.Visibility = Visibility.Visible;
            LstCommissionMode.Items.Clear();
            TxtCommissionMode.BoxType = QuaraNex.BoxTypes.LISTBOX;
            TxtCommissionMode.MaxElmt = 3;
            LstCommissionMode.ItemsSource = vm.CommissionModeOptions;
            TxtCommissionMode.UpdateListBox(LstCommissionMode);
            TxtCommissionMode.ShowListAtStartup = true;
        }

        private void TxtAppliedAt_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtAppliedAt_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtDefaultPickedFrom_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtDefaultPickedFrom_LostFocus(object sender, RoutedEventArgs e) { }

        private void TxtCommissionMode_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtCommissionMode_LostFocus(object sender, RoutedEventArgs e) { }
    }
}
