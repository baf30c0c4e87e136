/*
 * A WPF page lets the user build up to 40 pairs of an item field and an Excel column before an
 * import, and edit the shared Parent Group, Unit, Alt Unit, Con. Type, Warehouse and file settings
 * through lookup boxes with popup lists. The constructor creates the view model as DataContext,
 * then configures the popups, builds the 40-row grid and copies any existing PickedFields into it,
 * in that order. Each pair is kept twice: as text in the grid rows from the top and as an entry in
 * viewModel.PickedFields, with grid row r matching list index r. Picking a pair removes its two
 * values from the dropdown option lists, and removing it puts them back, so an option is in a
 * dropdown or in the grid but not both. _pickedFieldsRowCount and _selectedGridRow are shared by
 * the move buttons and the grid's delete events.
 */
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmImportMRPWiseOpStock : Page
    {
        /// <summary>
        /// Created once in the constructor and used as DataContext; its option lists and
        /// PickedFields are edited directly by the handlers below.
        /// </summary>
        private frmImportMRPWiseOpStockViewModel viewModel;
        /// <summary>
        /// Count of filled grid rows, counted from the top. It is also the index of the next free
        /// row for BtnMoveRight and stays between 0 and 40.
        /// </summary>
        private int _pickedFieldsRowCount = 0;
        /// <summary>
        /// Last grid row reported by RowColChange, or -1 for none. It is reset after every removal
        /// because the rows below the removed one move up.
        /// </summary>
        private int _selectedGridRow = -1;

        public frmImportMRPWiseOpStock()
        {
            // Must run first: the named controls used below are null until the XAML is loaded.
            InitializeComponent();

            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupFieldsInBusyCard);
            ThemeManager.Attach(LstFieldsInBusy);
            ThemeManager.Attach(PopupExcelFieldCard);
            ThemeManager.Attach(LstExcelField);
            ThemeManager.Attach(PopupParentGroupCard);
            ThemeManager.Attach(LstParentGroup);
            ThemeManager.Attach(PopupUnitCard);
            ThemeManager.Attach(LstUnit);
            ThemeManager.Attach(PopupAltUnitCard);
            ThemeManager.Attach(LstAltUnit);
            ThemeManager.Attach(PopupConTypeCard);
            ThemeManager.Attach(LstConType);
            ThemeManager.Attach(PopupWarehouseCard);
            ThemeManager.Attach(LstWarehouse);

            // Must exist before setupPopups, which reads FieldsInBusyOptions, ExcelFieldOptions
            // and ConTypeOptions from it.
            viewModel = new frmImportMRPWiseOpStockViewModel();
            this.DataContext = viewModel;

            setupPopups();
            // setupPickedFieldsGrid creates the 40 rows that syncPickedFieldsGrid then writes
            // into, so the two calls must stay in this order.
            setupPickedFieldsGrid();
            syncPickedFieldsGrid();

            // The list SelectionChanged handlers are empty; a pick is committed only on mouse-up
            // in these handlers.
            LstFieldsInBusy.PreviewMouseLeftButtonUp += LstFieldsInBusy_PreviewMouseLeftButtonUp;
            LstExcelField.PreviewMouseLeftButtonUp += LstExcelField_PreviewMouseLeftButtonUp;
            LstParentGroup.PreviewMouseLeftButtonUp += LstParentGroup_PreviewMouseLeftButtonUp;
            LstUnit.PreviewMouseLeftButtonUp += LstUnit_PreviewMouseLeftButtonUp;
            LstAltUnit.PreviewMouseLeftButtonUp += LstAltUnit_PreviewMouseLeftButtonUp;
            LstConType.PreviewMouseLeftButtonUp += LstConType_PreviewMouseLeftButtonUp;
            LstWarehouse.PreviewMouseLeftButtonUp += LstWarehouse_PreviewMouseLeftButtonUp;

            this.Loaded += (s, e) => {
                // The focus call is queued at Input priority, so it runs after the Loaded handler
                // has returned rather than inside it.
                Dispatcher.BeginInvoke(new Action(() => { tglExcel.Focus(); }),
                    DispatcherPriority.Input);
            };

            // PreviewKeyDown tunnels, so the page sees Escape and F2 before the focused child
            // control does.
            this.PreviewKeyDown += frmImportMRPWiseOpStock_PreviewKeyDown;
        }

        /// <summary>
        /// Escape calls quitRec, and F2 runs ImportCommand. Both keys are marked Handled so child
        /// controls never receive them, and every other key passes through untouched.
        /// </summary>
        private void frmImportMRPWiseOpStock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (viewModel == null) return;

            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                viewModel.quitRec();
                return;
            }

            if (e.Key == Key.F2)
            {
                e.Handled = true;
                // F2 does nothing when the command is null or CanExecute returns false.
                if (viewModel.ImportCommand != null && viewModel.ImportCommand.CanExecute(null))
                {
                    viewModel.ImportCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Two kinds of lookup are set up here. The item field and Excel field lists are filled by
        /// copying the view model collections item by item, so later edits to those collections
        /// show only after a refresh method runs. Parent Group, Unit, Alt Unit and Warehouse are
        /// each given a newly built CBrHelp1 through UpdateBrowse, plus a MasterType.
        /// </summary>
        private void setupPopups()
        {
            // Item Field popup
            LstFieldsInBusy.Visibility = Visibility.Visible;
            TxtFieldsInBusy.BoxType = 4;
            TxtFieldsInBusy.MaxChar = 100;
            TxtFieldsInBusy.MaxElmt = 10;
            TxtFieldsInBusy.ShowListAtStartup = true;
            TxtFieldsInBusy.AutoResizeList = true;
            TxtFieldsInBusy.IntellisenseBoxType4 = true;
            // ItemsSource must be null before Items is cleared or added to; WPF throws
            // InvalidOperationException if Items is modified while ItemsSource is set.
            LstFieldsInBusy.ItemsSource = null;
            LstFieldsInBusy.Items.Clear();
            if (viewModel.FieldsInBusyOptions != null)
                foreach (var item in viewModel.FieldsInBusyOptions)
                    LstFieldsInBusy.Items.Add(item);
            TxtFieldsInBusy.UpdateListBox(LstFieldsInBusy);

            // Excel Field popup
            LstExcelField.Visibility = Visibility.Visible;
            TxtExcelField.BoxType = 4;
            TxtExcelField.MaxChar = 50;
            TxtExcelField.MaxElmt = 30;
            TxtExcelField.ShowListAtStartup = true;
            TxtExcelField.AutoResizeList = true;
            TxtExcelField.IntellisenseBoxType4 = true;
            LstExcelField.ItemsSource = null;
            LstExcelField.Items.Clear();
            if (viewModel.ExcelFieldOptions != null)
                foreach (var item in viewModel.ExcelFieldOptions)
                    LstExcelField.Items.Add(item);
            TxtExcelField.UpdateListBox(LstExcelField);

            // Parent Group popup
            CBrHelp1 browseParentGroup = new CBrHelp1();
            browseParentGroup.MaxElmt = 5;
            browseParentGroup.RecType = 4;
            LstParentGroup.Visibility = Visibility.Visible;
            LstParentGroup.Items.Clear();
            TxtParentGroup.BoxType = 5;
            TxtParentGroup.MaxChar = 40;
            TxtParentGroup.MasterType = MasterConstants.IGRP_MAST;
            TxtParentGroup.MaxElmt = 10;
            TxtParentGroup.ShowListAtStartup = true;
            TxtParentGroup.UpdateBrowse(browseParentGroup, false);
            TxtParentGroup.UpdateListBox(LstParentGroup);
            browseParentGroup = null;

            // Unit popup
            CBrHelp1 browseUnit = new CBrHelp1();
            browseUnit.MaxElmt = 5;
            browseUnit.RecType = 7;
            LstUnit.Visibility = Visibility.Visible;
            LstUnit.Items.Clear();
            TxtUnit.BoxType = 5;
            TxtUnit.MaxChar = 10;
            TxtUnit.MasterType = MasterConstants.UNIT_MAST;
            TxtUnit.MaxElmt = 10;
            TxtUnit.ShowListAtStartup = true;
            TxtUnit.UpdateBrowse(browseUnit, false);
            TxtUnit.UpdateListBox(LstUnit);
            browseUnit = null;

            // Alt Unit popup
            CBrHelp1 browseAltUnit = new CBrHelp1();
            browseAltUnit.MaxElmt = 3;
            browseAltUnit.RecType = 7;
            LstAltUnit.Visibility = Visibility.Visible;
            LstAltUnit.Items.Clear();
            TxtAltUnit.BoxType = 5;
            TxtAltUnit.MaxChar = 10;
            TxtAltUnit.MasterType = MasterConstants.UNIT_MAST;
            TxtAltUnit.MaxElmt = 10;
            TxtAltUnit.ShowListAtStartup = true;
            TxtAltUnit.UpdateBrowse(browseAltUnit, false);
            TxtAltUnit.UpdateListBox(LstAltUnit);
            browseAltUnit = null;

            // Con. Type popup
            LstConType.Visibility = Visibility.Visible;
            TxtConType.BoxType = 4;
            TxtConType.MaxChar = 10;
            TxtConType.MaxElmt = 5;
            TxtConType.ShowListAtStartup = true;
            // This list is bound to ConTypeOptions through ItemsSource instead of being copied,
            // and no refresh method below touches it.
            LstConType.ItemsSource = viewModel.ConTypeOptions;
            TxtConType.UpdateListBox(LstConType);

            // Warehouse popup
            CBrHelp1 browseWarehouse = new CBrHelp1();
            browseWarehouse.MaxElmt = 5;
            browseWarehouse.RecType = 10;
            LstWarehouse.Visibility = Visibility.Visible;
            LstWarehouse.Items.Clear();
            TxtWarehouse.BoxType = 5;
            TxtWarehouse.MaxChar = 40;
            TxtWarehouse.MasterType = MasterConstants.MC_MAST;
            TxtWarehouse.MaxElmt = 20;
            TxtWarehouse.ShowListAtStartup = true;
            TxtWarehouse.UpdateBrowse(browseWarehouse, false);
            TxtWarehouse.UpdateListBox(LstWarehouse);
            browseWarehouse = null;

            // Text boxes
            TxtExcelFilePath.BoxType = 0;
            TxtExcelFilePath.MaxChar = 500;
            TxtExcelSheetNo.BoxType = 1;
            TxtExcelSheetNo.MaxChar = 5;
            TxtStartRow.BoxType = 1;
            TxtStartRow.MaxChar = 10;
            TxtEndRow.BoxType = 1;
            TxtEndRow.MaxChar = 10;
        }

        // ---- Refresh dropdown lists ----

        private void refreshFieldsInBusy()
        {
            // Rebuilds the list from the current FieldsInBusyOptions after an option is removed or
            // returned. If the view model or its list is null, the list is left empty.
            LstFieldsInBusy.ItemsSource = null;
            LstFieldsInBusy.Items.Clear();
            if (viewModel?.FieldsInBusyOptions != null)
                foreach (var item in viewModel.FieldsInBusyOptions)
                    LstFieldsInBusy.Items.Add(item);
            TxtFieldsInBusy.ResetFilterCache();
            TxtFieldsInBusy.UpdateListBox(LstFieldsInBusy);
        }

        private void refreshExcelField()
        {
            LstExcelField.ItemsSource = null;
            LstExcelField.Items.Clear();
            if (viewModel?.ExcelFieldOptions != null)
                foreach (var item in viewModel.ExcelFieldOptions)
                    LstExcelField.Items.Add(item);
            // ResetFilterCache runs before UpdateListBox, so the box is refreshed only after the
            // list has been refilled.
            TxtExcelField.ResetFilterCache();
            TxtExcelField.UpdateListBox(LstExcelField);
        }

        /// <summary>
        /// Orders by length first, then case-insensitively by character. For example, "Z" sorts
        /// before "AA" because 1 is less than 2, and "AB" sorts before "AU" because B comes before
        /// U.
        /// </summary>
        private static int compareExcelColumns(string a, string b)
        {
            // Excel column letters: shorter ("A") < longer ("B", "AB", "AU"),
            // same-length compared alphabetically (case-insensitive).
            if (a.Length != b.Length) return a.Length.CompareTo(b.Length);
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Inserts the column before the first existing entry it sorts below, or appends it if
        /// there is none. For example, adding "B" to [A, C, AA] stops at C and gives [A, B, C, AA],
        /// while "AB" is not below any entry and is appended. Null, empty and already-present
        /// values are ignored.
        /// </summary>
        private void addExcelColumnSorted(string excelCol)
        {
            if (string.IsNullOrEmpty(excelCol)) return;
            if (viewModel?.ExcelFieldOptions == null) return;
            if (viewModel.ExcelFieldOptions.Contains(excelCol)) return;

            for (int i = 0; i < viewModel.ExcelFieldOptions.Count; i++)
            {
                if (compareExcelColumns(excelCol, viewModel.ExcelFieldOptions[i]) < 0)
                {
                    viewModel.ExcelFieldOptions.Insert(i, excelCol);
                    return;
                }
            }
            viewModel.ExcelFieldOptions.Add(excelCol);
        }

        // ---- Picked fields grid ----

        private void setupPickedFieldsGrid()
        {
            // Forty rows are created once. That fixed capacity is the same 40 limit checked in
            // syncPickedFieldsGrid and BtnMoveRight.
            grdPickedFields.FixedCols = 0;
            grdPickedFields.GridWidth = 400;
            grdPickedFields.GridHeight = 150;

            var colDefs = new List<GridColDef> {
                new GridColDef { Name = "Picked Field", Width = 260, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Col.", Width = 140, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 }
            };

            grdPickedFields.AddRows(40);
            grdPickedFields.LoadColumns(colDefs);

            var editors = new List<QuaraNex> {
                new Presentation.Controls.QuaraNex { Hint = "" },
                new Presentation.Controls.QuaraNex { Hint = "" }
            };
            grdPickedFields.AssignEditors(editors);

            // Cells are never user-editable; text enters the grid only through SetGridText.
            grdPickedFields.MyCanEditCol += (s, e) => { e.Cancel = true; };
            grdPickedFields.RowColChange += GrdPickedFields_RowColChange;
            // Rows at or below the filled count are empty, so deleting them is refused.
            grdPickedFields.MyCanDeleteRow += (s, e) => { if (e.RowNo >= _pickedFieldsRowCount) e.Cancel = true; };
            // Uses the deleted row's index directly as the PickedFields index, which relies on
            // grid row r always showing PickedFields[r]. An index outside the list is ignored.
            grdPickedFields.MyRowDeleted += (s, e) => {
                int row = e.RowNo;
                if (viewModel?.PickedFields == null || row < 0 || row >= viewModel.PickedFields.Count) return;

                var removed = viewModel.PickedFields[row];
                string removedCanonical = removed.PickedField;
                string removedCol = removed.Col;

                // Remove from the picked list and decrement the row count.
                viewModel.PickedFields.RemoveAt(row);
                // Math.Max keeps the count from going below zero.
                _pickedFieldsRowCount = Math.Max(0, _pickedFieldsRowCount - 1);

                // Return the removed pair to the dropdown source lists.
                if (!string.IsNullOrEmpty(removedCanonical))
                {
                    // The item field is appended at the end of its options, while the Excel column
                    // is put back in its sorted place.
                    viewModel.FieldsInBusyOptions.Add(removedCanonical);
                    refreshFieldsInBusy();
                }
                if (!string.IsNullOrEmpty(removedCol))
                {
                    addExcelColumnSorted(removedCol);
                    refreshExcelField();
                }

                // refreshWarehouseVisibility is called after every change to PickedFields: here
                // and in both move buttons.
                viewModel.refreshWarehouseVisibility();
                _selectedGridRow = -1;
            };
        }

        private void GrdPickedFields_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
            // Only records the row for BtnMoveLeft. That method checks the range itself, because
            // this may be an empty row.
            _selectedGridRow = e.NewRow;
        }

        private void syncPickedFieldsGrid()
        {
            // Writes the first 40 PickedFields into the grid and blanks the rest. For example,
            // with 3 entries rows 0 to 2 are filled, rows 3 to 39 are cleared and the count
            // becomes 3. Entries past 40 are not shown.
            if (viewModel?.PickedFields == null) return;

            for (int r = 0; r < 40; r++)
            {
                if (r < viewModel.PickedFields.Count)
                {
                    grdPickedFields.SetGridText(r, 0, viewModel.PickedFields[r].PickedField);
                    grdPickedFields.SetGridText(r, 1, viewModel.PickedFields[r].Col);
                }
                else
                {
                    grdPickedFields.SetGridText(r, 0, string.Empty);
                    grdPickedFields.SetGridText(r, 1, string.Empty);
                }
            }
            _pickedFieldsRowCount = Math.Min(viewModel.PickedFields.Count, 40);
        }

        // ---- Event handlers ----

        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "ExcelFiles (*.xls;*.xlsx)|*.xls;*.xlsx",
                Title = "Select File To Be Imported"
            };
            // ShowDialog returns a nullable bool that is true only on OK. On cancel, neither the
            // text box nor the view model path is changed.
            if (openFileDialog.ShowDialog() == true)
            {
                TxtExcelFilePath.Text = openFileDialog.FileName;
                viewModel.ExcelFilePath = openFileDialog.FileName;
            }
        }

        private void TxtFieldsInBusy_GotFocus(object sender, RoutedEventArgs e)
        {
            // The list is filtered to the current text before the popup opens, so it never opens
            // showing stale entries.
            FilterFieldsInBusyList();
            PopupFieldsInBusy.IsOpen = true;
        }

        private void TxtFieldsInBusy_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs at Background priority, after focus has moved to its new element, so the popup
            // stays open when focus goes into its own list or back into the box.
            Dispatcher.BeginInvoke(new Action(() => {
                if (!LstFieldsInBusy.IsKeyboardFocusWithin && !TxtFieldsInBusy.IsKeyboardFocusWithin)
                    PopupFieldsInBusy.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Left empty; the pick happens on mouse-up instead.
        /// </summary>
        private void LstFieldsInBusy_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void TxtFieldsInBusy_TextChanged(object sender, EventArgs e)
        {
            FilterFieldsInBusyList();
            // The popup opens only while the box has keyboard focus. Text set from code while
            // focus is elsewhere, as in BtnMoveRight, filters the list without opening it.
            if (TxtFieldsInBusy.IsKeyboardFocusWithin)
                PopupFieldsInBusy.IsOpen = true;
        }

        private void FilterFieldsInBusyList()
        {
            if (viewModel?.FieldsInBusyOptions == null) return;
            // The match is a trimmed, case-insensitive substring test, and an empty filter keeps
            // every option. For example, typing " Ab " gives "ab", which keeps "xAB" and "abc" but
            // not "a b".
            string filter = TxtFieldsInBusy.Text?.Trim().ToLower() ?? "";
            LstFieldsInBusy.ItemsSource = null;
            LstFieldsInBusy.Items.Clear();
            foreach (var item in viewModel.FieldsInBusyOptions)
                if (string.IsNullOrEmpty(filter) || item.ToLower().Contains(filter))
                    LstFieldsInBusy.Items.Add(item);
        }

        private void LstFieldsInBusy_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A mouse-up while nothing is selected does nothing. Otherwise the text, the view
            // model value and the popup state are updated together.
            string selectedValue = LstFieldsInBusy.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(selectedValue)) return;
            TxtFieldsInBusy.Text = selectedValue;
            if (viewModel != null) viewModel.SelectedFieldInBusy = selectedValue;
            PopupFieldsInBusy.IsOpen = false;
        }

        private void LstExcelField_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void LstExcelField_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Same pattern as the item field list, writing to viewModel.ExcelField.
            string selectedValue = LstExcelField.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(selectedValue)) return;
            TxtExcelField.Text = selectedValue;
            if (viewModel != null) viewModel.ExcelField = selectedValue;
            PopupExcelField.IsOpen = false;
        }

        /// <summary>
        /// Parent Group, Unit, Alt Unit, Con. Type and Warehouse share one pattern: empty focus and
        /// selection handlers, a deferred LostFocus that closes the popup unless focus moved into
        /// its list, and a mouse-up that copies the selected text into the box and the matching
        /// view model property.
        /// </summary>
        private void TxtParentGroup_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtParentGroup_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => {
                // Unlike the item field box, this check looks only at the list and not at the text
                // box itself.
                if (!LstParentGroup.IsKeyboardFocusWithin) PopupParentGroup.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstParentGroup_SelectionChanged(object sender, SelectionChangedEventArgs e) { }
        private void LstParentGroup_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string selectedValue = LstParentGroup.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(selectedValue)) return;
            TxtParentGroup.Text = selectedValue;
            if (viewModel != null) viewModel.ParentGroup = selectedValue;
            PopupParentGroup.IsOpen = false;
        }

        private void TxtUnit_GotFocus(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// Same deferred close as Parent Group, for the Unit popup.
        /// </summary>
        private void TxtUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => {
                if (!LstUnit.IsKeyboardFocusWithin) PopupUnit.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstUnit_SelectionChanged(object sender, SelectionChangedEventArgs e) { }
        private void LstUnit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string selectedValue = LstUnit.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(selectedValue)) return;
            // Writes to viewModel.Unit.
            TxtUnit.Text = selectedValue;
            if (viewModel != null) viewModel.Unit = selectedValue;
            PopupUnit.IsOpen = false;
        }

        private void TxtAltUnit_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtAltUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => {
                if (!LstAltUnit.IsKeyboardFocusWithin) PopupAltUnit.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstAltUnit_SelectionChanged(object sender, SelectionChangedEventArgs e) { }
        private void LstAltUnit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string selectedValue = LstAltUnit.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(selectedValue)) return;
            // Writes to viewModel.AltUnit.
            TxtAltUnit.Text = selectedValue;
            if (viewModel != null) viewModel.AltUnit = selectedValue;
            PopupAltUnit.IsOpen = false;
        }

        private void TxtConType_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtConType_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => {
                if (!LstConType.IsKeyboardFocusWithin) PopupConType.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstConType_SelectionChanged(object sender, SelectionChangedEventArgs e) { }
        private void LstConType_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string selectedValue = LstConType.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(selectedValue)) return;
            TxtConType.Text = selectedValue;
            // Writes to viewModel.ConType.
            if (viewModel != null) viewModel.ConType = selectedValue;
            PopupConType.IsOpen = false;
        }

        private void TxtWarehouse_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => {
                if (!LstWarehouse.IsKeyboardFocusWithin) PopupWarehouse.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstWarehouse_SelectionChanged(object sender, SelectionChangedEventArgs e) { }
        private void LstWarehouse_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string selectedValue = LstWarehouse.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(selectedValue)) return;
            TxtWarehouse.Text = selectedValue;
            // Writes to viewModel.Warehouse.
            if (viewModel != null) viewModel.Warehouse = selectedValue;
            PopupWarehouse.IsOpen = false;
        }

        // ---- Move buttons ----

        private void BtnMoveRight_Click(object sender, RoutedEventArgs e)
        {
            // Resolve Item Field.
            string itemField = viewModel.resolveFieldInBusyCanonical(TxtFieldsInBusy.Text?.Trim());
            if (string.IsNullOrEmpty(itemField))
            {
                PopupService.Instance.FieldInvalidMsg("Select a valid Item Field.", "Invalid Data !!");
                return;
            }
            // The box is overwritten with the resolved value before the Excel field is checked, so
            // it keeps that value even if a later check stops the move.
            TxtFieldsInBusy.Text = itemField;

            // Resolve Excel Field.
            string excelField = viewModel.resolveExcelFieldCanonical(TxtExcelField.Text?.Trim());
            if (string.IsNullOrEmpty(excelField))
            {
                PopupService.Instance.FieldInvalidMsg("Select An Excel Field.", "Invalid Data !!");
                return;
            }
            TxtExcelField.Text = excelField;

            // The limit is checked after both fields resolve, so a full grid still leaves the
            // resolved texts in the boxes.
            if (_pickedFieldsRowCount >= 40)
            {
                PopupService.Instance.ShowWarning("Limit Reached", "Maximum 40 fields can be picked.");
                return;
            }

            // Add to grid
            grdPickedFields.SetGridText(_pickedFieldsRowCount, 0, itemField);
            grdPickedFields.SetGridText(_pickedFieldsRowCount, 1, excelField);
            _pickedFieldsRowCount++;

            // The picked pair must never reappear in the source dropdowns.
            viewModel.FieldsInBusyOptions.Remove(itemField);
            viewModel.ExcelFieldOptions.Remove(excelField);

            // Persist to ViewModel and refresh dropdowns
            viewModel.PickedFields.Add(new PickedFieldItem { PickedField = itemField, Col = excelField });
            refreshFieldsInBusy();
            refreshExcelField();
            viewModel.refreshWarehouseVisibility();

            // Both boxes and both view model selections are cleared together, so the next pair
            // starts blank.
            TxtFieldsInBusy.Text = string.Empty;
            TxtExcelField.Text = string.Empty;
            viewModel.SelectedFieldInBusy = string.Empty;
            viewModel.ExcelField = string.Empty;

            // Keyboard-driven userflow: after a pick, hand focus straight back to the
            // Item Field box so the next pair can be chosen without using the mouse.
            if (TxtFieldsInBusy.Visibility == Visibility.Visible)
            {
                Dispatcher.BeginInvoke(new Action(() => { TxtFieldsInBusy.Focus(); }),
                    DispatcherPriority.Input);
            }
        }

        private void BtnMoveLeft_Click(object sender, RoutedEventArgs e)
        {
            // With no filled rows there is nothing to return to the dropdowns.
            if (_pickedFieldsRowCount == 0)
            {
                PopupService.Instance.ShowInfo("Info", "No fields to remove.");
                return;
            }

            // Uses the selected row if it is filled, otherwise the last filled row. For example,
            // with 5 filled rows a selection of 2 deletes row 2, while a selection of -1 or 7
            // deletes row 4.
            int rowToDelete = (_selectedGridRow >= 0 && _selectedGridRow < _pickedFieldsRowCount)
                ? _selectedGridRow : _pickedFieldsRowCount - 1;

            // The values are read from the grid before the rows shift, because the shift
            // overwrites this row.
            var removedItem = grdPickedFields.GetGridText(rowToDelete, 0);
            var removedCol = grdPickedFields.GetGridText(rowToDelete, 1);

            // Remove from ViewModel picked fields (only this specific pair)
            for (int i = viewModel.PickedFields.Count - 1; i >= 0; i--)
            {
                if (viewModel.PickedFields[i].PickedField == removedItem)
                {
                    viewModel.PickedFields.RemoveAt(i);
                    break;
                }
            }

            // Shift grid rows up
            for (int r = rowToDelete; r < _pickedFieldsRowCount - 1; r++)
            {
                string val0 = grdPickedFields.GetGridText(r + 1, 0);
                string val1 = grdPickedFields.GetGridText(r + 1, 1);
                grdPickedFields.SetGridText(r, 0, val0);
                grdPickedFields.SetGridText(r, 1, val1);
            }
            grdPickedFields.SetGridText(_pickedFieldsRowCount - 1, 0, string.Empty);
            grdPickedFields.SetGridText(_pickedFieldsRowCount - 1, 1, string.Empty);
            _pickedFieldsRowCount--;

            // Return the item to the dropdown lists
            if (!string.IsNullOrEmpty(removedItem))
            {
                viewModel.FieldsInBusyOptions.Add(removedItem);
                refreshFieldsInBusy();
            }
            if (!string.IsNullOrEmpty(removedCol))
            {
                addExcelColumnSorted(removedCol);
                refreshExcelField();
            }

            viewModel.refreshWarehouseVisibility();
            // Cleared because the row numbers below the deleted row have changed.
            _selectedGridRow = -1;
        }
    }
}
