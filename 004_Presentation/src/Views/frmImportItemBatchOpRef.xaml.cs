/*
 * Lets the user pair fields from one list with Excel columns from another, collects the pairs in a
 * two-column grid, and reads a few further import settings through popup pick lists. The
 * constructor first checks the financial year and, if the current year is not the beginning year,
 * it only warns and navigates back. Otherwise it builds the view model, fills the popups from the
 * view model's option lists, sets up the grid and replays any stored pairs into it. Move Right
 * moves a typed field and column out of the option lists into the grid and viewModel.PickedFields,
 * while Move Left and the grid's own row delete put them back. _pickedFieldsRowCount must stay
 * equal to the number of filled grid rows and to PickedFields.Count, and after every change to the
 * pairs the view model's warehouse-visibility and overwrite-stock-value refreshes run again. F2
 * runs the import command and Escape either aborts through the view model or leaves the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.Data;
using Controller;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmImportItemBatchOpRef : Page
    {
        /// <summary>
        /// Stays null when the constructor returns early at the financial-year check; the handlers
        /// below test it for null before use.
        /// </summary>
        private frmImportItemBatchOpRefViewModel viewModel = null!;

        // Number of rows currently occupied in pickedFields grid
        private int _pickedFieldsRowCount = 0;
        // Selected row in pickedFields grid (-1 when none)
        private int _selectedGridRow = -1;
        /// <summary>
        /// InitializeComponent must run first so the named controls exist for ThemeManager. Each
        /// popup card and its list is attached one by one, besides the page itself, because WPF
        /// hosts popup content in a visual tree separate from the page.
        /// </summary>
        public frmImportItemBatchOpRef()
        {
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

            // The year guard comes before the view model is created. On a mismatch, nothing else
            // in the constructor runs, and the warning and GoBack wait for Loaded so they run once
            // the page is actually shown.
            if (Controller.Constants.CompSettings.CurFY !=
                Controller.Constants.CompSettings.BegFY)
            {
                Loaded += (s, e) =>
                {
                    PopupService.Instance.ShowWarning("Data Import !",
                        "This Utility can only be used in beginning Financial Year.", null);
                    Presentation.Services.NavigationService.Instance.GoBack();
                };
                // Leaves viewModel null and attaches no key handler or focus handler, so the page
                // does nothing but the warning.
                return;
            }


            // Must come before setupPopups, which reads FieldsInBusyOptions, ExcelFieldOptions and
            // ConTypeOptions from the view model.
            viewModel = new frmImportItemBatchOpRefViewModel();
            DataContext = viewModel;


            // ── Setup popup controls ──────────────────────────────
            setupPopups();

            // ── Setup pickedFields BusyGrid ───────────────────────
            setupPickedFieldsGrid();

            // Load any existing picked fields
            if (viewModel.PickedFields != null &&
                viewModel.PickedFields.Count > 0)
            {
                // Replays the stored pairs into the grid. Row i always equals
                // _pickedFieldsRowCount here, because the count starts at 0 and rises by one per
                // pair. The grid starts with 10 rows, so for 12 stored pairs rows 0–9 fill first,
                // and at i = 10 the count reaches RowCount and 5 rows are appended, giving 15.
                for (int i = 0; i < viewModel.PickedFields.Count; i++)
                {
                    if (_pickedFieldsRowCount >= grdPickedFields.RowCount)
                        grdPickedFields.AppendRows(5);

                    grdPickedFields.SetGridText(i, 0,
                        viewModel.PickedFields[i].PickedField);
                    grdPickedFields.SetGridText(i, 1,
                        viewModel.PickedFields[i].Col);
                    _pickedFieldsRowCount++;
                }

                // Reflect any pre-loaded mapping onto Warehouse visibility.
                viewModel.refreshWarehouseVisibility();
                // Warehouse visibility and the overwrite-stock-value gate depend on the current
                // pairs, so both are recomputed. Here that happens only when stored pairs were
                // loaded.
                viewModel.refreshOverwriteStockValueGate();
            }

            // ── Keyboard shortcuts ────────────────────────────────
            PreviewKeyDown += (s, e) =>
            {
                // Only reached when the view model exists, because the handler is attached after
                // the early return. The check keeps the handler from failing if that ever changes.
                if (viewModel == null) return;

                // F2 counts only without modifiers. It is marked handled even when the command
                // cannot run, so the focused control never sees the key.
                if (e.Key == Key.F2 &&
                    Keyboard.Modifiers == ModifierKeys.None)
                {
                    e.Handled = true;
                    if (viewModel.ImportCommand?.CanExecute(null) == true)
                        viewModel.ImportCommand.Execute(null);
                    return;
                }

                // Escape is handled under any modifiers. When RequestAbort returns true the page
                // stays open; only a false result navigates back.
                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    if (viewModel.RequestAbort())
                        return;

                    Presentation.Services.NavigationService.Instance.GoBack();
                }
            };

            // Focus is queued at Input priority rather than set directly in Loaded, so it runs
            // after the current loading work has finished.
            Loaded += (s, e) =>
            {
                Dispatcher.BeginInvoke(
                    new Action(() => { TglExcel.Focus(); }),
                    DispatcherPriority.Input);
            };
        }

        /// <summary>
        /// Sets up three kinds of popup boxes. FieldsInBusy, ExcelField and ConType are free lists
        /// filled from the view model with BoxType 4. ParentGroup, Unit, AltUnit and Warehouse use
        /// BoxType 5, each with a MasterType and its own CBrHelp1 passed to UpdateBrowse. The file
        /// path, sheet number and row boxes have no list.
        /// </summary>
        private void setupPopups()
        {
            // ── FieldsInBusy ──────────────────────────────────────
            LstFieldsInBusy.Visibility = Visibility.Visible;
            // WPF will not allow Items to be changed while ItemsSource is set, so ItemsSource is
            // cleared before the items are rebuilt by hand.
            LstFieldsInBusy.ItemsSource = null;
            LstFieldsInBusy.Items.Clear();
            if (viewModel.FieldsInBusyOptions != null)
                foreach (var f in viewModel.FieldsInBusyOptions)
                    LstFieldsInBusy.Items.Add(f);

            TxtFieldsInBusy.BoxType = 4;
            TxtFieldsInBusy.MaxChar = 100;
            TxtFieldsInBusy.MaxElmt = 10;
            TxtFieldsInBusy.AutoResizeList = true;
            TxtFieldsInBusy.UpdateListBox(LstFieldsInBusy);
            TxtFieldsInBusy.ShowListAtStartup = true;

            // ── ExcelField ────────────────────────────────────────
            LstExcelField.Visibility = Visibility.Visible;
            LstExcelField.ItemsSource = null;
            LstExcelField.Items.Clear();
            if (viewModel.ExcelFieldOptions != null)
                foreach (var f in viewModel.ExcelFieldOptions)
                    LstExcelField.Items.Add(f);

            TxtExcelField.BoxType = 4;
            TxtExcelField.MaxChar = 10;
            TxtExcelField.MaxElmt = 26;
            TxtExcelField.AutoResizeList = true;
            TxtExcelField.UpdateListBox(LstExcelField);
            TxtExcelField.ShowListAtStartup = true;

            // ── ParentGroup ───────────────────────────────────────
            var pgHelp = new CBrHelp1();
            // Each master-backed box gets its own CBrHelp1 instance, so no browse state is shared
            // between boxes, even Unit and AltUnit, which use the same master type.
            pgHelp.MaxElmt = 5;
            pgHelp.RecType = 4;
            LstParentGroup.Visibility = Visibility.Visible;
            LstParentGroup.Items.Clear();
            TxtParentGroup.BoxType = 5;
            TxtParentGroup.MaxChar = 40;
            TxtParentGroup.MasterType = MasterConstants.IGRP_MAST;
            TxtParentGroup.MaxElmt = 10;
            TxtParentGroup.ShowListAtStartup = true;
            // UpdateBrowse is called before UpdateListBox, and Unit, AltUnit and Warehouse keep
            // the same order.
            TxtParentGroup.UpdateBrowse(pgHelp, false);
            TxtParentGroup.UpdateListBox(LstParentGroup);

            // ── Unit ──────────────────────────────────────────────
            var unitHelp = new CBrHelp1();
            unitHelp.MaxElmt = 5;
            unitHelp.RecType = 7;
            LstUnit.Visibility = Visibility.Visible;
            LstUnit.Items.Clear();
            TxtUnit.BoxType = 5;
            TxtUnit.MaxChar = 10;
            TxtUnit.MasterType = MasterConstants.UNIT_MAST;
            TxtUnit.MaxElmt = 10;
            TxtUnit.ShowListAtStartup = true;
            TxtUnit.UpdateBrowse(unitHelp, false);
            TxtUnit.UpdateListBox(LstUnit);

            // ── AltUnit ───────────────────────────────────────────
            var altUnitHelp = new CBrHelp1();
            // AltUnit's helper is limited to 3 elements, while Unit's helper, which is otherwise
            // the same, allows 5.
            altUnitHelp.MaxElmt = 3;
            altUnitHelp.RecType = 7;
            LstAltUnit.Visibility = Visibility.Visible;
            LstAltUnit.Items.Clear();
            TxtAltUnit.BoxType = 5;
            TxtAltUnit.MaxChar = 10;
            // Same master type as Unit, but a separate list and helper, so choosing one unit does
            // not change the other box.
            TxtAltUnit.MasterType = MasterConstants.UNIT_MAST;
            TxtAltUnit.MaxElmt = 10;
            TxtAltUnit.ShowListAtStartup = true;
            TxtAltUnit.UpdateBrowse(altUnitHelp, false);
            TxtAltUnit.UpdateListBox(LstAltUnit);

            // ── ConType (free list) ───────────────────────────────
            LstConType.Visibility = Visibility.Visible;
            LstConType.ItemsSource = null;
            LstConType.Items.Clear();
            if (viewModel.ConTypeOptions != null)
                foreach (var o in viewModel.ConTypeOptions)
                    LstConType.Items.Add(o);
            TxtConType.BoxType = 4;
            TxtConType.MaxChar = 50;
            TxtConType.MaxElmt = 5;
            TxtConType.AutoResizeList = true;
            TxtConType.UpdateListBox(LstConType);
            TxtConType.ShowListAtStartup = true;

            // ── Warehouse ─────────────────────────────────────────
            var whHelp = new CBrHelp1();
            whHelp.MaxElmt = 5;
            whHelp.RecType = 10;
            LstWarehouse.Visibility = Visibility.Visible;
            LstWarehouse.Items.Clear();
            TxtWarehouse.BoxType = 5;
            TxtWarehouse.MaxChar = 40;
            TxtWarehouse.MasterType = MasterConstants.MC_MAST;
            TxtWarehouse.MaxElmt = 20;
            TxtWarehouse.ShowListAtStartup = true;
            TxtWarehouse.UpdateBrowse(whHelp, false);
            TxtWarehouse.UpdateListBox(LstWarehouse);

            // ── Excel file path + sheet position, start row, end row ──
            TxtExcelFilePath.BoxType = 0;
            TxtExcelFilePath.MaxChar = 500;

            // Sheet number, start row and end row share BoxType 1 with short lengths. The file
            // path alone uses BoxType 0 with room for 500 characters to hold a full path.
            TxtExcelSheetNo.BoxType = 1;
            TxtExcelSheetNo.MaxChar = 5;

            TxtStartRow.BoxType = 1;
            TxtStartRow.MaxChar = 10;

            TxtEndRow.BoxType = 1;
            TxtEndRow.MaxChar = 10;
        }

        // ════════════════════════════════════════════════════════════
        // PickedFields BusyGrid
        // ════════════════════════════════════════════════════════════
        private void refreshFieldsInBusy()
        {
            // Rebuilds the list unfiltered from the current options, then resets the box's filter
            // cache so it stops filtering against items that were removed or added. The list is
            // then re-bound. Any typed filter is applied again the next time
            // FilterFieldsInBusyList runs.
            LstFieldsInBusy.ItemsSource = null;
            LstFieldsInBusy.Items.Clear();
            if (viewModel?.FieldsInBusyOptions != null)
                foreach (var f in viewModel.FieldsInBusyOptions)
                    LstFieldsInBusy.Items.Add(f);
            TxtFieldsInBusy.ResetFilterCache();
            TxtFieldsInBusy.UpdateListBox(LstFieldsInBusy);
        }

        private void refreshExcelField()
        {
            // Same rebuild as refreshFieldsInBusy for the Excel column list. It is called after
            // addExcelColumnSorted or a removal, so the popup shows the list in its new order.
            LstExcelField.ItemsSource = null;
            LstExcelField.Items.Clear();
            if (viewModel?.ExcelFieldOptions != null)
                foreach (var f in viewModel.ExcelFieldOptions)
                    LstExcelField.Items.Add(f);
            TxtExcelField.ResetFilterCache();
            TxtExcelField.UpdateListBox(LstExcelField);
        }

        /// <summary>
        /// Spreadsheet-style sort: by length (Z before AA) then
        /// alphabetically. Used to keep the available-Excel-column
        /// list ordered when items are returned from picked rows.
        /// </summary>
        private static int compareExcelColumns(string a, string b)
        {
            // Shorter strings always sort first. For example, "Z" against "AA" compares lengths 1
            // and 2 and returns negative. Only strings of equal length fall through to the
            // case-insensitive comparison, so "ab" against "AC" gives "ab" first.
            if (a.Length != b.Length)
                return a.Length.CompareTo(b.Length);
            return string.Compare(a, b,
                StringComparison.OrdinalIgnoreCase);
        }

        private void addExcelColumnSorted(string excelCol)
        {
            // Makes no change for an empty column, a missing list or a column already present, so
            // returning a column twice never creates a duplicate.
            if (string.IsNullOrEmpty(excelCol) ||
                viewModel?.ExcelFieldOptions == null ||
                viewModel.ExcelFieldOptions.Contains(excelCol))
                return;

            // Inserts before the first element that sorts after the new column. For [A, C, AA],
            // adding "B" passes A, compares negative against C, and lands at index 1, giving [A,
            // B, C, AA]. This keeps the order only if the list was already sorted this way.
            for (int i = 0; i < viewModel.ExcelFieldOptions.Count; i++)
            {
                if (compareExcelColumns(
                        excelCol,
                        viewModel.ExcelFieldOptions[i]) < 0)
                {
                    viewModel.ExcelFieldOptions.Insert(i, excelCol);
                    return;
                }
            }
            // bigger than everything → append
            viewModel.ExcelFieldOptions.Add(excelCol);
        }

        private void setupPickedFieldsGrid()
        {
            // Two read-only text columns with no frozen column, holding the picked field and its
            // Excel column.
            grdPickedFields.FixedCols = 0;
            grdPickedFields.GridWidth  = 400;
            grdPickedFields.GridHeight = 150;

            var colDefs = new List<GridColDef>
            {
                new GridColDef
                {
                    Name="Picked Field", Width=260,
                    EditorType="QuaraNex", Hint="", HasList=false, BoxType=0
                },
                new GridColDef
                {
                    Name="Col.", Width=140,
                    EditorType="QuaraNex", Hint="", HasList=false, BoxType=0
                }
            };

            // Rows are added before the columns are loaded. Then one editor per column is
            // assigned, in the same order as colDefs.
            grdPickedFields.AddRows(10);
            grdPickedFields.LoadColumns(colDefs);

            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint="" },
                new QuaraNex { Hint="" }
            };
            grdPickedFields.AssignEditors(editors);

            // Every edit attempt is cancelled, so grid text changes only through SetGridText in
            // this class.
            grdPickedFields.MyCanEditCol += (s, e) => { e.Cancel = true; };

            // Track the active row so the Left (undo) button knows what
            // to remove.
            grdPickedFields.RowColChange += GrdPickedFields_RowColChange;

            // Only allow deleting populated rows, so the trash button
            // doesn't try to remove an empty placeholder row.
            grdPickedFields.MyCanDeleteRow += (s, e) =>
            {
                // Rows at or beyond _pickedFieldsRowCount are empty placeholders, since pairs
                // always fill rows from 0 upward with no gaps.
                if (e.RowNo >= _pickedFieldsRowCount)
                    e.Cancel = true;
            };

            // Sync vm.PickedFields + the available/used option lists
            // so the mapping is removed along with the grid row.
            grdPickedFields.MyRowDeleted += (s, e) =>
            {
                // Depends on grid row index and PickedFields index being the same. Unlike Move
                // Left, this handler does not shift grid text. It only updates the count, the view
                // model and the option lists for e.RowNo.
                int deletedIdx = e.RowNo;
                // An index outside PickedFields, such as when the two have drifted apart, is
                // ignored and nothing is changed.
                if (viewModel?.PickedFields == null ||
                    deletedIdx < 0 ||
                    deletedIdx >= viewModel.PickedFields.Count)
                    return;

                var pair = viewModel.PickedFields[deletedIdx];
                string field = pair.PickedField;
                string col = pair.Col;

                viewModel.PickedFields.RemoveAt(deletedIdx);
                // Clamped so that the count can never go negative, even if the events fire more
                // often than expected.
                _pickedFieldsRowCount =
                    Math.Max(0, _pickedFieldsRowCount - 1);

                // Return the busy field + excel column to the
                // available lists (Excel sorted by column letters).
                if (!string.IsNullOrEmpty(field) &&
                    !viewModel.FieldsInBusyOptions.Contains(field))
                {
                    // The returned field is added at the end of its list, unsorted. Only Excel
                    // columns are put back in spreadsheet order.
                    viewModel.FieldsInBusyOptions.Add(field);
                    refreshFieldsInBusy();
                    TxtFieldsInBusy.ResetFilterCache();
                }
                if (!string.IsNullOrEmpty(col))
                {
                    addExcelColumnSorted(col);
                    refreshExcelField();
                    TxtExcelField.ResetFilterCache();
                }

                // Runs after every delete that passes the index guard, since removing a pair can
                // change warehouse visibility and the stock-value gate.
                viewModel.refreshWarehouseVisibility();
                viewModel.refreshOverwriteStockValueGate();

                // The deleted row may have been the selected row;
                // clear selection so short-press has a sensible fallback.
                _selectedGridRow = -1;
            };
        }

        /// <summary>
        /// Records the grid's new row, which can be an empty placeholder. Move Left checks it
        /// against _pickedFieldsRowCount before using it.
        /// </summary>
        private void GrdPickedFields_RowColChange(
            object sender,
            BusyGrid.RowColChangeEventArgs e)
        {
            _selectedGridRow = e.NewRow;
        }

        // ════════════════════════════════════════════════════════════
        // Browse file
        // ════════════════════════════════════════════════════════════
        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Only an accepted dialog writes the path, to both the text box and the view model.
            // Cancelling keeps whatever path was set before.
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Excel Files|*.xlsx;*.xls",
                Title  = "Select Excel File"
            };

            if (dlg.ShowDialog() == true)
            {
                TxtExcelFilePath.Text = dlg.FileName;
                viewModel.ExcelFilePath = dlg.FileName;
            }
        }

        // ════════════════════════════════════════════════════════════
        // FieldsInBusy popup handlers
        // ════════════════════════════════════════════════════════════
        private void TxtFieldsInBusy_GotFocus(object sender, RoutedEventArgs e)
        {
            // FieldsInBusy is the only box whose popup opens on focus. The list is filtered first,
            // so it already matches any text in the box.
            FilterFieldsInBusyList();
            PopupFieldsInBusy.IsOpen = true;
        }
        private void TxtFieldsInBusy_LostFocus(object sender, RoutedEventArgs e)
        {
            // Closing is put off to Background priority so focus has settled. If the user clicked
            // into the list, the list then holds keyboard focus and the popup stays open.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstFieldsInBusy.IsKeyboardFocusWithin &&
                    !TxtFieldsInBusy.IsKeyboardFocusWithin)
                    PopupFieldsInBusy.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void TxtFieldsInBusy_TextChanged(object sender, EventArgs e)
        {
            // Opens the popup only while the box has focus. Text set from code, such as the
            // clearing in Move Right while the button has focus, refilters the list without
            // opening it.
            FilterFieldsInBusyList();
            if (TxtFieldsInBusy.IsKeyboardFocusWithin)
                PopupFieldsInBusy.IsOpen = true;
        }

        private void FilterFieldsInBusyList()
        {
            if (viewModel?.FieldsInBusyOptions == null) return;
            // A trimmed, case-insensitive substring match. Typing " ab " keeps every option
            // containing "ab", "AB" or "Ab", and empty text keeps all options.
            string search = TxtFieldsInBusy.Text?.Trim().ToLower() ?? "";
            LstFieldsInBusy.ItemsSource = null;
            LstFieldsInBusy.Items.Clear();
            foreach (var opt in viewModel.FieldsInBusyOptions)
            {
                if (string.IsNullOrEmpty(search) ||
                    opt.ToLower().Contains(search))
                    LstFieldsInBusy.Items.Add(opt);
            }
        }

        private void LstFieldsInBusy_SelectionChanged(object sender,
            SelectionChangedEventArgs e) { }

        private void LstFieldsInBusy_PreviewMouseLeftButtonUp(object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // SelectedItem can be null when the click lands on empty list space, and then nothing
            // changes. Otherwise the text box and SelectedFieldInBusy are both set, and the popup
            // closes.
            string? val = LstFieldsInBusy.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(val)) return;
            TxtFieldsInBusy.Text = val;
            if (viewModel != null)
                viewModel.SelectedFieldInBusy = val;
            PopupFieldsInBusy.IsOpen = false;
        }

        // ════════════════════════════════════════════════════════════
        // ExcelField popup handlers
        // ════════════════════════════════════════════════════════════
        private void TxtExcelField_GotFocus(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// Unlike FieldsInBusy, this check ignores focus in the text box and closes the popup
        /// unless the list itself holds focus.
        /// </summary>
        private void TxtExcelField_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstExcelField.IsKeyboardFocusWithin)
                    PopupExcelField.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstExcelField_SelectionChanged(object sender,
            SelectionChangedEventArgs e) { }
        private void LstExcelField_PreviewMouseLeftButtonUp(object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same pick pattern as FieldsInBusy: the clicked column goes to the text box and to
            // viewModel.ExcelField.
            string? val = LstExcelField.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(val)) return;
            TxtExcelField.Text = val;
            if (viewModel != null)
                viewModel.ExcelField = val;
            PopupExcelField.IsOpen = false;
        }

        // ════════════════════════════════════════════════════════════
        // ParentGroup popup handlers
        // ════════════════════════════════════════════════════════════
        private void TxtParentGroup_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtParentGroup_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Closes the ParentGroup popup once focus has settled outside its list.
                if (!LstParentGroup.IsKeyboardFocusWithin)
                    PopupParentGroup.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstParentGroup_SelectionChanged(object sender,
            SelectionChangedEventArgs e) { }
        private void LstParentGroup_PreviewMouseLeftButtonUp(object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Copies the clicked group to the box and to viewModel.ParentGroup. An empty selection
            // changes nothing.
            string? val = LstParentGroup.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(val)) return;
            TxtParentGroup.Text = val;
            if (viewModel != null)
                viewModel.ParentGroup = val;
            PopupParentGroup.IsOpen = false;
        }

        // ════════════════════════════════════════════════════════════
        // Unit popup handlers
        // ════════════════════════════════════════════════════════════
        private void TxtUnit_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstUnit.IsKeyboardFocusWithin)
                    PopupUnit.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstUnit_SelectionChanged(object sender,
            SelectionChangedEventArgs e) { }
        private void LstUnit_PreviewMouseLeftButtonUp(object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Copies the clicked unit to the box and to viewModel.Unit.
            string? val = LstUnit.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(val)) return;
            TxtUnit.Text = val;
            if (viewModel != null)
                viewModel.Unit = val;
            PopupUnit.IsOpen = false;
        }

        // ════════════════════════════════════════════════════════════
        // AltUnit popup handlers
        // ════════════════════════════════════════════════════════════
        private void TxtAltUnit_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtAltUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstAltUnit.IsKeyboardFocusWithin)
                    PopupAltUnit.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstAltUnit_SelectionChanged(object sender,
            SelectionChangedEventArgs e) { }
        private void LstAltUnit_PreviewMouseLeftButtonUp(object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Copies the clicked alternate unit to the box and to viewModel.AltUnit, which is kept
            // apart from Unit.
            string? val = LstAltUnit.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(val)) return;
            TxtAltUnit.Text = val;
            if (viewModel != null)
                viewModel.AltUnit = val;
            PopupAltUnit.IsOpen = false;
        }

        // ════════════════════════════════════════════════════════════
        // ConType popup handlers
        // ════════════════════════════════════════════════════════════
        private void TxtConType_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtConType_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstConType.IsKeyboardFocusWithin)
                    PopupConType.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstConType_SelectionChanged(object sender,
            SelectionChangedEventArgs e) { }
        private void LstConType_PreviewMouseLeftButtonUp(object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Copies the clicked option to the box and to viewModel.ConType.
            string? val = LstConType.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(val)) return;
            TxtConType.Text = val;
            if (viewModel != null)
                viewModel.ConType = val;
            PopupConType.IsOpen = false;
        }

        // ════════════════════════════════════════════════════════════
        // Warehouse popup handlers
        // ════════════════════════════════════════════════════════════
        private void TxtWarehouse_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstWarehouse.IsKeyboardFocusWithin)
                    PopupWarehouse.IsOpen = false;
            }), DispatcherPriority.Background);
        }
        private void LstWarehouse_SelectionChanged(object sender,
            SelectionChangedEventArgs e) { }
        private void LstWarehouse_PreviewMouseLeftButtonUp(object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Copies the clicked entry to the box and to viewModel.Warehouse.
            string? val = LstWarehouse.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(val)) return;
            TxtWarehouse.Text = val;
            if (viewModel != null)
                viewModel.Warehouse = val;
            PopupWarehouse.IsOpen = false;
        }

        // ════════════════════════════════════════════════════════════
        // Move Right / Move Left
        // ════════════════════════════════════════════════════════════
        private void BtnMoveRight_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in a fixed order, so the first failure decides which message the user
            // sees: no columns left, empty field, empty column, unknown field, then unknown
            // column.
            if (viewModel == null) return;

            // Checked before the typed text, so an exhausted column list is reported even when
            // both boxes are empty.
            if (viewModel.ExcelFieldOptions == null ||
                viewModel.ExcelFieldOptions.Count == 0)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "You have no excel column to choose.",
                    "Invalid Data !!");
                return;
            }

            string? fieldText = TxtFieldsInBusy.Text?.Trim();
            string? excelText = TxtExcelField.Text?.Trim();

            if (string.IsNullOrEmpty(fieldText))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Select a Busy Field.",
                    "Invalid Data !!");
                return;
            }

            if (string.IsNullOrEmpty(excelText))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Select An Excel Field.",
                    "Invalid Data !!");
                return;
            }

            // Validate the typed values against the available lists,
            // which shrink as picks land.
            string? fieldOriginal = viewModel.FieldsInBusyOptions
                .FirstOrDefault(f => string.Equals(
                    f, fieldText, StringComparison.OrdinalIgnoreCase));
            // Text typed by hand must match a remaining option ignoring case. A field already
            // picked, or misspelled, is rejected with the same message as an empty box. On a
            // match, the list's own spelling is used, so typing "b" stores "B".
            if (string.IsNullOrEmpty(fieldOriginal))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Select a Busy Field.",
                    "Invalid Data !!");
                return;
            }

            string? excelOriginal = viewModel.ExcelFieldOptions
                .FirstOrDefault(f => string.Equals(
                    f, excelText, StringComparison.OrdinalIgnoreCase));
            if (string.IsNullOrEmpty(excelOriginal))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Select An Excel Field.",
                    "Invalid Data !!");
                return;
            }

            // ── Add to pickedFields grid ──────────────────────────
            if (_pickedFieldsRowCount >= grdPickedFields.RowCount)
                grdPickedFields.AppendRows(5);

            grdPickedFields.SetGridText(
                _pickedFieldsRowCount, 0, fieldOriginal);
            grdPickedFields.SetGridText(
                _pickedFieldsRowCount, 1, excelOriginal);
            _pickedFieldsRowCount++;

            // ── Add to viewModel.PickedFields ─────────────────────
            viewModel.PickedFields.Add(new PickedFieldItem
            {
                PickedField = fieldOriginal,
                Col = excelOriginal
            });

            // Remove from available lists
            viewModel.FieldsInBusyOptions.Remove(fieldOriginal);
            // Removing both the field and the column from the options stops either one from being
            // mapped a second time.
            viewModel.ExcelFieldOptions.Remove(excelOriginal);

            // Recompute Warehouse visibility for the new mapping.
            viewModel.refreshWarehouseVisibility();
            // Recomputed for every new pair, in the same order as after a delete.
            viewModel.refreshOverwriteStockValueGate();

            // Clear all fields for next selection
            TxtFieldsInBusy.Text = string.Empty;
            // The view-model selections are cleared along with the boxes, so a later import does
            // not see a pair that has already been moved.
            TxtExcelField.Text = string.Empty;

            viewModel.SelectedFieldInBusy = string.Empty;
            viewModel.ExcelField = string.Empty;

            // Refresh popup lists
            refreshFieldsInBusy();
            // The popups are rebuilt so they no longer offer the entries just picked.
            refreshExcelField();
            TxtFieldsInBusy.ResetFilterCache();
            TxtExcelField.ResetFilterCache();

            // Focus back to FieldsInBusy
            TxtFieldsInBusy.Focus();
        }

        /// <summary>
        /// Left arrow (←). Removes the selected (or else the last-added)
        /// mapping row from the pickedFields grid and returns both the
        /// name AND the Excel column back to their respective lists so
        /// the user can re-pick them.
        /// </summary>
        private void BtnMoveLeft_Click(object sender, RoutedEventArgs e)
        {
            // Reverses Move Right for one pair, and also shifts the grid text itself to close the
            // gap.
            if (viewModel == null) return;

            // With no pairs there is nothing to remove, so focus simply returns to the field box.
            if (_pickedFieldsRowCount == 0)
            {
                TxtFieldsInBusy.Focus();
                return;
            }

            // Prefer the currently selected row; fall back to last row.
            int removeIdx = (_selectedGridRow >= 0 &&
                             _selectedGridRow < _pickedFieldsRowCount)
                            ? _selectedGridRow
                            : (_pickedFieldsRowCount - 1);

            // Guards against the grid count and PickedFields drifting apart, which would make the
            // index invalid for the view model.
            if (removeIdx < 0 ||
                removeIdx >= viewModel.PickedFields.Count)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "No Item Selected.",
                    "Invalid Data !!");
                return;
            }

            // ── Return both name and Excel column to their lists ──
            string field = viewModel.PickedFields[removeIdx].PickedField;
            // Read before RemoveAt, because the item at removeIdx changes once the pair is
            // removed.
            string col   = viewModel.PickedFields[removeIdx].Col;

            viewModel.PickedFields.RemoveAt(removeIdx);

            // Shift grid rows up from removeIdx to compact
            for (int i = removeIdx;
                 i < _pickedFieldsRowCount - 1; i++)
            {
                grdPickedFields.SetGridText(i, 0,
                    grdPickedFields.GetGridText(i + 1, 0));
                grdPickedFields.SetGridText(i, 1,
                    grdPickedFields.GetGridText(i + 1, 1));
            }

            // Clear the now-empty last row
            grdPickedFields.SetGridText(
                _pickedFieldsRowCount - 1, 0, string.Empty);
            grdPickedFields.SetGridText(
                _pickedFieldsRowCount - 1, 1, string.Empty);

            _pickedFieldsRowCount--;

            // The field goes back at the end of its list unless it is already present. The column
            // is put back in spreadsheet order, and addExcelColumnSorted skips it when it is empty
            // or already listed.
            if (!string.IsNullOrEmpty(field) &&
                !viewModel.FieldsInBusyOptions.Contains(field))
            {
                viewModel.FieldsInBusyOptions.Add(field);
            }
            addExcelColumnSorted(col);

            // Recompute Warehouse visibility after removing the row.
            viewModel.refreshWarehouseVisibility();
            viewModel.refreshOverwriteStockValueGate();

            // Refresh popup lists so the user can re-pick the freed
            // field + Excel column on next Move Right.
            refreshFieldsInBusy();
            refreshExcelField();
            TxtFieldsInBusy.ResetFilterCache();
            TxtExcelField.ResetFilterCache();

            // Rows after the removed one have shifted up, so the old selection index no longer
            // points at the same pair and is dropped.
            _selectedGridRow = -1;

            // Focus moves to the field box only once the last pair is gone; otherwise it stays
            // where it was.
            if (viewModel.PickedFields.Count == 0)
                TxtFieldsInBusy.Focus();
        }
    }
}
