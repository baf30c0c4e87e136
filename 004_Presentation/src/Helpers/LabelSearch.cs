using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Presentation.ViewModels;
using Presentation.Views;

namespace Presentation.Helpers
{
    /// <summary>
    /// Attached property, attach to an ancestor holding the DataContext.
    /// F3 opens a Find popup; all matching labels are highlighted and the first one is focused.
    /// </summary>
    public static class LabelSearch
    {
        /// <summary>
        /// Frozen brushes are shared across threads and every highlighted block without per-use
        /// copies.
        /// </summary>
        private static readonly SolidColorBrush HighlightBrush = CreateFrozen(Colors.Yellow);
        private static readonly SolidColorBrush HighlightForeground = CreateFrozen(Colors.Black);

        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(LabelSearch),
                new PropertyMetadata(false, OnEnabledChanged));

        // Opts a container out of search.
        public static readonly DependencyProperty ExcludeProperty =
            DependencyProperty.RegisterAttached("Exclude", typeof(bool), typeof(LabelSearch),
                new PropertyMetadata(false));

        /// <summary>
        /// Private attached property holding one SearchState per root, so separate containers keep
        /// separate highlights.
        /// </summary>
        private static readonly DependencyProperty StateProperty =
            DependencyProperty.RegisterAttached("State", typeof(SearchState), typeof(LabelSearch),
                new PropertyMetadata(null));

        /// <summary>
        /// Remembers the block's own brushes so ClearHighlights can put back exactly what was
        /// there, including null.
        /// </summary>
        private sealed class Highlighted
        {
            public TextBlock Block;
            public Brush Background;
            public Brush Foreground;
        }

        // Per-container search state: highlight set plus the last search term.
        private sealed class SearchState
        {
            public readonly List<Highlighted> Items = new();
            public string LastQuery = "";
            public bool HasHighlights => Items.Count > 0;
        }

        private static SolidColorBrush CreateFrozen(Color c)
        {
            var brush = new SolidColorBrush(c);
            brush.Freeze();
            return brush;
        }

        public static bool GetEnabled(DependencyObject o) => (bool)o.GetValue(EnabledProperty);
        public static void SetEnabled(DependencyObject o, bool v) => o.SetValue(EnabledProperty, v);

        public static bool GetExclude(DependencyObject o) => (bool)o.GetValue(ExcludeProperty);
        public static void SetExclude(DependencyObject o, bool v) => o.SetValue(ExcludeProperty, v);


