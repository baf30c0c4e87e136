/*
 * Code-behind for the menu-rights page, where a TreeView of MenuItemViewModel nodes is checked or
 * unchecked. One constructor passes jsonData to the view model and the other builds it empty; both
 * bind it and hook the same handlers. On load, focus goes to the first tree node. F2 saves and
 * Escape goes back through view-model commands. Up and Down move through the visible nodes in
 * display order, and Return or Space toggles the focused node. Mouse-wheel input on the tree is
 * re-raised on its visual parent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmMenuRight : Page
    {
        private FrmMenuRightViewModel vm;

        public FrmMenuRight()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmMenuRightViewModel();
            this.DataContext = vm;

            this.PreviewKeyDown += Page_PreviewKeyDown;
            this.Loaded += FrmMenuRight_Loaded;
        }

        public FrmMenuRight(string jsonData)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmMenuRightViewModel(jsonData);
            this.DataContext = vm;

            this.PreviewKeyDown += Page_PreviewKeyDown;
            this.Loaded += FrmMenuRight_Loaded;
        }

        private void FrmMenuRight_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferred at Input priority so the tree's item containers exist by then; before that,
            // ContainerFromIndex returns null and no node would get focus.
            this.Dispatcher.BeginInvoke(
              new Action(() =>
              {
                  TvwMenuRights.Focus();
                  if (TvwMenuRights.Items.Count > 0)
                  {
                      var firstItem = TvwMenuRights.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
                      if (firstItem != null)
                          firstItem.Focus();
                  }
              }),
              System.Windows.Threading.DispatcherPriority.Input);
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (vm.SaveCommand?.CanExecute(null) == true)
                    vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                if (vm.BackCommand?.CanExecute(null) == true)
                    vm.BackCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Down || e.Key == Key.Up)
            {
                // Arrow keys are taken over only when a TreeViewItem has focus; otherwise the
                // handler returns early and default handling applies.
                handleTreeViewArrowKey(e);
            }
            else if (e.Key == Key.Return || e.Key == Key.Space)
            {
                handleTreeViewToggle(e);
            }
        }

        private void handleTreeViewArrowKey(KeyEventArgs e)
        {
            // Rebuilt on every key press, so the list always matches the current expand and
            // collapse state.
            var visibleItems = new List<TreeViewItem>();
            collectVisibleItems(TvwMenuRights, visibleItems);

            var focusedItem = Keyboard.FocusedElement as TreeViewItem;
            // Returning before Handled is set leaves the key to WPF when focus is outside the
            // tree.
            if (focusedItem == null)
                return;

            int currentIndex = visibleItems.IndexOf(focusedItem);
            if (currentIndex < 0)
                return;

            TreeViewItem target = null;

            if (e.Key == Key.Down)
            {
                // Example: with 3 visible nodes and focus on index 2, Down sends focus to
                // BtnSelectAll and target stays null; Up at index 0 finds no target, so focus
                // stays put.
                if (currentIndex < visibleItems.Count - 1)
                    target = visibleItems[currentIndex + 1];
                else
                    BtnSelectAll.Focus();
            }
            else if (e.Key == Key.Up && currentIndex > 0)
            {
                target = visibleItems[currentIndex - 1];
            }

            if (target != null)
            {
                // Selection is moved along with focus so the highlighted node follows the
                // keyboard.
                target.IsSelected = true;
                target.Focus();
                target.BringIntoView();
            }

            // Set on every path that gets this far, so the TreeView's built-in arrow navigation
            // never runs as well.
            e.Handled = true;
        }

        private void handleTreeViewToggle(KeyEventArgs e)
        {
            var focusedItem = Keyboard.FocusedElement as TreeViewItem;
            if (focusedItem == null)
                return;

            // Nodes whose DataContext is not a MenuItemViewModel, or is disabled, are left
            // unchanged, but the key is still consumed.
            var menuItem = focusedItem.DataContext as MenuItemViewModel;
            if (menuItem != null && menuItem.IsEnabled)
            {
                menuItem.IsChecked = !menuItem.IsChecked;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Walks depth first in display order and descends only into expanded nodes. A node with no
        /// generated container is skipped together with its whole subtree.
        /// </summary>
        private void collectVisibleItems(ItemsControl parent, List<TreeViewItem> list)
        {
            for (int i = 0; i < parent.Items.Count; i++)
            {
                var container = parent.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                if (container == null) continue;

                list.Add(container);

                if (container.IsExpanded && container.HasItems)
                {
                    collectVisibleItems(container, list);
                }
            }
        }

        private void TvwMenuRights_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // An already-handled wheel event is left alone, so the event is forwarded at most
            // once.
            if (e.Handled) return;

            // Marking the preview handled stops the tree from scrolling itself. The copy is raised
            // as a bubbling MouseWheel on the tree's visual parent, so an enclosing scroll area
            // can scroll instead.
            e.Handled = true;
            var parentEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            };

            var parent = sender as DependencyObject;
            if (parent != null)
            {
                // Raising on the parent rather than on sender keeps the copy from going back
                // through the tree.
                var raiser = VisualTreeHelper.GetParent(parent) as UIElement;
                raiser?.RaiseEvent(parentEvent);
            }
        }
    }
}
