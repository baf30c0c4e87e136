/*
 * Connects an import screen to its view model. It fills popup list boxes from the view model's
 * option collections, configures each entry box, and shows `viewModel.PickedFields` in a fixed
 * ten-row, two-column grid. The move-right button pairs a bill-references option with an Excel
 * column option. The move-left button returns a pair to its option lists, so an option appears
 * either in its list or in a picked pair, not both. After every move the list boxes are rebuilt,
 * their filter caches are reset and the grid is rewritten. F2 runs the import command; Escape
 * navigates back, or aborts an import while one is processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Constants;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using Microsoft.Win32;

namespace Presentation.Views
{
    /// <summary>
    /// Import Account Bill References screen.
    /// </summary>
    public partial class frmImportAccBillOpRef : Page
    {
        /// <summary>
        /// Created once in the constructor and set as DataContext. Its option collections and
        /// PickedFields are the state that the list boxes and the grid copy from.
        /// </summary>
        private frmImportAccBillOpRefViewModel viewModel;

        public frmImportAccBillOpRef()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupImportFromCard);
            ThemeManager.Attach(LstImportFrom);
            ThemeManager.Attach(PopupBillReferencesFieldCard);
            ThemeManager.Attach(LstBillReferencesField);
            ThemeManager.Attach(PopupExcelFieldCard);
            ThemeManager.Attach(LstExcelField);
            ThemeManager.Attach(PopupParentGroupCard);
            ThemeManager.Attach(LstParentGroup);
            ThemeManager.Attach(PopupBranchCard);
            ThemeManager.Attach(LstBranch);
            viewModel = new frmImportAccBillOpRefViewModel();
            DataContext = viewModel;
            // Focus is deferred to Background priority so it happens after pending dispatcher
            // work. Both Focus and Keyboard.Focus are called on the box.
            viewModel.FocusUrlFieldRequested += () => Dispatcher.BeginInvoke(new Action(() => { TxtBillReferencesField.Focus(); Keyboard.Focus(TxtBillReferencesField); }), DispatcherPriority.Background);
            setupPopups();
            // The grid must get its ten rows in setupPickedFieldsGrid before syncPickedFieldsGrid
            // writes text into rows 0 to 9.
            setupPickedFieldsGrid();
            syncPickedFieldsGrid();
            // Hide mapped items (e.g. after reset)
            foreach (var p in viewModel.PickedFields)
            {
                // setupPopups has already filled the list boxes from the full option sets.
                // Removing mapped items here therefore only takes effect on screen after the
                // rebuilds that follow.
                viewModel.BillReferencesFieldOptions.Remove(p.PickedField);
                viewModel.ExcelFieldOptions.Remove(p.Col);
            }
            setupBillReferencesField();
            // Each rebuild of a list box is followed by ResetFilterCache on its box, the same
            // pairing used by both move buttons.
            TxtBillReferencesField.ResetFilterCache();
            setupExcelField();
            TxtExcelField.ResetFilterCache();
            // PreviewKeyDown tunnels from the page down, so these keys are caught before the
            // focused child control sees them.
            PreviewKeyDown += (s, e) =>
            {
                if (viewModel == null) return;
                // F2 is only taken with no modifiers, and it is marked handled even when the
                // command is missing or cannot execute, so it never reaches the child controls.
                if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    e.Handled = true;
                    if (viewModel.ImportCommand != null && viewModel.ImportCommand.CanExecute(null))
                        viewModel.ImportCommand.Execute(null);
                    return;
                }
                // Escape is taken with any modifiers. While IsProcessing is true it calls
                // abortImport instead of leaving the page, and it navigates back only when the
                // navigation service reports CanGoBack.
                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    if (!viewModel.IsProcessing)
                    {
                        if (Presentation.Services.NavigationService.Instance.CanGoBack)
                            Presentation.Services.NavigationService.Instance.GoBack();
                    }
                    else
                        viewModel.abortImport();
                }
            };
            // Give focus to the first field when the page opens
            Loaded += (s, e) =>
            {
                // Deferred at Input priority so focus is requested after the Loaded handlers
                // return rather than during them.
                Dispatcher.BeginInvoke(new Action(() => TxtImportFrom.Focus()), System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        /// <summary>
        /// ItemsSource is set to null before Items.Clear because WPF refuses direct changes to
        /// Items while an ItemsSource is in use. The same two-step pattern is used in every
        /// rebuild.
        /// </summary>
        private void setupPopups()
        {
            LstImportFrom.Visibility = Visibility.Visible;
            LstImportFrom.ItemsSource = null;
            LstImportFrom.Items.Clear();
            if (viewModel.ImportFromOptions != null)
            {
                foreach (var opt in viewModel.ImportFromOptions)
                    LstImportFrom.Items.Add(opt);
            }
            TxtImportFrom.BoxType = 4;
            TxtImportFrom.MaxChar = 50;
            TxtImportFrom.MaxElmt = 3;
            TxtImportFrom.AutoResizeList = true;
            TxtImportFrom.UpdateListBox(LstImportFrom);
            TxtImportFrom.ShowListAtStartup = true;
            TxtExcelFilePath.BoxType = 0;
            TxtExcelFilePath.MaxChar = 500;

            LstBillReferencesField.Visibility = Visibility.Visible;
            LstBillReferencesField.ItemsSource = null;
            LstBillReferencesField.Items.Clear();
            if (viewModel.BillReferencesFieldOptions != null)
            {
                foreach (var opt in viewModel.BillReferencesFieldOptions)
                    LstBillReferencesField.Items.Add(opt);
            }
            TxtBillReferencesField.BoxType = 4;
            TxtBillReferencesField.MaxChar = 100;
            TxtBillReferencesField.MaxElmt = 10;
            TxtBillReferencesField.AutoResizeList = true;
            TxtBillReferencesField.UpdateListBox(LstBillReferencesField);
            TxtBillReferencesField.ShowListAtStartup = true;
            TxtBillReferencesField.IntellisenseBoxType4 = true;

            LstExcelField.Visibility = Visibility.Visible;
            LstExcelField.ItemsSource = null;
            LstExcelField.Items.Clear();
            if (viewModel.ExcelFieldOptions != null)
            {
                foreach (var opt in viewModel.ExcelFieldOptions)
                    LstExcelField.Items.Add(opt);
            }
            TxtExcelField.BoxType = 4;
            TxtExcelField.MaxChar = 10;
            TxtExcelField.MaxElmt = 26;
            TxtExcelField.AutoResizeList = true;
            TxtExcelField.UpdateListBox(LstExcelField);
            TxtExcelField.ShowListAtStartup = true;

            // Unlike the three lists above, the parent-group and branch list boxes are not filled
            // from view-model collections. Each box is instead given a CBrHelp1 through
            // UpdateBrowse, together with its own MasterType.
            LstParentGroup.Visibility = Visibility.Visible;
            TxtParentGroup.BoxType = 5;
            TxtParentGroup.MaxChar = 40;
            TxtParentGroup.MaxElmt = 5;
            TxtParentGroup.ShowListAtStartup = true;
            TxtParentGroup.MasterType = MasterConstants.AGRP_MAST;
            var brHelpPG = new CBrHelp1();
            brHelpPG.MaxElmt = 5;
            brHelpPG.ShowAllMasters = true;
            // The record type depends on CompSettings.BillByBillForAllAcc, while the branch helper
            // below always uses RecType 59.
            if (CompSettings.BillByBillForAllAcc) brHelpPG.RecType = 2; else brHelpPG.RecType = 203;
            TxtParentGroup.UpdateBrowse(brHelpPG, false);
            TxtParentGroup.UpdateListBox(LstParentGroup);

            LstBranch.Visibility = Visibility.Visible;
            TxtBranch.BoxType = 5;
            TxtBranch.MaxChar = 40;
            TxtBranch.MaxElmt = 4;
            TxtBranch.ShowListAtStartup = true;
            TxtBranch.MasterType = MasterConstants.BRANCH_MAST;
            var brHelpBr = new CBrHelp1();
            brHelpBr.MaxElmt = 4;
            brHelpBr.RecType = 59;
            TxtBranch.UpdateBrowse(brHelpBr, false);
            TxtBranch.UpdateListBox(LstBranch);
        }

        /// <summary>
        /// The two column widths, 260 + 140, add up to the 400 set as GridWidth.
        /// </summary>
        private void setupPickedFieldsGrid()
        {
            GrdPickedFields.FixedCols = 0;
            GrdPickedFields.GridWidth = 400;
            GrdPickedFields.GridHeight = 150;
            List<GridColDef> cols = new List<GridColDef>
            {
                new GridColDef { Name = "Picked Field", Width = 260, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0, MaxChar = 100, MaxElmt = 10, ShowListAtStartup = false },
                new GridColDef { Name = "Col.", Width = 140, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0, MaxChar = 10, MaxElmt = 26, ShowListAtStartup = false }
            };
            // Ten rows, matching requiredRows in syncPickedFieldsGrid, which writes exactly rows 0
            // to 9.
            GrdPickedFields.AddRows(10);
            GrdPickedFields.LoadColumns(cols);
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" }
            };
            // One editor per column, in the same order as the column definitions.
            GrdPickedFields.AssignEditors(editors);
            // Of these handlers only RowColChange and MyCanEditCol do anything. The rest are
            // attached with empty bodies.
            GrdPickedFields.RowColChange += GrdPickedFields_RowColChange;
            GrdPickedFields.MyGridTextChanged += GrdPickedFields_MyGridTextChanged;
            GrdPickedFields.MyColEntryDone += GrdPickedFields_MyColEntryDone;
            GrdPickedFields.KeyPress += GrdPickedFields_KeyPress;
            GrdPickedFields.KeyDown += GrdPickedFields_KeyDown;
            GrdPickedFields.ValidateRow += GrdPickedFields_ValidateRow;
            GrdPickedFields.ValidateCol += GrdPickedFields_ValidateCol;
            GrdPickedFields.MyGotFocus += GrdPickedFields_MyGotFocus;
            GrdPickedFields.MyLostFocus += GrdPickedFields_MyLostFocus;
            GrdPickedFields.MyRowDeleted += GrdPickedFields_MyRowDeleted;
            GrdPickedFields.MyRowChanged += GrdPickedFields_MyRowChanged;
            GrdPickedFields.MyCanDeleteRow += GrdPickedFields_MyCanDeleteRow;
            GrdPickedFields.MyCanInsertRow += GrdPickedFields_MyCanInsertRow;
            GrdPickedFields.MyCanEditCol += GrdPickedFields_MyCanEditCol;
        }

        /// <summary>
        /// Stores the current row so BtnMoveLeft_Click can remove the pair the user highlighted. A
        /// value of -1 means no row has been chosen since the last removal.
        /// </summary>
        private void GrdPickedFields_RowColChange(object? sender, BusyGrid.RowColChangeEventArgs e) { _selectedGridRow = e.NewRow; }

        /// <summary>
        /// Adds the typed pair through TryAddPickedField. A non-null return is an error message: it
        /// is shown and nothing else changes. On success both options leave their lists, the boxes
        /// are cleared and focus returns to the bill-references box.
        /// </summary>
        private void BtnMoveRight_Click(object? sender, RoutedEventArgs e)
        {
            if (viewModel == null) return;
            string? billText = TxtBillReferencesField.Text?.Trim();
            string? excelText = TxtExcelField.Text?.Trim();
            // Use the exact option string from the lists (so Remove and display match the listboxes)
            string? billToAdd = viewModel.BillReferencesFieldOptions.FirstOrDefault(x => string.Equals(x, billText, StringComparison.OrdinalIgnoreCase)) ?? billText;
            // When no option matches, the trimmed text is passed as typed and TryAddPickedField
            // decides whether it is acceptable.
            string? excelToAdd = viewModel.ExcelFieldOptions.FirstOrDefault(x => string.Equals(x, excelText, StringComparison.OrdinalIgnoreCase)) ?? excelText;
            string? msg = viewModel.TryAddPickedField(billToAdd, excelToAdd);
            if (msg != null)
            {
                PopupService.Instance.FieldInvalidMsg(msg, "Invalid Data !!");
                return;
            }
            // Options are removed only after the view model has accepted the pair, so a rejected
            // pair leaves both lists intact.
            viewModel.BillReferencesFieldOptions.Remove(billToAdd);
            viewModel.ExcelFieldOptions.Remove(excelToAdd);
            syncPickedFieldsGrid();
            TxtBillReferencesField.Text = string.Empty;
            TxtExcelField.Text = string.Empty;
            // The view-model values are cleared as well as the boxes, so a stale selection cannot
            // be added a second time.
            viewModel.BillReferencesField = string.Empty;
            viewModel.ExcelField = string.Empty;
            setupBillReferencesField();
            TxtBillReferencesField.ResetFilterCache();
            setupExcelField();
            TxtExcelField.ResetFilterCache();
            // Preselects the first remaining option so the list shows a highlighted entry when the
            // box regains focus.
            if (LstBillReferencesField.Items.Count > 0)
                LstBillReferencesField.SelectedIndex = 0;
            TxtBillReferencesField.Focus();
        }

        /// <summary>
        /// Removes the highlighted pair, or the last pair when no valid row is highlighted. The
        /// parts of the pair are then returned to their option lists. For example, with 3 pairs and
        /// _selectedGridRow at -1 or 7 (a blank row), idx becomes 2.
        /// </summary>
        private void BtnMoveLeft_Click(object? sender, RoutedEventArgs e)
        {
            if (viewModel == null) return;
            if (viewModel.PickedFields.Count == 0)
            {
                PopupService.Instance.FieldInvalidMsg("No Item Selected.", "Invalid Data !!");
                return;
            }
            int idx = _selectedGridRow >= 0 && _selectedGridRow < viewModel.PickedFields.Count
                ? _selectedGridRow
                : viewModel.PickedFields.Count - 1;
            // Both values are read before TryRemovePickedField, because afterwards that index
            // refers to the next pair or is out of range.
            string? removedPicked = viewModel.PickedFields[idx].PickedField;
            string? removedCol = viewModel.PickedFields[idx].Col;
            string? msg = viewModel.TryRemovePickedField(idx);
            if (msg != null)
            {
                PopupService.Instance.FieldInvalidMsg(msg, "Invalid Data !!");
                return;
            }
            // Restore to options lists
            if (!string.IsNullOrEmpty(removedPicked) && !viewModel.BillReferencesFieldOptions.Contains(removedPicked))
                viewModel.BillReferencesFieldOptions.Add(removedPicked);
            // A column is inserted before the first option that sorts after it, while a
            // bill-references field is simply appended. For example, with options [A, C, AA] and B
            // removed: B sorts after A and before C, so it is inserted at index 1. This keeps the
            // order only if the list is already sorted this way.
            if (!string.IsNullOrEmpty(removedCol) && !viewModel.ExcelFieldOptions.Contains(removedCol))
            {
                bool inserted = false;
                for (int i = 0; i < viewModel.ExcelFieldOptions.Count; i++)
                {
                    if (compareExcelColumns(removedCol, viewModel.ExcelFieldOptions[i]) < 0)
                    {
                        viewModel.ExcelFieldOptions.Insert(i, removedCol);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted)
                    viewModel.ExcelFieldOptions.Add(removedCol);
            }
            syncPickedFieldsGrid();
            // Reset because removal shifts the rows below, so the old index would point at a
            // different pair.
            _selectedGridRow = -1;
            setupBillReferencesField();
            TxtBillReferencesField.ResetFilterCache();
            setupExcelField();
            TxtExcelField.ResetFilterCache();
            // Focus moves only when the grid is now empty. Otherwise it stays where it is so
            // further pairs can be removed.
            if (viewModel.PickedFields.Count == 0)
            {
                if (LstBillReferencesField.Items.Count > 0)
                    LstBillReferencesField.SelectedIndex = 0;
                TxtBillReferencesField.Focus();
            }
        }

        /// <summary>
        /// Rebuilds the bill-references list from the current options. It also clears ListValue,
        /// which setupExcelField does not do for its box.
        /// </summary>
        private void setupBillReferencesField()
        {
            LstBillReferencesField.ItemsSource = null;
            LstBillReferencesField.Items.Clear();
            if (viewModel?.BillReferencesFieldOptions != null)
                foreach (var opt in viewModel.BillReferencesFieldOptions)
                    LstBillReferencesField.Items.Add(opt);
            TxtBillReferencesField.UpdateListBox(LstBillReferencesField);
            TxtBillReferencesField.ListValue = string.Empty;
        }

        private void setupExcelField()
        {
            LstExcelField.ItemsSource = null;
            LstExcelField.Items.Clear();
            if (viewModel?.ExcelFieldOptions != null)
                foreach (var opt in viewModel.ExcelFieldOptions)
                    LstExcelField.Items.Add(opt);
            TxtExcelField.UpdateListBox(LstExcelField);
        }

        /// <summary>
        /// Orders column names by length first, then alphabetically ignoring case. For example, "Z"
        /// against "AA" gives 1 &lt; 2, so "Z" comes first; "ab" against "AC" compares b with C and
        /// returns a negative value.
        /// </summary>
        private static int compareExcelColumns(string a, string b)
        {
            if (a.Length != b.Length)
                return a.Length.CompareTo(b.Length);
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rewrites every one of the ten grid rows, blanking rows past the end of PickedFields so
        /// removed pairs do not linger. Pairs beyond the tenth are not shown.
        /// </summary>
        private void syncPickedFieldsGrid()
        {
            if (viewModel?.PickedFields == null) return;
            const int requiredRows = 10;
            for (int r = 0; r < requiredRows; r++)
            {
                if (r < viewModel.PickedFields.Count)
                {
                    GrdPickedFields.SetGridText(r, 0, viewModel.PickedFields[r].PickedField);
                    GrdPickedFields.SetGridText(r, 1, viewModel.PickedFields[r].Col);
                }
                else
                {
                    GrdPickedFields.SetGridText(r, 0, string.Empty);
                    GrdPickedFields.SetGridText(r, 1, string.Empty);
                }
            }
            _pickedFieldsRowCount = viewModel.PickedFields.Count;
        }

        /// <summary>
        /// Sets both the box text and ExcelFilePath only when a file is chosen. Cancelling the
        /// dialog leaves both unchanged.
        /// </summary>
        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                Filter = "Excel Files|*.xlsx;*.xls|All Files|*.*",
                Title = "Select Excel File"
            };
            if (dlg.ShowDialog() == true)
            {
                TxtExcelFilePath.Text = dlg.FileName;
                viewModel.ExcelFilePath = dlg.FileName;
            }
        }

        #region  Import From Popup Events
        private void TxtImportFrom_GotFocus(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Deferred to Background priority so focus has settled first. The popup stays open when
        /// focus moved into its own list, for example when the user clicks an item.
        /// </summary>
        private void TxtImportFrom_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstImportFrom.IsKeyboardFocusWithin) PopupImportFrom.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstImportFrom_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        /// <summary>
        /// By mouse-up the list has already updated SelectedItem. The value goes to both the box
        /// and the view model before the popup closes, and an empty selection is ignored.
        /// </summary>
        private void LstImportFrom_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sel = LstImportFrom.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(sel)) return;
            TxtImportFrom.Text = sel;
            if (viewModel != null) viewModel.ImportFrom = sel;
            PopupImportFrom.IsOpen = false;
        }
        #endregion

        #region  Bill References Field Popup Events
        private void TxtBillReferencesField_GotFocus(object sender, RoutedEventArgs e) { }

        private void TxtBillReferencesField_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstBillReferencesField.IsKeyboardFocusWithin) PopupBillReferencesField.IsOpen = false;
                // Runs whether or not the popup stayed open, so typed text that names an
                // already-mapped field is cleared when focus leaves.
                clearIfAlreadyMapped();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Clears the box and the view-model value when the trimmed text equals a picked field,
        /// ignoring case. For example, "amount" is cleared if "Amount" is already mapped. Empty
        /// text, or no PickedFields, does nothing.
        /// </summary>
        private void clearIfAlreadyMapped()
        {
            string? txt = TxtBillReferencesField.Text?.Trim();
            if (string.IsNullOrEmpty(txt) || viewModel?.PickedFields == null) return;
            foreach (PickedFieldItem item in viewModel.PickedFields)
            {
                if (string.Equals(item.PickedField, txt, StringComparison.OrdinalIgnoreCase))
                {
                    TxtBillReferencesField.Text = string.Empty;
                    viewModel.BillReferencesField = string.Empty;
                    break;
                }
            }
        }

        private void LstBillReferencesField_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void LstBillReferencesField_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sel = LstBillReferencesField.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(sel)) return;
            TxtBillReferencesField.Text = sel;
            if (viewModel != null) viewModel.BillReferencesField = sel;
            PopupBillReferencesField.IsOpen = false;
        }
        #endregion

        #region  Excel Field Popup Events
        private void TxtExcelField_GotFocus(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Same deferred close as the other popups, but without the mapped-value check done for the
        /// bill-references box.
        /// </summary>
        private void TxtExcelField_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstExcelField.IsKeyboardFocusWithin) PopupExcelField.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstExcelField_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void LstExcelField_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sel = LstExcelField.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(sel)) return;
            TxtExcelField.Text = sel;
            if (viewModel != null) viewModel.ExcelField = sel;
            PopupExcelField.IsOpen = false;
        }
        #endregion

        #region  Parent Group Popup Events
        private void TxtParentGroup_GotFocus(object sender, RoutedEventArgs e) { }

        private void TxtParentGroup_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstParentGroup.IsKeyboardFocusWithin) PopupParentGroup.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstParentGroup_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void LstParentGroup_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sel = LstParentGroup.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(sel)) return;
            TxtParentGroup.Text = sel;
            if (viewModel != null) viewModel.ParentGroup = sel;
            PopupParentGroup.IsOpen = false;
        }
        #endregion

        #region  Branch Popup Events
        private void TxtBranch_GotFocus(object sender, RoutedEventArgs e) { }

        private void TxtBranch_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstBranch.IsKeyboardFocusWithin) PopupBranch.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstBranch_SelectionChanged(object sender, SelectionChangedEventArgs e) { }

        private void LstBranch_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sel = LstBranch.SelectedItem?.ToString();
            if (string.IsNullOrEmpty(sel)) return;
            TxtBranch.Text = sel;
            if (viewModel != null) viewModel.Branch = sel;
            PopupBranch.IsOpen = false;
        }
        #endregion

        #region  PickedFields Grid Events
        private void GrdPickedFields_MyGridTextChanged(object? sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
        }

        private void GrdPickedFields_MyColEntryDone(object? sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
        }

        private void GrdPickedFields_KeyPress(object? sender, BusyGrid.KeyPressEventArgs e)
        {
        }

        private void GrdPickedFields_KeyDown(object? sender, BusyGrid.KeyDownEventArgs e)
        {
        }

        private void GrdPickedFields_ValidateRow(object? sender, BusyGrid.ValidateRowEventArgs e)
        {
        }

        private void GrdPickedFields_ValidateCol(object? sender, BusyGrid.ValidateColEventArgs e)
        {
        }

        private void GrdPickedFields_MyGotFocus(object? sender, EventArgs e)
        {
        }

        private void GrdPickedFields_MyLostFocus(object? sender, EventArgs e)
        {
        }

        private void GrdPickedFields_MyRowDeleted(object? sender, BusyGrid.MyRowDeletedEventArgs e)
        {
        }

        private void GrdPickedFields_MyRowChanged(object? sender, BusyGrid.MyRowChangedEventArgs e)
        {
        }

        private void GrdPickedFields_MyCanDeleteRow(object? sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
        }

        private void GrdPickedFields_MyCanInsertRow(object? sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
        }

        private void GrdPickedFields_MyCanEditCol(object? sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Cancelling every column edit keeps the grid read-only, so pairs change only through
            // the move buttons.
            e.Cancel = true;
        }

        private int _pickedFieldsRowCount;
        /// <summary>
        /// Starts at -1 (no row), is updated by RowColChange, and is reset to -1 after each
        /// removal.
        /// </summary>
        private int _selectedGridRow = -1;
        #endregion
    }
}