        /// <summary>
        /// Handlers go on PreviewKeyDown so F3 and Esc are seen before child controls consume them.
        /// </summary>
        private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement root) return;
            if ((bool)e.NewValue)
                root.PreviewKeyDown += OnPreviewKeyDown;
            else
                root.PreviewKeyDown -= OnPreviewKeyDown;
        }

        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is not FrameworkElement root) return;

            if (e.Key == Key.F3)
            {
                // A second F3 while any host popup is up would replace that popup, so the key is
                // passed on.
                if (IsHostPopupOpen(root.DataContext)) return;   // host popup already open

                // F3 inside a Date/Integer field -> leave it to that field's own handling.
                if (IsListFieldFocused()) return;

                // Marked handled only once the search will actually open.
                e.Handled = true;

                ShowFindPopup(root);
            }
            else if (e.Key == Key.Escape)
            {
                // Esc belongs to an open host popup first.
                if (IsHostPopupOpen(root.DataContext)) return;

                var state = (SearchState)root.GetValue(StateProperty);
                // Esc is consumed only when there is something to clear, so a second Esc reaches
                // the window.
                if (state != null && state.HasHighlights)
                {
                    ClearHighlights(state);
                    e.Handled = true;
                }
                // no highlights -> leave Esc to the host's popup handling / window
            }
        }
        private static SearchState GetOrCreateState(FrameworkElement root)
        {
            var state = (SearchState)root.GetValue(StateProperty);
            if (state == null)
            {
                state = new SearchState();
                root.SetValue(StateProperty, state);
            }
            return state;
        }
        /// <summary>
        /// Does nothing when the root has no DataContext, since the popup is opened through host VM
        /// properties.
        /// </summary>
        private static void ShowFindPopup(FrameworkElement root)
        {
            var vm = root.DataContext;
            if (vm == null) return;

            var state = GetOrCreateState(root);

            var popup = new frmGetText(GetTextFormType.LabelSearch, true);
            var fvm = popup.ViewModel;
            if (fvm == null) return;

            fvm.cancellationNarration = "";

            // Runs once per popup; the state captured here is the same object later reused by Esc
            // and the next search.
            fvm.RequestClose += (_, success) =>
            {
                // Capture the typed value before closing the host popup.
                var query = success ? fvm.GetResultValue() : null;

                // Host popup is closed before searching so highlighting and focus act on the
                // settled page.
                CloseHostPopup(vm);

                if (!success)
                {
                    RestoreFocus(root);
                    return;
                }

                // An empty or whitespace entry clears highlights instead of matching everything.
                state.LastQuery = query ?? "";

                if (string.IsNullOrWhiteSpace(query))
                {
                    ClearHighlights(state);
                    RestoreFocus(root);
                    return;
                }

                RunSearch(root, query, state);
            };

            TryOpenHostPopup(vm, popup);
        }
        /// <summary>
        /// Input priority waits for the overlay to leave the tree before focus moves to the first
        /// focusable child.
        /// </summary>
        private static void RestoreFocus(FrameworkElement root)
        {
            // Re-focus after the overlay has closed and the visual tree re-settled.
            root.Dispatcher.BeginInvoke(new Action(() =>
                root.MoveFocus(new TraversalRequest(FocusNavigationDirection.First))),
                DispatcherPriority.Input);
        }

        // Host VMs expose CurrentPopupPage.
        private static bool TryOpenHostPopup(object vm, Page page)
        {
            // Located by reflection because host view models share no common type; a host without
            // a writable CurrentPopupPage gets no popup.
            var pageProp = vm.GetType().GetProperty("CurrentPopupPage");
            if (pageProp == null || !pageProp.CanWrite) return false;

            pageProp.SetValue(vm, page);

            // Some hosts key their overlay on IsPopupOverlayOpen, others on
            // IsPopupOpen. Set whichever the host has.
            if (!SetBoolProp(vm, "IsPopupOverlayOpen", true))
                SetBoolProp(vm, "IsPopupOpen", true);
            return true;
        }

        private static void CloseHostPopup(object vm)
        {
            // Same preference order as opening, so the flag set on open is the one cleared.
            if (!SetBoolProp(vm, "IsPopupOverlayOpen", false))
                SetBoolProp(vm, "IsPopupOpen", false);

            vm.GetType().GetProperty("CurrentPopupPage")?.SetValue(vm, null);
        }

        private static bool IsListFieldFocused()
        {
            // Walks up from the focused element so focus on an inner part of a QuaraNex still
            // counts.
            DependencyObject cur = Keyboard.FocusedElement as DependencyObject;
            while (cur != null)
            {
                if (cur is Controls.QuaraNex ft)
                    return ft.BoxType == 4 || ft.BoxType == 5;   // 4 = Date, 5 = Integer
                cur = VisualTreeHelper.GetParent(cur);
            }
            return false;
        }

        // True while a host popup overlay is up; opening the search would stack on it.
        private static bool IsHostPopupOpen(object vm)
        {
            if (vm == null) return false;
            // Same lookup order as SetBoolProp; a host with neither property is treated as closed.
            if (GetBoolProp(vm, "IsPopupOverlayOpen", out bool o1)) return o1;
            if (GetBoolProp(vm, "IsPopupOpen", out bool o2)) return o2;
            return false;
        }

        private static bool SetBoolProp(object vm, string name, bool value)
        {
            var pi = vm.GetType().GetProperty(name);
            if (pi == null || pi.PropertyType != typeof(bool) || !pi.CanWrite) return false;
            pi.SetValue(vm, value);
            return true;
        }

        private static bool GetBoolProp(object vm, string name, out bool value)
        {
            value = false;
            var pi = vm.GetType().GetProperty(name);
            if (pi == null || pi.PropertyType != typeof(bool) || !pi.CanRead) return false;
            value = (bool)pi.GetValue(vm);
            return true;
        }

        private static void RunSearch(FrameworkElement root, string query, SearchState state)
        {
            // Previous highlights are restored first so brushes saved below are the block's own,
            // not the yellow highlight.
            ClearHighlights(state);

            string term = query.Trim();
            if (term.Length == 0) return;

            // Expanders opened by this search, so they can be collapsed again afterwards.
            var expandersWeOpened = new List<Expander>();
            // Collapsed expanders have no realized content, so they are opened before the tree is
            // searched.
            // Repeated until no new expander is opened, so nested ones realized by a pass are
            // opened too.
            bool openedAny;
            do
            {
                openedAny = false;
                foreach (var expander in EnumerateExpanders(root))
                {
                    if (expander.IsExpanded || expandersWeOpened.Contains(expander)) continue;
                    expander.IsExpanded = true;
                    expandersWeOpened.Add(expander);
                    openedAny = true;
                }
                // Forces layout so the newly expanded content exists in the visual tree before
                // enumeration.
                root.UpdateLayout();
            } while (openedAny);

            TextBlock firstMatch = null;
            var expandersOnMatchedPath = new HashSet<Expander>();

            // Plain TextBlocks only.
            foreach (var tb in EnumerateTextBlocks(root))
            {
                if (IsExcluded(tb)) continue;

                string text = GetLabelText(tb);
                if (string.IsNullOrEmpty(text)) continue;
                // Case-insensitive substring match: "cust" matches "Customer Name".
                if (text.IndexOf(term, StringComparison.OrdinalIgnoreCase) < 0) continue;

                // Original brushes are saved before being overwritten.
                state.Items.Add(new Highlighted { Block = tb, Background = tb.Background, Foreground = tb.Foreground });
                tb.Background = HighlightBrush;
                tb.Foreground = HighlightForeground;
                // Tree order decides which match receives focus.
                firstMatch ??= tb;

                // Remember the Expanders containing this match so they stay open.
                for (DependencyObject a = tb; a != null; a = VisualTreeHelper.GetParent(a))
                    if (a is Expander exp) expandersOnMatchedPath.Add(exp);
            }

            // Re-collapse the expanders the search had to open, except ones still needed
            // to display a match — the user didn't ask to see every section.
            foreach (var exp in expandersWeOpened)
                if (!expandersOnMatchedPath.Contains(exp)) exp.IsExpanded = false;

            if (firstMatch != null)
            {
                var target = firstMatch;
                // TextBlocks are not focusable by default; without this Focus() would do nothing.
                target.Focusable = true;

                // Background priority lets the re-collapsed expanders finish layout before
                // scrolling to the match.
                root.Dispatcher.BeginInvoke(new Action(() =>
                {
                    target.BringIntoView();
                    target.Focus();
                    Keyboard.Focus(target);
                }), DispatcherPriority.Background);
            }
            else
            {
                RestoreFocus(root);
            }
        }

        // Yields descendant Expanders (not the root itself).
        private static IEnumerable<Expander> EnumerateExpanders(DependencyObject node)
        {
            int count = VisualTreeHelper.GetChildrenCount(node);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(node, i);
                if (child is Expander exp) yield return exp;
                foreach (var nested in EnumerateExpanders(child))
                    yield return nested;
            }
        }

        /// <summary>
        /// Leaves state empty, so HasHighlights is false and Esc passes through.
        /// </summary>
        private static void ClearHighlights(SearchState state)
        {
            foreach (var h in state.Items)
            {
                h.Block.Background = h.Background;
                h.Block.Foreground = h.Foreground;
            }
            state.Items.Clear();
        }

        private static string GetLabelText(TextBlock tb)
        {
            // Text is empty when the label is built from Inlines, hence the fallback.
            if (!string.IsNullOrEmpty(tb.Text)) return tb.Text;

            // Fallback for mixed-format labels: concatenate their Runs.
            var sb = new System.Text.StringBuilder();
            // Only Run inlines count; text in other inline types such as nested spans is not
            // searched.
            foreach (var inline in tb.Inlines)
                if (inline is Run run) sb.Append(run.Text);
            return sb.ToString();
        }

        // Yields descendant TextBlocks (not the root itself, even if it is one).
        private static IEnumerable<TextBlock> EnumerateTextBlocks(DependencyObject node)
        {
            int count = VisualTreeHelper.GetChildrenCount(node);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(node, i);
                if (child is TextBlock tb) yield return tb;
                foreach (var nested in EnumerateTextBlocks(child))
                    yield return nested;
            }
        }

        /// <summary>
        /// One excluded ancestor anywhere up the tree is enough to skip the block.
        /// </summary>
        private static bool IsExcluded(DependencyObject node)
        {
            for (var cur = node; cur != null; cur = VisualTreeHelper.GetParent(cur))
            {
                // Text inside an input field is not a label.
                if (cur is Controls.QuaraNex) return true;
                // A label that is itself a command inside an action button.
                if (cur is ButtonBase) return true;
                // Item text in lists and combo boxes is data, not a label.
                if (cur is ComboBox || cur is ListBox) return true;
                if (GetExclude(cur)) return true;
            }
            return false;
        }
    }
}
