/*
 * Code-behind for a WPF page that shows voucher types in a tree and passes user actions to its
 * view model. The constructor creates the view model, sets it as DataContext and hooks tree,
 * keyboard and view-model events. A page-level PreviewKeyDown maps Alt+letter shortcuts to
 * view-model commands and handles Esc, Up/Down and Enter for the tree. NavigationRequested from
 * the view model either navigates to another page or opens a control as an in-page popup, whose
 * close path calls ClosePopup and then Refresh. viewModel.IsPopupOpen stops the page shortcuts
 * while a popup is showing.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class VoucherSeriesConfig : Page
    {
        private VoucherSeriesConfigViewModel viewModel;
        /// <summary>
        /// Makes page_Loaded refresh the tree and select the first node only once, even if Loaded
        /// fires again later.
        /// </summary>
        private bool _isFirstLoad = true;

        public VoucherSeriesConfig()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            viewModel = new VoucherSeriesConfigViewModel();
            this.DataContext = viewModel;

            // Wire up tree selection events
            TrvVoucherTypes.SelectedItemChanged += trvVoucherTypes_SelectedItemChanged;
            TrvVoucherTypes.PreviewKeyDown += TrvVoucherTypes_PreviewKeyDown;

            // Listen for popup navigation requests from VM
            viewModel.NavigationRequested += viewModel_NavigationRequested;

            // Window-level Alt+key shortcuts
            PreviewKeyDown += (s, e) =>
            {
                // WPF reports Alt combinations as Key.System, with the pressed letter in
                // SystemKey.
                if (e.Key == Key.System)
                {
                    // Only if not already in a child popup
                    if (!viewModel.IsPopupOpen)
                    {
                        // Each shortcut is marked handled even when its command cannot execute, so
                        // the key press goes no further. Letters not listed fall through, and none
                        // of the later key checks match Key.System.
                        switch (e.SystemKey)
                        {
                            case Key.A:
                                if (viewModel.AddNewCommand.CanExecute(null))
                                    viewModel.AddNewCommand.Execute(null);
                                e.Handled = true;
                                return;
                            case Key.M:
                                if (viewModel.ModifySeriesCommand.CanExecute(null))
                                    viewModel.ModifySeriesCommand.Execute(null);
                                e.Handled = true;
                                return;
                            case Key.D:
                                if (viewModel.DeleteSeriesCommand.CanExecute(null))
                                    viewModel.DeleteSeriesCommand.Execute(null);
                                e.Handled = true;
                                return;
                            case Key.C:
                                if (viewModel.VoucherConfigurationCommand.CanExecute(null))
                                    viewModel.VoucherConfigurationCommand.Execute(null);
                                e.Handled = true;
                                return;
                            case Key.N:
                                if (viewModel.VoucherNumberingCommand.CanExecute(null))
                                    viewModel.VoucherNumberingCommand.Execute(null);
                                e.Handled = true;
                                return;
                            case Key.O:
                                if (viewModel.OptionalFieldsPrintingCommand.CanExecute(null))
                                    viewModel.OptionalFieldsPrintingCommand.Execute(null);
                                e.Handled = true;
                                return;
                            case Key.L:
                                if (viewModel.MasterControlCommand.CanExecute(null))
                                    viewModel.MasterControlCommand.Execute(null);
                                e.Handled = true;
                                return;
                            case Key.Q:
                                // Alt+Q goes back without checking any command.
                                Presentation.Services.NavigationService.Instance.GoBack();
                                e.Handled = true;
                                return;
                        }
                    }
                }

                if (e.Key == Key.Escape)
                {
                    // The event is left unhandled here so that it can still reach other handlers,
                    // and the page does not go back.
                    if (viewModel.IsPopupOpen) return; // Child popup handles Esc
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    // Arrow key navigation for TreeView items
                    handleTreeViewArrowKey(e);
                }
                else if (e.Key == Key.Return)
                {
                    // Enter: toggle expand/collapse on focused TreeViewItem
                    handleTreeViewToggle(e);
                }
            };
        }

        /// <summary>
        /// Only VoucherTypeNodeViewModel values are copied. A null or other value leaves
        /// viewModel.SelectedNode at its previous node.
        /// </summary>
        private void trvVoucherTypes_SelectedItemChanged(object sender,
            RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is VoucherTypeNodeViewModel node)
            {
                viewModel.SelectedNode = node;
            }
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // This is reset on every load, not only the first, because the VoucherNumbering
            // navigation overwrites CurrentNodeKey with a series-specific key before leaving this
            // page.
            Presentation.Services.FavoritesService.CurrentNodeKey = "M11-03-01-L";

            // Later loads skip Refresh. Changes made in the popups reach the tree through the
            // Refresh call in their close callbacks.
            if (_isFirstLoad)
            {
                // Refresh tree data
                viewModel.Refresh();

                // Auto-select first node and focus for keyboard support
                selectFirstNode();

                _isFirstLoad = false;
            }
        }

        /// <summary>
        /// Selects the first root node in both the view model and its IsSelected flag, then focuses
        /// its container once WPF has generated it.
        /// </summary>
        private void selectFirstNode()
        {
            if (viewModel.VoucherTypeNodes != null && viewModel.VoucherTypeNodes.Count > 0)
            {
                var firstNode = viewModel.VoucherTypeNodes[0];
                firstNode.IsSelected = true;
                viewModel.SelectedNode = firstNode;
            }

            // Focus the TreeView after it's rendered
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (TrvVoucherTypes.Items.Count > 0)
                {
                    var firstItem = TrvVoucherTypes.ItemContainerGenerator
                        .ContainerFromIndex(0) as TreeViewItem;
                    if (firstItem != null)
                    {
                        firstItem.Focus();
                    }
                    else
                    {
                        TrvVoucherTypes.Focus();
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Preview events tunnel from the page down, so the page's Enter handling runs first and
        /// marks the event handled when a TreeViewItem has focus. This handler therefore acts only
        /// when the page left Enter unhandled, for example when the TreeView itself has focus.
        /// </summary>
        private void TrvVoucherTypes_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handle Enter key on TreeView to toggle expand/collapse
            if (TrvVoucherTypes.SelectedItem is VoucherTypeNodeViewModel node)
            {
                if (e.Key == Key.Return)
                {
                    // Leaf nodes are not toggled, but Enter is still consumed.
                    if (node.Children != null && node.Children.Count > 0)
                    {
                        node.IsExpanded = !node.IsExpanded;
                    }
                    e.Handled = true;
                }
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            viewModel.ClosePopup();
        }

        /// <summary>
        /// Esc pressed inside the popup overlay closes the popup, and marking it handled stops it
        /// from reaching other handlers.
        /// </summary>
        private void PopupOverlay_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                viewModel.ClosePopup();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Dispatches on the Target string. SeriesMaster and MasterControl open as popups on this
        /// page; the other targets replace the page through NavigationService. An unknown Target
        /// does nothing.
        /// </summary>
        private void viewModel_NavigationRequested(object sender,
            VoucherSeriesConfigViewModel.NavArgs e)
        {
            if (e.Target == "VoucherNumbering")
            {
                // Set favorites to VoucherNumbering-specific key
                Presentation.Services.FavoritesService.CurrentNodeKey =
                    $"M11-03-01:VchNum:{e.VchType}:{e.Code}";

                // The key set just above is what page_Loaded replaces when the user returns here.
                var vchNum = new VoucherNumbering(
                    e.InputMode, e.VchType, e.Code);
                Presentation.Services.NavigationService.Instance.NavigateTo(vchNum);
            }
            else if (e.Target == "SeriesMaster")
            {
                // Open as popup dialog
                var master = new SeriesMaster(
                    (int)e.VchType,
                    (int)e.InputMode,
                    e.Code,
                    21,
                    () => {
                        // The popup is closed before the refresh, so the tree reloads with the
                        // popup already gone.
                        viewModel.ClosePopup();
                        viewModel.Refresh();
                    });
                viewModel.OpenPopup(master);
            }
            else if (e.Target == "Config_VSGrp")
            {
                var grp = new Config_VSGrp(e.VchType);
                Presentation.Services.NavigationService.Instance.NavigateTo(grp);
            }
            else if (e.Target == "MasterControl")
            {
                var mc = new FrmVchConfigControlMaster(e.Code, (int)e.VchType);
                // The close hook is attached only when the control's DataContext is this view
                // model type. Otherwise no RequestClose handler is registered here.
                if (mc.DataContext is
                    FrmVchConfigControlMasterViewModel mcVm)
                {
                    mcVm.RequestClose += (s2, e2) =>
                    {
                        viewModel.ClosePopup();
                        viewModel.Refresh();
                    };
                }
                viewModel.OpenPopup(mc);
            }
            else if (e.Target == "VoucherConfiguration")
            {
                // Navigate to FrmVchConfigChild as full page
                var vcc = new FrmVchConfigChild(e.VchType, e.Code);
                Presentation.Services.NavigationService.Instance.NavigateTo(vcc);
            }
            else if (e.Target == "OptionalFieldsPrinting")
            {
                // Load voucher config to check if optional fields exist
                var vcSvc = new Controller.Services.VchConfigService();
                var vc = vcSvc.Load(e.Code);
                // The page opens only if a config was found and either TransportDetails is set or
                // NoOfFld is above zero. For example, NoOfFld = 0 with TransportDetails false
                // shows the info message instead.
                if (vc != null && (vc.TransportDetails || vc.NoOfFld > 0))
                {
                    var ofp = new FrmOFPrintingVchSeries();
                    ofp.LoadVars(e.VchType, e.Code, false);
                    Presentation.Services.NavigationService.Instance.NavigateTo(ofp);
                }
                else
                {
                    Presentation.Services.PopupService.Instance.ShowInfo("No Optional Field",
                        "No optional fields has been defined for this series.", null);
                }
            }
            else if (e.Target == "MultipleSeriesCreation")
            {
                var multiSeries = new FrmMultipleVchSeries();
                Presentation.Services.NavigationService.Instance.NavigateTo(multiSeries);
            }
            else if (e.Target == "BulkVoucherNumbering")
            {
                var bulkNum = new FrmVchNumConfigBulk();
                Presentation.Services.NavigationService.Instance.NavigateTo(bulkNum);
            }
            else if (e.Target == "FrmVchConfigChild")
            {
                // Same navigation as the VoucherConfiguration target, reached under a different
                // Target name.
                Presentation.Services.NavigationService.Instance
                    .NavigateTo(new FrmVchConfigChild(e.VchType, e.Code));
            }
        }

        /// <summary>
        /// Handle Down/Up arrow key to move between visible TreeViewItems
        /// </summary>
        private void handleTreeViewArrowKey(KeyEventArgs e)
        {
            // The list is rebuilt on every key press, so it always reflects the current
            // expand/collapse state.
            var items = new List<TreeViewItem>();
            collectVisibleItems(TrvVoucherTypes, items);

            var focused = Keyboard.FocusedElement as TreeViewItem;
            if (focused == null) return;

            // Focus on an element outside the visible list, or on a non-TreeViewItem, returns
            // without handling the key, so default handling still runs.
            int currentIndex = items.IndexOf(focused);
            if (currentIndex < 0) return;

            TreeViewItem target = null;
            if (e.Key == Key.Down)
            {
                // With three visible items and focus on index 2, Down finds no target. The key is
                // still consumed, so focus stays on the last item.
                if (currentIndex < items.Count - 1)
                    target = items[currentIndex + 1];
            }
            else if (e.Key == Key.Up)
            {
                if (currentIndex > 0)
                    target = items[currentIndex - 1];
            }

            if (target != null)
            {
                target.IsSelected = true;
                target.Focus();
                target.BringIntoView();
            }
            // Handled is set even at the top or bottom edge, so the TreeView's own arrow handling
            // never runs once focus is on a listed item.
            e.Handled = true;
        }

        /// <summary>
        /// Handle Enter key to toggle expand/collapse of focused TreeViewItem
        /// </summary>
        private void handleTreeViewToggle(KeyEventArgs e)
        {
            var focused = Keyboard.FocusedElement as TreeViewItem;
            if (focused == null) return;

            // Toggle via ViewModel if it has children
            var nodeVM = focused.DataContext as VoucherTypeNodeViewModel;
            // Toggling the view model's IsExpanded lets the binding expand or collapse the
            // container. Leaf nodes and items without a VoucherTypeNodeViewModel context are left
            // unchanged, but Enter is still consumed.
            if (nodeVM != null && nodeVM.Children.Count > 0)
            {
                nodeVM.IsExpanded = !nodeVM.IsExpanded;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Recursively collect all visible TreeViewItems in display order
        /// </summary>
        private void collectVisibleItems(ItemsControl parent, List<TreeViewItem> list)
        {
            // This is a depth-first, pre-order walk. If root A is expanded with children A1 and
            // A2, and root B is collapsed, the list becomes A, A1, A2, B. Items whose container
            // has not been generated yet return null and are skipped, so they cannot be reached
            // with the arrow keys.
            for (int i = 0; i < parent.Items.Count; i++)
            {
                var container = parent.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                if (container != null)
                {
                    list.Add(container);
                    if (container.IsExpanded && container.HasItems)
                        collectVisibleItems(container, list);
                }
            }
        }
    }
}
