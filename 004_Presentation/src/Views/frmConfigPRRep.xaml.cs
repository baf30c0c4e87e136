using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmConfigPRRep : Page
    {
        private FrmConfigPRRepViewModel viewModel;

        public frmConfigPRRep(int configCategory = 2)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            viewModel = new FrmConfigPRRepViewModel(configCategory);
            DataContext = viewModel;

            // Setup TreeView events
            TrvFormats.SelectedItemChanged += TrvFormats_SelectedItemChanged;
            // Enter on a parent node toggles expand/collapse; other keys bubble normally.
            TrvFormats.PreviewKeyDown += TrvFormats_PreviewKeyDown;

            // Setup ViewModel events
            viewModel.PropertyChanged += ViewModel_PropertyChanged;

            // Set focus when page loads
            Loaded += onPageLoaded;

            // Page-level keyboard shortcuts
            PreviewKeyDown += page_KeyDown;

            // Add keyboard focus handlers to PopupOverlay and PopupFrame
            PopupOverlay.IsVisibleChanged += (s, e) =>
            {
                // IsVisibleChanged fires on both show and hide. Only hiding returns focus to the
                // tree. Visibility follows IsPopupOpen through the binding.
                if (PopupOverlay.Visibility != System.Windows.Visibility.Visible)
                {
                    returnFocusToPage();
                }
            };

            // If keyboard focus lands inside the frame while the overlay is hidden, it is sent
            // back to the tree so keys are not captured by an invisible page.
            PopupFrame.GotKeyboardFocus += (s, e) =>
            {
                if (PopupOverlay.Visibility != System.Windows.Visibility.Visible)
                {
                    returnFocusToPage();
                }
            };
        }

        private void onPageLoaded(object? sender, RoutedEventArgs e)
        {
            // Select first node if nothing is selected
            if (viewModel.SelectedNode == null && viewModel.FormatNodes != null && viewModel.FormatNodes.Count > 0)
            {
                // Only the first root node is picked. IsSelected drives the TreeViewItem through
                // the TwoWay binding, and SelectedNode is set directly as well, so the view model
                // is current even before SelectedItemChanged fires.
                var firstNode = viewModel.FormatNodes[0];
                firstNode.IsSelected = true;
                viewModel.SelectedNode = firstNode;
            }

            // Only focus on TreeView when page loads, never focus on any other element
            // This prevents Enter key from triggering the first focused control (like a button)
            Dispatcher.BeginInvoke(() =>
            {
                // Focus TreeView first
                TrvFormats.Focus();
            }, System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// ContextIdle runs later than Input, after layout and render, so the collapsed popup has
        /// released focus first. Both calls are made so that logical and keyboard focus both end on
        /// the tree.
        /// </summary>
        private void returnFocusToPage()
        {
            // Return focus to TreeView with lower priority to let keyboard focus become available
            Dispatcher.BeginInvoke(() =>
            {
                TrvFormats.Focus();
                Keyboard.Focus(TrvFormats);
            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // When popup closes, return focus to TreeView
            if (e.PropertyName == nameof(viewModel.IsPopupOpen) && !viewModel.IsPopupOpen)
            {
                // Return focus to TreeView after popup closes
                Dispatcher.BeginInvoke(() =>
                {
                    TrvFormats.Focus();
                }, System.Windows.Threading.DispatcherPriority.Input);
            }
            // When selected node changes, bring focus back to tree (e.g. after Delete confirm dialog)
            else if (e.PropertyName == nameof(viewModel.SelectedNode))
            {
                Dispatcher.BeginInvoke(() =>
                {
                    TrvFormats.Focus();
                }, System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Handle TreeView selection changes
        /// </summary>
        private void TrvFormats_SelectedItemChanged(object? sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null value (selection cleared) or a non-FormatNodeViewModel item leaves
            // SelectedNode unchanged.
            if (e.NewValue is FormatNodeViewModel selectedNode)
            {
                viewModel.SelectedNode = selectedNode;
                // Focus remains on TreeView - user can click buttons directly with mouse
            }
        }

        /// <summary>
        /// Guard explicit Enter + TreeView.
        /// - Enter on a node that has children => toggle expand/collapse.
        /// - Enter anywhere else on the tree => no-op.
        /// </summary>
        private void TrvFormats_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Handled) return;
            if (e.Key != System.Windows.Input.Key.Return) return;
            // Shift+Enter, Ctrl+Enter and similar combinations pass through untouched.
            if (Keyboard.Modifiers != ModifierKeys.None) return;

            // Resolve the actually-focused TreeViewItem, walking up the visual tree if needed.
            TreeViewItem tvi = Keyboard.FocusedElement as TreeViewItem;
            if (tvi == null)
            {
                // Focus may sit on an element inside the item's template. Walking visual parents
                // finds the TreeViewItem that contains it.
                DependencyObject d = Keyboard.FocusedElement as DependencyObject;
                while (d != null && !(d is TreeViewItem)) d = System.Windows.Media.VisualTreeHelper.GetParent(d);
                tvi = d as TreeViewItem;
            }
            if (tvi == null) return;
            // On a leaf node, Enter is not marked handled, so the TreeView's own processing
            // continues.
            if (!tvi.HasItems) return;

            tvi.IsExpanded = !tvi.IsExpanded;
            e.Handled = true;
        }

        /// <summary>Close the popup when the explicit close button is clicked.</summary>
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // Closing clears IsPopupOpen. The PropertyChanged and visibility handlers then return
            // focus to the tree.
            viewModel.ClosePopup();
            e.Handled = true;
        }

        /// <summary>
        /// Handle page-level key events:
        /// 1. Alt+Key shortcuts for ribbon buttons (Add, Modify, Body, Header, Footer, Page Settings, etc.)
        /// 2. F2 to save the popup page, Escape to close the popup
        /// 3. Escape to navigate back in page mode
        /// </summary>
        private void page_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Handled) return;

            // Handle Alt+Key shortcuts for ribbon buttons using e.SystemKey (Alt+Key arrives as Key.System)
            if (e.Key == System.Windows.Input.Key.System)
            {
                // While the popup is open, Alt keys skip this mapping. They reach the modifier
                // check below and return unhandled, leaving them to the popup page.
                if (viewModel == null || !viewModel.IsPopupOpen)
                {
                    System.Windows.Input.ICommand? cmd = null;
                    switch (e.SystemKey)
                    {
                        case System.Windows.Input.Key.A:
                            cmd = viewModel?.AddFormatCommand;
                            break;
                        case System.Windows.Input.Key.M:
                            cmd = viewModel?.ModifyNameCommand;
                            break;
                        case System.Windows.Input.Key.B:
                            cmd = viewModel?.BodyCommand;
                            break;
                        case System.Windows.Input.Key.H:
                            cmd = viewModel?.HeaderCommand;
                            break;
                        case System.Windows.Input.Key.F:
                            cmd = viewModel?.FooterCommand;
                            break;
                        case System.Windows.Input.Key.P:
                            cmd = viewModel?.PageSettingsCommand;
                            break;
                        case System.Windows.Input.Key.C:
                            // Route to the command VISIBLE in the ribbon (mutually exclusive):
                            //   Alt+C = Configure        (when ImportModeVisibility == Visible)
                            //   Alt+C = Copy from Disk   (otherwise)
                            // ConfigureCommand.CanExecute gates the Configure path; otherwise it
                            // falls through to CopyFromDiskCommand.
                            cmd = viewModel != null
                                && viewModel.ImportModeVisibility == System.Windows.Visibility.Visible
                                && viewModel.ConfigureCommand != null
                                && viewModel.ConfigureCommand.CanExecute(null)
                                    ? viewModel.ConfigureCommand
                                    : viewModel?.CopyFromDiskCommand;
                            break;
                        case System.Windows.Input.Key.T:
                            cmd = viewModel?.CopyToDiskCommand;
                            break;
                        case System.Windows.Input.Key.D:
                            cmd = viewModel?.DeleteCommand;
                            break;
                        case System.Windows.Input.Key.Q:
                            cmd = viewModel?.QuitCommand;
                            break;
                        // Reserved letters leave cmd null, so the key is not handled and normal
                        // Alt processing continues.
                        case System.Windows.Input.Key.E:
                            // Reserved.
                            break;
                        case System.Windows.Input.Key.G:
                            // Reserved.
                            break;
                        case System.Windows.Input.Key.I:
                            // Reserved.
                            break;
                        case System.Windows.Input.Key.J:
                            // Reserved.
                            break;
                        case System.Windows.Input.Key.K:
                            // Reserved.
                            break;
                        case System.Windows.Input.Key.L:
                            // Reserved.
                            break;
                        case System.Windows.Input.Key.N:
                            // Reserved.
                            break;
                        case System.Windows.Input.Key.O:
                            // Reserved.
                            break;
                    }

                    if (cmd != null)
                    {
                        if (cmd.CanExecute(null)) cmd.Execute(null);
                        // The key is marked handled even when the command cannot run, so a mapped
                        // Alt shortcut goes no further.
                        e.Handled = true;
                        return;
                    }
                }
            }

            // Make sure no Ctrl/Alt/Shift keys are pressed for standard key processing
            if (Keyboard.Modifiers != ModifierKeys.None) return;

            if (viewModel != null && viewModel.IsPopupOpen)
            {
                // Only a frmPartyItemCols popup saves on F2. For any other popup page, F2 returns
                // unhandled.
                if (e.Key == System.Windows.Input.Key.F2)
                {
                    if (viewModel.CurrentPopupPage is frmPartyItemCols partyItemCols)
                    {
                        partyItemCols.InvokeSaveFromKeyboard();
                        e.Handled = true;
                    }
                    // Returning here keeps F2 out of the Escape handling below.
                    return;
                }
                if (e.Key == Key.Escape)
                {
                    viewModel.ClosePopup();
                    e.Handled = true;
                }
                // While a popup is open, page-mode Escape never runs, so Escape closes the popup
                // instead of navigating back.
                return;
            }

            // Handle Escape key in page mode
            if (e.Key == Key.Escape)
            {
                // Navigate back if possible, otherwise do nothing
                if (NavigationService != null && NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                    e.Handled = true;
                }
            }
        }
    }
}
