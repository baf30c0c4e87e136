/*
 * Code-behind for a WPF page that sets up an import of warehouse opening stock from an Excel file.
 * It wires the page to its view model and configures text boxes that have popup pick lists. It
 * also keeps a fixed 10-row grid of picked field and Excel column pairs. Moving a pair right goes
 * through the view model's TryAddPickedField. Moving it left, or deleting a grid row, removes the
 * pair and returns the field name and column to their option lists, then both pick lists are
 * rebuilt. The counters _pickedFieldsRowCount and _selectedGridRow are shared by the grid handlers
 * and both move buttons. F2 runs the import command and Escape either lets the view model abort or
 * navigates back.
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
using System.Windows.Threading;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmImportWarehouseOpStock : Page
    {
        /// <summary>
        /// Created in the constructor and set as the DataContext. Its PickedFields list is the data
        /// the picked-fields grid mirrors, and its option lists feed the popup list boxes.
        /// </summary>
        private ImportWarehouseOpStockViewModel viewModel;
        /// <summary>
        /// Count of grid rows filled from the top. It is also the index of the next free row when a
        /// pair is appended. Each add and remove path updates it alongside PickedFields.
        /// </summary>
        private int _pickedFieldsRowCount = 0;
        /// <summary>
        /// Last row reported by the grid's RowColChange, with -1 meaning none. It is reset to -1
        /// after every removal because the remaining rows shift and the old index no longer points
        /// at the same pair.
        /// </summary>
        private int _selectedGridRow = -1;

        public frmImportWarehouseOpStock()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupFieldNameCard);
            ThemeManager.Attach(LstFieldName);
            ThemeManager.Attach(PopupExcelColCard);
            ThemeManager.Attach(LstExcelCol);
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

            viewModel = new ImportWarehouseOpStockViewModel();
            DataContext = viewModel;

            viewModel.RequestClose += ViewModel_RequestClose;
            // Focus is posted at Input priority so it runs after the current event has finished.
            // Field names other than the four listed are ignored.
            viewModel.FocusRequested += (s, fieldName) =>
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    switch (fieldName)
                    {
                        case "ParentGroup":
                            TxtParentGroup?.Focus();
                            break;
                        case "Unit":
                            TxtUnit?.Focus();
                            break;
                        case "AltUnit":
                            TxtAltUnit?.Focus();
                            break;
                        case "Warehouse":
                            TxtWarehouse?.Focus();
                            break;
                    }
                }));
            };

            // Handled in the preview (tunnelling) phase so the page sees F2 and Escape before any
            // focused child control does.
            PreviewKeyDown += (s, e) =>
            {
                if (viewModel == null) return;
                // F2 counts only with no modifier keys held. It is marked handled even when the
                // command cannot run, so the key never reaches the focused control.
                if (e.Key == System.Windows.Input.Key.F2 &&
                    System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.None)
                {
                    e.Handled = true;
                    if (viewModel.ImportCommand != null && viewModel.ImportCommand.CanExecute(null))
                        viewModel.ImportCommand.Execute(null);
                }
                else if (e.Key == System.Windows.Input.Key.Escape)
                {
                    e.Handled = true;
                    // When RequestAbort returns true the view model has taken the Escape and the
                    // page stays put. Otherwise the page navigates back if there is history.
                    if (viewModel.RequestAbort())
                        return;
                    if (NavigationService != null && NavigationService.CanGoBack)
                        NavigationService.GoBack();
                }
            };

            // SyncPickedFieldsGrid must come after SetupPickedFieldsGrid, because the 10 rows it
            // writes into are only created there.
            SetupPopups();
            SetupPickedFieldsGrid();
            SyncPickedFieldsGrid();
            Loaded += (s, e) =>
            {
                // Initial focus is posted from Loaded so the toggle is in the live visual tree
                // before Focus is called.
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => TglExcel.Focus()));
            };
        }

        /// <summary>
        /// Writes PickedFields into the 10 grid rows in order and blanks the rows past the end of
        /// the list. Only the first 10 items are written, but the row counter is set to the full
        /// Count.
        /// </summary>
        private void SyncPickedFieldsGrid()
        {
            if (viewModel?.PickedFields == null) return;
            for (int i = 0; i < 10; i++)
            {
                if (i < viewModel.PickedFields.Count)
                {
                    grdPickedFields.SetGridText(i, 0, viewModel.PickedFields[i].PickedField);
                    grdPickedFields.SetGridText(i, 1, viewModel.PickedFields[i].Col);
                }
                else
                {
                    grdPickedFields.SetGridText(i, 0, string.Empty);
                    grdPickedFields.SetGridText(i, 1, string.Empty);
                }
            }
            _pickedFieldsRowCount = viewModel.PickedFields.Count;
        }

        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// For each pick-list box, the matching view-model option list is copied into its list box
        /// and UpdateListBox attaches that list box to the text box. The warehouse box also gets a
        /// browse helper, and the last four boxes have no list.
        /// </summary>
        private void SetupPopups()
        {
            LstFieldName.Visibility = Visibility.Visible;
            TxtFieldName.BoxType = 4;
            TxtFieldName.MaxChar = 100;
            TxtFieldName.MaxElmt = 10;
            TxtFieldName.ShowListAtStartup = true;
            LstFieldName.Items.Clear();
            foreach (string v in viewModel.FieldNameOptions)
                LstFieldName.Items.Add(v);
            TxtFieldName.UpdateListBox(LstFieldName);

            LstExcelCol.Visibility = Visibility.Visible;
            // WPF throws if Items is changed while ItemsSource is set, so ItemsSource is cleared
            // before Items.Clear.
            LstExcelCol.ItemsSource = null;
            LstExcelCol.Items.Clear();
            // Only the Excel column options are null-checked here. Iterating a null option list in
            // the other blocks would throw.
            if (viewModel.ExcelColOptions != null)
            {
                foreach (string v in viewModel.ExcelColOptions)
                    LstExcelCol.Items.Add(v);
            }
            TxtExcelCol.BoxType = 4;
            TxtExcelCol.MaxChar = 10;
            TxtExcelCol.MaxElmt = 26;
            TxtExcelCol.AutoResizeList = true;
            TxtExcelCol.UpdateListBox(LstExcelCol);
            TxtExcelCol.ShowListAtStartup = true;

            LstParentGroup.Visibility = Visibility.Visible;
            TxtParentGroup.BoxType = 4;
            TxtParentGroup.MaxChar = 50;
            TxtParentGroup.MaxElmt = 10;
            TxtParentGroup.ShowListAtStartup = true;
            LstParentGroup.Items.Clear();
            foreach (string v in viewModel.ParentGroupOptions)
                LstParentGroup.Items.Add(v);
            TxtParentGroup.UpdateListBox(LstParentGroup);

            LstUnit.Visibility = Visibility.Visible;
            TxtUnit.BoxType = 4;
            TxtUnit.MaxChar = 50;
            TxtUnit.MaxElmt = 10;
            TxtUnit.ShowListAtStartup = true;
            LstUnit.Items.Clear();
            foreach (string v in viewModel.UnitOptions)
                LstUnit.Items.Add(v);
            TxtUnit.UpdateListBox(LstUnit);

            LstAltUnit.Visibility = Visibility.Visible;
            TxtAltUnit.BoxType = 4;
            TxtAltUnit.MaxChar = 50;
            TxtAltUnit.MaxElmt = 10;
            TxtAltUnit.ShowListAtStartup = true;
            LstAltUnit.Items.Clear();
            foreach (string v in viewModel.AltUnitOptions)
                LstAltUnit.Items.Add(v);
            TxtAltUnit.UpdateListBox(LstAltUnit);

            LstConType.Visibility = Visibility.Visible;
            TxtConType.BoxType = 4;
            TxtConType.MaxChar = 50;
            TxtConType.MaxElmt = 10;
            TxtConType.ShowListAtStartup = true;
            LstConType.Items.Clear();
            foreach (string v in viewModel.ConTypeOptions)
                LstConType.Items.Add(v);
            TxtConType.UpdateListBox(LstConType);

            LstWarehouse.Visibility = Visibility.Visible;
            TxtWarehouse.BoxType = 5;
            TxtWarehouse.MaxChar = 40;
            TxtWarehouse.MaxElmt = 10;
            TxtWarehouse.ShowListAtStartup = true;
            TxtWarehouse.MasterType = MasterConstants.MC_MAST;
            // The warehouse box is configured with a CBrHelp1 browse object before its list box is
            // attached.
            var browse = new CBrHelp1();
            browse.MaxElmt = 10;
            browse.ShowAllMasters = false;
            browse.RecType = 10;
            TxtWarehouse.UpdateBrowse(browse, false);
            TxtWarehouse.UpdateListBox(LstWarehouse);

            TxtPath.BoxType = 0;
            TxtPath.MaxChar = 500;

            // The sheet number and the start and end rows take up to five characters, no decimals
            // and no negative values.
            TxtSheetNo.BoxType = 1;
            TxtSheetNo.MaxChar = 5;
            TxtSheetNo.MaxDecimal = 0;
            TxtSheetNo.AllowNegative = false;

            TxtStartRow.BoxType = 1;
            TxtStartRow.MaxChar = 5;
            TxtStartRow.MaxDecimal = 0;
            TxtStartRow.AllowNegative = false;

            TxtEndRow.BoxType = 1;
            TxtEndRow.MaxChar = 5;
            TxtEndRow.MaxDecimal = 0;
            TxtEndRow.AllowNegative = false;
        }

        private void SetupPickedFieldsGrid()
        {
            // Two columns, 260 and 140 wide, which add up to the 400 grid width. No columns are
            // fixed.
            grdPickedFields.FixedCols = 0;
            grdPickedFields.GridWidth = 400;
            grdPickedFields.GridHeight = 150;

            var cols = new List<GridColDef>
            {
                new GridColDef { Name = "Picked Field", Width = 260, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Col.", Width = 140, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 }
            };
            // The 10 rows are created up front. Every other method treats them as fixed slots and
            // never adds or removes grid rows itself.
            grdPickedFields.AddRows(10);
            grdPickedFields.LoadColumns(cols);

            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" }
            };
            grdPickedFields.AssignEditors(editors);


            // Cancelling every edit makes the grid read-only. Pairs change only through the move
            // buttons or row deletion.
            grdPickedFields.MyCanEditCol += (s, e) => { e.Cancel = true; };

            grdPickedFields.RowColChange += GrdPickedFields_RowColChange;
            // Deleting an empty row at or past the filled count is refused, so the counter cannot
            // drop for a row that holds no pair.
            grdPickedFields.MyCanDeleteRow += (s, e) =>
            {
                if (e.RowNo >= _pickedFieldsRowCount)
                    e.Cancel = true;
            };
            // After the grid deletes a row, the matching PickedFields item is removed and the
            // counter drops. The field name goes back into FieldNameOptions if absent, the column
            // is re-inserted in sorted order, and both pick lists are rebuilt.
            grdPickedFields.MyRowDeleted += (s, e) =>
            {
                int rowNo = e.RowNo;
                // A row index outside PickedFields returns early. In that case the counter and the
                // option lists stay unchanged.
                if (viewModel?.PickedFields == null || rowNo < 0 || rowNo >= viewModel.PickedFields.Count)
                    return;

                var removed = viewModel.PickedFields[rowNo];
                string pickedField = removed.PickedField;
                string excelCol = removed.Col;

                viewModel.PickedFields.RemoveAt(rowNo);
                // Math.Max keeps the counter from going below zero.
                _pickedFieldsRowCount = Math.Max(0, _pickedFieldsRowCount - 1);

                if (!string.IsNullOrEmpty(pickedField) && viewModel.FieldNameOptions != null && !viewModel.FieldNameOptions.Contains(pickedField))
                    viewModel.FieldNameOptions.Add(pickedField);

                addExcelColumnSorted(excelCol);

                refreshFieldName();
                refreshExcelCol();
                _selectedGridRow = -1;
            };
        }
        private void GrdPickedFields_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
            _selectedGridRow = e.NewRow;
        }

        /// <summary>
        /// Rebuilds the field-name list box from FieldNameOptions. Called after any change to that
        /// list, since the list box holds its own copy of the items.
        /// </summary>
        private void refreshFieldName()
        {
            // Clear the runtime items
            LstFieldName.ItemsSource = null;
            LstFieldName.Items.Clear();

            // Refill from ViewModel
            if (viewModel?.FieldNameOptions != null)
            {
                foreach (var v in viewModel.FieldNameOptions)
                    LstFieldName.Items.Add(v);
            }

            // Force QuaraNex to recalculate
            TxtFieldName.ResetFilterCache();
            TxtFieldName.UpdateListBox(LstFieldName);
        }

        /// <summary>
        /// Same rebuild as refreshFieldName, applied to the Excel column list box and
        /// ExcelColOptions.
        /// </summary>
        private void refreshExcelCol()
        {
            // Clear the runtime items
            LstExcelCol.ItemsSource = null;
            LstExcelCol.Items.Clear();

            // Refill from ViewModel
            if (viewModel?.ExcelColOptions != null)
            {
                foreach (var v in viewModel.ExcelColOptions)
                    LstExcelCol.Items.Add(v);
            }

            // Force QuaraNex to recalculate
            TxtExcelCol.ResetFilterCache();
            TxtExcelCol.UpdateListBox(LstExcelCol);
        }
        /// <summary>
        /// Orders column letters the way Excel does, with shorter names first and then
        /// case-insensitive ordinal order. For example, "Z" against "AA" compares lengths 1 and 2,
        /// so Z comes first. "ab" against "AC" has equal lengths and falls to the string
        /// comparison, so ab comes first.
        /// </summary>
        private static int compareExcelColumns(string a, string b)
        {
            if (a.Length != b.Length)
                return a.Length.CompareTo(b.Length);
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Inserts a returned column before the first option that sorts after it, or appends it if
        /// there is none. For example, with options [A, C, AA], inserting "B" compares greater than
        /// A and less than C, giving [A, B, C, AA]. Empty values and values already present are
        /// skipped.
        /// </summary>
        private void addExcelColumnSorted(string excelCol)
        {
            if (string.IsNullOrEmpty(excelCol) || viewModel?.ExcelColOptions == null || viewModel.ExcelColOptions.Contains(excelCol))
                return;

            for (int i = 0; i < viewModel.ExcelColOptions.Count; i++)
            {
                if (compareExcelColumns(excelCol, viewModel.ExcelColOptions[i]) < 0)
                {
                    viewModel.ExcelColOptions.Insert(i, excelCol);
                    return;
                }
            }
            viewModel.ExcelColOptions.Add(excelCol);
        }
        private void BtnMoveRight_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel == null) return;
            // TryAddPickedField returns null on success or an error message, which is shown as a
            // warning with nothing else changed.
            string err = viewModel.TryAddPickedField(TxtFieldName.Text, TxtExcelCol.Text);
            if (err != null)
            {
                PopupService.Instance.ShowWarning("Validation", err, null);
                return;
            }
            // On success the new pair is taken to be the last item of PickedFields. It is written
            // into the first free grid row, the one the counter points at.
            var newItem = viewModel.PickedFields[viewModel.PickedFields.Count - 1];
            grdPickedFields.SetGridText(_pickedFieldsRowCount, 0, newItem.PickedField);
            grdPickedFields.SetGridText(_pickedFieldsRowCount, 1, newItem.Col);
            _pickedFieldsRowCount++;

            // Both pick lists are rebuilt after the add, so they reflect whatever the view model
            // changed in its option lists.
            refreshFieldName();
            refreshExcelCol();

            // Text, ListValue and the view-model properties are all cleared so no part of the
            // previous choice remains selected.
            TxtFieldName.Text = string.Empty;
            TxtFieldName.ListValue = string.Empty;
            TxtExcelCol.Text = string.Empty;
            TxtExcelCol.ListValue = string.Empty;
            viewModel.FieldName = string.Empty;
            viewModel.ExcelCol = string.Empty;
        }

        private void BtnMoveLeft_Click(object sender, RoutedEventArgs e)
        {
            if (_pickedFieldsRowCount == 0)
            {
                PopupService.Instance.ShowInfo("Info", "No fields to remove.", null);
                return;
            }

            // Takes the selected row when it lies within the filled rows, and otherwise the last
            // filled row. For example, with 3 filled rows and no selection (-1), row 2 is removed.
            int rowToRemove = (_selectedGridRow >= 0 && _selectedGridRow < _pickedFieldsRowCount)
                ? _selectedGridRow
                : _pickedFieldsRowCount - 1;

            // The pair is read from the grid cells and then matched in PickedFields,
            // case-insensitively and from the end. Only the first match found is removed.
            string removedField = grdPickedFields.GetGridText(rowToRemove, 0);
            string removedExcel = grdPickedFields.GetGridText(rowToRemove, 1);

            if (viewModel?.PickedFields != null)
            {
                for (int i = viewModel.PickedFields.Count - 1; i >= 0; i--)
                {
                    var item = viewModel.PickedFields[i];
                    if (string.Equals(item.PickedField, removedField, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(item.Col, removedExcel, StringComparison.OrdinalIgnoreCase))
                    {
                        viewModel.PickedFields.RemoveAt(i);
                        break;
                    }
                }
            }

            // Shifts the rows below up by one and blanks the old last row. For example, removing
            // row 1 of 4 copies row 2 into 1 and row 3 into 2, blanks row 3, and leaves the count
            // at 3.
            for (int r = rowToRemove; r < _pickedFieldsRowCount - 1; r++)
            {
                grdPickedFields.SetGridText(r, 0, grdPickedFields.GetGridText(r + 1, 0));
                grdPickedFields.SetGridText(r, 1, grdPickedFields.GetGridText(r + 1, 1));
            }
            grdPickedFields.SetGridText(_pickedFieldsRowCount - 1, 0, string.Empty);
            grdPickedFields.SetGridText(_pickedFieldsRowCount - 1, 1, string.Empty);
            _pickedFieldsRowCount--;

            // An empty field name is not returned to the options. The column goes through
            // addExcelColumnSorted, which skips empty values itself.
            if (!string.IsNullOrEmpty(removedField))
            {
                if (viewModel?.FieldNameOptions != null && !viewModel.FieldNameOptions.Contains(removedField))
                    viewModel.FieldNameOptions.Add(removedField);
            }
            addExcelColumnSorted(removedExcel);

            refreshFieldName();
            refreshExcelCol();
            _selectedGridRow = -1;
        }

        /// <summary>
        /// Lets the user pick an .xls or .xlsx file. On OK the path is copied to both the text box
        /// and the view model. On cancel both stay unchanged.
        /// </summary>
        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "ExcelFiles (*.xls;*.xlsx)|*.xls;*.xlsx",
                Title = "Select File To Be Imported"
            };
            if (dialog.ShowDialog() == true)
            {
                TxtPath.Text = dialog.FileName;
                viewModel.ExcelFilePath = dialog.FileName;
            }
        }

        /// <summary>
        /// Each pick-list text box opens its popup on focus and closes it through the deferred
        /// check in its LostFocus handler.
        /// </summary>
        private void TxtFieldName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupFieldName.IsOpen = true;
        }

        private void TxtFieldName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Closing is posted at Background priority so focus has settled first. If focus moved
            // into the list box, for example by clicking an item, the popup stays open.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (!LstFieldName.IsKeyboardFocusWithin)
                    PopupFieldName.IsOpen = false;
            }));
        }

        private void TxtExcelCol_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupExcelCol.IsOpen = true;
        }

        private void TxtExcelCol_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (!LstExcelCol.IsKeyboardFocusWithin)
                    PopupExcelCol.IsOpen = false;
            }));
        }

        private void TxtParentGroup_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupParentGroup.IsOpen = true;
        }
        private void TxtParentGroup_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (!LstParentGroup.IsKeyboardFocusWithin)
                    PopupParentGroup.IsOpen = false;
            }));
        }

        private void TxtUnit_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupUnit.IsOpen = true;
        }
        private void TxtUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (!LstUnit.IsKeyboardFocusWithin)
                    PopupUnit.IsOpen = false;
            }));
        }

        private void TxtAltUnit_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupAltUnit.IsOpen = true;
        }
        private void TxtAltUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (!LstAltUnit.IsKeyboardFocusWithin)
                    PopupAltUnit.IsOpen = false;
            }));
        }

        private void TxtConType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupConType.IsOpen = true;
        }
        private void TxtConType_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (!LstConType.IsKeyboardFocusWithin)
                    PopupConType.IsOpen = false;
            }));
        }

        private void TxtWarehouse_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupWarehouse.IsOpen = true;
        }
        private void TxtWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (!LstWarehouse.IsKeyboardFocusWithin)
                    PopupWarehouse.IsOpen = false;
            }));
        }
    }
}
