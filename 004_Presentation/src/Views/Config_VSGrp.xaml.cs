/*
 * Lets the user pick a voucher series group from a filterable drop-down list, check the choice
 * against the master table, and add or modify groups in a SeriesMaster page shown as a popup
 * inside this page. The constructor connects the view model's progress, navigation, close and
 * popup-state events to the UI, and registers keyboard handlers: F2 saves, Esc closes the popup or
 * goes back, Alt+M modifies the typed group, and Space toggles the selected voucher-type row. The
 * page body is disabled while a popup is open. Each popup close path calls OnPopupClosed, and when
 * it has a group name it reloads the group list, rebinds the list box through initializeControls
 * and puts the name in the text box.
 */
using Controller.Services;
using Presentation.ViewModels;

using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Automation;
using System.Windows;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class Config_VSGrp : Page
    {
        /// <summary>
        /// Passed to every master lookup and to GetModifyPage, so typed names are resolved only
        /// among series group masters.
        /// </summary>
        private const int SeriesGroupMasterType = MasterConstants.VCH_SERIES_GRP_MAST;

        public Config_VSGrp(int vchType = 0)
        {
            InitializeComponent();

            // Apply theme styling
            Services.ThemeManager.Attach(this);

            // Setup DataContext
            DataContext = new Config_VSGrpViewModel(vchType);
            // The handlers below capture this instance, and other methods cast DataContext back to
            // this type, so DataContext must not be replaced with a different object.
            var vm = (Config_VSGrpViewModel)DataContext;

            // Setup progress bar events
            vm.StartProgressRequested += duration => BusyPG.Start(duration, false);
            vm.CompleteProgressRequested += () => BusyPG.Complete();

            // Handle navigation to SeriesMaster (standalone add/edit)
            vm.NavigationRequested += vm_NavigationRequested;

            // Handle popup close via ViewModel request
            vm.RequestClose += vm_RequestClose;

            // Bind popup to ViewModel
            vm.PropertyChanged += (s, e) =>
            {
                // Disabling PageBody blocks input to the page behind the popup and enables it
                // again when the popup closes.
                if (e.PropertyName == nameof(Config_VSGrpViewModel.IsPopupOpen))
                {
                    // when popup opens/closes, reflect it in the UI
                    PageBody.IsEnabled = !vm.IsPopupOpen;
                }
            };

            // F2 support
            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    // While a popup is open F2 is not handled here, so the page's save does not
                    // run.
                    if (vm?.IsPopupOpen != true)
                    {
                        // If the save command cannot run, the key is left unhandled.
                        if (vm?.saveCommand?.CanExecute(null) == true)
                        {
                            vm.saveCommand.Execute(null);
                            e.Handled = true;
                        }
                    }
                }
            };

            // Initialize UI
            initializeControls();


            // A second PreviewKeyDown handler; both handlers run on every key, in the order they
            // were added.
            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    // Esc closes an open popup first and navigates back only when no popup is
                    // open; it is marked handled even when there is no page to go back to.
                    if (vm.IsPopupOpen)
                    {
                        vm.ClosePopup();
                        e.Handled = true;
                    }
                    else
                    {
                        if (Services.NavigationService.Instance.CanGoBack)
                            Services.NavigationService.Instance.GoBack();
                        e.Handled = true;
                    }
                }
                // With Alt held, WPF reports Key.System and puts the real key in SystemKey;
                // requiring Modifiers to equal Alt exactly means Ctrl+Alt+M does not match.
                if (e.Key == Key.System && e.SystemKey == Key.M &&
            Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    if (!string.IsNullOrWhiteSpace(TxtVoucherSeriesGroup.Text))
                    {
                        // If no page is returned for the typed name, nothing opens but Alt+M is
                        // still marked handled.
                        var page = MasterFormHelper.GetModifyPage(
                            SeriesGroupMasterType,
                            TxtVoucherSeriesGroup.Text);

                        if (page != null)
                        {
                            // Series Master
                            if (page is SeriesMaster seriesPage)
                            {
                                // Taken before the popup opens, so after it closes the code can
                                // tell whether the group that was shown still exists.
                                string oldName = TxtVoucherSeriesGroup.Text;

                                if (seriesPage.DataContext is SeriesMasterViewModel seriesVm)
                                {
                                    // A new page and a new handler are created on each Alt+M, so
                                    // no earlier handler is reused.
                                    seriesVm.RequestClose += (_, eArgs) =>
                                    {
                                        string newName = seriesVm.SeriesName;

                                        vm.OnPopupClosed(newName);

                                        // The list is reloaded before initializeControls so the
                                        // list box is bound to the new contents.
                                        vm.loadVchSeriesGroupList();
                                        initializeControls();     // refresh binding

                                        // Selection after close
                                        if (!string.IsNullOrWhiteSpace(newName) && vm.voucherSeriesGroupList.Contains(newName))
                                        {
                                            TxtVoucherSeriesGroup.Text = newName;
                                        }
                                        else if (!vm.voucherSeriesGroupList.Contains(oldName))
                                        {
                                            TxtVoucherSeriesGroup.Text = "";
                                            vm.selectedVoucherSeriesGroup = "";
                                        }
                                    };
                                }

                                vm.OpenPopup(seriesPage);
                            }
                        }
                    }

                    // Handled even when the text box is empty.
                    e.Handled = true;
                }
            };

            DgVoucherTypes.PreviewKeyDown += (s, e) =>
            {
                // Space flips isSelected on the highlighted row; if the selected item is not a
                // VoucherTypeItem the key goes on to the grid.
                if (e.Key == Key.Space)
                {
                    if (DgVoucherTypes.SelectedItem is VoucherTypeItem row)
                    {
                        row.isSelected = !row.isSelected;
                        e.Handled = true;
                    }
                }
            };

            // loading the initial text box wont focus correctly without this
            this.Loaded += (s, e) =>
            {
                // Run on Loaded because the visual tree has to exist before popups can be found in
                // it.
                AttachPopupListBoxScrollHandlers(this);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtVoucherSeriesGroup.Focus();
                }), DispatcherPriority.Input);
            };

        }

        /// <summary>
        /// Goes back only if history allows; otherwise the request is ignored.
        /// </summary>
        private void vm_RequestClose(object sender, EventArgs e)
        {
            if (Services.NavigationService.Instance.CanGoBack)
                Services.NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Handles navigation requests from ViewModel (SeriesMaster only - AddSeriesGroup handled inline)
        /// </summary>
        private void vm_NavigationRequested(object sender, Config_VSGrpViewModel.NavArgs e)
        {
            // Targets are matched by exact string; any other target is ignored.
            if (e.Target == "SeriesMaster")
            {
                // Used for standalone Series Group edit from this page
                var page = new SeriesMaster((int)e.VchType, (int)e.InputMode, e.Code, e.MasterType);
                Services.NavigationService.Instance.NavigateTo(page);
            }
            else if (e.Target == "AddSeriesGroup")
            {
                // Open popup instead of navigating
                var vm = (Config_VSGrpViewModel)DataContext;

                // The callback lets the SeriesMaster close the popup through this page's view
                // model.
                var popupPage = new SeriesMaster(
                    (int)e.VchType,
                    (int)e.InputMode,
                    e.Code,
                    e.MasterType,
                    () => vm.ClosePopup());

                if (popupPage.DataContext is SeriesMasterViewModel seriesVm)
                {
                    seriesVm.RequestClose += (s, e2) =>
                    {
                        string seriesName = seriesVm.SeriesName;

                        vm.OnPopupClosed(seriesName);

                        // An empty name still closes the popup, but the list is not reloaded and
                        // the text is left as it is.
                        if (!string.IsNullOrWhiteSpace(seriesName))
                        {
                            vm.loadVchSeriesGroupList();
                            initializeControls();                 // rebind the ListBox

                            TxtVoucherSeriesGroup.Text = seriesName;
                        }
                    };
                }

                vm.OpenPopup(popupPage);

            }
        }


        /// <summary>
        /// Called from the constructor and after each popup close that has a name. It sets the text
        /// box to list mode with a 40-character limit and a 5-item drop-down, then rebinds the list
        /// box to the view model's current list.
        /// </summary>
        private void initializeControls()
        {
            LstVoucherSeriesGroup.Visibility = Visibility.Visible;

            TxtVoucherSeriesGroup.BoxType = Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtVoucherSeriesGroup.MaxChar = 40;
            TxtVoucherSeriesGroup.MaxElmt = 5; // show 5 items dropdown
            TxtVoucherSeriesGroup.ShowListAtStartup = true;

            var vm = (Config_VSGrpViewModel)DataContext;

            if (LstVoucherSeriesGroup.ItemsSource != null)
            {
                // ItemsSource is cleared first because Items.Clear throws
                // InvalidOperationException while an ItemsSource is set.
                LstVoucherSeriesGroup.ItemsSource = null;   // reset binding
            }
            LstVoucherSeriesGroup.Items.Clear();
            LstVoucherSeriesGroup.ItemsSource = vm.voucherSeriesGroupList;

            // Called after ItemsSource is set, so the text box works from the newly bound list.
            TxtVoucherSeriesGroup.UpdateListBox(LstVoucherSeriesGroup);
            TxtVoucherSeriesGroup.ResetFilterCache();
        }

        private void TxtVoucherSeriesGroup_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupVoucherSeriesGroup.IsOpen = true;
        }

        private void TxtVoucherSeriesGroup_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred to Background priority so the check runs after focus has moved; if focus
            // went into the list box, for example by clicking an item, the popup stays open.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVoucherSeriesGroup.IsKeyboardFocusWithin)
                {
                    PopupVoucherSeriesGroup.IsOpen = false;
                }
            }), DispatcherPriority.Background);
        }

        private void TxtVoucherSeriesGroup_ValidateEntry(object sender, Controls.ValidateEntryEventArgs e)
        {
            var vm = (Config_VSGrpViewModel)DataContext;
            // Rules: text plus a non-empty list needs a master code above 0; an empty list accepts
            // any entry; empty text with a non-empty list is rejected. The selection is stored
            // before the code is checked, so it holds the text even when validation fails.
            if (!string.IsNullOrWhiteSpace(TxtVoucherSeriesGroup.Text) && LstVoucherSeriesGroup.Items.Count > 0)
            {
                vm.selectedVoucherSeriesGroup = TxtVoucherSeriesGroup.Text;

                var masterService = new MasterService();
                int voucherSeriesGroupCode = masterService.getMasterCode(TxtVoucherSeriesGroup.Text, SeriesGroupMasterType);

                if (voucherSeriesGroupCode > 0)
                {
                    vm.OnVoucherSeriesGroupValidated(voucherSeriesGroupCode);
                }
                else
                {
                    e.IsValid = false;
                }
            }
            else if (LstVoucherSeriesGroup.Items.Count == 0)
            {
                e.IsValid = true;
            }
            else
            {
                e.IsValid = false;
            }
        }

        private void AttachPopupListBoxScrollHandlers(DependencyObject parent)
        {
            AttachPopupScrollHandlersFromTree(parent);
        }

        private void AttachPopupScrollHandlersFromTree(DependencyObject parent)
        {
            // A depth-first walk over all visual descendants that hooks every Popup found; only
            // popups in the tree when this runs on Loaded are covered.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is Popup popup)
                {
                    AttachPopupOpenedHandler(popup);
                }

                AttachPopupScrollHandlersFromTree(child);
            }
        }

        private void AttachPopupOpenedHandler(Popup popup)
        {
            // The ListBox is searched each time the popup opens, because its contents can differ
            // between openings.
            popup.Opened += (s, e) =>
            {
                // find ListBox inside popup template
                var list = FindVisualChild<ListBox>(popup.Child);

                if (list != null)
                {
                    // Removing the handler before adding it keeps exactly one subscription,
                    // however many times the popup opens.
                    list.PreviewMouseWheel -= PopupListBox_PreviewMouseWheel; // unsubscribe first so we dont accidentally double add it
                    list.PreviewMouseWheel += PopupListBox_PreviewMouseWheel;
                }
            };
        }

        private void PopupListBox_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                var viewer = FindVisualChild<System.Windows.Controls.ScrollViewer>(listBox);
                if (viewer != null)
                {
                    // Manual scroll: one third of the wheel delta in pixels
                    viewer.ScrollToVerticalOffset(viewer.VerticalOffset - (e.Delta / 3.0));
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Searches depth-first in pre-order and returns the first match; the parent itself is not
        /// tested, and null is returned when nothing matches.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;

                var result = FindVisualChild<T>(child);
                if (result != null) return result;
            }

            return null;
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            var vm = (Config_VSGrpViewModel)DataContext;

            string createdSeries = null;

            // A name counts as created only if it is non-empty and resolves to a master code above
            // 0, so a typed but unsaved name is not selected; otherwise OnPopupClosed gets null.
            if (PopupFrame.Content is SeriesMaster seriesMaster &&
                seriesMaster.DataContext is SeriesMasterViewModel seriesVm)
            {
                // Check if series was actually created (has a name)
                if (!string.IsNullOrWhiteSpace(seriesVm.SeriesName))
                {
                    // Verify the series was actually saved to database
                    var masterService = new MasterService();
                    int seriesCode = masterService.getMasterCode(seriesVm.SeriesName, SeriesGroupMasterType);

                    if (seriesCode > 0)
                    {
                        createdSeries = seriesVm.SeriesName;
                    }
                }
            }

            // Close popup
            vm.OnPopupClosed(createdSeries);

            // If series was created, reload and select it
            if (!string.IsNullOrWhiteSpace(createdSeries))
            {
                vm.loadVchSeriesGroupList();
                initializeControls();
                TxtVoucherSeriesGroup.Text = createdSeries;
            }
        }

    }
}
