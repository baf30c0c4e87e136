/*
 * Hosts a page for picking report fields and editing the column list. The view model holds the
 * data and commands, while this code-behind handles focus, keyboard shortcuts and cell input
 * rules. The constructor builds the view model from the report id, format name and config type,
 * makes it the DataContext, and listens to its save and remove events until the page unloads. In
 * the tree or the alphabetic list, Enter adds the selected field; F2 saves, F9 removes, and Alt+Z
 * or Alt+P switch the field tabs. Size cells accept only digits up to 60, and edits are clamped to
 * 1–60 on commit.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class FrmAccRegCols : Page
    {
        /// <summary>
        /// Same instance as DataContext; the handlers reach commands through this field, while the
        /// tree selection handler reads DataContext instead.
        /// </summary>
        private FrmAccRegColsViewModel _vm;





        public FrmAccRegCols(int repid, string formatName, int configType)
        {
            // InitializeComponent must run before anything else here because it creates the named
            // controls that initializeControls and the handlers use.
            InitializeComponent();
            ThemeManager.Attach(this);

            _vm = new FrmAccRegColsViewModel(repid, formatName, configType);
            DataContext = _vm;

            initializeControls();

            _vm.SaveSucceeded += onSaveSucceeded;
            _vm.RemoveCompleted += onRemoveCompleted;
            // Detaching on unload drops the view model's references to this page's handlers.
            Unloaded += (s, e) => {
                if (_vm != null)
                {
                    _vm.SaveSucceeded -= onSaveSucceeded;
                    _vm.RemoveCompleted -= onRemoveCompleted;
                }
            };
            PreviewKeyDown += page_PreviewKeyDown;

            Loaded += (s, e) =>
            {
                // Deferring to Input priority lets layout finish before the field-type combo box
                // takes focus and opens its drop-down, so the user can pick a type at once. The
                // DropDownClosed handler is attached here and detaches itself on the first close.
                Dispatcher.BeginInvoke(new Action(() => {
                    if (CmbFieldType != null)
                    {
                        CmbFieldType.Focus();
                        CmbFieldType.IsDropDownOpen = true;
                        CmbFieldType.DropDownClosed += CmbFieldType_DropDownClosed;
                    }
                }), DispatcherPriority.Input);
            };
        }

        /// <summary>
        /// Unsubscribes first, so it runs once per attachment. If the left button is still pressed
        /// when the drop-down closes, the element under the pointer gets a synthetic MouseDown on
        /// the next Input-priority pass, so a click that dismissed the drop-down also reaches the
        /// control it landed on.
        /// </summary>
        private void CmbFieldType_DropDownClosed(object sender, EventArgs e)
        {
            CmbFieldType.DropDownClosed -= CmbFieldType_DropDownClosed;
            var mousePos = Mouse.GetPosition(this);
            var hit = this.InputHitTest(mousePos) as UIElement;
            if (hit != null && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Dispatcher.BeginInvoke(new Action(() => {
                    hit.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = Mouse.MouseDownEvent });
                }), DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// The search box takes free text capped at 50 characters; the main quantity, alternate
        /// quantity, price and amount boxes are numeric.
        /// </summary>
        private void initializeControls()
        {
            TxtSearch.BoxType = Controls.QuaraNex.BoxTypes.Text;
            TxtSearch.MaxChar = 50;
            TxtMainQty.BoxType = Controls.QuaraNex.BoxTypes.Num;
            TxtAltQty.BoxType = Controls.QuaraNex.BoxTypes.Num;
            TxtPrice.BoxType = Controls.QuaraNex.BoxTypes.Num;
            TxtAmount.BoxType = Controls.QuaraNex.BoxTypes.Num;
        }



        /// <summary>
        /// Only leaf fields reach the view model; selecting a category group leaves
        /// SelectedAvailableField at its previous value.
        /// </summary>
        private void CategorizedFieldsTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var vm = DataContext as FrmAccRegColsViewModel;
            if (vm != null && e.NewValue is AvailableField item)
            {
                vm.SelectedAvailableField = item;
            }
        }
        /// <summary>
        /// Enter on a category group toggles it open or closed, and Enter on a field runs
        /// AddFieldCommand when it is allowed. Other keys pass through untouched.
        /// </summary>
        private void CategorizedFieldsTree_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return;
            var tree = sender as TreeView;
            if (tree == null) return;
            var selected = tree.SelectedItem;
            if (selected is FieldCategoryGroup)
            {
                // The tree's own generator returns containers only for root-level items, so this
                // works for groups at the top level; with no container the key is left unhandled.
                var container = tree.ItemContainerGenerator.ContainerFromItem(selected) as TreeViewItem;
                if (container != null)
                {
                    container.IsExpanded = !container.IsExpanded;
                    e.Handled = true;
                }
            }
            else if (selected is AvailableField)
            {
                if (_vm?.AddFieldCommand?.CanExecute(null) == true)
                {
                    _vm.AddFieldCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Enter adds the selected field; if the command cannot run, the key is left for the list
        /// to handle.
        /// </summary>
        private void AlphabeticList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return;
            if (_vm?.AddFieldCommand?.CanExecute(null) == true)
            {
                _vm.AddFieldCommand.Execute(null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// When the tree gets focus with nothing selected, the first root item is selected and
        /// focused after pending input is processed, so Enter and the arrow keys have a starting
        /// point.
        /// </summary>
        private void CategorizedFieldsTree_GotFocus(object sender, RoutedEventArgs e)
        {
            var tree = sender as TreeView;
            if (tree == null || tree.Items.Count == 0) return;
            if (tree.SelectedItem != null) return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Rechecked because the items or the selection may change before the deferred
                // action runs.
                if (tree.Items.Count == 0 || tree.SelectedItem != null) return;
                var first = tree.Items[0];
                var firstContainer = tree.ItemContainerGenerator.ContainerFromItem(first) as TreeViewItem;
                if (firstContainer != null)
                {
                    firstContainer.IsSelected = true;
                    firstContainer.Focus();
                }
            }), DispatcherPriority.Input);
        }

        private void AlphabeticList_GotFocus(object sender, RoutedEventArgs e)
        {
            var list = sender as ListBox;
            if (list == null || list.Items.Count == 0) return;
            if (list.SelectedItem != null) return;
            // The selection is set at once, but focusing the item is deferred because its
            // container may not be generated yet; firstItem is null-checked for that case.
            list.SelectedIndex = 0;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var firstItem = list.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                firstItem?.Focus();
            }), DispatcherPriority.Input);
        }

        private void onSaveSucceeded()
        {
            // Use Dispatcher to ensure we're on the UI thread
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Leaves this page once the view model reports a successful save.
                Presentation.Services.NavigationService.Instance.GoBack();
            }));
        }

        private void onRemoveCompleted()
        {
            // Defer focus restore until after DataGrid has applied SelectedIndex update.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Scrolling keeps the newly selected row visible, and keyboard focus returns to
                // the grid so arrow-key navigation carries on from there.
                if (DgColumns.SelectedItem != null)
                {
                    DgColumns.ScrollIntoView(DgColumns.SelectedItem);
                }
                Keyboard.Focus(DgColumns);
            }), DispatcherPriority.Input);
        }

        #region DataGrid Cell Edit Handlers

        /// <summary>
        /// Cancelled edits and non-TextBox editors are ignored. Corrections are written into the
        /// editing TextBox before the edit commits, so the bound value receives the corrected text.
        /// </summary>
        private void DgColumns_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Cancel)
                return;

            var columnHeader = e.Column.Header?.ToString();
            var editedTextBox = e.EditingElement as TextBox;

            if (editedTextBox == null)
                return;

            // Validate and sanitize Size (1-60)
            if (columnHeader == "Size")
            {
                // For example, "abc", "" or "0" becomes "1", "75" becomes "60", and "12" stays as
                // it is.
                if (!int.TryParse(editedTextBox.Text, out int size) || size < 1)
                {
                    editedTextBox.Text = "1";
                }
                else if (size > 60)
                {
                    editedTextBox.Text = "60";
                }
            }
            // Capitalize first letter of Caption
            else if (columnHeader == "Caption" && !string.IsNullOrEmpty(editedTextBox.Text))
            {
                // Lower-casing first makes ToTitleCase capitalise every word, e.g. "NET AMOUNT"
                // becomes "Net Amount"; without it, all-caps words would be kept as they are.
                editedTextBox.Text = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(editedTextBox.Text.ToLower());
            }
        }

        /// <summary>
        /// Rejects any keystroke whose text is not all digits, then previews the resulting text to
        /// block values over 60.
        /// </summary>
        private void SizeCell_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only allow digits
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c))
                {
                    e.Handled = true;
                    return;
                }
            }
            if (sender is TextBox textBox)
            {
                // The typed text replaces the current selection. With "6" and the caret at the
                // end, typing "7" gives "67", which is blocked; with "6" selected, typing "7"
                // gives "7", which is allowed.
                string newText = textBox.Text.Substring(0, textBox.SelectionStart)
                    + e.Text
                    + textBox.Text.Substring(textBox.SelectionStart + textBox.SelectionLength);

                if (int.TryParse(newText, out int size) && size > 60)
                {
                    e.Handled = true;
                }
            }
        }

        #endregion


        /// <summary>
        /// Handled at page level in the preview phase, so the shortcuts work whichever child has
        /// focus. A shortcut whose command cannot run is not marked handled.
        /// </summary>
        private void page_PreviewKeyDown(object s, KeyEventArgs e)
        {
            // F2 saves
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (_vm?.SaveCommand?.CanExecute(null) == true)
                {
                    _vm.SaveCommand.Execute(null);
                    e.Handled = true;
                    return;
                }
            }

            // F9 removes the selected field from the report
            if (e.Key == Key.F9 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (_vm?.RemoveFieldCommand?.CanExecute(null) == true)
                {
                    _vm.RemoveFieldCommand.Execute(null);
                    e.Handled = true;
                    return;
                }
            }

            // Alt+Z / Alt+P switch between the field view tabs
            if (Keyboard.Modifiers == ModifierKeys.Alt && FieldsViewTabs != null)
            {
                // While Alt is held, WPF reports the key as Key.System and puts the real key in
                // SystemKey.
                var actualKey = e.Key == Key.System ? e.SystemKey : e.Key;
                if (actualKey == Key.Z)
                {
                    FieldsViewTabs.SelectedIndex = 0;
                    e.Handled = true;
                }
                else if (actualKey == Key.P)
                {
                    FieldsViewTabs.SelectedIndex = 1;
                    e.Handled = true;
                }
            }
        }
    }
}
