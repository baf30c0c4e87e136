/*
 * Gives a tree-shaped side menu keyboard navigation over the flat list from
 * SideBarViewModel.GetFlatVisibleItems. Up and Down walk that list, and the collapse toggle button
 * acts as one extra stop after the last item. Right expands an item or steps into its children,
 * and Left collapses it or climbs to its parent. Escape sends focus to the window's MainFrame.
 * Focus lands on an item by finding, in the visual tree, the focusable Border whose DataContext is
 * that item's view model. While loaded, the control also collapses the menu's popups whenever the
 * application loses activation.
 */
using Presentation.Interfaces;
using Presentation.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views
{
    public partial class SideBar : UserControl
    {
        public SideBar()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            this.PreviewKeyDown += SideBar_PreviewKeyDown;
            // Subscribing in Loaded and removing in Unloaded means the application-wide
            // Deactivated event holds no reference to this control once it is unloaded.
            Loaded += (s, e) =>
            {
                var app = System.Windows.Application.Current;
                if (app != null)
                    app.Deactivated += OnAppDeactivated;
            };
            Unloaded += (s, e) =>
            {
                var app = System.Windows.Application.Current;
                if (app != null)
                    app.Deactivated -= OnAppDeactivated;
            };
        }

        public void FocusSideBar()
        {
            var vm = DataContext as SideBarViewModel;
            if (vm == null) return;

            // The selected item is preferred. Without one, the first visible item is used, and
            // with an empty list nothing is focused.
            var targetItem = vm.SelectedItem;
            if (targetItem == null)
            {
                var visibleItems = vm.GetFlatVisibleItems();
                if (visibleItems.Count > 0)
                    targetItem = visibleItems[0];
            }

            if (targetItem != null)
            {
                // Loaded priority lets pending layout and rendering work run first, so the item's
                // Border can be found in the visual tree.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    FocusItem(targetItem);
                }), System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }

        private void SideBar_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handle Ctrl+Enter for plus button from any focused child item
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && e.Key == Key.Return)
            {
                var focused = Keyboard.FocusedElement as FrameworkElement;
                var itemVM = focused?.DataContext as SideBarItemViewModel;
                // The plus command runs only for an item that has a plus button and a command that
                // can execute. Otherwise Ctrl+Enter is left unhandled for other handlers.
                if (itemVM != null && itemVM.HasPlusButton && itemVM.PlusClickCommand != null && itemVM.PlusClickCommand.CanExecute(null))
                {
                    itemVM.PlusClickCommand.Execute(null);
                    e.Handled = true;
                }
                // Returning here keeps Ctrl+Enter out of the arrow-key logic below, whether or not
                // the command ran.
                return;
            }

            // Only the four arrows and Escape are handled below; every other key passes through
            // untouched.
            if (e.Key != Key.Down && e.Key != Key.Up && e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Escape)
                return;

            var vm = DataContext as SideBarViewModel;
            if (vm == null) return;

            var visibleItems = vm.GetFlatVisibleItems();
            if (visibleItems.Count == 0) return;

            var focusedElement = Keyboard.FocusedElement as FrameworkElement;
            var currentItem = focusedElement?.DataContext as SideBarItemViewModel;

            // Handle keyboard navigation from collapse button
            if (focusedElement == CollapseToggleButton)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        // Go to last visible menu item
                        FocusItem(visibleItems[visibleItems.Count - 1]);
                        e.Handled = true;
                        break;
                    case Key.Left:
                    case Key.Right:
                    case Key.Down:
                        // Stay on collapse button (no wrap)
                        e.Handled = true;
                        break;
                    case Key.Escape:
                        // Focus main content area
                        focusMainContent();
                        e.Handled = true;
                        break;
                }
                return;
            }

            // Focus may be elsewhere, or on an item that is no longer visible. In that case Up or
            // Down re-enter the list at the first item, and Left, Right and Escape do nothing.
            if (currentItem == null || !visibleItems.Contains(currentItem))
            {
                if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    FocusItem(visibleItems[0]);
                    e.Handled = true;
                }
                return;
            }

            var currentIndex = visibleItems.IndexOf(currentItem);

            switch (e.Key)
            {
                case Key.Down:
                    // Down from the last item, for example index 4 of 5 items, moves to the
                    // collapse button. Up from index 0 stays put but is still handled.
                    if (currentIndex + 1 < visibleItems.Count)
                    {
                        FocusItem(visibleItems[currentIndex + 1]);
                    }
                    else
                    {
                        // Move to collapse button at end
                        CollapseToggleButton?.Focus();
                    }
                    e.Handled = true;
                    break;
                case Key.Up:
                    if (currentIndex - 1 >= 0)
                    {
                        FocusItem(visibleItems[currentIndex - 1]);
                    }
                    e.Handled = true;
                    break;
                case Key.Right:
                    if (currentItem.HasChildren)
                    {
                        if (!currentItem.IsExpanded)
                        {
                            // Expanding changes the visible list, and the child Borders do not
                            // exist yet. So the list is re-read at Background priority and focus
                            // goes to whatever directly follows the item. For example, item 3 with
                            // two visible children focuses the new entry at index 4.
                            currentItem.IsExpanded = true;
                            // After expanding, move to the item that follows it (its first child)
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var updatedItems = vm.GetFlatVisibleItems();
                                int index = updatedItems.IndexOf(currentItem);
                                if (index >= 0 && index + 1 < updatedItems.Count)
                                    FocusItem(updatedItems[index + 1]);
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        }
                        else
                        {
                            // if already expanded, move to its first child
                            var firstChild = currentItem.Children.FirstOrDefault(c => c.IsVisible && !c.IsSeparator && !c.IsSpacer);
                            if (firstChild != null)
                                FocusItem(firstChild);
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.Left:
                    // On collapse, CollapseAll is called on every child as well. Refocusing is
                    // deferred so the Border is looked up after the tree has updated. A collapsed
                    // top-level item has no Parent, so Left there only marks the key handled.
                    if (currentItem.IsExpanded && currentItem.HasChildren)
                    {
                        currentItem.IsExpanded = false;
                        foreach (var child in currentItem.Children)
                            child.CollapseAll();
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            FocusItem(currentItem);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    else if (currentItem.Parent != null)
                    {
                        FocusItem(currentItem.Parent);
                    }
                    e.Handled = true;
                    break;
                case Key.Escape:
                    focusMainContent();
                    e.Handled = true;
                    break;
            }
        }

        private void focusMainContent()
        {
            // Focus MainFrame and its first focusable element
            var window = Window.GetWindow(this);
            if (window == null) return;

            // The main frame is found by the name "MainFrame" in the window's name scope. If no
            // element has that name, Escape simply leaves focus where it is.
            var mainFrame = window.FindName("MainFrame") as FrameworkElement;
            if (mainFrame != null)
            {
                mainFrame.Focus();
                // Focusing the frame and then asking for First traversal moves focus to its first
                // focusable descendant, not just the frame itself.
                mainFrame.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        private void FocusItem(SideBarItemViewModel item)
        {
            // If no matching Border is in the visual tree, for example because the item is not
            // rendered, the call does nothing.
            var border = FindBorderForItem(this, item);
            if (border != null)
            {
                border.Focus();
                Keyboard.Focus(border);
            }
        }

        /// <summary>
        /// A depth-first search of the whole visual subtree that returns the first focusable Border
        /// whose DataContext is this exact item. Each call costs time in proportion to the size of
        /// the tree.
        /// </summary>
        private Border FindBorderForItem(DependencyObject parent, SideBarItemViewModel item)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Border border && border.Focusable && border.DataContext == item)
                    return border;

                var result = FindBorderForItem(child, item);
                if (result != null)
                    return result;
            }
            return null;
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                // A standard wheel notch reports a Delta of 120, so each notch scrolls 120 / 6 =
                // 20 units. A positive delta (wheel up) lowers the offset. Marking the event
                // handled replaces the ScrollViewer's default step.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (e.Delta / 6.0));
                e.Handled = true;
            }
        }

        /// <summary>
        /// When the application window loses activation, the view model is told to collapse its
        /// popups.
        /// </summary>
        private void OnAppDeactivated(object sender, EventArgs e)
        {
            var vm = DataContext as SideBarViewModel;
            if (vm != null) vm.CollapseAllPopups();
        }
    }
}
