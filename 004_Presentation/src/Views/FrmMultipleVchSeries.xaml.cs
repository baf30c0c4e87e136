/*
 * Drives a page for setting up voucher series, with the view model holding the data and save logic
 * and this page handling focus, keys and navigation. The constructor links the view model's
 * progress events to the BusyPG bar, normalizes spaces in the two series text boxes, binds the
 * series-name list and hooks back and save events. F2 runs the save command when it can execute,
 * Esc asks before quitting, and Space toggles the selected voucher type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmMultipleVchSeries : Page
    {
        private ViewModels.FrmMultipleVchSeriesViewModel vm;

        public FrmMultipleVchSeries()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);

            var viewModel = new ViewModels.FrmMultipleVchSeriesViewModel();
            DataContext = viewModel;
            vm = viewModel;

            vm.StartProgressRequested += (duration) =>
            {
                BusyPG.Start(duration, false);
            };

            vm.CompleteProgressRequested += () =>
            {
                BusyPG.Complete();
            };

            // Collapse repeated spaces in series text boxes
            TxtSpecifySeriesGroupName.ValidateEntry += (s, e) =>
            {
                // Splitting on spaces and joining with one space also trims the ends, so "  North
                // Zone " becomes "North Zone".
                TxtSpecifySeriesGroupName.Text = string.Join(" ", (TxtSpecifySeriesGroupName.Text ?? "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            };

            TxtSpecifySeriesName.ValidateEntry += (s, e) =>
            {
                TxtSpecifySeriesName.Text = string.Join(" ", (TxtSpecifySeriesName.Text ?? "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            };

            // Configure Specify Series Name popup list
            LstSpecifySeriesName.Visibility = Visibility.Visible;
            LstSpecifySeriesName.Items.Clear();
            TxtSpecifySeriesName.BoxType = 4;
            TxtSpecifySeriesName.MaxChar = 50;
            TxtSpecifySeriesName.MaxElmt = 5;
            LstSpecifySeriesName.ItemsSource = vm.SeriesNameList;
            TxtSpecifySeriesName.UpdateListBox(LstSpecifySeriesName);
            TxtSpecifySeriesName.ShowListAtStartup = true;

            // Subscribe to view model events
            vm.BackRequested += ViewModel_BackRequested;
            vm.SaveSuccessful += ViewModel_SaveSuccessful;

            Loaded += (s, e) =>
            {
                // Focus is queued at Input priority so it is applied after loading work that is
                // already queued.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
                {
                    TxtSpecifySeriesGroupName.Focus();
                }));
            };

            PreviewKeyDown += FrmMultipleVchSeries_PreviewKeyDown;
            LstVoucherTypes.PreviewKeyDown += LstVoucherTypes_PreviewKeyDown;
        }

        private void FrmMultipleVchSeries_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 with Ctrl, Shift or Alt held is left alone, and a bare F2 is consumed even when
            // the save command cannot execute.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm?.SaveCommand?.CanExecute(null) == true)
                {
                    vm.SaveCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                ShowQuitConfirmation();
            }
        }

        private void LstVoucherTypes_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                if (LstVoucherTypes.SelectedItem is ViewModels.VoucherTypeItem item)
                {
                    // Space is consumed only when a voucher type is selected; with no selection it
                    // passes on to the list.
                    item.isSelected = !item.isSelected;
                    e.Handled = true;
                }
            }
        }

        private void ShowQuitConfirmation()
        {
            if (Services.PopupService.Instance.AskYesNo("Do you want to quit?", "Quit !!"))
            {
                NavigateBack();
            }
        }

        private void ViewModel_BackRequested(object sender, EventArgs e)
        {
            NavigateBack();
        }

        private void ViewModel_SaveSuccessful(object sender, EventArgs e)
        {
            NavigateBack();
        }

        private void NavigateBack()
        {
            // The app-wide navigation service is tried first and the page's own frame navigation
            // second, whichever can go back.
            var ns = Services.NavigationService.Instance;
            if (ns != null && ns.CanGoBack)
            {
                ns.GoBack();
            }
            else if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            else
            {
                Services.NavigationService.Instance.GoBack();
            }
        }
    }
}
