/*
 * Drives a bulk-upload page with three text boxes (status, voucher type, series), each opening a
 * popup list, and a document grid where Space toggles selection. The constructor wires theme, view
 * model and bindings. InitializeControls binds each QuaraNex box's Text two-way to a view-model
 * property and rebuilds the Series list whenever VchType changes. Popups open on focus and close
 * on a deferred check, so moving into the list keeps them open. Some handlers briefly raise the
 * view model's _suppressSeriesValidation flag and clear it on a later dispatcher pass. F2 starts
 * the upload; Escape aborts it or navigates back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmBulkUploadBusyDocs : Page
    {
        /// <summary>
        /// Created in the constructor; the key handler reads DataContext instead, which holds this
        /// same object unless DataContext is replaced.
        /// </summary>
        private frmBulkUploadBusyDocsViewModel vm;
        // Keep a strong reference so the handler can be unsubscribed on unload.
        private EventHandler<Services.PopupEventArgs> _popupRequestedHandler;

        public frmBulkUploadBusyDocs()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupStatusCard);
            Services.ThemeManager.Attach(PopupVchTypeCard);
            Services.ThemeManager.Attach(PopupSeriesCard);
            vm = new frmBulkUploadBusyDocsViewModel();
            DataContext = vm;
            this.KeyDown += frmBulkUploadBusyDocs_KeyDown;
            InitializeControls();
            // Cleared only after InitializeControls has wired lists and bindings, so changes
            // raised during that setup happen while the flag still has its earlier value.
            vm._initializing = false;
            Loaded += (s, e) =>
            {
                TxtStartDate.Focus();

                // Any popup requested through PopupService closes this page's three dropdowns
                // while the page is loaded.
                _popupRequestedHandler = (sender, args) => CloseAllDropdowns();
                Services.PopupService.Instance.PopupRequested += _popupRequestedHandler;

                GrdDocuments.PreviewKeyDown += GrdDocuments_PreviewKeyDown;
            };

            Unloaded += (s, e) =>
            {
                // The null check and reset stop a repeated Unloaded from unsubscribing twice and
                // let the next Loaded install a fresh handler.
                if (_popupRequestedHandler != null)
                {
                    Services.PopupService.Instance.PopupRequested -= _popupRequestedHandler;
                    _popupRequestedHandler = null;
                }
            };
        }

        private void CloseAllDropdowns()
        {
            if (PopupStatus.IsOpen) PopupStatus.IsOpen = false;
            if (PopupVchType.IsOpen) PopupVchType.IsOpen = false;
            if (PopupSeries.IsOpen) PopupSeries.IsOpen = false;
        }

        private void InitializeControls()
        {
            // STATUS
            LstStatus.Items.Clear();
            // Each box is set up the same way: clear the list, fill it, hand it to the QuaraNex
            // through UpdateListBox, then bind Text two-way with a PropertyChanged trigger so
            // every keystroke reaches the view model.
            TxtStatus.BoxType = Controls.QuaraNex.BoxTypeEnum.List;
            TxtStatus.MaxChar = 20;
            LstStatus.ItemsSource = vm.StatusList;
            TxtStatus.UpdateListBox(LstStatus);
            TxtStatus.ShowListAtStartup = true;
            TxtStatus.SetBinding(Controls.QuaraNex.TextProperty,
                new Binding("Status")
                {
                    Source = vm,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

            // VCH TYPE
            LstVchType.Items.Clear();
            TxtVchType.BoxType = Controls.QuaraNex.BoxTypeEnum.List;
            TxtVchType.MaxChar = 30;
            LstVchType.ItemsSource = vm.VchTypeList;
            TxtVchType.UpdateListBox(LstVchType);
            TxtVchType.ShowListAtStartup = true;
            TxtVchType.SetBinding(Controls.QuaraNex.TextProperty,
                new Binding("VchType")
                {
                    Source = vm,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

            // SERIES
            LstSeries.Items.Clear();
            TxtSeries.BoxType = Controls.QuaraNex.BoxTypeEnum.List;
            TxtSeries.MaxChar = 30;
            // ⚠️ DO NOT set LstSeries.ItemsSource at startup.
            //    We manage LstSeries via Items.Clear/Items.Add in the VchType change handler below.
            TxtSeries.UpdateListBox(LstSeries);
            TxtSeries.ShowListAtStartup = true;

            // Refresh Series list whenever VchType changes
            vm.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(frmBulkUploadBusyDocsViewModel.VchType))
                {
                    // Deferred so the list is rebuilt after the current update has finished.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // ItemsSource is nulled first because WPF does not allow editing Items
                        // while ItemsSource is set. The list is then refilled from the current
                        // SeriesList, and the box's filter cache is reset so filtering works on
                        // the new items.
                        LstSeries.ItemsSource = null;
                        LstSeries.Items.Clear();
                        foreach (var series in vm.SeriesList)
                            LstSeries.Items.Add(series);
                        TxtSeries.ResetFilterCache();
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            };

            // The first Series fill also goes through Items, the same way the VchType handler
            // rebuilds it.
            foreach (var series in vm.SeriesList)
            {
                LstSeries.Items.Add(series);
            }

            TxtSeries.SetBinding(Controls.QuaraNex.TextProperty,
                new Binding("Series")
                {
                    Source = vm,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
        }

        private void frmBulkUploadBusyDocs_KeyDown(object sender, KeyEventArgs e)
        {
            // If DataContext is not this view model type, every key passes through unhandled.
            var vm = DataContext as frmBulkUploadBusyDocsViewModel;
            if (vm == null) return;

            // F2 counts only with no modifiers. While IsUploading is true it starts nothing, and
            // the key is consumed either way.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (!vm.IsUploading && vm.UploadCommand.CanExecute(null))
                {
                    vm.UploadCommand.Execute(null);
                }
                e.Handled = true;
                return;
            }

            // ESC → request abort if upload is running, otherwise go back.
            if (e.Key == Key.Escape)
            {
                if (vm.IsUploading)
                {
                    vm.requestAbort();
                    e.Handled = true;
                    return;
                }

                Services.NavigationService.Instance.GoBack();
                e.Handled = true;
                return;
            }
        }

        // ==================== STATUS ====================
        private void TxtStatus_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupStatus.IsOpen = true;
        }

        private void TxtStatus_LostFocus(object sender, RoutedEventArgs e)
        {
            // Closing waits for Background priority so focus has settled. If focus moved into
            // LstStatus, the popup stays open for keyboard selection.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstStatus.IsKeyboardFocusWithin)
                    PopupStatus.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Selection alone changes nothing; text is committed only by the mouse-up handler.
        /// </summary>
        private void LstStatus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handled by View only – no ViewModel method call
        }

        private void LstStatus_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse-up commits the pick: the item's ToString becomes the box text, which reaches
            // the view model through the two-way binding, and the popup closes. Clicks with
            // nothing selected or the popup closed are ignored.
            if (LstStatus.SelectedItem != null && PopupStatus.IsOpen)
            {
                TxtStatus.Text = LstStatus.SelectedItem.ToString();
                PopupStatus.IsOpen = false;
            }
        }

        // ==================== VOUCHER TYPE ====================
        private void TxtVchType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupVchType.IsOpen = true;
        }

        private void TxtVchType_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // User clicked on VchType while Series box has focus — they intend to change vch type.
            // Suppress the Series lost-focus validation that fires before the click completes.
            if (!TxtSeries.IsKeyboardFocusWithin) return;
            if (DataContext is frmBulkUploadBusyDocsViewModel vm)
            {
                vm._suppressSeriesValidation = true;
                // Reset after the click event has been processed
                Dispatcher.BeginInvoke(new Action(() => vm._suppressSeriesValidation = false),
                    System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        private void TxtVchType_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as Status, so keyboard focus moving into LstVchType keeps its
            // popup open.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVchType.IsKeyboardFocusWithin)
                    PopupVchType.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstVchType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handled by View only – no ViewModel method call
        }

        private void LstVchType_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (LstVchType.SelectedItem != null && PopupVchType.IsOpen)
            {
                TxtVchType.Text = LstVchType.SelectedItem.ToString();
                PopupVchType.IsOpen = false;
            }
        }

        // ==================== SERIES ====================
        private void TxtSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSeries.IsOpen = true;
        }

        private void TxtSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as Status, so keyboard focus moving into LstSeries keeps its
            // popup open.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSeries.IsKeyboardFocusWithin)
                    PopupSeries.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Handles Shift+Tab and Backspace-on-empty-caret while the Series text box has focus.
        /// Sets _suppressSeriesValidation=true BEFORE focus transfers so the ViewModel
        /// does not validate/revert the series — preventing skip past VchType.
        /// </summary>
        private void TxtSeries_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Example: Backspace with no modifiers and the caret at 0 counts as moving back. With
            // the caret at 3 it is ordinary deletion and nothing is flagged.
            bool isShiftTab = e.Key == Key.Tab && System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift;
            bool isBackNav  = e.Key == Key.Back && System.Windows.Input.Keyboard.Modifiers == ModifierKeys.None
                              && TxtSeries.CaretIndex == 0;

            // Neither case sets e.Handled, so the key still does its normal job after the flag is
            // raised.
            if (!isShiftTab && !isBackNav) return;

            if (DataContext is frmBulkUploadBusyDocsViewModel vm)
            {
                vm._suppressSeriesValidation = true;
                // Reset after focus has settled
                Dispatcher.BeginInvoke(new Action(() => vm._suppressSeriesValidation = false),
                    System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        private void LstSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // HANDLED BY VIEW ONLY - NO ViewModel method call
        }

        private void LstSeries_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (LstSeries.SelectedItem != null && PopupSeries.IsOpen)
            {
                TxtSeries.Text = LstSeries.SelectedItem.ToString();
                PopupSeries.IsOpen = false;
            }
        }

        private void GrdDocuments_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space with no modifiers flips IsSelected on the current row. It is marked handled
            // only when that row is a BulkUploadDocItem; otherwise the grid's default Space
            // handling runs.
            if (e.Key == Key.Space && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (GrdDocuments.SelectedItem is BulkUploadDocItem item)
                {
                    item.IsSelected = !item.IsSelected;
                    e.Handled = true;
                }
            }
        }

        private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Forwarding gives list boxes the page's F2 and Escape handling while one of them has
            // focus.
            frmBulkUploadBusyDocs_KeyDown(sender, e);
        }
    }
}
