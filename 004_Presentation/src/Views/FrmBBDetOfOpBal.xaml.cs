/*
 * Edits the bill-by-bill breakdown of an account's opening balance in a grid page, and keeps the
 * grid text and the view model's BBDetails rows in step. Rows go from the view model into the grid
 * through PopulateGrid or RefreshGrid. They come back through SyncGridToViewModel, which the view
 * model can trigger via SyncGridAction and which also runs after a row is deleted. While the user
 * types, the text-changed and entry-done handlers auto-fill Dated, Group, Amount, D/C and Due Date
 * from the opening balance and the sum of rows entered so far. The shared _isPopulatingGrid flag
 * is raised around programmatic grid writes so those handlers ignore them, and the column order
 * built in setupBBDetailsGrid fixes the indexes every other method uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.ViewModels;
using Presentation.Controls;
using Presentation.Data;
using Controller.Helpers;
using Controller.Constants;
using Controller.DTOs;
using Controller.Registry;
using Controller.Interfaces;
using Application = System.Windows.Application;
using Presentation.Services;
using MessageBox = System.Windows.MessageBox;


namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmBBDetOfOpBal.xaml
    /// </summary>
    public partial class FrmBBDetOfOpBal : Page
    {
        /// <summary>
        /// Group name written into empty Group cells once a reference is entered; the popup-mode
        /// constructor leaves it empty, and an empty value turns that auto-fill off.
        /// </summary>
        private string _defaultGroup = string.Empty;
        private FrmBBDetOfOpBalViewModel vm;
        /// <summary>
        /// Raised around programmatic SetGridText calls so the text-changed and entry-done handlers
        /// skip writes that did not come from the user; without it the auto-fill code would react
        /// to its own output.
        /// </summary>
        private bool _isPopulatingGrid;
        /// <summary>
        /// Opens the form with whatever rows the view model already holds; credit days stay 0 here,
        /// so an auto-filled Due Date equals Dated.
        /// </summary>
        public FrmBBDetOfOpBal(bool isPopup)
        {
            InitializeComponent();
            ThemeManager.Attach(this); // Attach the theme manager to the current window
            vm = new FrmBBDetOfOpBalViewModel(isPopup);
            this.DataContext = vm;

            // Wire up Grid to ViewModel association
            vm.SyncGridAction = () => SyncGridToViewModel();

            // Columns, editors and event handlers must exist before any grid text is written
            // below.
            initializeControls();

            // Populate grid with data from view model
            _isPopulatingGrid = true;
            // Populating inside the guard keeps the text-changed events raised by these writes
            // from running the auto-fill logic.
            PopulateGrid();
            _isPopulatingGrid = false;

            // Auto-focus first grid cell when page becomes visible
            this.IsVisibleChanged += (s, e) =>
            {
                // Focus is set again each time the page becomes visible, not only the first time.
                if ((bool)e.NewValue)
                {
                    focusFirstCell();
                }
            };
        }

        /// <summary>
        /// Opens as a popup with existing bill rows; groupName and creditDays are stored before the
        /// grid is built so later auto-fills can use them.
        /// </summary>
        public FrmBBDetOfOpBal(List<BillByBillDetDto> billByBillDet, string groupName = null, int creditDays = 0)
        {
            InitializeComponent();
            ThemeManager.Attach(this); // Attach the theme manager to the current window
            
            vm = new FrmBBDetOfOpBalViewModel(true); // true for popup
            this.DataContext = vm;

            vm.SyncGridAction = () => SyncGridToViewModel();

            _defaultGroup = groupName ?? string.Empty;
            _creditDays = creditDays;

            initializeControls();
            
            // A null or empty list leaves the view model's rows as they are and just writes them
            // to the grid.
            if (billByBillDet != null && billByBillDet.Count > 0)
            {
                // Populate from Tran3 list using ViewModel
                vm.populateFromTran3List(billByBillDet);
                
                // Apply groupName if BillByBillRefGroup, only for rows that have Ref
                if (CompSettings.BillByBillRefGroup)
                {
                    // Only rows that have a reference and no group receive the default group; rows
                    // that already have a group keep it.
                    foreach (var row in vm.BBDetails)
                    {
                        if (!string.IsNullOrEmpty(row.Ref) && string.IsNullOrEmpty(row.Group))
                        {
                            row.Group = _defaultGroup;
                        }
                    }
                }
                
                _isPopulatingGrid = true;
                // RefreshGrid blanks the leading rows before writing, so text already in those
                // cells does not linger under the loaded rows.
                RefreshGrid();
                _isPopulatingGrid = false;
            }
            else
            {
                _isPopulatingGrid = true;
                PopulateGrid();
                _isPopulatingGrid = false;
            }

            // Auto-focus first grid cell when page becomes visible
            this.IsVisibleChanged += (s, e) =>
            {
                if ((bool)e.NewValue)
                {
                    focusFirstCell();
                }
            };
        }

        /// <summary>
        /// Automatically focus the first grid cell
        /// </summary>
        private void focusFirstCell()
        {
            // Deferred at Background priority so the focus calls run after pending layout and
            // rendering, once the grid's visual tree exists.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
            {
                GrdBBDetails.Focus();
                System.Windows.Input.Keyboard.Focus(GrdBBDetails);

                // WPF DataGrid has nested visual elements; grab internal DataGrid
                var internalGrid = findVisualChild<System.Windows.Controls.DataGrid>(GrdBBDetails);
                // Keyboard focus goes to the first DataGrid found inside the custom grid so typing
                // reaches its cells; if none is found, the outer control keeps focus.
                if (internalGrid != null)
                {
                    System.Windows.Input.Keyboard.Focus(internalGrid);
                }
            }));
        }

        /// <summary>
        /// Depth-first search below parent that returns the first descendant of type T; parent
        /// itself is never tested. Each child is tested and then searched into before the next
        /// sibling, and null comes back for a null parent or when nothing matches.
        /// </summary>
        private static T findVisualChild<T>(System.Windows.DependencyObject parent)
       where T : DependencyObject
        {
            if (parent == null)
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T tChild)
                    return tChild;

                var childOfChild = findVisualChild<T>(child);

                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        /// <summary>
        /// Syncs grid data back to ViewModel
        /// </summary>
        public void SyncGridToViewModel()
        {
            // Commit the current cell editor first so the last typed value
            // is committed to the Grid rows before we read it back.
            GrdBBDetails.ForceCommitCurrentEditor();

            // Walks the view model's rows, not the grid's, so grid rows beyond BBDetails.Count are
            // never read.
            for (int i = 0; i < vm.BBDetails.Count; i++)
            {
                // Column 0 holds row numbers, so data starts at 1; incrementing colIndex after
                // each read keeps the order the same as in setupBBDetailsGrid and PopulateGrid.
                int colIndex = 1;

                vm.BBDetails[i].Ref = GrdBBDetails.GetGridText(i, colIndex++);

                // Dated
                string datedStr = GrdBBDetails.GetGridText(i, colIndex++);
                // An empty or unreadable date cell sets the stored date to null instead of keeping
                // the old value.
                if (tryParseGridDate(datedStr, out var dated))
                    vm.BBDetails[i].Dated = dated;
                else
                    vm.BBDetails[i].Dated = null;

                // Amount
                string amountStr = GrdBBDetails.GetGridText(i, colIndex++);
                // Parsed with the current culture; empty or non-numeric text stores 0, which
                // PopulateGrid shows as a blank cell.
                if (double.TryParse(amountStr, out double amount))
                    vm.BBDetails[i].Amount = amount;
                else
                    vm.BBDetails[i].Amount = 0;

                // DC
                vm.BBDetails[i].DC = GrdBBDetails.GetGridText(i, colIndex++);

                // Due Date
                string dueDateStr = GrdBBDetails.GetGridText(i, colIndex++);
                if (tryParseGridDate(dueDateStr, out var dueDate))
                    vm.BBDetails[i].DueDate = dueDate;
                else
                    vm.BBDetails[i].DueDate = null;

                // Group is read only when that column exists; it then sits at index 6 and
                // Narration follows at 7, otherwise Narration is at 6.
                if (CompSettings.BillByBillRefGroup)
                {
                    vm.BBDetails[i].Group = GrdBBDetails.GetGridText(i, colIndex++);
                }
                if (CompSettings.BillByBillRefNarration)
                {
                    string narration = GrdBBDetails.GetGridText(i, colIndex++);
                    vm.BBDetails[i].Narration = narration;
                }
            }
        }

        /// <summary>
        /// Reads a date cell day first, as the grid writes it, unless the company puts the month
        /// first; other text falls back to the current culture.
        /// </summary>
        private static bool tryParseGridDate(string text, out DateTime date)
        {
            // The exact dd/MM/yyyy pattern is tried only when DateFormat is not 2, and the
            // current-culture parse decides when it fails or is skipped. For example, "05/03/2024"
            // with DateFormat 1 gives 5 March 2024. On failure, false is returned and date holds
            // DateTime.MinValue.
            return (CompSettings.DateFormat != 2 && DateTime.TryParseExact(text, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
                || DateTime.TryParse(text, out date);
        }

        /// <summary>
        /// Populates grid with data from view model
        /// </summary>
        public void PopulateGrid()
        {
            var bbDetails = vm.BBDetails;

            // Writes rows 0 to Count-1 only. Dates go out as dd/MM/yyyy, the pattern
            // tryParseGridDate tries first, and amounts of zero or below show blank: 1500 becomes
            // "1500.00" while 0 gives an empty cell.
            for (int i = 0; i < bbDetails.Count; i++)
            {
                int colIndex = 1; // Start from column 1 (column 0 is row number)

                // Ref
                GrdBBDetails.SetGridText(i, colIndex++, bbDetails[i].Ref ?? string.Empty);

                // Dated
                GrdBBDetails.SetGridText(i, colIndex++, bbDetails[i].Dated?.ToString("dd/MM/yyyy") ?? string.Empty);

                // Amount
                GrdBBDetails.SetGridText(i, colIndex++, bbDetails[i].Amount > 0 ? bbDetails[i].Amount.ToString("F2") : string.Empty);

                // DC
                GrdBBDetails.SetGridText(i, colIndex++, bbDetails[i].DC ?? string.Empty);

                // Due Date
                GrdBBDetails.SetGridText(i, colIndex++, bbDetails[i].DueDate?.ToString("dd/MM/yyyy") ?? string.Empty);

                // Optional columns are written in the order setupBBDetailsGrid adds them, so each
                // value lands under its own header.
                if (CompSettings.BillByBillRefGroup)
                {
                    GrdBBDetails.SetGridText(i, colIndex++, bbDetails[i].Group ?? string.Empty);
                }
                if (CompSettings.BillByBillRefNarration)
                {
                    GrdBBDetails.SetGridText(i, colIndex++, bbDetails[i].Narration ?? string.Empty);
                }
            }
        }

        /// <summary>
        /// Added to Dated to get an auto-filled Due Date; for example, 30 days from 01/04 gives
        /// 01/05. It stays 0 unless the list constructor supplies a value.
        /// </summary>
        private int _creditDays = 0; // credit days used for due date calculation

        /// <summary>
        /// Refreshes the grid display
        /// </summary>
        public void RefreshGrid()
        {
            // Blanks every data column of the first seven rows and then rewrites all view model
            // rows; a grid row past the seventh is rewritten only if the view model has a row at
            // that index.
            for (int i = 0; i < 7; i++)
            {
                int colIndex = 1;
                GrdBBDetails.SetGridText(i, colIndex++, "");
                GrdBBDetails.SetGridText(i, colIndex++, "");
                GrdBBDetails.SetGridText(i, colIndex++, "");
                GrdBBDetails.SetGridText(i, colIndex++, "");
                GrdBBDetails.SetGridText(i, colIndex++, "");

                if (CompSettings.BillByBillRefGroup)
                {
                    GrdBBDetails.SetGridText(i, colIndex++, "");
                }
                if (CompSettings.BillByBillRefNarration)
                {
                    GrdBBDetails.SetGridText(i, colIndex++, "");
                }
            }
            PopulateGrid();
        }

        private void initializeControls()
        {
            setupBBDetailsGrid();
            // Every attempt to edit any column is checked against the opening-balance change rule
            // in the handler below.
            GrdBBDetails.MyCanEditCol += GrdBBDetails_MyCanEditCol;
            GrdBBDetails.MyRowDeleted += GrdBBDetails_MyRowDeleted;
        }

        private void GrdBBDetails_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            if (vm == null) return;
            // Deleting a row shifts the grid text, so the view model is re-read from the grid to
            // match it.
            SyncGridToViewModel();
        }

        private void GrdBBDetails_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            string strError;
            // When account masters' opening balances may not be changed, the edit is cancelled and
            // the returned message is handed back through the event args.
            if (!Controller.Helpers.CommonFnc.CanChangeOpBal(MasterConstants.ACC_MAST, out strError))
            {
                e.Cancel = true;
                e.strError = strError;
            }
        }

        private void setupBBDetailsGrid()
        {
            // Column 0 is the fixed row-number column that every other method skips by starting at
            // index 1.
            GrdBBDetails.FixedCols = 1;
            GrdBBDetails.GridWidth = 900;
            GrdBBDetails.GridHeight = 300;

            // The order of this list sets the column indexes used throughout: Ref 1, Dated 2,
            // Amount 3, D/C 4, Due Date 5, then Group and Narration when enabled.
            List<GridColDef> colList = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 50 },
                new GridColDef { Name = "Ref.", Width = 150, EditorType = "QuaraNex", Hint = "Enter Reference", HasList = false, BoxType = QuaraNex.odrTypes.Text },
                new GridColDef { Name = "Dated", Width = 100, EditorType = "QuaraNex", Hint = "Enter Date", HasList = false, BoxType = QuaraNex.odrTypes.Date },
                new GridColDef { Name = "Amount (Rs.)", Width = 120, EditorType = "QuaraNex", Hint = "Enter Amount", HasList = false, BoxType = QuaraNex.odrTypes.Num },
                new GridColDef { Name = "D/C", Width = 60, EditorType = "QuaraNex", Hint = "D or C", HasList = true, BoxType = QuaraNex.odrTypes.List, ShowListAtStartup = true, FixedListItems = new List<string>{"D", "C"} },
                new GridColDef { Name = "Due Date", Width = 100, EditorType = "QuaraNex", Hint = "Enter Due Date", HasList = false, BoxType = QuaraNex.odrTypes.Date }
            };

            if (CompSettings.BillByBillRefGroup)
            {
                colList.Add(new GridColDef { Name = "Group", Width = 100, EditorType = "QuaraNex", Hint = "Enter Group", HasList = false, BoxType = QuaraNex.odrTypes.Text });
            }
            if (CompSettings.BillByBillRefNarration)
            {
                colList.Add(new GridColDef { Name = "Narration", Width = 200, EditorType = "QuaraNex", Hint = "Enter Narration", HasList = false, BoxType = QuaraNex.odrTypes.Text });
            }

            var masterRepo = ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
            var maxgrid = masterRepo.getMaxElmtInGrid();
            // The row count comes from the master MaxBill setting, with 64 used when it is zero or
            // negative.
            int numRows = maxgrid.MaxBill > 0 ? maxgrid.MaxBill : 64;
            GrdBBDetails.AddRows(numRows);
            // The "#" entry is skipped because column 0 is configured separately below; the rest
            // load as data columns.
            GrdBBDetails.LoadColumns(colList.GetRange(1, colList.Count - 1));

            GrdBBDetails.SetColumnHeader(0, "#");
            GrdBBDetails.SetColumnWidth(0, 50);

            for (int i = 0; i < numRows; ++i)
            {
                // Row labels are 1-based, so grid row 0 shows "1".
                GrdBBDetails.SetGridText(i, 0, (i + 1).ToString());
            }

            // One editor per data column, in the same order as the loaded columns; the optional
            // editors are added under the same settings as the optional columns, so the counts
            // match.
            List<QuaraNex> editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Reference" },
                new QuaraNex { Hint = "Enter Date" },
                new QuaraNex { Hint = "Enter Amount" },
                new QuaraNex { Hint = "D or C" },
                new QuaraNex { Hint = "Enter Due Date" }
            };

            if (CompSettings.BillByBillRefGroup)
            {
                editors.Add(new QuaraNex { Hint = "Enter Group" });
            }
            if (CompSettings.BillByBillRefNarration)
            {
                editors.Add(new QuaraNex { Hint = "Enter Narration" });
            }

            GrdBBDetails.AssignEditors(editors);
            // These handlers are attached only after rows and labels are written, so the setup
            // writes above do not reach them.
            GrdBBDetails.MyGridTextChanged += GrdBBDetails_MyGridTextChanged;
            GrdBBDetails.MyColEntryDone += GrdBBDetails_MyColEntryDone;
        }

        /// <summary>
        /// Total signed PB amount: D amounts are negated, C amounts positive.
        /// </summary>
        private double TotalPBAmount()
        {
            // Sums the view model's amounts, not the grid text, and negates rows whose DC is
            // exactly "D"; any other DC, including an empty or lower-case one, counts as credit.
            // For example, 200 D and 50 C give -200 + 50 = -150.
            double total = 0;
            for (int k = 0; k < vm.BBDetails.Count; k++)
            {
                double tmpAmount = vm.BBDetails[k].Amount;
                if ((vm.BBDetails[k].DC ?? "") == "D") tmpAmount = -tmpAmount;
                total += tmpAmount;
            }
            return total;
        }

        private void GrdBBDetails_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            // Skips entries committed while the code itself is writing cells.
            if (_isPopulatingGrid) return;
            if (vm == null) return;

            int row = e.p_Row;
            int col = e.p_Col;

            // ---- Reference (col 1) committed ----
            if (col == 1 && !string.IsNullOrEmpty(GrdBBDetails.GetGridText(row, 1)) && string.IsNullOrEmpty(GrdBBDetails.GetGridText(row, 2)))
            {
                // Entering a reference while Dated is empty fills Dated with CompSettings.CurFY in
                // both the grid and the view model.
                _isPopulatingGrid = true;
                string curFY = CompSettings.CurFY.ToString("dd/MM/yyyy");
                GrdBBDetails.SetGridText(row, 2, curFY);
                vm.BBDetails[row].Dated = CompSettings.CurFY;
                _isPopulatingGrid = false;
            }

            // ---- Dated (col 2) committed ----
            if (col == 2)
            {
                // Amount and D/C are filled from the balance still unallocated, and the flag keeps
                // these writes from re-entering the handlers.
                _isPopulatingGrid = true;

                // Opening balance (signed: D = negative)
                double tmpOB = 0;
                // The original total is used before the current one. Commas are stripped and the
                // text is parsed with the invariant culture, so "1,500.00" reads as 1500, and
                // unreadable text leaves the balance at 0.
                if (double.TryParse((vm.OriginalTotalAmount ?? vm.TotalAmount ?? "0")
                        .Replace(",", "").Trim(),
                    System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out double _ob))
                    tmpOB = _ob;
                // A debit opening balance becomes negative, matching the sign rule in
                // TotalPBAmount, and a missing D/C counts as debit.
                if ((vm.OriginalTotalDC ?? vm.TotalDC ?? "D") == "D") tmpOB = -tmpOB;

                // Total of all user-entered PB rows so far
                double tmpPBAmt = TotalPBAmount();

                // Difference = OB - PB (how much remains to be allocated)
                double tmpDiff = tmpOB - tmpPBAmt;

                // Only a row whose amount is still 0 is filled, so a typed amount is never
                // overwritten. For example, a balance of 1000 D gives -1000 and existing rows of
                // 600 D give -600, so the difference -400 fills 400.00 with D; if the rows already
                // match, tmpDiff is 0 and nothing is written.
                if (vm.BBDetails[row].Amount == 0 && tmpDiff != 0)
                {
                    // 1. Set Amount = |tmpDiff|
                    string diffAmt = Math.Abs(tmpDiff).ToString("F2");
                    GrdBBDetails.SetGridText(row, 3, diffAmt);
                    vm.BBDetails[row].Amount = Math.Abs(tmpDiff);

                    // 2. Set DC: negative diff => D, positive => C
                    string dc = tmpDiff < 0 ? "D" : "C";
                    GrdBBDetails.SetGridText(row, 4, dc);
                    vm.BBDetails[row].DC = dc;
                }

                // 3. Set Due Date = Dated + creditDays (if not already set)
                DateTime? datedVal = vm.BBDetails[row].Dated;
                DateTime? dueDateVal = vm.BBDetails[row].DueDate;
                // Due Date is built from the view model's Dated value, not the grid text, and only
                // when no due date is stored yet.
                if (!dueDateVal.HasValue && datedVal.HasValue)
                {
                    DateTime newDueDate = datedVal.Value.AddDays(_creditDays);
                    string newDueDateStr = newDueDate.ToString("dd/MM/yyyy");
                    GrdBBDetails.SetGridText(row, 5, newDueDateStr);
                    vm.BBDetails[row].DueDate = newDueDate;
                }

                _isPopulatingGrid = false;
            }

            // ---- Group auto-fill when Reference committed (col 1) and BillByBillRefGroup is true ----
            if (col == 1 && CompSettings.BillByBillRefGroup && !string.IsNullOrEmpty(_defaultGroup) && !string.IsNullOrEmpty(GrdBBDetails.GetGridText(row, 1)))
            {
                // Index 6 holds only because Group is the first optional column after the five
                // fixed data columns.
                int groupCol = 1 + 5; // Group is at index 6
                if (string.IsNullOrEmpty(GrdBBDetails.GetGridText(row, groupCol)))
                {
                    _isPopulatingGrid = true;
                    GrdBBDetails.SetGridText(row, groupCol, _defaultGroup);
                    vm.BBDetails[row].Group = _defaultGroup;
                    _isPopulatingGrid = false;
                }
            }
        }

        private void GrdBBDetails_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Guard: do not process during grid population
            if (_isPopulatingGrid) return;

            int row = e.p_Row;
            int col = e.p_Col;
            string contents = e.p_Contents;

            // Update view model with grid changes
            if (vm != null)
            {
                // The view model receives the typed text before the auto-fill checks below read
                // vm.BBDetails.
                vm.updateFromGrid(row, col, contents);

                // ---- Reference auto-fill Dated ----
                if (col == 1 && !string.IsNullOrEmpty(contents))
                {
                    // Applies the same reference rule as the entry-done handler as soon as text
                    // appears; whichever handler runs first fills the cells, and the other then
                    // finds them non-empty and leaves them.
                    _isPopulatingGrid = true;
                    if (string.IsNullOrEmpty(GrdBBDetails.GetGridText(row, 2)))
                    {
                        string curFY = CompSettings.CurFY.ToString("dd/MM/yyyy");
                        GrdBBDetails.SetGridText(row, 2, curFY);
                        vm.BBDetails[row].Dated = CompSettings.CurFY;
                    }
                    if (CompSettings.BillByBillRefGroup && !string.IsNullOrEmpty(_defaultGroup))
                    {
                        int groupCol = 1 + 5; // Group is at index 6
                        if (string.IsNullOrEmpty(GrdBBDetails.GetGridText(row, groupCol)))
                        {
                            GrdBBDetails.SetGridText(row, groupCol, _defaultGroup);
                            vm.BBDetails[row].Group = _defaultGroup;
                        }
                    }
                    _isPopulatingGrid = false;
                }

                // ---- Dated auto-fill Amount, DC and Due Date ----
                if (col == 2 && !string.IsNullOrEmpty(contents))
                {
                    // This handler stores Amount, D/C and Due Date in the view model, so the
                    // entry-done handler's later checks find them set and write nothing more.
                    _isPopulatingGrid = true;

                    // 1. Opening balance
                    double tmpOB = 0;
                    // Same opening-balance parse as the entry-done handler: original total first,
                    // commas stripped, invariant culture, and 0 when unreadable.
                    if (double.TryParse((vm.OriginalTotalAmount ?? vm.TotalAmount ?? "0")
                            .Replace(",", "").Trim(),
                        System.Globalization.NumberStyles.Any,
                        System.Globalization.CultureInfo.InvariantCulture,
                        out double _ob))
                        tmpOB = _ob;
                    if ((vm.OriginalTotalDC ?? vm.TotalDC ?? "D") == "D") tmpOB = -tmpOB;

                    // 2. Total PB amount (after current entry)
                    double tmpPBAmt = TotalPBAmount();

                    // 3. Difference
                    double tmpDiff = tmpOB - tmpPBAmt;

                    // 4. Set Amount and DC if amount not set by user
                    if (vm.BBDetails[row].Amount == 0 && tmpDiff != 0)
                    {
                        string diffAmt = Math.Abs(tmpDiff).ToString("F2");
                        GrdBBDetails.SetGridText(row, 2 + 1, diffAmt);
                        vm.BBDetails[row].Amount = Math.Abs(tmpDiff);

                        string dc = tmpDiff < 0 ? "D" : "C";
                        GrdBBDetails.SetGridText(row, 2 + 2, dc);
                        vm.BBDetails[row].DC = dc;
                    }

                    // 5. Set Due Date if empty
                    if (string.IsNullOrEmpty(GrdBBDetails.GetGridText(row, 2 + 3)))
                    {
                        DateTime datedVal;
                        // Due Date uses the typed text. If it does not parse, Due Date stays
                        // empty.
                        if (tryParseGridDate(contents, out datedVal))
                        {
                            // For example, with DateFormat not 2, a typed 10/04/2024 and 45 credit
                            // days give a Due Date of 25/05/2024.
                            DateTime newDueDate = datedVal.AddDays(_creditDays);
                            string newDueDateStr = newDueDate.ToString("dd/MM/yyyy");
                            GrdBBDetails.SetGridText(row, 2 + 3, newDueDateStr);
                            vm.BBDetails[row].DueDate = newDueDate;
                        }
                    }

                    _isPopulatingGrid = false;
                }
            }
        }
    }
}
