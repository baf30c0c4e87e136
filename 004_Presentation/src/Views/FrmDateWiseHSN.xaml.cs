/*
 * Backs a page where a master record's dated HSN codes are entered in a grid with a row-number
 * column, an effective-from date column and an HSN column. The constructor builds at least 12 rows
 * and their editors. It also hooks key handling: F2 runs the ViewModel's OK command, and Tab moves
 * between the Ok button and the first editable cell, or acts as Return inside the grid. setData
 * fills the grid from a list, validateData commits the active editor and checks each filled row,
 * and getData turns the grid back into a list. _rowCount is shared by these three methods and
 * bounds how many rows each one reads or writes.
 */
using Controller.DTOs;
using Controller.Helpers;
using Controller.Constants;
using Presentation;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class frmDateWiseHSN : Page
    {
        /// <summary>
        /// Holds the same object as DataContext, cast once so handlers can reach its commands and
        /// master fields; null! only quiets the nullable warning until the constructor assigns it.
        /// </summary>
        frmDateWiseHSNViewModel vm = null!;
        /// <summary>
        /// Number of grid rows last added; it is 12 after initializeGrid and is replaced by
        /// setData.
        /// </summary>
        private int _rowCount;

        public frmDateWiseHSN()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            this.DataContext = new frmDateWiseHSNViewModel();
            vm = (frmDateWiseHSNViewModel)this.DataContext;
            // The grid is built before Loaded fires, so Page_Loaded already finds rows to focus.
            initializeGrid();
            Loaded += Page_Loaded;
            // PreviewKeyDown tunnels from the page down, so these keys are seen before the focused
            // cell editor gets them.
            this.PreviewKeyDown += page_PreviewKeyDown;
        }


        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 — run the ViewModel's OK command.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F2 is marked handled even when the command is missing or cannot run, so the key
                // never reaches the editor.
                if (vm.OkCommand?.CanExecute(null) == true)
                    vm.OkCommand.Execute(null);

                e.Handled = true;
                return;
            }

            if (e.Key == Key.Tab)
            {
                // This is a bit test, so Tab with Shift plus other modifiers still counts as
                // backward.
                bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
                var focused = Keyboard.FocusedElement as DependencyObject;

                // With no focused element, Tab is left to WPF's default traversal.
                if (focused == null)
                    return;

                // Forward Tab on Ok button -> focus first grid cell
                if (!shift && isWithin(focused, BtnOk))
                {
                    focusFirstGridCell();
                    e.Handled = true;
                    return;
                }

                // Shift+Tab at the first grid editor -> back to Ok button
                if (shift && isAtFirstGridCell(focused))
                {
                    BtnOk.Focus();
                    e.Handled = true;
                    return;
                }

                // Forward Tab while inside the grid: hand-off to the BusyGrid
                // by synthesising a Return keypress in the editor.
                if (!shift && isWithin(focused, GrdDateWiseHSN))
                {
                    var targetElement = focused as UIElement;
                    if (targetElement != null)
                    {
                        e.Handled = true;
                        // The original Tab is already handled, so default traversal does not also
                        // move focus. A Return preview event is built with timestamp 0, using the
                        // focused visual's presentation source or the page's as a fallback, and
                        // raised on the focused element so its own Return handling runs.
                        var krkeyEventArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(focused as System.Windows.Media.Visual) ?? PresentationSource.FromVisual(this), 0, Key.Return)
                        {
                            RoutedEvent = Keyboard.PreviewKeyDownEvent
                        };
                        targetElement.RaiseEvent(krkeyEventArgs);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree, so it returns true when p_Child is p_Ancestor itself or any
        /// visual descendant, and false once GetParent yields null.
        /// </summary>
        private static bool isWithin(DependencyObject p_Child, DependencyObject p_Ancestor)
        {
            DependencyObject? current = p_Child;
            while (current != null)
            {
                if (ReferenceEquals(current, p_Ancestor))
                    return true;
                current = System.Windows.Media.VisualTreeHelper.GetParent(current);
            }
            return false;
        }

        /// <summary>
        /// Column 1 is the first editable column because column 0 holds row numbers; this returns
        /// false if the cell's container is not generated yet.
        /// </summary>
        private bool isAtFirstGridCell(DependencyObject p_Focused)
        {
            var grid = FindChild<DataGrid>(GrdDateWiseHSN);
            if (grid == null) return false;
            var firstCell = getDataGridCell(grid, 0, 1);
            if (firstCell == null) return false;
            return isWithin(p_Focused, firstCell);
        }

        /// <summary>
        /// Same steps as Page_Loaded but run at once. ScrollIntoView plus UpdateLayout makes the
        /// first row's container exist before getDataGridCell looks it up.
        /// </summary>
        private void focusFirstGridCell()
        {
            var grid = FindChild<DataGrid>(GrdDateWiseHSN);
            // At least two columns are needed because column 1 is the target.
            if (grid == null || grid.Items.Count == 0 || grid.Columns.Count <= 1) return;

            grid.ScrollIntoView(grid.Items[0]);
            grid.UpdateLayout();

            grid.CurrentCell = new DataGridCellInfo(grid.Items[0], grid.Columns[1]);
            // Clearing first leaves the new current cell as the only selection.
            grid.SelectedCells.Clear();
            grid.SelectedCells.Add(grid.CurrentCell);

            var cell = getDataGridCell(grid, 0, 1);
            if (cell != null)
            {
                cell.Focus();
                Keyboard.Focus(cell);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Run after the layout pass so container generation is finished by the time we touch CurrentCell.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var grid = FindChild<DataGrid>(GrdDateWiseHSN);
                if (grid == null) return;

                // An empty grid or one with only the row-number column leaves focus where it is.
                if (grid.Items.Count == 0 || grid.Columns.Count <= 1) return;

                grid.ScrollIntoView(grid.Items[0]);
                grid.UpdateLayout();

                grid.CurrentCell = new DataGridCellInfo(grid.Items[0], grid.Columns[1]);
                grid.SelectedCells.Clear();
                grid.SelectedCells.Add(grid.CurrentCell);

                var cell = getDataGridCell(grid, 0, 1);
                if (cell != null)
                {
                    cell.Focus();
                    Keyboard.Focus(cell);
                }
            }), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Looks up containers, not items, so virtualized or not-yet-generated rows and cells
        /// return null.
        /// </summary>
        private static DataGridCell getDataGridCell(DataGrid grid, int rowIndex, int columnIndex)
        {
            var row = grid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row == null) return null!;   // row container not generated yet

            // The cells of a DataGridRow live under its DataGridCellsPresenter, whose own
            // generator maps column index to DataGridCell.
            var presenter = FindChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
            if (presenter == null) return null!;

            return presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
        }

        /// <summary>
        /// Depth-first pre-order search that tests each child before descending into it, so the
        /// shallowest first match along the earliest branch wins; it returns null when no match
        /// exists.
        /// </summary>
        private static T? FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T match) return match;
                var found = FindChild<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        private void initializeGrid()
        {
            // One fixed column keeps the row numbers in view while scrolling.
            GrdDateWiseHSN.FixedCols = 1;
            GrdDateWiseHSN.GridWidth = 550;
            GrdDateWiseHSN.GridHeight = 350;

            // Column defs tell BusyGrid which editor to use at each column.
            var colDefs = new System.Collections.Generic.List<GridColDef>
            {
                new GridColDef { Name = "#",     Width = 60 },
                new GridColDef { Name = "w.e.f", Width = 150, EditorType = "QuaraNex", Hint = "DD-MM-YYYY",   BoxType = 2, MaxChar = 10 },
                new GridColDef { Name = "HSN",   Width = 320, EditorType = "QuaraNex", Hint = "Enter HSN code", BoxType = 0, MaxChar = 10  }
            };

            // Add rows first, then assign editors.
            GrdDateWiseHSN.AddRows(12);
            _rowCount = 12;
            // GetRange(1, Count - 1) passes only the w.e.f and HSN definitions (index 1, count 2
            // of the 3). The "#" column is then set up by hand through SetColumnHeader and
            // SetColumnWidth.
            GrdDateWiseHSN.LoadColumns(colDefs.GetRange(1, colDefs.Count - 1));
            GrdDateWiseHSN.SetColumnHeader(0, "#");
            GrdDateWiseHSN.SetColumnWidth(0, 60);

            // Prefill the row-number column.
            for (int i = 0; i < 12; i++)
                GrdDateWiseHSN.SetGridText(i, 0, (i + 1).ToString());

            // The list order matches the loaded columns: the first editor serves the date column
            // and the second the HSN column.
            var editors = new System.Collections.Generic.List<QuaraNex>
            {
                new QuaraNex { Hint = "DD-MM-YYYY",    BoxType = 2 },                   // DD-MM-YYYY (date)
                new QuaraNex { Hint = "Enter HSN code", BoxType = 0, MaxChar = 10 }   // HSN (text)
            };
            GrdDateWiseHSN.AssignEditors(editors);

            // Only column 1 is checked here. The active editor's text is read first because typing
            // may not be committed to the cell yet; the stored cell text is the fallback.
            GrdDateWiseHSN.ValidateCol += (s, args) =>
            {
                if (args.p_ColNo == 1)
                {
                    string wef = GrdDateWiseHSN.GetActiveEditorText();
                    if (CommonFnc.BlankStr(wef))
                        wef = GrdDateWiseHSN.GetGridText(args.p_RowNo, 1);

                    if (!CommonFnc.BlankStr(wef))
                    {
                        // A date equal to CompSettings.CurFY is refused by setting Cancel, which
                        // keeps the cell from being accepted, and a message is shown.
                        if (CommonFnc.GetUniversalDateStr2Date(wef) == CompSettings.CurFY)
                        {
                            args.Cancel = true;
                            PopupService.Instance.FieldInvalidMsg($"Please enter date after {CommonFnc.DateStr(CompSettings.CurFY)}", "Invalid Data !");
                        }
                    }
                }
            };
        }

        public void setData(List<DateWiseHSN> p_Data, string p_Hsn, string p_Name, int p_MasterType)
        {
            vm.MasterHSN = p_Hsn;
            vm.MasterName = p_Name;
            vm.MasterType = p_MasterType;

            // A null list counts as zero items.
            int itemCount = p_Data?.Count ?? 0;
            // Shows at least 12 rows: 5 items give 12 rows with 7 blank, and 15 items give 15
            // rows.
            int toShow = Math.Max(12, itemCount);
            GrdDateWiseHSN.AddRows(toShow);
            _rowCount = toShow;

            if (p_Data != null)
            {
                for (int i = 0; i < itemCount; i++)
                {

                    // Written as dd-MM-yyyy, the same exact format that getData and validateData
                    // parse.
                    GrdDateWiseHSN.SetGridText(i, 1, p_Data[i].wef.ToString("dd-MM-yyyy"));
                    GrdDateWiseHSN.SetGridText(i, 2, p_Data[i].HSN);
                }
            }

            // Refill the row-number column after AddRows.
            for (int i = 0; i < _rowCount; i++)
                GrdDateWiseHSN.SetGridText(i, 0, (i + 1).ToString());
        }

        /// <summary>
        /// SrNo is the grid position, not a running count. If only rows 1 and 3 parse, the entries
        /// get SrNo "1" and "3". HSN text is kept as typed here, without the trim validateData
        /// applies.
        /// </summary>
        public List<DateWiseHSN> getData()
        {
            var result = new List<DateWiseHSN>();

            // Iterate every populated row and emit one DateWiseHSN per row that has
            // both a parseable date AND a non-blank HSN. Empty rows are skipped.
            for (int i = 0; i < _rowCount; i++)
            {
                string wefText = GrdDateWiseHSN.GetGridText(i, 1);
                string hsnText = GrdDateWiseHSN.GetGridText(i, 2);
                System.DateTime wef;
                if (!string.IsNullOrWhiteSpace(wefText) && !string.IsNullOrWhiteSpace(hsnText) &&
                    System.DateTime.TryParseExact(wefText, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                                                  System.Globalization.DateTimeStyles.None, out wef))
                {
                    result.Add(new DateWiseHSN { SrNo = (i + 1).ToString(), wef = wef, HSN = hsnText });
                }
            }

            return result;
        }

        public bool validateData()
        {
            // Commit the active cell editor before reading row values.
            GrdDateWiseHSN.ForceCommitCurrentEditor();

            var curFY = CompSettings.CurFY;
            // Index of the last non-blank row seen. Leading blank rows pass, but a gap after a
            // filled row fails. With rows 0 and 2 filled, at i = 2 the check 2 > 0 + 1 holds and
            // the message names row 0 + 2 = 2, the first blank one in 1-based numbering.
            int lastFilledRow = -1;
            var wefDates = new List<DateTime>();

            for (int i = 0; i < _rowCount; i++)
            {
                string wefText = GrdDateWiseHSN.GetGridText(i, 1);
                string hsnText = GrdDateWiseHSN.GetGridText(i, 2);
                bool hasWef = !string.IsNullOrWhiteSpace(wefText);
                bool hasHsn = !string.IsNullOrWhiteSpace(hsnText);

                if (!hasWef && !hasHsn)
                    continue;

                // Non-blank fill rule — only applies when at least one cell is filled.
                if (lastFilledRow >= 0 && i > lastFilledRow + 1)
                {
                    PopupService.Instance.FieldInvalidMsg($"Row No. - {(lastFilledRow + 2)} is blank.", "Invalid Data !");
                    return false;
                }
                lastFilledRow = i;

                // A row with an HSN but no date also fails here, because empty text does not
                // parse.
                if (!DateTime.TryParseExact(wefText, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                                            System.Globalization.DateTimeStyles.None, out DateTime wef))
                {
                    PopupService.Instance.FieldInvalidMsg($"Invalid Date at S.N. {i + 1}", "Invalid Data !");
                    return false;
                }

                // An exact match with CurFY is refused on its own before the range check.
                if (wef == curFY)
                {
                    PopupService.Instance.FieldInvalidMsg($"Invalid Date at S.N. {i + 1}\nPlease enter date after {CommonFnc.DateStr(curFY)}", "Invalid Data !");
                    return false;
                }

                // Rows are checked in order and the first failure shows one popup and returns
                // false, so later rows are not examined.
                if (!CommonFunctions.ValidDateInCurFY(wef))
                {
                    PopupService.Instance.FieldInvalidMsg($"Invalid Date at S.N. {i + 1}", "Invalid Data !");
                    return false;
                }

                // Trimmed text must be one or more characters matching \d, which in .NET also
                // matches non-ASCII Unicode digits. A date with a blank HSN fails here.
                if (!Regex.IsMatch(hsnText.Trim(), @"^\d+$"))
                {
                    PopupService.Instance.FieldInvalidMsg($"HSN/SAC should be numeric at S.No. {i + 1}", "Invalid Data !");
                    return false;
                }

                // The accepted length is 2 to 8 after trimming, tighter than the 10 characters the
                // editor allows.
                if (hsnText.Trim().Length < 2 || hsnText.Trim().Length > 8)
                {
                    PopupService.Instance.FieldInvalidMsg($"The specified HSN/SAC code must contain a minimum of 2 digits and a maximum of 8 digits at S.No. {i + 1}", "Invalid Data !");
                    return false;
                }

                // Contains compares the whole DateTime, and dates parsed with this format carry no
                // time part, so the same calendar day in two rows is a duplicate.
                if (wefDates.Contains(wef))
                {
                    // Report the first row (1-based) that already used this wef.
                    int firstRow = wefDates.IndexOf(wef) + 1;
                    PopupService.Instance.FieldInvalidMsg($"Duplicate Entry at S.N. {firstRow} & {i + 1}", "Invalid Data !");
                    return false;
                }
                wefDates.Add(wef);
            }

            // Also returns true when every row is blank, so getData would then yield an empty
            // list.
            return true;
        }

    }
}
