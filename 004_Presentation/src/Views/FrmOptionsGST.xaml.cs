/*
 * A WPF page that shows a set of option buttons from FrmOptionsGSTViewModel and lets the user pick
 * one with the keyboard. The parameterised constructor builds the view model and subscribes to its
 * RequestClose event. It also focuses the first option button once the page loads and routes F2,
 * Return, the arrow keys and Escape through a page-level KeyDown handler. Option buttons are found
 * by walking the visual tree for Buttons whose DataContext is an OptionButtonItem. A
 * PreviewKeyDown handler moves focus on arrow keys before inner panels can consume them, and
 * Result exposes the view model's result, or 0 when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmOptionsGST.xaml
    /// </summary>
    public partial class FrmOptionsGST : System.Windows.Controls.Page
    {
        /// <summary>
        /// Set by either constructor and used as the DataContext; every key handler reads
        /// OptionButtons and CloseCommand from it.
        /// </summary>
        private FrmOptionsGSTViewModel vm;

        /// <summary>
        /// When true, the page does not navigate back itself when the view model requests closing.
        /// When false, closing navigates back to the previous page if possible.
        /// </summary>
        public bool DisableNavigationOnClose { get; set; } = false;

        /// <summary>
        /// This constructor attaches no RequestClose, Loaded or KeyDown handler, so closing never
        /// navigates back and no initial focus is set.
        /// </summary>
        public FrmOptionsGST()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmOptionsGSTViewModel();
            this.DataContext = vm;
        }

        public FrmOptionsGST(int repId, string msg, List<string> options, string title)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmOptionsGSTViewModel(repId, msg, options, title);
            this.DataContext = vm;

            // Subscribed only after the view model exists; a close request then navigates back
            // unless DisableNavigationOnClose is set.
            vm.RequestClose += ViewModel_RequestClose;

            // ── Keyboard initial focus ──────────────────────────────
            this.Loaded += (s, e) => FocusFirstButton();

            // ── Window-level key dispatcher ─────────────────────────
            this.KeyDown += FrmOptionsGST_KeyDown;
        }

        private void FrmOptionsGST_KeyDown(object sender, KeyEventArgs e)
        {
            // F2 runs only the focused option's command; if focus is not on an option, nothing
            // runs but the key is still marked handled.
            if (e.Key == Key.F2 && vm?.OptionButtons?.Count > 0)
            {
                int idx = GetFocusedButtonIndex();
                if (idx >= 0 && idx < vm.OptionButtons.Count)
                    vm.OptionButtons[idx].Command?.Execute(null);

                e.Handled = true;
                return;
            }

            // Return falls back to the first option when no option has focus, so pressing Return
            // right after load selects OptionButtons[0].
            if (e.Key == Key.Return && vm?.OptionButtons?.Count > 0)
            {
                int focusedIdx = GetFocusedButtonIndex();
                if (focusedIdx >= 0)
                    vm.OptionButtons[focusedIdx].Command?.Execute(null);
                else
                    vm.OptionButtons[0].Command?.Execute(null);

                e.Handled = true;
                return;
            }

            if ((e.Key == Key.Right || e.Key == Key.Down) && vm?.OptionButtons?.Count > 0)
            {
                int current = GetFocusedButtonIndex();
                // Wraps forward: with 3 buttons and focus at index 2, next is (2 + 1) % 3 = 0;
                // with no focused option it starts at 0.
                int next = current < 0 ? 0 : (current + 1) % vm.OptionButtons.Count;
                FocusButtonAtIndex(next);
                e.Handled = true;
                return;
            }
            if ((e.Key == Key.Left || e.Key == Key.Up) && vm?.OptionButtons?.Count > 0)
            {
                int current = GetFocusedButtonIndex();
                // With no focused option or focus at index 0, focus moves to the last button,
                // index 2 for 3 buttons.
                int prev = current <= 0 ? vm.OptionButtons.Count - 1 : current - 1;
                FocusButtonAtIndex(prev);
                e.Handled = true;
                return;
            }

            // Escape is marked handled even when the view model or its CloseCommand is null.
            if (e.Key == Key.Escape)
            {
                vm?.CloseCommand?.Execute(null);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Maps the focused Button to a position by reference identity of its DataContext item in
        /// OptionButtons, returning -1 when focus is elsewhere or the item is not in the list.
        /// </summary>
        public int GetFocusedButtonIndex()
        {
            var focused = Keyboard.FocusedElement as Button;
            if (focused == null) return -1;
            var item = focused.DataContext as OptionButtonItem;
            if (item == null) return -1;
            for (int i = 0; i < vm.OptionButtons.Count; i++)
                if (ReferenceEquals(vm.OptionButtons[i], item)) return i;
            return -1;
        }

        public void FocusFirstButton()
        {
            // Deferred to Loaded dispatcher priority so the item buttons have been generated
            // before the tree is searched.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var firstOptionBtn = findFirstOptionButton(this);
                if (firstOptionBtn != null)
                {
                    // Focusable is forced to true so that the Focus calls can take effect.
                    firstOptionBtn.Focusable = true;
                    firstOptionBtn.Focus();
                    System.Windows.Input.Keyboard.Focus(firstOptionBtn);
                }
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void FocusButtonAtIndex(int targetIndex)
        {
            // The index is applied to buttons in visual-tree order, which the key handler treats
            // as matching OptionButtons order.
            var allOptionButtons = new System.Collections.Generic.List<Button>();
            findAllOptionButtons(this, allOptionButtons);
            if (targetIndex >= 0 && targetIndex < allOptionButtons.Count)
            {
                allOptionButtons[targetIndex].Focus();
                System.Windows.Input.Keyboard.Focus(allOptionButtons[targetIndex]);
            }
        }

        private static void findAllOptionButtons(DependencyObject parent, System.Collections.Generic.List<Button> result)
        {
            if (parent == null) return;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // A matched button is not searched further, so buttons nested inside an option
                // button are never collected.
                if (child is Button btn && btn.DataContext is OptionButtonItem)
                    result.Add(btn);
                else
                    findAllOptionButtons(child, result);
            }
        }

        private static Button findFirstOptionButton(DependencyObject parent)
        {
            if (parent == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Depth-first search that returns the first option button in pre-order, the same
                // one that findAllOptionButtons would list first.
                if (child is Button btn && btn.DataContext is OptionButtonItem)
                    return btn;
                var found = findFirstOptionButton(child);
                if (found != null) return found;
            }
            return null;
        }

        // ── PreviewKeyDown: intercept Up/Down/Left/Right at WPF routing level ──────
        // Prevents ScrollViewer/WrapPanel from consuming arrow keys before
        // our KeyDown handler sees them.
        private void OptionsItemsControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            int delta;
            switch (e.Key)
            {
                case Key.Up:
                case Key.Left:
                    delta = -1;
                    break;
                case Key.Down:
                case Key.Right:
                    delta = +1;
                    break;
                default:
                    return;
            }

            // Acts only while an option button has focus; otherwise the arrow key keeps routing
            // and can reach the KeyDown handler.
            if (!(Keyboard.FocusedElement is Button focused && focused.DataContext is OptionButtonItem))
                return;

            var allButtons = new System.Collections.Generic.List<Button>();
            collectOptionButtons(OptionsItemsControl, allButtons);
            // With zero or one option button the arrow key is swallowed and focus stays where it
            // is.
            if (allButtons.Count <= 1)
            {
                e.Handled = true;
                return;
            }

            int currentIdx = allButtons.IndexOf(focused);
            // A focused option button outside OptionsItemsControl is not in the list, so the key
            // is swallowed without moving focus.
            if (currentIdx < 0)
            {
                e.Handled = true;
                return;
            }

            // Adding Count keeps the sum non-negative: Up at index 0 with 4 buttons gives (0 - 1 +
            // 4) % 4 = 3.
            int nextIdx = (currentIdx + delta + allButtons.Count) % allButtons.Count;
            var next = allButtons[nextIdx];
            next.Focus();
            System.Windows.Input.Keyboard.Focus(next);
            e.Handled = true;
        }

        private static void collectOptionButtons(DependencyObject parent, System.Collections.Generic.List<Button> result)
        {
            if (parent == null) return;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Button btn && btn.DataContext is OptionButtonItem)
                    result.Add(btn);
                else
                    collectOptionButtons(child, result);
            }
        }

        /// <summary>
        /// The result argument is not used here; callers read the Result property instead.
        /// </summary>
        private void ViewModel_RequestClose(object sender, int result)
        {
            if (DisableNavigationOnClose) return;
            // Goes back only when the page is hosted with navigation history; otherwise the close
            // request has no visible effect here.
            if (this.NavigationService != null && this.NavigationService.CanGoBack)
                this.NavigationService.GoBack();
        }

        /// <summary>
        /// Yields 0 when no view model exists.
        /// </summary>
        public int Result => vm?.Result ?? 0; // Property to get the result of the selection
    }
}
