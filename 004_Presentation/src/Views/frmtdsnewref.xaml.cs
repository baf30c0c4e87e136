/*
 * Hosts a page where the user picks a category in a list-backed box and enters deduction rows in a
 * grid, with all data kept in a view model (`vm`). The constructor attaches `vm`, grid and
 * keyboard handlers and sets up the category box. `page_Loaded` then builds the grid once, fills
 * it from `vm.DeductionRows` and subscribes to row and collection change events; `page_Unloaded`
 * detaches those handlers again. Grid edit events go to `vm` methods first, and the affected row
 * or the whole grid is then repainted from model data. Whether the four cess columns exist depends
 * on `CompSettings.TDSEnableSHECess`, which moves the Total Tax column between index 9 and 13.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Controller.Constants;
using Controller.Helpers;
using Presentation.Controls;
using Presentation.ViewModels;

// ***************************************************************************
// Code Behind: frmTDSNewRef.xaml.cs
//
// Column layout:
//
//   col 0  = # (sequence)
//   col 1  = Ref. No.
//   col 2  = Exp. Amt.
//   col 3  = TDS Ded. On (EntryDate)
//   col 4  = Exp. Date (DateOfCredit)
//   col 5  = TDS %
//   col 6  = TDS Amt.
//   col 7  = Sur. %
//   col 8  = Sur. Amt.
//   col 9  = E. Cess %      (when TDSEnableSHECess)
//   col 10 = E. Cess Amt.   (when TDSEnableSHECess)
//   col 11 = S. Cess %      (when TDSEnableSHECess)
//   col 12 = S. Cess Amt.   (when TDSEnableSHECess)
//   col 13 = Total Tax      (when TDSEnableSHECess)
//
// Total Tax sits in col 9 when the cess columns are off, else in col 13.
// ***************************************************************************
namespace Presentation.Views
{

    public partial class frmTDSNewRef : Page
    {
        #region Columns

        /// <summary>
        /// Grid column indexes shared by grid setup, loading, repainting and blanking; they must
        /// match the order in which `initializeGrid` builds its column list.
        /// </summary>
        const int COL_SRNO = 0;
        const int COL_REFNO = 1;
        const int COL_VCHAMT = 2;
        const int COL_ENTRY_DATE = 3;
        const int COL_DATE_OF_CREDIT = 4;
        const int COL_TDS_PCT = 5;
        const int COL_TDS_AMT = 6;
        const int COL_SUR_PCT = 7;
        const int COL_SUR_AMT = 8;
        const int COL_CESS_PCT = 9;
        const int COL_CESS_AMT = 10;
        const int COL_SHE_PCT = 11;
        const int COL_SHE_AMT = 12;
        const int COL_TOTAL_WITH_SHECESS = 13;
        /// <summary>
        /// Shares index 9 with `COL_CESS_PCT`; each method picks one of the two total constants
        /// from `TDSEnableSHECess`, so the two are never used on the same layout.
        /// </summary>
        const int COL_TOTAL_WITHOUT_SHECESS = 9;

        #endregion

        #region Fields

        /// <summary>
        /// Set on the first close request and never reset, so `GoBack` runs at most once for this
        /// page instance.
        /// </summary>
        bool _isClosing;
        /// <summary>
        /// Loaded can fire more than once for a page, and this flag keeps rows and columns from
        /// being added a second time.
        /// </summary>
        bool _gridInitialized;
        /// <summary>
        /// Number of grid rows actually created; it bounds display blanking and is the base from
        /// which capacity growth adds rows.
        /// </summary>
        int _gridRowCount;
        /// <summary>
        /// True when `vm` already had a category at load; it keeps the category box locked even
        /// after it loses focus.
        /// </summary>
        bool _categoryPreset;

        public frmTDSNewRefViewModel vm { get; set; }

        #endregion

        #region Page Entry

        /// <summary>
        /// Passing null makes the other constructor create its own view model.
        /// </summary>
        public frmTDSNewRef() : this(null) { }

        public frmTDSNewRef(frmTDSNewRefViewModel injected)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupTDSCategoryCard);
            Services.ThemeManager.Attach(LstTDSCategory);

            // `vm` must be set before `initializeControls` runs, because that method reads
            // `vm.TDSCategoryList`.
            vm = injected ?? new frmTDSNewRefViewModel();
            DataContext = vm;

            vm.RequestClose += vm_RequestClose;
            vm.GridCapacityChanged += vm_GridCapacityChanged;
            vm.RowDisplayBlankRequested += vm_RowDisplayBlankRequested;

            Loaded += page_Loaded;
            Unloaded += page_Unloaded;
            PreviewKeyDown += page_PreviewKeyDown;

            // grid event wiring
            GrdTDSDeduction.MyGridTextChanged += GrdTDSDeduction_MyGridTextChanged;
            GrdTDSDeduction.MyColEntryDone += GrdTDSDeduction_MyColEntryDone;
            GrdTDSDeduction.MyCanEditCol += GrdTDSDeduction_MyCanEditCol;
            GrdTDSDeduction.MyRowDeleted += GrdTDSDeduction_MyRowDeleted;
            GrdTDSDeduction.ValidateCol += GrdTDSDeduction_ValidateCol;

            // Runs after `DataContext` is assigned, so the list box gets the view model's category
            // list as its source.
            initializeControls();
        }

        /// <summary>
        /// Passes straight through to the view model. In popup mode a close request does not
        /// navigate back.
        /// </summary>
        public bool IsHostedAsPopup
        {
            get { return vm.IsPopupMode; }
            set { vm.IsPopupMode = value; }
        }

        #endregion

        #region Initialization

        private void initializeControls()
        {
            LstTDSCategory.Visibility = Visibility.Visible;

            // TDS Category QuaraNex wiring (BoxType 4 = Fixed list)
            TxtTDSCategory.BoxType = 4;
            TxtTDSCategory.MaxChar = 40;
            TxtTDSCategory.MaxElmt = 8;
            TxtTDSCategory.MasterType = MasterConstants.TDS_MAST;
            // The items source is set before `UpdateListBox`, so the box is linked to a list that
            // already has its data.
            LstTDSCategory.ItemsSource = vm.TDSCategoryList;
            TxtTDSCategory.UpdateListBox(LstTDSCategory);
            TxtTDSCategory.ShowListAtStartup = false;
            TxtTDSCategory.ValidateEntry += TxtTDSCategory_ValidateEntry;

            // TDS Reason / Cert No
            TxtReason.BoxType = 0;
            TxtCertificateNo.BoxType = 0;

            // caption-aware labels
            string cap = Controller.Constants.CompSettings.TDSCaption;
            // Label text is built from the configured caption; the category label gets a separate
            // red "*" run after the caption text.
            LblTDSApplicable.Text = cap + " Applicable";
            LblTDSCategory.Inlines.Clear();
            LblTDSCategory.Inlines.Add(new Run(cap + " Category "));
            LblTDSCategory.Inlines.Add(new Run("*") { Foreground = Brushes.Red });
            LblRoundOffNote.Text = "(All values must be rounded off as required in " + cap + " return.)";
        }

        #endregion

        #region Page Lifecycle

        void vm_RequestClose(object sender, EventArgs e)
        {
            // Guards against repeated close requests, such as a command firing twice.
            if (_isClosing) return;
            _isClosing = true;
            // Only page-hosted instances navigate back; a popup host is left to close itself.
            if (vm == null || !vm.IsPopupMode)
                Services.NavigationService.Instance.GoBack();
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is taken from `vm` on each load.
            Title = vm.Title;
            // Removing before adding leaves exactly one subscription each, whether the
            // constructor's subscription is still present or `page_Unloaded` removed it before a
            // reload.
            vm.RequestClose -= vm_RequestClose;
            vm.RequestClose += vm_RequestClose;
            vm.GridCapacityChanged -= vm_GridCapacityChanged;
            vm.GridCapacityChanged += vm_GridCapacityChanged;
            vm.RowDisplayBlankRequested -= vm_RowDisplayBlankRequested;
            vm.RowDisplayBlankRequested += vm_RowDisplayBlankRequested;
            // `initializeGrid` must run before `loadDataToGrid`, because the cells written by the
            // load only exist once rows and columns are added.
            initializeGrid();
            loadDataToGrid();

            // Added on every load and removed in `page_Unloaded`, so it stays single across
            // reloads.
            TxtTDSCategory.MyGotFocus += TxtTDSCategory_SuppressListOnFocus;

            // A non-blank category at load time means the record already has one, so the box is
            // locked and its arrow hidden.
            _categoryPreset = vm != null && !CommonFnc.BlankStr(vm.TDSCategory);

            if (_categoryPreset)
            {
                string cap = Controller.Constants.CompSettings.TDSCaption;
                TxtTDSCategory.CanBeChanged = false;
                TxtTDSCategory.CantChangeMsg = cap + " Category can not be changed";
                // A preset Category is locked, so its dropdown arrow is hidden.
                hideDropdownArrow(TxtTDSCategory);
            }

            // Focus the Category box instead of the grid.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Queued through the dispatcher at Input priority so the focus call runs after the
                // current Loaded handling finishes rather than inside it.
                TxtTDSCategory.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);

            // Collection changes reload the whole grid, while property changes on each existing
            // row repaint just that row.
            if (vm.DeductionRows is System.Collections.Specialized.INotifyCollectionChanged incc)
                incc.CollectionChanged += DeductionRows_CollectionChanged;
            foreach (var r in vm.DeductionRows)
                r.PropertyChanged += DeductionRow_PropertyChanged;
        }

        private void page_Unloaded(object sender, RoutedEventArgs e)
        {
            // `vm` is normally set by the constructor; this check keeps the detaching below from
            // throwing.
            if (vm == null) return;

            vm.RequestClose -= vm_RequestClose;
            vm.GridCapacityChanged -= vm_GridCapacityChanged;
            vm.RowDisplayBlankRequested -= vm_RowDisplayBlankRequested;

            if (TxtTDSCategory != null)
                TxtTDSCategory.MyGotFocus -= TxtTDSCategory_SuppressListOnFocus;

            // Mirrors the subscriptions made in `page_Loaded`, so a page that is loaded again does
            // not receive each event twice.
            if (vm.DeductionRows is System.Collections.Specialized.INotifyCollectionChanged incc)
                incc.CollectionChanged -= DeductionRows_CollectionChanged;
            foreach (var r in vm.DeductionRows)
                r.PropertyChanged -= DeductionRow_PropertyChanged;
        }

        /// <summary>
        /// Blanks the displayed data cells of the given row in place (display only).
        /// </summary>
        private void vm_RowDisplayBlankRequested(object sender, int rowIdx)
        {
            // Indexes outside the created rows are ignored. The loop starts at column 1, so the
            // "#" sequence number stays; with cess off it clears columns 1 to 9.
            if (rowIdx < 0 || rowIdx >= _gridRowCount) return;
            int lastCol = CompSettings.TDSEnableSHECess ? COL_TOTAL_WITH_SHECESS : COL_TOTAL_WITHOUT_SHECESS;
            for (int c = 1; c <= lastCol; c++)
                GrdTDSDeduction.SetGridText(rowIdx, c, "");
        }

        private void vm_GridCapacityChanged(object sender, int newCapacity)
        {
            // Capacity only grows; a smaller or equal value leaves the grid unchanged.
            if (newCapacity <= _gridRowCount) return;
            // For example, with `_gridRowCount` = 10 and `newCapacity` = 15, five rows are added
            // and numbered 11 to 15.
            int added = newCapacity - _gridRowCount;
            GrdTDSDeduction.AddRows(added);
            for (int r = _gridRowCount; r < newCapacity; r++)
            {
                GrdTDSDeduction.SetGridText(r, COL_SRNO, (r + 1).ToString());
                // New grid rows that already have a model row behind them get the same per-row
                // repaint subscription as the rows present at load.
                if (r < vm.DeductionRows.Count)
                    vm.DeductionRows[r].PropertyChanged += DeductionRow_PropertyChanged;
            }
            _gridRowCount = newCapacity;
            // Refills all rows so the new rows show their model data.
            loadDataToGrid();
        }

        #endregion

        #region Grid Setup

        private void initializeGrid()
        {
            // Setting the flag before any work means a second call returns even if this one is
            // still partway through.
            if (_gridInitialized) return;
            _gridInitialized = true;

            bool sheCess = Controller.Constants.CompSettings.TDSEnableSHECess;
            GrdTDSDeduction.FixedCols = 1;

            // The wider grid leaves room for the four extra cess columns.
            GrdTDSDeduction.GridWidth = sheCess ? 1700 : 1300;
            GrdTDSDeduction.GridHeight = 260;

            int pctDecPlaces = 2;             // % fields: 2 decimals
            int amtDecPlaces = Controller.Constants.CompSettings.CurDecimal;
            // Six characters fit a rate such as "999.99", which matches the two percent decimals.
            int pctMaxChar = 6;                // e.g. "999.99"

            // List index equals grid column index: `cols[0]` is "#" and `cols[1]` onward are the
            // data columns, in the order given by the `COL_` constants.
            var cols = new System.Collections.Generic.List<Presentation.Data.GridColDef>
            {
                // col 0 # kept separate
                new Presentation.Data.GridColDef { Name = "#", Width = 50 },

                // cols 1..N: data columns
                new Presentation.Data.GridColDef { Name = "Ref. No.",       Width = 130, BoxType = 0,  MaxChar = 25 },
                new Presentation.Data.GridColDef { Name = "Exp. Amt.",      Width = 120, BoxType = 1,  MaxDecimal = amtDecPlaces },
                new Presentation.Data.GridColDef { Name = (Controller.Constants.CompSettings.TDSCaption ?? "TDS") + " Ded. On", Width = 110, BoxType = 2 },
                new Presentation.Data.GridColDef { Name = "Exp. Date",      Width = 110, BoxType = 2 },
                new Presentation.Data.GridColDef { Name = (Controller.Constants.CompSettings.TDSCaption ?? "TDS") + " %",      Width = 80,  BoxType = 1,  MaxChar = pctMaxChar, MaxDecimal = pctDecPlaces },
                new Presentation.Data.GridColDef { Name = (Controller.Constants.CompSettings.TDSCaption ?? "TDS") + " Amt.",   Width = 120, BoxType = 1,  MaxDecimal = amtDecPlaces },
                new Presentation.Data.GridColDef { Name = "Sur. %",         Width = 80,  BoxType = 1,  MaxChar = pctMaxChar, MaxDecimal = pctDecPlaces },
                new Presentation.Data.GridColDef { Name = "Sur. Amt.",      Width = 120, BoxType = 1,  MaxDecimal = amtDecPlaces }
            };
            if (sheCess)
            {
                cols.Add(new Presentation.Data.GridColDef { Name = "E. Cess %",     Width = 80,  BoxType = 1, MaxChar = pctMaxChar, MaxDecimal = pctDecPlaces });
                cols.Add(new Presentation.Data.GridColDef { Name = "E. Cess Amt.",  Width = 110, BoxType = 1, MaxDecimal = amtDecPlaces });
                cols.Add(new Presentation.Data.GridColDef { Name = "S. Cess %",     Width = 80,  BoxType = 1, MaxChar = pctMaxChar, MaxDecimal = pctDecPlaces });
                cols.Add(new Presentation.Data.GridColDef { Name = "S. Cess Amt.",  Width = 110, BoxType = 1, MaxDecimal = amtDecPlaces });
            }
            // Appended last, so Total Tax lands at index 9 without cess (nine entries before it)
            // or index 13 with cess, matching the two total constants.
            cols.Add(new Presentation.Data.GridColDef { Name = "Total Tax",     Width = 120, BoxType = 1, MaxDecimal = amtDecPlaces });

            // Rows are added before the columns are loaded and their count is recorded for later
            // growth and bounds checks.
            GrdTDSDeduction.AddRows(vm.MaxRowInGrid);
            _gridRowCount = vm.MaxRowInGrid;
            // The "#" column (cols[0]) is excluded from the supplied list.
            GrdTDSDeduction.LoadColumns(cols.GetRange(1, cols.Count - 1));

            // col 0 (#) header and width are set explicitly.
            GrdTDSDeduction.SetColumnHeader(COL_SRNO, "#");
            // Sequence numbers are written once here and again only for rows added by capacity
            // growth; data columns stay blank until `loadDataToGrid`.
            GrdTDSDeduction.SetColumnWidth(COL_SRNO, 50);

            // populate sequence numbers; data cols 1..N start blank
            for (int r = 0; r < vm.MaxRowInGrid; r++)
                GrdTDSDeduction.SetGridText(r, COL_SRNO, (r + 1).ToString());

            // editor list
            var editors = new System.Collections.Generic.List<QuaraNex>();
            // editor[k] corresponds to data col k+1
            for (int i = 1; i < cols.Count; i++)
            {
                // One editor per data column is created in the same order as the columns passed to
                // `LoadColumns`, copying each column's box type, length and decimals.
                editors.Add(new QuaraNex
                {
                    BoxType = cols[i].BoxType,
                    MaxChar = cols[i].MaxChar,
                    MaxDecimal = cols[i].MaxDecimal
                });
            }
            // The editor count equals `cols.Count - 1`, the same as the number of data columns
            // loaded above.
            GrdTDSDeduction.AssignEditors(editors);
        }

        #endregion

        #region Grid Load

        private void loadDataToGrid()
        {
            // Writes model row i into grid row i. Grid rows with no model row behind them are left
            // as they are.
            if (vm == null) return;
            int lastCol = Controller.Constants.CompSettings.TDSEnableSHECess ? COL_TOTAL_WITH_SHECESS : COL_TOTAL_WITHOUT_SHECESS;
            int decPlaces = Controller.Constants.CompSettings.CurDecimal;

            for (int i = 0; i < vm.DeductionRows.Count; i++)
            {
                // A row with every field empty or zero counts as a placeholder, and its numeric
                // cells are shown blank rather than as zeros.
                var r = vm.DeductionRows[i];
                // placeholder rows show no figures
                bool isBlank = isRowBlank(r);

                // Ref. No. is written regardless of the blank flag; a null becomes "".
                GrdTDSDeduction.SetGridText(i, COL_REFNO, r.RefNo ?? "");
                GrdTDSDeduction.SetGridText(i, COL_VCHAMT,      isBlank ? "" : formatAmt(r.VchAmt, decPlaces));
                // Dates skip the blank flag because `formatDate` already shows an unset
                // `DateTime.MinValue` as "".
                GrdTDSDeduction.SetGridText(i, COL_ENTRY_DATE,         formatDate(r.EntryDate));
                GrdTDSDeduction.SetGridText(i, COL_DATE_OF_CREDIT,     formatDate(r.DateOfCredit));
                GrdTDSDeduction.SetGridText(i, COL_TDS_PCT,     isBlank ? "" : formatRate(r.TDSRate));
                GrdTDSDeduction.SetGridText(i, COL_TDS_AMT,     isBlank ? "" : formatAmt(r.TDSAmt, decPlaces));
                GrdTDSDeduction.SetGridText(i, COL_SUR_PCT,     isBlank ? "" : formatRate(r.SurchargeRate));
                GrdTDSDeduction.SetGridText(i, COL_SUR_AMT,     isBlank ? "" : formatAmt(r.SurchargeAmt, decPlaces));
                if (Controller.Constants.CompSettings.TDSEnableSHECess)
                {
                    GrdTDSDeduction.SetGridText(i, COL_CESS_PCT, isBlank ? "" : formatRate(r.CessRate));
                    GrdTDSDeduction.SetGridText(i, COL_CESS_AMT, isBlank ? "" : formatAmt(r.CessAmt, decPlaces));
                    GrdTDSDeduction.SetGridText(i, COL_SHE_PCT,  isBlank ? "" : formatRate(r.SHECessRate));
                    GrdTDSDeduction.SetGridText(i, COL_SHE_AMT,  isBlank ? "" : formatAmt(r.SHECessAmt, decPlaces));
                }
                // The total goes to whichever column holds Total Tax in the current layout.
                GrdTDSDeduction.SetGridText(i, lastCol,     isBlank ? "" : formatAmt(rowTotal(r), decPlaces));
            }
        }

        private static bool isRowBlank(frmTDSNewRefViewModel.TDSDeductionRow r)
        {
            // True only when every field is empty, zero or `MinValue`. For example, a row with
            // only `TDSRate` = 10 is not blank, so all its figures show, zeros included.
            return CommonFnc.BlankStr(r.RefNo)
                && r.EntryDate == DateTime.MinValue
                && r.DateOfCredit == DateTime.MinValue
                && r.TDSRate == 0 && r.TDSAmt == 0
                && r.SurchargeRate == 0 && r.SurchargeAmt == 0
                && r.CessRate == 0 && r.CessAmt == 0
                && r.SHECessRate == 0 && r.SHECessAmt == 0
                && r.VchAmt == 0;
        }

        private static double rowTotal(frmTDSNewRefViewModel.TDSDeductionRow r)
        {
            // Example: `TDSAmt` 100 and `SurchargeAmt` 10 give 110. With cess on, `CessAmt` 2 and
            // `SHECessAmt` 1 add 3 for 113; with cess off, cess amounts are ignored even when
            // non-zero.
            double total = r.TDSAmt + r.SurchargeAmt;
            if (Controller.Constants.CompSettings.TDSEnableSHECess)
                total += r.CessAmt + r.SHECessAmt;
            return total;
        }

        private static string formatAmt(double v, int dec)
        {
            // Amounts use the company's currency decimals, the same value given to the amount
            // columns' `MaxDecimal`.
            return CommonFnc.formatNum(v, 16, dec, false, false);
        }

        private static string formatRate(double v)
        {
            // Rates always show two decimals, in line with the six-character, two-decimal percent
            // editors.
            return CommonFnc.formatNum(v, 6, 2, false, false);
        }

        private static string formatDate(DateTime d)
        {
            // `DateTime.MinValue` marks an unset date and displays as an empty cell.
            return d == DateTime.MinValue ? "" : CommonFnc.formatDate(d, true);
        }

        #endregion

        #region Grid Events

        private void GrdTDSDeduction_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            if (vm == null) return;
            // Each text change is passed to `vm` before totals are recomputed, so the totals
            // include the change just made.
            vm.grdTDS_MyGridTextChanged(e.p_Row, e.p_Col, e.p_Contents);
            vm.updateTotals();
        }

        private void GrdTDSDeduction_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
            if (vm == null) return;
            // `vm` processes the finished entry first; it may change other fields of the row,
            // which the repaint below then shows.
            vm.grdTDS_MyColEntryDone(e.p_Row, e.p_Col);

            // Repaint the whole row after the view model has processed the entry so display matches model.
            repaintRow(e.p_Row);

            // move focus to the OK button after the last entry.
            if (vm.shouldAutoTabToOk(e.p_Row, e.p_Col))
                BtnOk.Focus();
        }

        private void GrdTDSDeduction_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            if (vm == null) return;
            string err;
            // A refusal from `vm` cancels editing of that cell and hands its message to the grid.
            if (!vm.grdTDS_MyCanEditCol(e.RowNo, e.ColNo, out err))
            {
                e.Cancel = true;
                e.strError = err;
            }
        }

        private void GrdTDSDeduction_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            if (vm == null) return;
            // Validation checks the text still in the active editor, not the committed cell; a
            // null editor text becomes empty.
            string newValue = GrdTDSDeduction.GetActiveEditorText() ?? string.Empty;
            string err;
            if (!vm.grdTDS_ValidateCol(e.p_RowNo, e.p_ColNo, newValue, out err))
            {
                e.Cancel = true;
                e.ErrorMessage = err;
                return;
            }
        }

        private void GrdTDSDeduction_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            // Deleting a row can shift the model rows that follow it, so the whole grid is
            // reloaded instead of one row.
            vm?.grdTDS_MyRowDeleted(e.RowNo);
            loadDataToGrid();
        }

        #endregion

        #region Row Repaint

        private void repaintRow(int rowIdx)
        {
            // Bounded by the model row count, not the grid row count. This must stay in step with
            // `loadDataToGrid`, which writes the same cells for every row.
            if (rowIdx < 0 || rowIdx >= vm.DeductionRows.Count) return;
            int lastCol = Controller.Constants.CompSettings.TDSEnableSHECess ? COL_TOTAL_WITH_SHECESS : COL_TOTAL_WITHOUT_SHECESS;
            int decPlaces = Controller.Constants.CompSettings.CurDecimal;
            var r = vm.DeductionRows[rowIdx];
            bool isBlank = isRowBlank(r);

            GrdTDSDeduction.SetGridText(rowIdx, COL_REFNO,      r.RefNo ?? "");
            GrdTDSDeduction.SetGridText(rowIdx, COL_VCHAMT,     isBlank ? "" : formatAmt(r.VchAmt, decPlaces));
            GrdTDSDeduction.SetGridText(rowIdx, COL_ENTRY_DATE,        formatDate(r.EntryDate));
            GrdTDSDeduction.SetGridText(rowIdx, COL_DATE_OF_CREDIT,    formatDate(r.DateOfCredit));
            GrdTDSDeduction.SetGridText(rowIdx, COL_TDS_PCT,    isBlank ? "" : formatRate(r.TDSRate));
            GrdTDSDeduction.SetGridText(rowIdx, COL_TDS_AMT,    isBlank ? "" : formatAmt(r.TDSAmt, decPlaces));
            GrdTDSDeduction.SetGridText(rowIdx, COL_SUR_PCT,    isBlank ? "" : formatRate(r.SurchargeRate));
            GrdTDSDeduction.SetGridText(rowIdx, COL_SUR_AMT,    isBlank ? "" : formatAmt(r.SurchargeAmt, decPlaces));
            if (Controller.Constants.CompSettings.TDSEnableSHECess)
            {
                GrdTDSDeduction.SetGridText(rowIdx, COL_CESS_PCT,  isBlank ? "" : formatRate(r.CessRate));
                GrdTDSDeduction.SetGridText(rowIdx, COL_CESS_AMT,  isBlank ? "" : formatAmt(r.CessAmt, decPlaces));
                GrdTDSDeduction.SetGridText(rowIdx, COL_SHE_PCT,   isBlank ? "" : formatRate(r.SHECessRate));
                GrdTDSDeduction.SetGridText(rowIdx, COL_SHE_AMT,   isBlank ? "" : formatAmt(r.SHECessAmt, decPlaces));
            }
            GrdTDSDeduction.SetGridText(rowIdx, lastCol,        isBlank ? "" : formatAmt(rowTotal(r), decPlaces));
        }

        #endregion

        #region Property Changed

        private void DeductionRow_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // repaint the row whose data changed, whatever the property.
            if (!(sender is frmTDSNewRefViewModel.TDSDeductionRow row)) return;
            // Rows no longer in the collection give -1 and are ignored.
            int rowIdx = vm.DeductionRows.IndexOf(row);
            if (rowIdx < 0) return;
            repaintRow(rowIdx);
        }

        /// <summary>
        /// Reloads the grid whenever the VM row collection changes so the grid stays in sync.
        /// </summary>
        private void DeductionRows_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any kind of change (add, remove, replace, reset) triggers a full reload, because
            // indexes of later rows may have moved.
            loadDataToGrid();
        }

        #endregion

        #region TDS Category Validation (calls vm.validateTDSCategory)

        private void TxtTDSCategory_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (vm == null) return;
            string err;
            // On failure the entry is marked invalid; a warning is shown only when `vm` supplied a
            // non-blank message.
            bool ok = vm.validateTDSCategory(out err, true);
            if (!ok)
            {
                e.IsValid = false;
                if (!CommonFnc.BlankStr(err))
                    Services.PopupService.Instance.ShowWarning(vm.Title, err);
            }
        }

        #endregion

        #region TDS Category Lock

        // lock does NOT clear content.
        private void TxtTDSCategory_GotFocus(object sender, RoutedEventArgs e)
        {
            // Locks the box once `vm` holds a category, without clearing it; "TDS" is the caption
            // used when the setting is blank.
            if (vm != null && !CommonFnc.BlankStr(vm.TDSCategory))
            {
                string cap = CommonFnc.BlankStr(Controller.Constants.CompSettings.TDSCaption) ? "TDS" : Controller.Constants.CompSettings.TDSCaption;
                TxtTDSCategory.CanBeChanged = false;
                TxtTDSCategory.CantChangeMsg = cap + " Category can not be changed";
            }
        }

        private void TxtTDSCategory_LostFocus(object sender, RoutedEventArgs e)
        {
            // re-allow editing unless the Category was preset on load.
            if (_categoryPreset) return;
            // Editing is reopened only when the category was not preset at load.
            TxtTDSCategory.CanBeChanged = true;
        }

        // suppress the automatic list when the Category box gets focus.
        private void TxtTDSCategory_SuppressListOnFocus(object sender, EventArgs e)
        {
            // Sets the box's flag so taking focus does not open the list by itself.
            TxtTDSCategory.SuppressShowListOnFocus = true;
        }

        // hides the dropdown arrow glyph inside the QuaraNex, once it is loaded.
        private static void hideDropdownArrow(QuaraNex bt)
        {
            // Template children do not exist before the control is loaded, so the search waits for
            // Loaded if needed.
            if (bt is null) return;
            if (bt.IsLoaded) hideDropdownArrowDescendants(bt);
            else bt.Loaded += (s, e) => hideDropdownArrowDescendants(bt);
        }

        /// <summary>
        /// Depth-first search of the visual tree. Children of a matched "DropdownArrow" element are
        /// not searched, but sibling branches at higher levels still are.
        /// </summary>
        internal static void hideDropdownArrowDescendants(DependencyObject parent)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                var element = child as FrameworkElement;
                if (element != null && element.Name == "DropdownArrow")
                {
                    element.Visibility = Visibility.Collapsed;
                    return;
                }
                hideDropdownArrowDescendants(child);
            }
        }

        #endregion

        #region Free-Text Validators

        // allow letters/digits only; reject space/punct/symbol.
        private void TxtCertificateNo_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input arrives as a text chunk; one character that is not a letter or digit rejects
            // the whole chunk.
            string t = e.Text;
            for (int i = 0; i < t.Length; i++)
            {
                if (!char.IsLetterOrDigit(t[i]))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// On Enter with the popup closed and an empty Category, shows the category list
        /// state reset instead of letting Enter pass on.
        /// </summary>
        private void TxtTDSCategory_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter on an empty category with the list closed calls `ShowList(false)`, and is
            // marked handled so focus does not move past the required field.
            if (e.Key == System.Windows.Input.Key.Return
                && (PopupTDSCategory == null || !PopupTDSCategory.IsOpen)
                && CommonFnc.BlankStr(vm?.TDSCategory))
            {
                TxtTDSCategory.ShowList(false);
                e.Handled = true;
            }
        }

        #endregion

        #region Keyboard Shortcuts

        /// <summary>
        /// Escape closes the category popup if open, otherwise runs QuitCommand.
        /// F2 commits the current grid editor and runs OkCommand.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape first closes an open category list and refocuses the box; only otherwise does
            // it try to quit.
            if (e.Key == Key.Escape)
            {
                if (PopupTDSCategory != null && PopupTDSCategory.IsOpen)
                {
                    PopupTDSCategory.IsOpen = false;
                    TxtTDSCategory.Focus();
                    e.Handled = true;
                    return;
                }
                // Escape is marked handled even when `QuitCommand` cannot run.
                if (vm?.QuitCommand?.CanExecute(null) == true)
                    vm.QuitCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                // The pending grid edit is committed first, so the last typed value reaches `vm`
                // before `OkCommand` checks or saves it.
                GrdTDSDeduction?.ForceCommitCurrentEditor();
                if (vm?.OkCommand?.CanExecute(null) == true)
                    vm.OkCommand.Execute(null);
                e.Handled = true;
            }
        }

        #endregion
    }
}
