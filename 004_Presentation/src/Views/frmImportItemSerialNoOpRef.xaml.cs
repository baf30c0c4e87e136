/*
 * Code-behind for a WPF page where the user pairs field options with Excel column options, giving
 * the column mappings for an Excel import. The constructor creates the view model, sets up the
 * lookup text boxes and their popup lists, and builds a fixed 40-row grid of picked pairs. Moving
 * a pair right takes the field and the column out of their option lists and adds them to
 * viewModel.PickedFields and the next free grid row. Moving left or deleting a grid row puts them
 * back. _pickedFieldsRowCount and _selectedGridRow hold the grid state that these handlers share.
 * Escape calls quitRec and F2 runs the import command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using Microsoft.Win32;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmImportItemSerialNoOpRef : Page
    {
        private frmImportItemSerialNoOpRefViewModel viewModel;
        /// <summary>
        /// Number of grid rows filled from the top, kept level with viewModel.PickedFields; it
        /// never goes above the grid's 40 rows, and the delete guard and move handlers use it to
        /// tell filled rows from blank ones.
        /// </summary>
        private int _pickedFieldsRowCount = 0;
        /// <summary>
        /// Last grid row reported by RowColChange, or -1 for none; it is reset after each removal
        /// because the rows below the removed one shift up and the index would point at a different
        /// pair.
        /// </summary>
        private int _selectedGridRow = -1;

        public frmImportItemSerialNoOpRef()
        {
            // Each popup card and its list is attached separately as well as the page, since WPF
            // popup content is hosted outside the page's own visual tree.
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

            // The view model must exist before setupPopups and syncPickedFieldsGrid run, because
            // both read its option lists and PickedFields.
            viewModel = new frmImportItemSerialNoOpRefViewModel();
            DataContext = viewModel;

            setupPopups();
            // setupPickedFieldsGrid creates the 40 rows that syncPickedFieldsGrid then fills, so
            // this order is required.
            setupPickedFieldsGrid();
            syncPickedFieldsGrid();

            // A pick is committed on mouse-up through these handlers; the SelectionChanged
            // handlers below are empty, so a selection alone changes nothing.
            LstFieldsInBusy.PreviewMouseLeftButtonUp += LstFieldsInBusy_PreviewMouseLeftButtonUp;
            LstExcelField.PreviewMouseLeftButtonUp += LstExcelField_PreviewMouseLeftButtonUp;
            LstParentGroup.PreviewMouseLeftButtonUp += LstParentGroup_PreviewMouseLeftButtonUp;
            LstUnit.PreviewMouseLeftButtonUp += LstUnit_PreviewMouseLeftButtonUp;
            LstAltUnit.PreviewMouseLeftButtonUp += LstAltUnit_PreviewMouseLeftButtonUp;
            LstConType.PreviewMouseLeftButtonUp += LstConType_PreviewMouseLeftButtonUp;
            LstWarehouse.PreviewMouseLeftButtonUp += LstWarehouse_PreviewMouseLeftButtonUp;

            Loaded += (s, e) => {
                // Focus is deferred to Input priority so it runs after the page has finished
                // loading and laying out, when the toggle can take focus.
                Dispatcher.BeginInvoke(new Action(() => { tglExcel.Focus(); }),
                    DispatcherPriority.Input);
            };

            PreviewKeyDown += frmImportItemSerialNoOpRef_PreviewKeyDown;
        }

        /// <summary>
        /// Page-level PreviewKeyDown tunnels, so these keys are caught before any child control
        /// sees them; Handled stops them going further.
        /// </summary>
        private void frmImportItemSerialNoOpRef_PreviewKeyDown(object sender, KeyEventArgs e)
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
                // F2 runs the import only when the command exists and CanExecute allows it;
                // otherwise the key is swallowed and nothing happens.
                if (viewModel.ImportCommand != null && viewModel.ImportCommand.CanExecute(null))
                    viewModel.ImportCommand.Execute(null);
            }
        }

        /// <summary>
        /// Configures every lookup box. BoxType 4 boxes get their list filled from view-model
        /// strings, and BoxType 5 boxes get a MasterType and a CBrHelp1 through UpdateBrowse before
        /// UpdateListBox links the list. The plain inputs for file path, sheet number and row range
        /// are set last.
        /// </summary>
        private void setupPopups()
        {
            LstFieldsInBusy.Visibility = Visibility.Visible;
            TxtFieldsInBusy.BoxType = 4;
            TxtFieldsInBusy.MaxChar = 100;
            TxtFieldsInBusy.MaxElmt = 10;
            TxtFieldsInBusy.ShowListAtStartup = true;
            TxtFieldsInBusy.AutoResizeList = true;
            TxtFieldsInBusy.IntellisenseBoxType4 = true;
            // WPF throws if Items is changed while ItemsSource is set, so ItemsSource is cleared
            // before the list is filled by hand.
            LstFieldsInBusy.ItemsSource = null;
            LstFieldsInBusy.Items.Clear();
            if (viewModel.FieldsInBusyOptions != null)
                foreach (string s in viewModel.FieldsInBusyOptions)
                    LstFieldsInBusy.Items.Add(s);
            TxtFieldsInBusy.UpdateListBox(LstFieldsInBusy);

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
                foreach (string s in viewModel.ExcelFieldOptions)
                    LstExcelField.Items.Add(s);
            TxtExcelField.UpdateListBox(LstExcelField);

            // A fresh CBrHelp1 is made for each browse lookup, with its own MaxElmt and RecType,
            // instead of sharing one between boxes.
            var help = new CBrHelp1 { MaxElmt = 5, RecType = 4 };
            LstParentGroup.Visibility = Visibility.Visible;
            LstParentGroup.Items.Clear();
            TxtParentGroup.BoxType = 5;
            TxtParentGroup.MaxChar = 40;
            TxtParentGroup.MasterType = MasterConstants.IGRP_MAST;
            TxtParentGroup.MaxElmt = 10;
            TxtParentGroup.ShowListAtStartup = true;
            TxtParentGroup.UpdateBrowse(help, false);
            TxtParentGroup.UpdateListBox(LstParentGroup);

            help = null;
            help = new CBrHelp1 { MaxElmt = 5, RecType = 7 };
            LstUnit.Visibility = Visibility.Visible;
            LstUnit.Items.Clear();
            TxtUnit.BoxType = 5;
            TxtUnit.MaxChar = 10;
            TxtUnit.MasterType = MasterConstants.UNIT_MAST;
            TxtUnit.MaxElmt = 10;
            TxtUnit.ShowListAtStartup = true;
            TxtUnit.UpdateBrowse(help, false);
            TxtUnit.UpdateListBox(LstUnit);

            help = null;
            help = new CBrHelp1 { MaxElmt = 3, RecType = 7 };
            LstAltUnit.Visibility = Visibility.Visible;
            LstAltUnit.Items.Clear();
            TxtAltUnit.BoxType = 5;
            TxtAltUnit.MaxChar = 10;
            TxtAltUnit.MasterType = MasterConstants.UNIT_MAST;
            TxtAltUnit.MaxElmt = 10;
            TxtAltUnit.ShowListAtStartup = true;
            TxtAltUnit.UpdateBrowse(help, false);
            TxtAltUnit.UpdateListBox(LstAltUnit);

            help = null;
            LstConType.Visibility = Visibility.Visible;
            TxtConType.BoxType = 4;
            TxtConType.MaxChar = 10;
            TxtConType.MaxElmt = 5;
            TxtConType.ShowListAtStartup = true;
            // ConType binds the view-model collection directly rather than copying strings, so its
            // Items are not cleared first.
            LstConType.ItemsSource = viewModel.ConTypeOptions;
            TxtConType.UpdateListBox(LstConType);

            help = new CBrHelp1 { MaxElmt = 5, RecType = 10 };
            LstWarehouse.Visibility = Visibility.Visible;
            LstWarehouse.Items.Clear();
            TxtWarehouse.BoxType = 5;
            TxtWarehouse.MaxChar = 40;
            TxtWarehouse.MasterType = MasterConstants.MC_MAST;
            TxtWarehouse.MaxElmt = 20;
            TxtWarehouse.ShowListAtStartup = true;
            TxtWarehouse.UpdateBrowse(help, false);
            TxtWarehouse.UpdateListBox(LstWarehouse);

            help = null;
            TxtExcelFilePath.BoxType = 0;
            TxtExcelFilePath.MaxChar = 500;
            TxtExcelSheetNo.BoxType = 1;
            TxtExcelSheetNo.MaxChar = 5;
            TxtStartRow.BoxType = 1;
            TxtStartRow.MaxChar = 10;
            TxtEndRow.BoxType = 1;
            TxtEndRow.MaxChar = 10;
        }

        /// <summary>
        /// Rebuilds the list from the view model's current options, then resets the text box's
        /// filter cache before relinking so that stale filtered entries are not shown.
        /// </summary>
        private void refreshFieldsInBusy()
        {
            LstFieldsInBusy.ItemsSource = null;
            LstFieldsInBusy.Items.Clear();
            if (viewModel?.FieldsInBusyOptions != null)
                foreach (string s in viewModel.FieldsInBusyOptions)
                    LstFieldsInBusy.Items.Add(s);
            TxtFieldsInBusy.ResetFilterCache();
            TxtFieldsInBusy.UpdateListBox(LstFieldsInBusy);
        }

        private void refreshExcelField()
        {
            LstExcelField.ItemsSource = null;
            LstExcelField.Items.Clear();
            if (viewModel?.ExcelFieldOptions != null)
                foreach (string s in viewModel.ExcelFieldOptions)
                    LstExcelField.Items.Add(s);
            TxtExcelField.ResetFilterCache();
            TxtExcelField.UpdateListBox(LstExcelField);
        }

        /// <summary>
        /// Orders Excel column letters the way a spreadsheet does: shorter names come first, and
        /// names of equal length compare ordinally ignoring case. For example "Z" comes before "AA"
        /// (length 1 vs 2), and "ab" before "AC". The argument a must not be null.
        /// </summary>
        private static int compareExcelColumns(string a, string b)
        {
            if (a.Length != b.Length)
                return a.Length.CompareTo(b.Length);
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Puts a column back into ExcelFieldOptions at its sorted place, assuming the list is
        /// already in compareExcelColumns order; empty input or a value already present is ignored.
        /// Example: with options A, C, AA, inserting B compares against A (greater), then C (less),
        /// so B goes in at index 1. A value larger than all is appended.
        /// </summary>
        private void addExcelColumnSorted(string excelCol)
        {
            if (string.IsNullOrEmpty(excelCol) || viewModel?.ExcelFieldOptions == null) return;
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

        /// <summary>
        /// Sets up a 40-row, two-column read-only grid: every cell edit is cancelled, and only
        /// filled rows may be deleted.
        /// </summary>
        private void setupPickedFieldsGrid()
        {
            grdPickedFields.FixedCols = 0;
            grdPickedFields.GridWidth = 400;
            grdPickedFields.GridHeight = 150;

            var cols = new System.Collections.Generic.List<GridColDef>
            {
                new GridColDef { Name = "Picked Field", Width = 260, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Col.", Width = 140, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 }
            };

            grdPickedFields.AddRows(40);
            grdPickedFields.LoadColumns(cols);

            var editors = new System.Collections.Generic.List<QuaraNex>
            {
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" }
            };
            grdPickedFields.AssignEditors(editors);

            grdPickedFields.MyCanEditCol += (s, e) =>
            {
                e.Cancel = true;
            };

            grdPickedFields.RowColChange += GrdPickedFields_RowColChange;

            grdPickedFields.MyCanDeleteRow += (s, e) =>
            {
                // Rows at or past _pickedFieldsRowCount are blank, so deleting them is refused.
                if (e.RowNo >= _pickedFieldsRowCount)
                    e.Cancel = true;
            };

            // Removes the pair at the deleted row's index from PickedFields, which relies on grid
            // row i matching list item i. The field is then appended back to its options and the
            // column is reinserted in sorted order.
            grdPickedFields.MyRowDeleted += (s, e) =>
            {
                int rowNo = e.RowNo;
                if (viewModel?.PickedFields == null) return;
                if (rowNo < 0 || rowNo >= viewModel.PickedFields.Count) return;

                PickedFieldItem deletedItem = viewModel.PickedFields[rowNo];
                string removedField = deletedItem.PickedField;
                string removedCol   = deletedItem.Col;

                viewModel.PickedFields.RemoveAt(rowNo);
                // Math.Max keeps the count from going below zero.
                _pickedFieldsRowCount = Math.Max(0, _pickedFieldsRowCount - 1);

                if (!string.IsNullOrEmpty(removedField))
                {
                    viewModel.FieldsInBusyOptions.Add(removedField);
                    refreshFieldsInBusy();
                }
                if (!string.IsNullOrEmpty(removedCol))
                {
                    addExcelColumnSorted(removedCol);
                    refreshExcelField();
                }

                // The warehouse field's visibility depends on the current picks, so it is
                // recomputed after each change to PickedFields.
                viewModel.refreshWarehouseVisibility();
                _selectedGridRow = -1;
            };
        }

        private void GrdPickedFields_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
            _selectedGridRow = e.NewRow;
        }

        /// <summary>
        /// Writes PickedFields into the grid, clearing every row past the list's end so that no old
        /// text is left behind. Only the first 40 items can show: with 45 items, rows 0–39 are
        /// filled and the count becomes 40.
        /// </summary>
        private void syncPickedFieldsGrid()
        {
            if (viewModel?.PickedFields == null) return;
            for (int i = 0; i < 40; i++)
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
            _pickedFieldsRowCount = Math.Min(viewModel.PickedFields.Count, 40);
        }

        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                Filter = "Excel Files (*.xls;*.xlsx)|*.xls;*.xlsx",
                Title = "Select File To Be Imported"
            };
            // ShowDialog returns a nullable bool, so the comparison with true treats a cancelled
            // or closed dialog as no selection. The path is set on both the box and the view
            // model.
            if (dlg.ShowDialog() == true)
            {
                TxtExcelFilePath.Text = dlg.FileName;
                viewModel.ExcelFilePath = dlg.FileName;
            }
        }

        /// <summary>
        /// The list is filtered against the box's current text before the popup opens, so
        /// refocusing keeps the same narrowed list.
        /// </summary>
        private void TxtFieldsInBusy_GotFocus(object sender, RoutedEventArgs e)
        {
            FilterFieldsInBusyList();
            PopupFieldsInBusy.IsOpen = true;
        }

        private void TxtFieldsInBusy_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check is deferred to Background priority so that focus has already moved on when
            // it runs; the popup stays open if focus went into its own list or back into the box.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstFieldsInBusy.IsKeyboardFocusWithin && !TxtFieldsInBusy.IsKeyboardFocusWithin)
                    PopupFieldsInBusy.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void LstFieldsInBusy_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        /// <summary>
        /// Each keystroke refilters; the popup reopens only while the box still holds keyboard
        /// focus, so text set from code does not pop it up.
        /// </summary>
        private void TxtFieldsInBusy_TextChanged(object sender, EventArgs e)
        {
            FilterFieldsInBusyList();
            if (TxtFieldsInBusy.IsKeyboardFocusWithin)
                PopupFieldsInBusy.IsOpen = true;
        }

        /// <summary>
        /// Case-insensitive substring filter over the field options, trimmed; an empty or null text
        /// shows every option. Example: the filter "ab" keeps "Tab" and "ABC". The list is rebuilt
        /// by hand, so ItemsSource is cleared first.
        /// </summary>
        private void FilterFieldsInBusyList()
        {
            if (viewModel?.FieldsInBusyOptions == null) return;
            string filter = TxtFieldsInBusy.Text?.Trim().ToLower() ?? "";
            LstFieldsInBusy.ItemsSource = null;
            LstFieldsInBusy.Items.Clear();
            foreach (string s in viewModel.FieldsInBusyOptions)
            {
                if (string.IsNullOrEmpty(filter) || s.ToLower().Contains(filter))
                    LstFieldsInBusy.Items.Add(s);
            }
        }

        private void LstFieldsInBusy_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // SelectedItem is null if the click landed off an item, and the empty check then
            // leaves the box and the popup as they are.
            string item = LstFieldsInBusy.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(item)) return;
            TxtFieldsInBusy.Text = item;
            if (viewModel != null) viewModel.SelectedFieldInBusy = item;
            PopupFieldsInBusy.IsOpen = false;
        }

        private void LstExcelField_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void LstExcelField_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string item = LstExcelField.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(item)) return;
            TxtExcelField.Text = item;
            if (viewModel != null) viewModel.ExcelField = item;
            PopupExcelField.IsOpen = false;
        }

        private void TxtParentGroup_GotFocus(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Unlike the fields box, only the list's focus is checked here; the same deferred check is
        /// used by the unit, alternate unit, ConType and warehouse boxes below.
        /// </summary>
        private void TxtParentGroup_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstParentGroup.IsKeyboardFocusWithin)
                    PopupParentGroup.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void LstParentGroup_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        /// <summary>
        /// Same commit pattern as the other lists: the picked text goes into the box and the
        /// matching view-model property, then the popup closes.
        /// </summary>
        private void LstParentGroup_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string item = LstParentGroup.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(item)) return;
            TxtParentGroup.Text = item;
            if (viewModel != null) viewModel.ParentGroup = item;
            PopupParentGroup.IsOpen = false;
        }

        private void TxtUnit_GotFocus(object sender, RoutedEventArgs e) { }

        private void TxtUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstUnit.IsKeyboardFocusWithin) PopupUnit.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void LstUnit_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void LstUnit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string item = LstUnit.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(item)) return;
            TxtUnit.Text = item;
            if (viewModel != null) viewModel.Unit = item;
            PopupUnit.IsOpen = false;
        }

        private void TxtAltUnit_GotFocus(object sender, RoutedEventArgs e) { }

        private void TxtAltUnit_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstAltUnit.IsKeyboardFocusWithin) PopupAltUnit.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void LstAltUnit_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void LstAltUnit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string item = LstAltUnit.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(item)) return;
            TxtAltUnit.Text = item;
            if (viewModel != null) viewModel.AltUnit = item;
            PopupAltUnit.IsOpen = false;
        }

        private void TxtConType_GotFocus(object sender, RoutedEventArgs e) { }

        private void TxtConType_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstConType.IsKeyboardFocusWithin) PopupConType.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void LstConType_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void LstConType_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string item = LstConType.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(item)) return;
            TxtConType.Text = item;
            if (viewModel != null) viewModel.ConType = item;
            PopupConType.IsOpen = false;
        }

        private void TxtWarehouse_GotFocus(object sender, RoutedEventArgs e) { }

        private void TxtWarehouse_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstWarehouse.IsKeyboardFocusWithin) PopupWarehouse.IsOpen = false;
            }), DispatcherPriority.Background);
        }

        private void LstWarehouse_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void LstWarehouse_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string item = LstWarehouse.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(item)) return;
            TxtWarehouse.Text = item;
            if (viewModel != null) viewModel.Warehouse = item;
            PopupWarehouse.IsOpen = false;
        }

        /// <summary>
        /// The typed text is resolved to a canonical option by the view model, and an empty result
        /// means the text matches none. The field is checked first, then the column, then the
        /// 40-row limit, so a failure leaves every list and the grid untouched. A success fills the
        /// next free row and moves both values out of the option lists.
        /// </summary>
        private void BtnMoveRight_Click(object sender, RoutedEventArgs e)
        {
            string itemField = viewModel.resolveFieldInBusyCanonical(TxtFieldsInBusy.Text?.Trim());
            if (string.IsNullOrEmpty(itemField))
            {
                PopupService.Instance.FieldInvalidMsg("Select a valid Item Field.", "Invalid Data !!");
                return;
            }
            // The canonical form is written back so the box shows the exact option text.
            TxtFieldsInBusy.Text = itemField;

            string excelCol = viewModel.resolveExcelFieldCanonical(TxtExcelField.Text?.Trim());
            if (string.IsNullOrEmpty(excelCol))
            {
                PopupService.Instance.FieldInvalidMsg("Select An Excel Field.", "Invalid Data !!");
                return;
            }
            TxtExcelField.Text = excelCol;

            // 40 matches the grid's fixed row count; one more pair would write past its last row.
            if (_pickedFieldsRowCount >= 40)
            {
                PopupService.Instance.ShowWarning("Limit Reached", "Maximum 40 fields can be picked.", null);
                return;
            }

            grdPickedFields.SetGridText(_pickedFieldsRowCount, 0, itemField);
            grdPickedFields.SetGridText(_pickedFieldsRowCount, 1, excelCol);
            _pickedFieldsRowCount++;

            // Taking the pair out of the option lists stops the same field or column from being
            // picked twice.
            viewModel.FieldsInBusyOptions.Remove(itemField);
            viewModel.ExcelFieldOptions.Remove(excelCol);
            viewModel.PickedFields.Add(new PickedFieldItem { PickedField = itemField, Col = excelCol });

            refreshFieldsInBusy();
            refreshExcelField();
            viewModel.refreshWarehouseVisibility();

            // The inputs and the matching view-model values are cleared so that the next pair
            // starts empty.
            TxtFieldsInBusy.Text = string.Empty;
            TxtExcelField.Text = string.Empty;
            viewModel.SelectedFieldInBusy = string.Empty;
            viewModel.ExcelField = string.Empty;

            if (TxtFieldsInBusy.Visibility == Visibility.Visible)
            {
                // Refocus is deferred to Input priority so it runs after this click has finished
                // its own focus handling.
                Dispatcher.BeginInvoke(new Action(() => { TxtFieldsInBusy.Focus(); }), DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Removes one pair from the grid. This is the selected row if it lies within the filled
        /// rows, or else the last filled row. Example: count 3 and selected row 5 gives row 2. The
        /// removed values go back to their option lists.
        /// </summary>
        private void BtnMoveLeft_Click(object sender, RoutedEventArgs e)
        {
            if (_pickedFieldsRowCount == 0)
            {
                PopupService.Instance.ShowInfo("Info", "No fields to remove.", null);
                return;
            }

            int targetRow = _selectedGridRow >= 0 && _selectedGridRow < _pickedFieldsRowCount
                ? _selectedGridRow : _pickedFieldsRowCount - 1;

            string removedField = grdPickedFields.GetGridText(targetRow, 0);
            string removedCol   = grdPickedFields.GetGridText(targetRow, 1);

            // Searches PickedFields from the end and removes only the last entry whose field text
            // equals the removed row's field.
            for (int i = viewModel.PickedFields.Count - 1; i >= 0; i--)
            {
                if (viewModel.PickedFields[i].PickedField == removedField)
                {
                    viewModel.PickedFields.RemoveAt(i);
                    break;
                }
            }

            // Closes the gap by copying each later row up one place. Example: count 4 and target 1
            // copies rows 2 and 3 into rows 1 and 2, then clears row 3 and leaves the count at 3.
            for (int i = targetRow; i < _pickedFieldsRowCount - 1; i++)
            {
                string nextField = grdPickedFields.GetGridText(i + 1, 0);
                string nextCol   = grdPickedFields.GetGridText(i + 1, 1);
                grdPickedFields.SetGridText(i, 0, nextField);
                grdPickedFields.SetGridText(i, 1, nextCol);
            }
            grdPickedFields.SetGridText(_pickedFieldsRowCount - 1, 0, string.Empty);
            grdPickedFields.SetGridText(_pickedFieldsRowCount - 1, 1, string.Empty);
            _pickedFieldsRowCount--;

            if (!string.IsNullOrEmpty(removedField))
            {
                // The field is appended to the end of its options, while the column goes back to
                // its sorted place.
                viewModel.FieldsInBusyOptions.Add(removedField);
                refreshFieldsInBusy();
            }
            if (!string.IsNullOrEmpty(removedCol))
            {
                addExcelColumnSorted(removedCol);
                refreshExcelField();
            }

            viewModel.refreshWarehouseVisibility();
            _selectedGridRow = -1;
        }
    }
}
