/*
 * Edits a voucher's sub-ledger lines in a BusyGrid of 100 fixed rows. Column 0 holds the row
 * number, and columns 1 to 3 hold Account, Amount and Narration. Grid events are the only link
 * between the grid and SubLedgerDetViewModel.SubLedgerItems: text changes are written into the
 * item at the same row index, and the list grows on demand. Finishing a cell, or moving to another
 * row, asks the view model to refresh the shown account balance. Column validation rejects
 * accounts that fail ValidateSubLedgerAccount and amounts below zero. The constructor order
 * matters, because the view model must exist before the grid is built and filled from it.
 */
using Microsoft.Web.WebView2.Core;
using Controller.Helpers;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class SubLedgerDet : Page
    {
        private SubLedgerDetViewModel _viewModel;

        public SubLedgerDetViewModel ViewModel => _viewModel;

        /// <summary>
        /// The parameterless form opens in popup mode.
        /// </summary>
        public SubLedgerDet() : this(true)
        { // Default constructor for desktop/popup mode
        }

        public SubLedgerDet(bool isPopupMode)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            // The view model is created before the grid is built because LoadDataToGrid reads its
            // SubLedgerItems.
            _viewModel = new SubLedgerDetViewModel(isPopupMode);
            DataContext = _viewModel;

            // Wire up events
            wireEvents();

            // Setup grid columns
            SetupSubLedgerGrid();

            // Load data into grid
            LoadDataToGrid();

            // Deferring to Input priority lets the rest of the load work run before the grid takes
            // both logical and keyboard focus.
            Loaded += (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    grdSubLedger.Focus();
                    System.Windows.Input.Keyboard.Focus(grdSubLedger);
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        /// <summary>
        /// AccountName is set only after the chained constructor has run, so the grid has already
        /// been loaded before the account is known.
        /// </summary>
        public SubLedgerDet(string accountName) : this(false) // For page navigation mode
        {
            _viewModel.AccountName = accountName;
        }

        private void wireEvents()
        {
            // Page events
            PreviewKeyDown += page_PreviewKeyDown;

            // Grid events
            grdSubLedger.MyGridTextChanged += GrdSubLedger_MyGridTextChanged;
            // All these handlers are attached before the grid is filled, so the SetGridText calls
            // made while loading may already raise them.
            grdSubLedger.MyColEntryDone += GrdSubLedger_MyColEntryDone;
            grdSubLedger.ValidateRow += GrdSubLedger_ValidateRow;
            grdSubLedger.ValidateCol += GrdSubLedger_ValidateCol;
            grdSubLedger.MyGotFocus += GrdSubLedger_MyGotFocus;
            grdSubLedger.MyLostFocus += GrdSubLedger_MyLostFocus;
            grdSubLedger.MyRowDeleted += GrdSubLedger_MyRowDeleted;
            grdSubLedger.MyRowChanged += GrdSubLedger_MyRowChanged;
            grdSubLedger.RowColChange += GrdSubLedger_RowColChange;
            grdSubLedger.MyCanDeleteRow += GrdSubLedger_MyCanDeleteRow;
            grdSubLedger.MyCanInsertRow += GrdSubLedger_MyCanInsertRow;
            grdSubLedger.MyCanEditCol += GrdSubLedger_MyCanEditCol;
        }

        private void SetupSubLedgerGrid()
        {
            // Column 0 is the fixed row-number column. The three definitions below become grid
            // columns 1, 2 and 3, which every handler in this page indexes directly.
            grdSubLedger.FixedCols = 1;
            grdSubLedger.GridWidth = 600;
            grdSubLedger.GridHeight = 360;

            // Define columns
            var cols = new List<GridColDef>
            {
                new GridColDef
                {
                    Name = "Account",
                    Width = 250,
                    EditorType = "QuaraNex",
                    Hint = "Enter Account",
                    HasList = true,
                    BoxType = 5, // Select (QuaraNex)
                    MaxChar = 40,
                    MasterType = MasterConstants.ACC_MAST, // SubLedger
                    RecType = 103, // RecordType.SubAccount
                    MaxElmt = 10,
                    ShowAllMasters = false,
                    ShowListAtStartup = true
                },
                new GridColDef
                {
                    Name = "Amount",
                    Width = 120,
                    EditorType = "QuaraNex",
                    Hint = "Enter Amount",
                    HasList = false,
                    BoxType = 1, // Amount
                    MaxDecimal = 2
                },
                new GridColDef
                {
                    Name = "Narration",
                    Width = 150,
                    EditorType = "QuaraNex",
                    Hint = "Enter Narration",
                    HasList = false,
                    BoxType = 0, // General
                    MaxChar = 100
                }
            };

            // Add rows and load columns
            grdSubLedger.AddRows(100);
            // The row count of 100 is repeated in the numbering loop, LoadDataToGrid and
            // ReloadGrid. All of them must change together.
            grdSubLedger.LoadColumns(cols);

            // Set column headers
            grdSubLedger.SetColumnHeader(0, "#");
            // Headers and widths are set after LoadColumns, because column 0 is addressed by index
            // only once the columns exist.
            grdSubLedger.SetColumnWidth(0, 50);

            // Pre-populate SN column (column 0) with row numbers
            for (int row = 0; row < 100; row++)
            {
                // Row index 0 shows "1", and row 99 shows "100".
                grdSubLedger.SetGridText(row, 0, (row + 1).ToString());
            }

            // Assign editors
            var editors = new List<Presentation.Controls.QuaraNex>
            {
                new Presentation.Controls.QuaraNex { Hint = "Enter Account" },
                new Presentation.Controls.QuaraNex { Hint = "Enter Amount" },
                new Presentation.Controls.QuaraNex { Hint = "Enter Narration" }
            };
            // Editors are listed in the same order as the column definitions: Account, Amount,
            // Narration.
            grdSubLedger.AssignEditors(editors);
        }

        private void LoadDataToGrid()
        {
            // Items beyond row 100 are never shown. Items with no account and a zero amount are
            // skipped, so their rows keep whatever text is already in the grid.
            if (_viewModel == null || _viewModel.SubLedgerItems == null)
                return;

            // Load existing data from ViewModel into grid
            for (int i = 0; i < _viewModel.SubLedgerItems.Count && i < 100; i++)
            {
                var item = _viewModel.SubLedgerItems[i];

                if (!string.IsNullOrEmpty(item.Account) || item.Amount != 0)
                {
                    grdSubLedger.SetGridText(i, 1, item.Account ?? "");
                    // Amounts are written with two decimals, so 1234.5 appears as "1234.50".
                    grdSubLedger.SetGridText(i, 2, item.Amount.ToString("F2"));
                    grdSubLedger.SetGridText(i, 3, item.Narration ?? "");
                }
            }
        }

        /// <summary>
        /// Blanking columns 1 to 3 first means rows whose items are now empty or gone do not keep
        /// stale text, since LoadDataToGrid only writes non-empty items.
        /// </summary>
        public void ReloadGrid()
        {
            // Clear grid first (except SN column)
            for (int i = 0; i < 100; i++)
            {
                grdSubLedger.SetGridText(i, 1, ""); // Account
                grdSubLedger.SetGridText(i, 2, ""); // Amount
                grdSubLedger.SetGridText(i, 3, ""); // Narration
                                                    // SN column (0) stays with its current values
            }

            // Load data again
            LoadDataToGrid();
        }

        #region BusyGrid Event Handlers

        /// <summary>
        /// The grid row index is used directly as the index into SubLedgerItems, so the list must
        /// stay aligned with the grid rows.
        /// </summary>
        private void GrdSubLedger_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int row = e.p_Row;
            int col = e.p_Col;
            string content = e.p_Contents;

            if (_viewModel == null)
                return;

            // Ensure ViewModel has enough items
            while (_viewModel.SubLedgerItems.Count <= row)
            {
                var newItem = new SubLedgerItem { SN = _viewModel.SubLedgerItems.Count + 1 };
                // Subscribe to Amount changes for auto-calculation
                newItem.PropertyChanged += (s, ev) =>
                {
                    if (ev.PropertyName == nameof(SubLedgerItem.Amount))
                    {
                        _viewModel.RecalculateTotals();
                    }
                };
                _viewModel.SubLedgerItems.Add(newItem);
            }

            var item = _viewModel.SubLedgerItems[row];

            // Update ViewModel based on column
            switch (col)
            {
                case 1: // Account
                    item.Account = content;
                    break;

                case 2: // Amount
                    // Text that does not parse, or an empty cell, counts as zero, so the totals
                    // match what the grid shows.
                    item.Amount = decimal.TryParse(content, out decimal amount) ? amount : 0;
                    break;

                case 3: // Narration
                    item.Narration = content;
                    break;
            }
        }

        /// <summary>
        /// The cell value is read back from the grid rather than taken from the event, so it
        /// reflects the final committed text.
        /// </summary>
        private void GrdSubLedger_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            if (_viewModel == null)
                return;

            int row = e.p_Row;
            int col = e.p_Col;
            string value = grdSubLedger.GetGridText(row, col);

            switch (col)
            {
                case 1: // Account - Update balance display
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Update current balance
                        _viewModel.UpdateSubAccCurBal(value, _viewModel.VchDate, _viewModel.VchCode);
                    }
                    break;

                case 2: // Amount - Recalculate totals
                    // Totals are recalculated even for a blank row. The balance update below is
                    // skipped when BlankEntry reports the row as blank.
                    _viewModel.RecalculateTotals();

                    // Also update balance for current row's account
                    if (_viewModel.BlankEntry(row)) return;

                    string account = grdSubLedger.GetGridText(row, 1);
                    if (!string.IsNullOrEmpty(account))
                    {
                        double amt = 0;
                        if (double.TryParse(value, out double parsedAmt))
                        {
                            // When AmountType is 1, the parsed value goes through
                            // CommonFnc.forceNegative before the balance update. Text that does
                            // not parse sends 0.
                            amt = _viewModel.AmountType == 1 ? CommonFnc.forceNegative(parsedAmt) : parsedAmt;
                        }
                        _viewModel.UpdateSubAccCurBal(account, _viewModel.VchDate, _viewModel.VchCode, amt);
                    }
                    break;
            }
        }

        private void GrdSubLedger_ValidateRow(object sender, BusyGrid.ValidateRowEventArgs e)
        {
        }

        /// <summary>
        /// An empty account cell is not checked here. A failing check sets Cancel and ErrorMessage
        /// on the event and also shows a message box.
        /// </summary>
        private void GrdSubLedger_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            if (_viewModel == null)
                return;

            int row = e.p_RowNo;
            int col = e.p_ColNo;
            string value = grdSubLedger.GetGridText(row, col);

            switch (col)
            {
                case 1: // Account
                    if (!string.IsNullOrEmpty(value))
                    {
                        string errorMsg;
                        if (!_viewModel.ValidateSubLedgerAccount(value, out errorMsg))
                        {
                            e.Cancel = true;
                            e.ErrorMessage = errorMsg;
                            MessageBox.Show(errorMsg, "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    break;

                case 2: // Amount
                    // Only text that parses as a number is range-checked. "-5" is rejected, while
                    // "abc" passes this check and the text-changed handler counts it as zero.
                    if (decimal.TryParse(value, out decimal amount))
                    {
                        if (amount < 0)
                        {
                            e.Cancel = true;
                            e.ErrorMessage = "Amount cannot be negative";
                            MessageBox.Show(
                                "Amount cannot be negative",
                                "Validation Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning
                            );
                        }
                    }
                    break;
            }
        }

        private void GrdSubLedger_MyGotFocus(object sender, EventArgs e)
        {
        }

        private void GrdSubLedger_MyLostFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The item at the deleted row's index is removed, and the SN values of later items are
        /// renumbered. For example, deleting index 2 of five items turns SN 4 and 5 into 3 and 4.
        /// Rows past the end of the list change nothing.
        /// </summary>
        private void GrdSubLedger_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            if (_viewModel != null && e.RowNo < _viewModel.SubLedgerItems.Count)
            {
                _viewModel.SubLedgerItems.RemoveAt(e.RowNo);

                // Renumber remaining items
                for (int i = e.RowNo; i < _viewModel.SubLedgerItems.Count; i++)
                {
                    _viewModel.SubLedgerItems[i].SN = i + 1;
                }

                _viewModel.RecalculateTotals();
                // The balance is cleared because it belonged to the deleted row's account.
                _viewModel.CurrentBalance = "";
            }
        }

        private void GrdSubLedger_MyRowChanged(object sender, BusyGrid.MyRowChangedEventArgs e)
        {
            if (_viewModel == null) return;

            // Update current balance for new row
            string account = grdSubLedger.GetGridText(e.NewRowNo, 1);
            if (!string.IsNullOrEmpty(account))
            {
                // The balance shown follows the account of the row just entered. A row without an
                // account leaves the previous balance in place.
                _viewModel.UpdateSubAccCurBal(account, _viewModel.VchDate, _viewModel.VchCode);
            }
        }

        private void GrdSubLedger_RowColChange(object sender, BusyGrid.RowColChangeEventArgs e)
        {
            if (_viewModel == null) return;

            // Update balance when row changes
            if (e.NewRow != e.OldRow)
            {
                string account = grdSubLedger.GetGridText(e.NewRow, 1);
                if (!string.IsNullOrEmpty(account))
                {
                    _viewModel.UpdateSubAccCurBal(account, _viewModel.VchDate, _viewModel.VchCode);
                }
            }
        }

        private void GrdSubLedger_MyCanDeleteRow(object sender, BusyGrid.MyCanDeleteRowEventArgs e)
        {
            // Deleting, inserting and editing are allowed in every row and column.
            e.Cancel = false;
        }

        private void GrdSubLedger_MyCanInsertRow(object sender, BusyGrid.MyCanInsertRowEventArgs e)
        {
            e.Cancel = false;
        }

        private void GrdSubLedger_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            e.Cancel = false;
        }

        #endregion

        #region Page Event Handlers

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Trigger OK action
                if (_viewModel?.OkCommand?.CanExecute(null) == true)
                {
                    // F2 is marked handled even when OkCommand cannot execute, so it never reaches
                    // other handlers.
                    _viewModel.OkCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // This is WPF's frame navigation service, not the application's own service. In
                // page mode it goes back; when there is nowhere to go back to, as in a popup, the
                // host window is closed.
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (navService != null && navService.CanGoBack)
                    navService.GoBack();
                else
                    Window.GetWindow(this)?.Close();

                e.Handled = true;
            }
        }
        #endregion
    }
}
