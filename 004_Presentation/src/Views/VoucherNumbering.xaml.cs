/*
 * Code-behind for a WPF page that edits voucher numbering settings. It creates a
 * VoucherNumberingViewModel from the three constructor arguments, makes it the DataContext and
 * configures the page's custom input controls in code. Six dropdown fields each get a list fed
 * from a view model collection and a two-way text binding to a matching Selected property; the
 * plain text and numeric fields get character limits. While the page is loaded, bare F2 and Escape
 * are caught at the host window to run the save command or navigate back. Validation handlers pass
 * through the view model's validate methods, and visual-tree helpers close open popups when the
 * page scrolls and keep mouse-wheel scrolling inside popup lists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class VoucherNumbering : Page
    {
        /// <summary>
        /// The single view model instance; the bindings, the window key handler and every
        /// ValidateEntry handler all read or write this same object.
        /// </summary>
        private readonly VoucherNumberingViewModel _vm;

        /// <summary>
        /// The three arguments go unchanged to the view model. InitializeComponent has to run
        /// first, because the named controls used below only exist after it.
        /// </summary>
        public VoucherNumbering(int inputMode, int vchType, int code)
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);

            _vm = new VoucherNumberingViewModel(inputMode, vchType, code);
            // Lets XAML bindings resolve against the view model; the bindings built in code below
            // also set Source explicitly, so they do not depend on this.
            this.DataContext = _vm;

            // Without this, the Focus calls in the Loaded handler could not give keyboard focus to
            // the page itself.
            this.Focusable = true;

            this.Loaded += (s, e) =>
            {
                // Only Popups already present in the visual tree at load time get an Opened
                // handler; a Popup added to the tree later is not covered.
                this.AttachPopupListBoxScrollHandlers(this);

                // Ensure page has keyboard focus so F2 works
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Queued at Input priority so the focus request runs after the dispatcher has
                    // finished the higher-priority loading and layout work already queued.
                    this.Focus();
                    Keyboard.Focus(this);
                }), System.Windows.Threading.DispatcherPriority.Input);
            };

            // Window-level F2 so save works even when focus is in a QuaraNex textbox (WPF only tunnels through this Page)
            Window hostWindow = null;
            // Kept in a variable so the same delegate instance can be both added and removed. Any
            // modifier (Ctrl, Shift, Alt) makes it ignore the key, so Shift+F2 does nothing, and a
            // disabled page ignores keys too. Marking the event handled stops the focused control
            // from also getting F2 or Escape.
            var onWindowPreviewKeyDown = new KeyEventHandler((s, e) =>
            {
                if (Keyboard.Modifiers != ModifierKeys.None)
                    return;
                    if (!this.IsEnabled)
                        return;
                if (e.Key == Key.F2)
                {
                    _vm.SaveCommand.Execute(this);
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
            });
            // The window is looked up on Loaded because Window.GetWindow returns null before the
            // page is in a window's tree. Removing before adding keeps exactly one subscription
            // even if Loaded fires again for the same page.
            this.Loaded += (s, e) =>
            {
                hostWindow = Window.GetWindow(this);
                if (hostWindow != null)
                {
                    hostWindow.PreviewKeyDown -= onWindowPreviewKeyDown;
                    hostWindow.PreviewKeyDown += onWindowPreviewKeyDown;
                }
            };
            // Detaching matters because the window's event holds the handler, which captures this
            // page; left attached, the page would stay reachable and keep reacting to keys after
            // leaving the screen.
            this.Unloaded += (s, e) =>
            {
                if (hostWindow != null)
                {
                    hostWindow.PreviewKeyDown -= onWindowPreviewKeyDown;
                }
            };

            // TxtNumberingType — QuaraNex control with dropdown
                LstNumberingType.Visibility = Visibility.Visible;
            // WPF throws InvalidOperationException when ItemsSource is set while Items still holds
            // entries, so Items is emptied first; the same order is repeated for each dropdown
            // below.
            LstNumberingType.Items.Clear();
            TxtNumberingType.BoxType = 4;
            TxtNumberingType.MaxChar = 40;
            TxtNumberingType.MaxElmt = 3;
                LstNumberingType.ItemsSource = _vm.NumberingTypeList;
            TxtNumberingType.UpdateListBox(LstNumberingType);
            TxtNumberingType.ShowListAtStartup = true;
            // With the PropertyChanged trigger, every text change reaches SelectedNumberingType
            // immediately rather than when focus leaves the field.
            var bindNumberingType_0 = new Binding("SelectedNumberingType") { Source = _vm, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            TxtNumberingType.SetBinding(Presentation.Controls.QuaraNex.TextProperty, bindNumberingType_0);

            // TxtDuplicateVoucherNo — QuaraNex control with dropdown
                LstDuplicateVoucherNo.Visibility = Visibility.Visible;
            LstDuplicateVoucherNo.Items.Clear();
            TxtDuplicateVoucherNo.BoxType = 4;
            TxtDuplicateVoucherNo.MaxChar = 40;
            TxtDuplicateVoucherNo.MaxElmt = 3;
                LstDuplicateVoucherNo.ItemsSource = _vm.DuplicateVoucherNoList;
            TxtDuplicateVoucherNo.UpdateListBox(LstDuplicateVoucherNo);
            TxtDuplicateVoucherNo.ShowListAtStartup = true;
            var bindDuplicateVoucherNo_1 = new Binding("SelectedDuplicateVoucherNo") { Source = _vm, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            TxtDuplicateVoucherNo.SetBinding(Presentation.Controls.QuaraNex.TextProperty, bindDuplicateVoucherNo_1);

            // TxtBlankVoucherNo — QuaraNex control with dropdown
                LstBlankVoucherNo.Visibility = Visibility.Visible;
            LstBlankVoucherNo.Items.Clear();
            TxtBlankVoucherNo.BoxType = 4;
            TxtBlankVoucherNo.MaxChar = 40;
            TxtBlankVoucherNo.MaxElmt = 3;
                LstBlankVoucherNo.ItemsSource = _vm.BlankVoucherNoList;
            TxtBlankVoucherNo.UpdateListBox(LstBlankVoucherNo);
            TxtBlankVoucherNo.ShowListAtStartup = true;
            var bindBlankVoucherNo_2 = new Binding("SelectedBlankVoucherNo") { Source = _vm, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            TxtBlankVoucherNo.SetBinding(Presentation.Controls.QuaraNex.TextProperty, bindBlankVoucherNo_2);

            // TxtRenumberingFreq — QuaraNex control with dropdown
                LstRenumberingFreq.Visibility = Visibility.Visible;
            LstRenumberingFreq.Items.Clear();
            TxtRenumberingFreq.BoxType = 4;
            TxtRenumberingFreq.MaxChar = 40;
            TxtRenumberingFreq.MaxElmt = 3;
                LstRenumberingFreq.ItemsSource = _vm.RenumberingFreqList;
            TxtRenumberingFreq.UpdateListBox(LstRenumberingFreq);
            TxtRenumberingFreq.ShowListAtStartup = true;
            var bindRenumberingFreq_3 = new Binding("SelectedRenumberingFreq") { Source = _vm, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            TxtRenumberingFreq.SetBinding(Presentation.Controls.QuaraNex.TextProperty, bindRenumberingFreq_3);

            // TxtEmbedDate — QuaraNex control with dropdown
                LstEmbedDate.Visibility = Visibility.Visible;
            LstEmbedDate.Items.Clear();
            TxtEmbedDate.BoxType = 4;
            TxtEmbedDate.MaxChar = 40;
            TxtEmbedDate.MaxElmt = 3;
                LstEmbedDate.ItemsSource = _vm.EmbedDateList;
            TxtEmbedDate.UpdateListBox(LstEmbedDate);
            TxtEmbedDate.ShowListAtStartup = true;
            var bindEmbedDate_4 = new Binding("SelectedEmbedDate") { Source = _vm, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            TxtEmbedDate.SetBinding(Presentation.Controls.QuaraNex.TextProperty, bindEmbedDate_4);

            // TxtEmbeddingFormat — QuaraNex control with dropdown
                LstEmbeddingFormat.Visibility = Visibility.Visible;
            LstEmbeddingFormat.Items.Clear();
            TxtEmbeddingFormat.BoxType = 4;
            TxtEmbeddingFormat.MaxChar = 40;
            TxtEmbeddingFormat.MaxElmt = 3;
                LstEmbeddingFormat.ItemsSource = _vm.EmbeddingFormatList;
            TxtEmbeddingFormat.UpdateListBox(LstEmbeddingFormat);
            TxtEmbeddingFormat.ShowListAtStartup = true;
            var bindEmbeddingFormat_5 = new Binding("SelectedEmbeddingFormat") { Source = _vm, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            TxtEmbeddingFormat.SetBinding(Presentation.Controls.QuaraNex.TextProperty, bindEmbeddingFormat_5);

            // Highlight matching item in dropdown when typing
            TxtEmbeddingFormat.MyTextChanged += (s, e) =>
            {
                // Selects a list entry only on an exact, case-insensitive match: typing "abc"
                // selects an item "ABC", but "ab" selects nothing. Empty text leaves the current
                // selection as it is.
                string ch = TxtEmbeddingFormat.Text;
                if (string.IsNullOrEmpty(ch)) return;
                // If the selected item already equals the text, the loop is skipped, so
                // SelectedIndex is not reassigned on every keystroke.
                if (LstEmbeddingFormat.SelectedIndex >= 0 &&
                    string.Equals(LstEmbeddingFormat.SelectedItem?.ToString(), ch, StringComparison.OrdinalIgnoreCase))
                    return;
                for (int j = 0; j < LstEmbeddingFormat.Items.Count; j++)
                {
                    // The first matching index wins, so when two items differ only in case, the
                    // earlier one is selected.
                    if (string.Equals(LstEmbeddingFormat.Items[j]?.ToString(), ch, StringComparison.OrdinalIgnoreCase))
                    {
                        LstEmbeddingFormat.SelectedIndex = j;
                        return;
                    }
                }
            };

            // When the collection changes and the list's ItemsSource has been set to null, the
            // list is reattached, clearing Items first for the same reason as above. The control's
            // filter cache is reset on every change so it does not hold on to the old contents.
            _vm.EmbeddingFormatList.CollectionChanged += (s, e) =>
            {
                if (LstEmbeddingFormat.ItemsSource == null)
                {
                    LstEmbeddingFormat.Items.Clear();
                    LstEmbeddingFormat.ItemsSource = _vm.EmbeddingFormatList;
                }
                TxtEmbeddingFormat.ResetFilterCache();
            };        TxtPrefix.BoxType = 0;
            // Prefix and suffix accept up to 10 characters, while the date separator is limited to
            // one.
            TxtPrefix.MaxChar = 10;

            TxtDateVchSeparator.BoxType = 0;
            TxtDateVchSeparator.MaxChar = 1;

            TxtSuffix.BoxType = 0;
            TxtSuffix.MaxChar = 10;

            TxtSize.BoxType = 1;
            TxtSize.MaxDecimal = 0;
            TxtSize.MaxChar = 4;

            TxtStartingNo.BoxType = 1;
            TxtStartingNo.MaxDecimal = 0;
            // Nine digits allow at most 999,999,999, which stays below the Int32 maximum of
            // 2,147,483,647; negative values are turned off as well.
            TxtStartingNo.MaxChar = 9;
            TxtStartingNo.MaxDecimal = 0;
            TxtStartingNo.AllowNegative = false;

            TxtLength.BoxType = 1;
            TxtLength.MaxDecimal = 0;
            TxtLength.MaxChar = 1;
            // A one-character limit plus the digit-only filter restricts this field to a single
            // digit from 0 to 9.
            TxtLength.MyPreviewTextInput += NumericOnlyField_PreviewTextInput;

            TxtPadChar.BoxType = 0;
            TxtPadChar.MaxChar = 1;
        }

        private void TxtNumberingType_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtNumberingType_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtDuplicateVoucherNo_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtDuplicateVoucherNo_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtBlankVoucherNo_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtBlankVoucherNo_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtRenumberingFreq_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtRenumberingFreq_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtEmbedDate_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtEmbedDate_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtEmbeddingFormat_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtEmbeddingFormat_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtRenumberingFreq_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            // While the mouse is over this field's popup, the entry is accepted unchecked, so
            // leaving the field by clicking in its own list is not blocked by the text that was
            // there before the click.
            if (PopupRenumberingFreq.IsMouseOver)
            {
                e.IsValid = true;
                return;
            }
            // validateRenumberingFreq takes no argument, so it relies on SelectedRenumberingFreq
            // having already been updated by the PropertyChanged binding set in the constructor.
            e.IsValid = _vm.validateRenumberingFreq();
        }

        private void TxtStartingNo_MyPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the composition is tested; for a non-digit the event is
            // marked handled, so the text is not inserted.
            if (!char.IsDigit(e.Text[0])) e.Handled = true;
        }

        private void TxtStartingNo_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            // Each ValidateEntry handler below just passes on the view model's verdict for its own
            // field; the rule itself lives in the view model.
            bool isValid = _vm.validateStartingNo();
            e.IsValid = isValid;
        }

        private void TxtSize_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            bool isValid = _vm.validateSize();
            e.IsValid = isValid;
        }

        private void TxtLength_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            bool isValid = _vm.validateLength();
            e.IsValid = isValid;
        }

        private void TxtEmbedDate_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            // Like the renumbering check, this reads SelectedEmbedDate, which the constructor's
            // binding keeps current on every text change.
            bool isValid = _vm.validateEmbedDate();
            e.IsValid = isValid;
        }

        private void TxtSuffix_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            bool isValid = _vm.validateSuffix();
            e.IsValid = isValid;
        }

        private void NumericOnlyField_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

        private void VoucherNumbering_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged also fires when only the extent or viewport size changes, with both
            // offset changes at zero; returning early stops popups from closing merely because
            // content was resized.
            if (e.VerticalChange == 0 && e.HorizontalChange == 0) return;
            
            // If the pointer is over an open popup, the scroll most likely comes from inside that
            // popup's list, so the popups are left open.
            if (IsMouseOverAnyOpenPopup(this))
                return;
            
            CloseAllDropdownPopups(this);
        }

        private static bool IsMouseOverAnyOpenPopup(DependencyObject parent)
        {
            // Depth-first walk of the visual tree. A Popup's content is checked through its Child
            // property rather than by descending, and the first open popup under the mouse ends
            // the search.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Popup popup && popup.IsOpen && popup.Child != null)
                {
                    if (popup.Child.IsMouseOver)
                        return true;
                }
                if (IsMouseOverAnyOpenPopup(child))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Closes every open Popup found below parent, not just the dropdowns, and keeps descending
        /// after each one it closes.
        /// </summary>
        private static void CloseAllDropdownPopups(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Popup popup && popup.IsOpen)
                {
                    popup.IsOpen = false;
                }
                CloseAllDropdownPopups(child);
            }
        }

        private void AttachPopupListBoxScrollHandlers(DependencyObject parent)
        {
            // Recursively find all Popups in visual tree
            AttachPopupScrollHandlersFromTree(parent);
        }

        private void AttachPopupScrollHandlersFromTree(DependencyObject parent)
        {
            // Depth-first walk that gives every Popup found an Opened handler, including Popups
            // nested inside other controls.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // WPF ListBox has no "IsDropDownOpen"; attach to existing Popups when they open
                if (child is Popup popup)
                {
                    AttachPopupOpenedHandler(popup);
                }

                // Recursively search deeper
                AttachPopupScrollHandlersFromTree(child);
            }
        }

        /// <summary>
        /// Attach Opened handler to popup to catch when ListBox is created.
        /// </summary>
        private void AttachPopupOpenedHandler(Popup popup)
        {
            // The ListBox is searched for on each opening rather than once; removing the handler
            // before adding it keeps a single subscription however often the popup opens.
            popup.Opened += (s, e) =>
            {
                var listBox = FindVisualChild<ListBox>(popup.Child);
                if (listBox != null)
                {
                    // Attach preview handler to trap mouse wheel scrolling
                    listBox.PreviewMouseWheel -= PopupListBox_PreviewMouseWheel;
                    listBox.PreviewMouseWheel += PopupListBox_PreviewMouseWheel;
                }
            };
        }

        /// <summary>
        /// Trap mouse wheel on popup ListBox — scroll the ListBox content instead of bubbling to Popup/Page.
        /// </summary>
        private void PopupListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Handlers are only ever attached to ListBox instances, so a different sender is
            // ignored.
            var listBox = sender as ListBox;
            if (listBox == null) return;
            
            // Find the ScrollViewer inside the ListBox
            var scrollViewer = FindVisualChild<ScrollViewer>(listBox);
            if (scrollViewer != null)
            {
                // Scroll the ListBox content
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (e.Delta / 3.0));
                // Handle event so it doesn't bubble up to Popup/Page
                e.Handled = true;
            }
        }

        /// <summary>
        /// Pre-order depth-first search that returns the first descendant of type T, or null if
        /// there is none. The parent itself is never matched, only its descendants, and a direct
        /// child is checked before that child's own subtree.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                    return result;

                T nested = FindVisualChild<T>(child);
                if (nested != null)
                    return nested;
            }

            return null;
        }
    }
}
