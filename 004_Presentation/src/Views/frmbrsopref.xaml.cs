using Controller.DTOs;
using Controller.Helpers;
using Controller.Constants;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    /// <summary>
    /// Code-behind for FrmBRSOpRef — the unified BRS / Opening Cheques screen.
    /// 
    /// The column layout is fixed (Date/VchNo/Account/Amount/ShortNar/Inst).
    /// Validation and data access are delegated to BRSOpRefViewModel
    /// (populate + collect callbacks).
    /// </summary>
    public partial class FrmBRSOpRef : Page
    {
        #region DETAILS GRID COLUMN DEFINITIONS

        // Fixed column positions within the detail grid.
        // Column 0 is the serial number.
        // Data columns are therefore at grid indices 1–7 for the editable columns.

        private enum GridCol
        {
            Sn = 0,  // read-only serial number
            Date = 1,  // editable — BoxType.Date
            VchNo = 2,  // editable — BoxType.Text
            Account = 3,  // editable — BoxType.Masters (account picker)
            Amount = 4,  // editable — BoxType.Numeric
            ShortNar = 5,  // editable — BoxType.Text
            InstType = 6,  // editable — BoxType.Masters (fixed list: CHQ., RTGS, NEFT…)
            InstNo = 7,  // editable — BoxType.Text
        }

        #endregion

        #region FIELDS

        private BRSOpRefViewModel viewModel;

        // Tracks how many rows are currently loaded in the grid —
        // used to grow the grid when account populate returns more rows than exist.
        private int currentGridRowCount;

        // Date format used for grid display and parsing.
        private const string dateFormat = "dd-MM-yyyy";

        #endregion

        #region PUBLIC ACCESSOR

        public BRSOpRefViewModel ViewModel => viewModel;

        #endregion

        #region CONSTRUCTOR

        public FrmBRSOpRef()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            viewModel = new BRSOpRefViewModel();
            DataContext = viewModel;

            setupUnclearedEntriesGrid();

            // Wire up the VM's populate + collect callbacks
            viewModel.PopulateGridCallback = populateGrid;
            // Assigned after the grid is set up, so a populate call from the view model always
            // finds the rows and columns in place.
            viewModel.CollectGridDataCallback = collectGridData;

            // Wire VM error messages to PopupService
            viewModel.ShowMessageRequested += (s, message) =>
            {
                // Every validation message from the view model is shown in the same invalid-data
                // popup.
                PopupService.Instance.FieldInvalidMsg(message, "Invalid Data !!");
            };

            // F2 = confirm — works from any editable cell.
            // Using PreviewKeyDown so it intercepts before the grid cell consumes the key.
            PreviewKeyDown += page_PreviewKeyDown;

            Loaded += page_Loaded;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Set focus to the grid once the page has finished loading.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Queued at Loaded priority so the grid exists and can take focus when this runs.
                Keyboard.Focus(GrdUnclearedEntries);
            }), DispatcherPriority.Loaded);
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a bare F2 confirms; Shift+F2, Ctrl+F2 and similar pass through. The key is
            // marked handled even when OkCommand cannot execute, so F2 never reaches the grid
            // cell.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (viewModel?.OkCommand?.CanExecute(null) == true)
                    viewModel.OkCommand.Execute(null);
                e.Handled = true;
            }
        }

        #endregion

        #region GRID SETUP

        private void setupUnclearedEntriesGrid()
        {
            // FIXED columns — no cfg file.

            GrdUnclearedEntries.FixedCols = 1;          // S.N. column is sticky
            // Equals the sum of the eight column widths: 60+120+120+300+120+200+120+120 = 1160.
            GrdUnclearedEntries.GridWidth = 1160d;      // total width of the grid
            GrdUnclearedEntries.GridHeight = 400d;  // total visible height; scrollbar appears when rows exceed this

            var colDefs = new List<GridColDef>
            {
                new GridColDef { Name = "#",               Width = 60 },
                new GridColDef { Name = "Date",            Width = 120, EditorType = "QuaraNex", BoxType = 2, HasList = false },
                new GridColDef { Name = "Vch. No.",        Width = 120, EditorType = "QuaraNex", BoxType = 0, MaxChar = 20, HasList = false },
                new GridColDef { Name = "Account",         Width = 300, EditorType = "QuaraNex", BoxType = 5,
                                 MasterType = MasterConstants.ACC_MAST, RecType = 1, MaxChar = 40, MaxElmt = 10, ShowAllMasters = false, HasList = true, ShowListAtStartup = true},
                new GridColDef { Name = "Amount",          Width = 120, EditorType = "QuaraNex", BoxType = 1, MaxChar = 16, HasList = false },
                new GridColDef { Name = "Short Narration", Width = 200, EditorType = "QuaraNex", BoxType = 0, MaxChar = 40, HasList = false },
                new GridColDef { Name = "Inst. Type",      Width = 120, EditorType = "QuaraNex", BoxType = 4, MaxChar = 15, HasList = true, ShowListAtStartup = true,
                                 FixedListItems = new List<string> { "--N.A.--", "RTGS", "NEFT", "CHQ.", "P.O.", "D.D.",
                                                    "ECS", "A2A", "IMPS", "E-PYMT", "Transfer", "Other", "Wallet", "UPI", "TReDS" } },
                new GridColDef { Name = "Inst. No.",       Width = 120, EditorType = "QuaraNex", BoxType = 0, MaxChar = 25, HasList = false },
            };

            // Hide instrument columns when not needed
            if (!CompSettings.MaintainBankInstrumentDet)
            {
                // A zero width hides the column but keeps it in the grid, so Inst. Type and Inst.
                // No. stay at indices 6 and 7 and GridCol and the hard-coded indices still hold.
                colDefs[6].Width = 0;  // Inst. Type
                colDefs[7].Width = 0;  // Inst. No.
                // Narrower total width while the instrument columns are hidden.
                GrdUnclearedEntries.GridWidth = 1000d;
            }

            // Add the initial rows and load columns
            currentGridRowCount = 10;
            GrdUnclearedEntries.AddRows(currentGridRowCount);

            // Column 0 is left out here, so the seven editors assigned below must line up
            // one-to-one with colDefs[1..7] in the same order.
            GrdUnclearedEntries.LoadColumns(colDefs.GetRange(1, colDefs.Count - 1));  // skip serial col
            GrdUnclearedEntries.SetColumnHeader(0, "#");
            GrdUnclearedEntries.SetColumnWidth(0, 60);

            // Populate serial numbers in column 0
            for (int r = 0; r < currentGridRowCount; r++)
                GrdUnclearedEntries.SetGridText(r, 0, (r + 1).ToString()); // +1 for 1-based serial number! The actual row indices remain 0-based.

            // Assign QuaraNex editors — one per data column
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Date",        BoxType = QuaraNex.InputBoxType.Date        },
                new QuaraNex { Hint = "Enter Vch. No.",    BoxType = QuaraNex.InputBoxType.Text,        MaxChar = 20 },
                new QuaraNex { Hint = "Select Account",    BoxType = QuaraNex.InputBoxType.Masters     },
                new QuaraNex { Hint = "Enter Amount",      BoxType = QuaraNex.InputBoxType.Numeric,     MaxChar = 16 },
                new QuaraNex { Hint = "Enter Narration",   BoxType = QuaraNex.InputBoxType.Text,        MaxChar = 40 },
                new QuaraNex { Hint = "Select Inst. Type", BoxType = QuaraNex.InputBoxType.ListBox     },
                new QuaraNex { Hint = "Enter Inst. No.",   BoxType = QuaraNex.InputBoxType.Text,        MaxChar = 25 },
            };
            // Editor order must match LoadColumns order: Date, Vch. No., Account, Amount,
            // Narration, Inst. Type, Inst. No.
            GrdUnclearedEntries.AssignEditors(editors);

            // Wire grid events
            GrdUnclearedEntries.MyColEntryDone += onColEntryDone;
            GrdUnclearedEntries.MyGridTextChanged += onGridTextChanged;
            GrdUnclearedEntries.ValidateCol += onValidateCol;
            GrdUnclearedEntries.ValidateRow += onValidateRow;
            GrdUnclearedEntries.MyCanEditCol += onCanEditCol;
        }

        private void onColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            switch (e.p_Col)
            {
                case 1: // Date column — default to the beginning date when left blank
                    string dateText = GrdUnclearedEntries.GetGridText(e.p_Row, 1);
                    // A "0" is treated as blank, the same as empty text.
                    if (string.IsNullOrEmpty(dateText) || dateText == "0")
                        GrdUnclearedEntries.SetGridText(e.p_Row, 1,
                            CompSettings.BegDate.ToString(dateFormat));
                    break;

                case 6: // Inst. Type changed — blank out Inst. No. if type becomes N.A.
                    var instType = CommonFnc.instrumentStr2Type(GrdUnclearedEntries.GetGridText(e.p_Row, 6));
                    // Clearing Inst. No. here keeps it consistent with onCanEditCol, which refuses
                    // editing column 7 while the type is N.A.
                    if (instType == 0)  // 0 = N.A.
                        GrdUnclearedEntries.SetGridText(e.p_Row, 7, string.Empty);
                    break;
            }
        }

        private void onGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (e.p_Col == 4) // Amount column — recalculate running total
                updateTotalAmount();
        }

        private void updateTotalAmount()
        {
            double total = 0;
            for (int r = 0; r < currentGridRowCount; r++)
            {
                string amtStr = GrdUnclearedEntries.GetGridText(r, 4);
                // Text that does not parse is left out of the total, and Math.Abs makes a typed
                // -50 count as 50. For example, "100" and "-50" give "150.00".
                if (double.TryParse(amtStr, out double amt))
                    total += Math.Abs(amt);
            }
            // Always two decimals; for example, 150 becomes "150.00".
            viewModel.TotalAmount = total.ToString("F2");
        }

        // Delegates column validation to the vm
        private void onValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            string val = GrdUnclearedEntries.GetGridText(e.p_RowNo, e.p_ColNo);

            switch (e.p_ColNo)
            {
                case 3:
                    // Account column.
                    // GetActiveEditorText() returns the live QuaraNex mid-type value.
                    // Falls back to GetGridText when there is no active editor text.
                    string typedAccount = GrdUnclearedEntries.GetActiveEditorText() ?? val;

                    if (string.IsNullOrWhiteSpace(typedAccount))
                    {
                        // No error message is set; the cell stays put and its account list is
                        // shown again instead.
                        e.Cancel = true;
                        reopenColumnList(3);
                        break;
                    }

                    if (!viewModel.ValidateAccount(typedAccount, out string acctErr))
                    {
                        e.Cancel = true;
                        e.ErrorMessage = acctErr;
                    }
                    break;

                case 4: // Amount column.
                    if (!viewModel.ValidateAmount(val, out string amtErr))
                    {
                        e.Cancel = true;
                        e.ErrorMessage = amtErr;
                    }
                    break;

                case 6:
                case 7:
                    // Inst. Type must NOT be blank — the user must explicitly select
                    // one of the fixed list items.
                    if (e.p_ColNo == 6 && string.IsNullOrWhiteSpace(GrdUnclearedEntries.GetActiveEditorText() ?? val)) // using the active editor text or GetGridText as fallback for reading the typed Inst. Type value
                    {
                        e.Cancel = true;
                        reopenColumnList(6);
                        break;
                    }

                    // Use active editor text as fallback — same reason as Account column.
                    string instTypeStr = e.p_ColNo == 6
                        ? (GrdUnclearedEntries.GetActiveEditorText() ?? GrdUnclearedEntries.GetGridText(e.p_RowNo, 6))
                        : GrdUnclearedEntries.GetGridText(e.p_RowNo, 6);
                    string instNoStr = e.p_ColNo == 7
                        ? (GrdUnclearedEntries.GetActiveEditorText() ?? GrdUnclearedEntries.GetGridText(e.p_RowNo, 7))
                        : GrdUnclearedEntries.GetGridText(e.p_RowNo, 7);
                    if (!viewModel.ValidateInstrument(
                        instTypeStr,
                        instNoStr,
                        isBlankRow(e.p_RowNo), out string instErr))
                    {
                        e.Cancel = true;
                        e.ErrorMessage = instErr;
                    }
                    break;
            }
        }

        // Re-shows the column's auto-complete list when validation blocks a move
        // away because the cell is empty.  Dispatched at Background priority so
        // it fires AFTER the grid's own validate-and-stay handler has completed.
        // dataCol is the column's index in the editor arrays (0-based EXCLUDING
        // the row-number column), so we subtract FixedCols before calling
        // GetEditor().
        private void reopenColumnList(int displayCol)
        {
            // FixedCols is 1, so display column 3 maps to editor 2 (Account) and display column 6
            // maps to editor 5 (Inst. Type).
            int dataCol = displayCol - GrdUnclearedEntries.FixedCols;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var editor = GrdUnclearedEntries.GetEditor(dataCol);
                editor?.ShowList(false);
            }), DispatcherPriority.Background);
        }

        // A row where every field is blank is a VALID empty row
        // and must never block focus from leaving a column.
        private void onValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
            // Rows with all seven data columns blank pass without any checks, so unused rows never
            // block navigation.
            if (isBlankRow(e.p_RowNo)) return;  // empty row — always valid

            string date = GrdUnclearedEntries.GetGridText(e.p_RowNo, 1);
            string amtStr = GrdUnclearedEntries.GetGridText(e.p_RowNo, 4);

            if (string.IsNullOrEmpty(date))
            {
                e.Cancel = true; e.ErrorMessage = "Date cannot be blank."; return;
            }
            // The amount must parse and be greater than zero at row level, even though the total
            // uses absolute values.
            if (!double.TryParse(amtStr, out double amt) || amt <= 0)
            {
                e.Cancel = true; e.ErrorMessage = "Invalid Amount."; return;
            }
        }

        private void onCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            if (e.ColNo == 7)
            {
                var instType = CommonFnc.instrumentStr2Type(
                    GrdUnclearedEntries.GetGridText(e.RowNo, 6));
                if (instType == 0) // N.A. — disallow Inst. No. editing
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Column 0 always holds a serial number, so only columns 1 to 7 decide blankness. Hidden
        /// instrument columns still count.
        /// </summary>
        private bool isBlankRow(int row)
        {
            // skip i=0 (row number column) — start from actual data columns (1~7)
            for (int i = 1; i <= 7; i++)
                if (!string.IsNullOrWhiteSpace(GrdUnclearedEntries.GetGridText(row, i)))
                    return false;

            return true;
        }

        #endregion

        #region POPULATE & COLLECT CALLBACKS
        // These are called by BRSOpRefViewModel.
        // They bridge VM data ↔ grid UI.

        public void populateGrid(List<OpDetailDTO> dataSource)
        {
            // A null or empty source leaves the grid untouched. When the source is shorter than
            // the grid, rows past dataSource.Count keep their current text.
            if (dataSource == null || dataSource.Count == 0) return;

            // Grow grid if more rows were returned than we have loaded
            if (dataSource.Count > currentGridRowCount)
            {
                // The grid only ever grows. With 10 rows loaded and 14 entries, 4 rows are added
                // and the count becomes 14. Serial numbers are then rewritten for every row,
                // including the new ones.
                GrdUnclearedEntries.AddRows(dataSource.Count - currentGridRowCount);
                currentGridRowCount = dataSource.Count;

                // Re-apply serial numbers after grow
                for (int r = 0; r < currentGridRowCount; r++)
                    GrdUnclearedEntries.SetGridText(r, 0, (r + 1).ToString());
            }

            for (int i = 0; i < dataSource.Count; i++)
            {
                var e = dataSource[i];

                GrdUnclearedEntries.SetGridText(i, 1, e.EntryDate?.ToString(dateFormat) ?? string.Empty);
                GrdUnclearedEntries.SetGridText(i, 2, e.VchNo ?? string.Empty);
                GrdUnclearedEntries.SetGridText(i, 3, e.MasterName2 ?? string.Empty);   // account name
                // The absolute value is displayed because collectGridData reapplies the sign from
                // ChequesType.
                GrdUnclearedEntries.SetGridText(i, 4, Math.Abs(e.OpAmount).ToString("F2"));
                GrdUnclearedEntries.SetGridText(i, 5, e.ShortNar ?? string.Empty);
                // I1 holds the instrument type code and C1 the instrument number; collectGridData
                // converts them back the same way.
                GrdUnclearedEntries.SetGridText(i, 6, CommonFnc.instrumentType2Str(e.I1, false));  // int → display string
                GrdUnclearedEntries.SetGridText(i, 7, e.C1 ?? string.Empty);
            }

            updateTotalAmount();
        }

        public List<OpDetailDTO> collectGridData()
        {
            // Reads every non-blank grid row into a DTO list.

            var entries = new List<OpDetailDTO>();
            double totalAmount = 0;

            for (int r = 0; r < currentGridRowCount; r++)
            {
                // Blank rows are skipped, but SrNo keeps the grid position. With rows 1 and 3
                // filled, the DTOs carry SrNo 1 and 3, not 1 and 2.
                if (isBlankRow(r)) continue;

                var dto = new OpDetailDTO
                {
                    SrNo = r + 1,
                    MasterName1 = viewModel.MasterName1 ?? string.Empty,
                    MasterName2 = GrdUnclearedEntries.GetGridText(r, (int)GridCol.Account)?.Trim() ?? string.Empty,
                    VchNo = GrdUnclearedEntries.GetGridText(r, (int)GridCol.VchNo)?.Trim() ?? string.Empty,
                    ShortNar = GrdUnclearedEntries.GetGridText(r, (int)GridCol.ShortNar)?.Trim() ?? string.Empty,
                    Type = viewModel.ChequesType, // banking type based on the type of entries being added/edited
                };

                // Date
                if (DateTime.TryParseExact(
                    GrdUnclearedEntries.GetGridText(r, (int)GridCol.Date)?.Trim(),
                    dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                {
                    // Set only when the text matches dd-MM-yyyy exactly under the invariant
                    // culture. Otherwise EntryDate keeps the DTO's default.
                    dto.EntryDate = date;
                }

                // Amount
                if (double.TryParse(GrdUnclearedEntries.GetGridText(r, (int)GridCol.Amount)?.Trim(), out var amt))
                {
                    // Sign is decided by ChequesType, not by the grid: with ChequesType 1, a grid
                    // amount of 250 is stored as -250; any other type stores +250. populateGrid
                    // shows Math.Abs again, so the sign never reaches the grid.
                    dto.OpAmount = viewModel.ChequesType == 1 ? -Math.Abs(amt) : Math.Abs(amt);
                    totalAmount += Math.Abs(amt);
                }

                // Instrument type and number
                dto.I1 = CommonFnc.instrumentStr2Type(GrdUnclearedEntries.GetGridText(r, (int)GridCol.InstType)?.Trim() ?? string.Empty);
                dto.C1 = GrdUnclearedEntries.GetGridText(r, (int)GridCol.InstNo)?.Trim() ?? string.Empty;

                entries.Add(dto);
            }

            // Overwrites the running total with the sum of only the collected rows, so the shown
            // total matches what is returned.
            viewModel.TotalAmount = totalAmount.ToString("F2");
            return entries;
        }

        #endregion
    }
}
