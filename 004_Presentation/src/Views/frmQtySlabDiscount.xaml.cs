using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Controller.Constants;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmQtySlabDiscount : Page
    {
        private frmQtySlabDiscountViewModel vm;
        private int _vchType;
        private System.Windows.Navigation.NavigationService _wpfNavService = null;

        // ── Column indices
        private const int SLAB_ROW_COUNT = 128;

        /// <summary>
        /// These indices must match the order of the cols list in setupGrid. That list starts at
        /// column 1 because column 0 is the fixed # column.
        /// </summary>
        private const int COL_SN = 0; // #    (FIXED)
        private const int COL_BASIS = 1; // Basis
        private const int COL_QTY = 2; // Quantity
        private const int COL_PRICE = 3; // Price
        private const int COL_MRP = 4; // MRP
        private const int COL_DISC = 5; // Discount
        private const int COL_COMP_DISC = 6; // Compound Disc.%  (conditional)
        private const int COL_MARKUP = 7; // MarkUp
        private const int COL_COMP_MARKUP = 8; // Compound MarkUp %  (conditional)

        // ── Visibility flags
        private bool _showCompoundDisc = false;
        private bool _showCompoundMarkUp = false;

        public frmQtySlabDiscount(int vchType)
        {
            _vchType = vchType;
            InitializeComponent();
            Services.ThemeManager.Attach(this);

            vm = new ViewModels.frmQtySlabDiscountViewModel(vchType);
            this.DataContext = vm;

            // Voucher type 2 is treated as purchase. Every other value is treated as sale.
            string vchTypeName = (_vchType == VoucherConstants.PURCHASE) ? "Purchase Voucher" : "Sale Voucher";
            this.Title = "Item Quantity-wise Price / Discount Structure for " + vchTypeName;

            // ── VM events
            vm.RequestClose += (s, e) =>
                Services.NavigationService.Instance.GoBack();

            vm.RequestFocusDate += (s, e) =>
                txtWEFDate.Focus();

            vm.RequestFocusGrid += (s, e) =>
                focusFirstBasisCell();

            vm.RequestFocusItemName += (s, e) =>
            {
                // Step 1: commit any live cell editor so EntryDone fires.
                grdSlabs.ForceCommitCurrentEditor();

                // Step 2: clear all selected cells inside the BusyGrid's DataGrid.
                var dg = findChildDataGrid(grdSlabs);
                if (dg != null)
                {
                    try
                    {
                        // Any exception from clearing the selection is swallowed so focus can
                        // still move to the item field.
                        dg.SelectedCells.Clear();
                        dg.CurrentCell = new DataGridCellInfo();
                    }
                    catch { }
                }

                // Step 3: focus the target control inside its own Input-priority dispatch.
                System.Action doFocus = () =>
                {
                    // Item Group is focused whenever IsItemName is false.
                    var target = vm.IsItemName ? (Presentation.Controls.QuaraNex)txtItemName : txtItemGroup;
                    target.Focus();
                    Keyboard.Focus(target);
                };

                // Fire once at Input priority (after current event) and once at
                // ContextIdle (after all pending layout/render work) as a safety net.
                Dispatcher.BeginInvoke(doFocus, System.Windows.Threading.DispatcherPriority.Input);
                // The focus action can run twice. The second run only repeats the same focus call.
                Dispatcher.BeginInvoke(doFocus, System.Windows.Threading.DispatcherPriority.ContextIdle);
            };

            vm.RequestLoadGrid += (s, e) => loadDataToGrid();
            vm.RequestClearGrid += (s, e) => clearGrid();

            // This handler is registered before the Enter handler. Escape and F2 are marked
            // handled here before the Enter handler checks e.Handled.
            PreviewKeyDown += page_PreviewKeyDown;

            // ── Enter on grid cell — open its editor (BusyGrid does not handle this itself)
            this.PreviewKeyDown += page_PreviewKeyDown_EnterOpensEditor;

            // ── Lifecycle
            Loaded += page_Loaded;
            Unloaded += page_Unloaded;

            // ── Item Name / Item Group radio buttons
            // QuaraNex.Focus() alone doesn't focus the inner TextBox; dispatch at Input
            // priority so it runs after the WPF internal click→focus chain completes.
            rbItemName.Checked += (s, e) =>
                Dispatcher.BeginInvoke(
                    new System.Action(() => txtItemName.Focus()),
                    System.Windows.Threading.DispatcherPriority.Input);

            rbItemGroup.Checked += (s, e) =>
                Dispatcher.BeginInvoke(
                    new System.Action(() => txtItemGroup.Focus()),
                    System.Windows.Threading.DispatcherPriority.Input);

            // ── Item Name / Item Group EntryDone → MoveDown
            txtItemName.EntryDone += quaraNex_EntryDone;
            txtItemGroup.EntryDone += quaraNex_EntryDone;

            // ── WEF Date EntryDone → focus the first Basis cell
            txtWEFDate.EntryDone += txtWEFDate_EntryDone;

            // ── A typed WEF Date is FY-checked and reloads that date's slabs
            txtWEFDate.ValidateEntry += TxtWEFDate_ValidateEntry;
        }
        #region DATE
        private void TxtWEFDate_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            var raw = txtWEFDate.Text?.Trim();
            if (string.IsNullOrEmpty(raw))
            { e.IsValid = false; return; }

            DateTime? parsed = null;
            if (DateTime.TryParseExact(raw, "dd-MM-yyyy",
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out var full))
            { parsed = full; }
            else if (int.TryParse(raw, out int day) && day >= 1 && day <= 31)
            {
                try { parsed = new DateTime(DateTime.Today.Year, DateTime.Today.Month, day); } catch { }
            }
            else if (DateTime.TryParseExact(raw, "dd-MM",
                         System.Globalization.CultureInfo.InvariantCulture,
                         System.Globalization.DateTimeStyles.None, out var partial))
            {
                try { parsed = new DateTime(DateTime.Today.Year, partial.Month, partial.Day); } catch { }
            }

            if (parsed == null)
            { e.IsValid = false; return; }

            if (!CommonFunctions.ValidDateInCurFY(parsed.Value, "Date For Prices", out string errMsg))
            {
                PopupService.Instance.ShowError("Invalid Date", errMsg);
                e.IsValid = false;
                return;
            }

            vm.WEFDate = parsed.Value;

            // Reset grid and reload for new date
            if (vm.IsBottomSectionEnabled)
                vm.ReloadSlabs();
        }
        private void txtWEFDate_EntryDone(object sender, EventArgs e)
        {
            // Focus is posted at Input priority so it runs after EntryDone returns.
            Dispatcher.BeginInvoke(
                new System.Action(() => focusFirstBasisCell()),
                System.Windows.Threading.DispatcherPriority.Input);
        }

        private void OpenCalendar_Click(object sender, RoutedEventArgs e)
        {
            // Use vm.WEFDate (bound two-way to the field)
            DateTime? initialDate = vm.WEFDate;

            var dlg = new Presentation.Controls.CustomDateRangeDialog(
                initialFrom: initialDate,
                initialTo: initialDate,
                singleDateMode: true,
                minDate: null,
                maxDate: null,
                title: "Select Date");

            // A cancelled dialog, or one with no date selected, leaves the current date unchanged.
            if (dlg.ShowDialog(BtnCalendar) != true) return;
            if (!dlg.SelectedFromDate.HasValue) return;

            DateTime dt = dlg.SelectedFromDate.Value;

            // The date must fall within the current financial year
            if (!CommonFunctions.ValidDateInCurFY(dt, "Date For Prices", out string errMsg))
            {
                PopupService.Instance.ShowError("Invalid Date", errMsg);
                return;
            }

            // Update VM — TwoWay binding on txtWEFDate.Text will pick this up via PropertyChanged
            vm.WEFDate = dt;

            // The slabs are reloaded only while the bottom section is enabled. Otherwise the date
            // is only stored.
            if (vm.IsBottomSectionEnabled)
                vm.ReloadSlabs();
        }
        #endregion
        #region Init
        // -----------------------------------------------------------------------
        // Lifecycle
        // -----------------------------------------------------------------------
        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            initializeItemNameControl();
            initializeItemGroupControl();
            setupGrid();
            wireGridEvents();

            // ── Focus Item Name on open ────────────────────────────────────────
            Dispatcher.BeginInvoke(
                new System.Action(() => txtItemName.Focus()),
                System.Windows.Threading.DispatcherPriority.Input);

            // GetNavigationService returns null when the page has no navigation host. In that case
            // the page cannot block leaving.
            _wpfNavService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
            if (_wpfNavService != null)
                _wpfNavService.Navigating += navService_Navigating;
        }

        private void page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_wpfNavService != null)
            {
                // This unhooks the handler so the navigation service does not keep a reference to
                // this page after it unloads.
                _wpfNavService.Navigating -= navService_Navigating;
                _wpfNavService = null;
            }
        }

        private void navService_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Navigation away is blocked with a beep while the view model is processing.
            if (vm.IsProcessing)
            {
                e.Cancel = true;
                System.Media.SystemSounds.Beep.Play();
            }
        }

        // -----------------------------------------------------------------------
        // Grid setup
        // -----------------------------------------------------------------------
        private void setupGrid()
        {
            // Every editor index in this file is computed as column minus FixedCols, so changing
            // this value shifts which editor each column gets.
            grdSlabs.FixedCols = 1;
            grdSlabs.GridWidth = 1000;
            grdSlabs.GridHeight = 400;

            // Column definitions — order defines the internal col index used by the grid
            var cols = new List<Presentation.Data.GridColDef>
            {
                // col 0 — sr (FIXED, not in list; handled separately below)
                // col 1
                new Presentation.Data.GridColDef {
                    // The exact strings "Upto" and "Above" are compared case-sensitively in
                    // MyCanEditCol, ValidateCol and ValidateRow, so renaming a list item breaks
                    // those checks.
                    Name          = "Basis",
                    Width         = 130,
                    EditorType    = "QuaraNex",
                    BoxType       = 4,              // HelpCombobox
                    HasList       = true,
                    FixedListItems = new List<string> { "Upto", "Above" }
                },
                // col 2
                new Presentation.Data.GridColDef {
                    Name       = "Quantity",
                    Width      = 100,
                    EditorType = "QuaraNex",
                    BoxType    = 1,                 // Decimal
                    MaxChar    = 16,
                    MaxDecimal = CompSettings.QtyDecimal,
                    Alignment  = TextAlignment.Right
                },
                // col 3
                new Presentation.Data.GridColDef {
                    Name       = (_vchType == VoucherConstants.PURCHASE ? "Purc. Price" : "Sale Price"),
                    Width      = 100,
                    EditorType = "QuaraNex",
                    BoxType    = 1,
                    MaxChar    = 16,
                    MaxDecimal = CompSettings.CurDecimal,
                    Alignment  = TextAlignment.Right
                },
                // col 4
                new Presentation.Data.GridColDef {
                    Name       = "MRP",
                    Width      = 100,
                    EditorType = "QuaraNex",
                    BoxType    = 1,
                    MaxChar    = 16,
                    MaxDecimal = CompSettings.CurDecimal,
                    Alignment  = TextAlignment.Right
                },
                // col 5
                new Presentation.Data.GridColDef {
                    Name          = "Discount",
                    Width         = 100,
                    EditorType    = "QuaraNex",
                    BoxType       = 1,
                    MaxChar       = 8 + CompSettings.ItemwiseDiscDecimal,
                    MaxDecimal    = CompSettings.ItemwiseDiscDecimal,
                    AllowNegative = false,
                    Alignment     = TextAlignment.Right
                },
                // col 6 — conditional on ItemWiseDiscountType == 1
                new Presentation.Data.GridColDef {
                    Name       = "Compound Disc.%",
                    Width      = 120,
                    EditorType = "QuaraNex",
                    BoxType    = 0,                  // SingleLine (custom “23+5” format)
                    MaxChar    = 20,
                    Alignment  = TextAlignment.Right
                },
                // col 7
                new Presentation.Data.GridColDef {
                    Name          = "MarkUp",
                    Width         = 100,
                    EditorType    = "QuaraNex",
                    BoxType       = 1,
                    MaxChar       = 4 + CompSettings.ItemwiseDiscDecimal,
                    MaxDecimal    = CompSettings.ItemwiseDiscDecimal,
                    AllowNegative = false,
                    Alignment     = TextAlignment.Right
                },
                // col 8 — conditional on ItemWiseMarkupType == 1
                new Presentation.Data.GridColDef {
                    Name       = "Compound MarkUp %",
                    Width      = 120,
                    EditorType = "QuaraNex",
                    BoxType    = 0,
                    MaxChar    = 20,
                    Alignment  = TextAlignment.Right
                },
            };

            // Add all rows first, then load the columns
            grdSlabs.AddRows(SLAB_ROW_COUNT);

            // Columns are loaded after the rows exist. The # column is not in the cols list, so
            // its header and width are set separately.
            grdSlabs.LoadColumns(cols);
            grdSlabs.SetColumnHeader(COL_SN, "#");
            grdSlabs.SetColumnWidth(COL_SN, 50);

            // Serial numbers on all rows (1-based)
            for (int r = 0; r < SLAB_ROW_COUNT; r++)
            {
                // Serial numbers are written as 1-based text, for example row 0 shows "1".
                grdSlabs.SetGridText(r, COL_SN, (r + 1).ToString());
            }

            // editors (one per editable column)
            var editors = new List<Presentation.Controls.QuaraNex>
            {
                new Presentation.Controls.QuaraNex { Hint = "Basis"     },
                new Presentation.Controls.QuaraNex { Hint = "Quantity"  },
                new Presentation.Controls.QuaraNex { Hint = "Price"     },
                new Presentation.Controls.QuaraNex { Hint = "MRP"       },
                new Presentation.Controls.QuaraNex { Hint = "Discount"  },
                new Presentation.Controls.QuaraNex { Hint = "Compound Disc"    },
                new Presentation.Controls.QuaraNex { Hint = "MarkUp"    },
                new Presentation.Controls.QuaraNex { Hint = "Compound MarkUp"  },
            };
            // Editor order must match grid columns 1 to 8 in order, because editors are looked up
            // by column minus FixedCols.
            grdSlabs.AssignEditors(editors);

            // ── Filter compound text keys before they reach the validation chain ──
            // PreviewTextInput fires BEFORE QuaraNex's own keystroke validation;
            // setting e.Handled = true stops the character from entering the field at all,
            // so only digits, '+' and '.' can build a string such as '23+5'.
            wireCompoundKeyFilter(COL_COMP_DISC);
            // This must run after AssignEditors. Before that GetEditor has no editor to return,
            // and wireCompoundKeyFilter returns without wiring anything.
            wireCompoundKeyFilter(COL_COMP_MARKUP);

            // Apply column visibility based on VAT settings
            applyColumnVisibility();
        }

        private void applyColumnVisibility()
        {
            // Determine PricingMode for this VchType (0=Normal,1=DPrice,2=NoPricing)
            int pricingMode = CommonFunctions.GetPricingModeApplicableToVal(_vchType, 0);

            // Disc column (col 5) — hidden when discount type is 3 or no pricing
            bool showDisc = !(CompSettings.ItemWiseDiscountType == 3 || pricingMode == 2);
            // Compound Disc column (col 6)
            _showCompoundDisc = (CompSettings.ItemWiseDiscountType == 1 && pricingMode != 2);

            // MarkUp column (col 7) — hidden when markup type is 3 or no pricing
            bool showMarkUp = !(CompSettings.ItemWiseMarkupType == 3 || pricingMode == 2);
            // Compound MarkUp column (col 8)
            _showCompoundMarkUp = (CompSettings.ItemWiseMarkupType == 1 && pricingMode != 2);

            // Price/MRP columns — hidden when dealer price (pricingMode == 1)
            bool showPriceMrp = !(pricingMode == 1);

            // Price and MRP are hidden together when pricingMode is 1. syncGridToVm still reads
            // hidden columns, so any text in them is passed to the view model.
            grdSlabs.SetColumnVisibility(COL_PRICE, showPriceMrp);
            grdSlabs.SetColumnVisibility(COL_MRP, showPriceMrp);
            grdSlabs.SetColumnVisibility(COL_DISC, showDisc);
            grdSlabs.SetColumnVisibility(COL_COMP_DISC, _showCompoundDisc);
            grdSlabs.SetColumnVisibility(COL_MARKUP, showMarkUp);
            grdSlabs.SetColumnVisibility(COL_COMP_MARKUP, _showCompoundMarkUp);

            grdSlabs.FillColumns();
        }

        /// <summary>
        /// Wires a PreviewTextInput filter onto the editor for the given grid column so
        /// that only digits, '+' and '.' can be typed.  Fires before the input-validation
        /// chain, so any other keystroke is silently dropped.
        /// </summary>
        private void wireCompoundKeyFilter(int gridCol)
        {
            // Editors are indexed without the fixed # column, so the editor index is the grid
            // column minus FixedCols. For example, Compound Disc.% at column 6 with FixedCols 1 is
            // editor 5, the sixth entry in the editors list.
            var editor = grdSlabs.GetEditor(gridCol - grdSlabs.FixedCols);
            if (editor == null) return;

            editor.MyPreviewTextInput += (s, e) =>
            {
                // Only the first character of e.Text is tested. Empty input passes through.
                if (string.IsNullOrEmpty(e.Text)) return;
                char ch = e.Text[0];
                // Allow: digits, '+', '.'
                if (!((ch >= '0' && ch <= '9') || ch == '+' || ch == '.'))
                    e.Handled = true;
            };
        }
        #endregion
        #region BindingFunctionality

        // -----------------------------------------------------------------------
        // Data transfer — grid ↔ VM
        // -----------------------------------------------------------------------

        /// <summary>Called when RequestLoadGrid fires — push vm.Slabs into the grid.</summary>
        private void loadDataToGrid()
        {
            // The grid is cleared first, so rows beyond the new slab count do not keep values from
            // a previous load.
            clearGrid();

            // Slabs beyond SLAB_ROW_COUNT are not shown.
            for (int i = 0; i < vm.Slabs.Count && i < SLAB_ROW_COUNT; i++)
            {
                var slab = vm.Slabs[i];
                // Null fields are shown as empty cells.
                grdSlabs.SetGridText(i, COL_BASIS, slab.Basis ?? "");
                grdSlabs.SetGridText(i, COL_QTY, slab.Quantity ?? "");
                grdSlabs.SetGridText(i, COL_PRICE, slab.SalePrice ?? "");
                grdSlabs.SetGridText(i, COL_MRP, slab.MRP ?? "");
                grdSlabs.SetGridText(i, COL_DISC, slab.Discount ?? "");
                grdSlabs.SetGridText(i, COL_COMP_DISC, slab.CompoundDisc ?? "");
                grdSlabs.SetGridText(i, COL_MARKUP, slab.MarkUp ?? "");
                grdSlabs.SetGridText(i, COL_COMP_MARKUP, slab.CompoundMarkUp ?? "");
            }
        }

        /// <summary>Clears all editable cells in the grid (does not touch col 0 / sr).</summary>
        private void clearGrid()
        {
            for (int r = 0; r < SLAB_ROW_COUNT; r++)
            {
                // Only columns 1 to 8 are cleared. The # column keeps its serial numbers.
                for (int c = COL_BASIS; c <= COL_COMP_MARKUP; c++)
                    grdSlabs.SetGridText(r, c, "");
            }
        }

        /// <summary>
        /// Called before Save — pull grid back into vm.Slabs.
        /// </summary>
        private void syncGridToVm()
        {
            // The live editor is committed first so the last typed value is included in what gets
            // read.
            grdSlabs.ForceCommitCurrentEditor();
            // All 128 rows are always passed, blanks included. SNo comes from the row position,
            // not from the # cell.
            var rows = new List<SlabRow>(SLAB_ROW_COUNT);
            for (int r = 0; r < SLAB_ROW_COUNT; r++)
            {
                rows.Add(new SlabRow
                {
                    SNo = (r + 1).ToString(),
                    Basis = grdSlabs.GetGridText(r, COL_BASIS) ?? "",
                    Quantity = grdSlabs.GetGridText(r, COL_QTY) ?? "",
                    SalePrice = grdSlabs.GetGridText(r, COL_PRICE) ?? "",
                    MRP = grdSlabs.GetGridText(r, COL_MRP) ?? "",
                    Discount = grdSlabs.GetGridText(r, COL_DISC) ?? "",
                    CompoundDisc = grdSlabs.GetGridText(r, COL_COMP_DISC) ?? "",
                    MarkUp = grdSlabs.GetGridText(r, COL_MARKUP) ?? "",
                    CompoundMarkUp = grdSlabs.GetGridText(r, COL_COMP_MARKUP) ?? "",
                });
            }
            vm.ApplySlabsFromGrid(rows);
        }

        // -----------------------------------------------------------------------
        // BusyGrid event wiring
        // -----------------------------------------------------------------------
        private void wireGridEvents()
        {
            // ── MyCanEditCol — enforce "Above" constraint and prerequisite (Basis must be set) ──
            grdSlabs.MyCanEditCol += (s, e) =>
            {
                if (e.ColNo == COL_SN) return; // sr — always fixed, skip
                // Columns that are not tabbable can never be edited.
                if (!grdSlabs.IsColumnTabbable(e.ColNo)) { e.Cancel = true; return; }

                // ── "Above" row constraint ──────────
                if (e.RowNo > 0)
                {
                    // Once any earlier row has Basis "Above", this row and every later row are
                    // locked. "Above" is therefore always the last tier that can be entered.
                    for (int prev = 0; prev < e.RowNo; prev++)
                    {
                        if (grdSlabs.GetGridText(prev, COL_BASIS) == "Above")
                        {
                            e.Cancel = true;
                            e.strError = "Upper Limit Already Set";
                            return;
                        }
                    }
                }

                // ── Basis prerequisite: all columns after Basis require Basis set ──
                if (e.ColNo > COL_BASIS && CommonFunctions.BlankStr(grdSlabs.GetGridText(e.RowNo, COL_BASIS)))
                {
                    // Every column to the right of Basis is locked until that row has a Basis.
                    e.Cancel = true;
                    e.strError = "Please specify the Discount Basis first.";
                    // Use a ContextIdle-dispatched PositionCursorOnCell to steer focus
                    // back to the Basis cell after the pending key event finishes.
                    int targetRow = e.RowNo;
                    // The redirect is posted at ContextIdle so it runs after the pending key event
                    // finishes. Moving the cursor here, inside the event, would be overridden by
                    // the grid's own navigation.
                    Dispatcher.BeginInvoke(
                        new System.Action(() =>
                            grdSlabs.PositionCursorOnCell(targetRow, COL_BASIS)),
                        System.Windows.Threading.DispatcherPriority.ContextIdle);
                    return;
                }
            };

            // ── MyRowDeleted → re-number sr ────────────────────────────────────
            grdSlabs.MyRowDeleted += (s, e) =>
            {
                // All 128 rows are renumbered because the serial number is always the row position
                // plus one.
                for (int r = 0; r < SLAB_ROW_COUNT; r++)
                    grdSlabs.SetGridText(r, COL_SN, (r + 1).ToString());
            };

            // ── ValidateCol ────────────────────────────────────────────────────
            grdSlabs.ValidateCol += (s, e) =>
            {
                switch (e.p_ColNo)
                {
                    case COL_BASIS: // Basis
                        {
                            string basis = grdSlabs.GetGridText(e.p_RowNo, COL_BASIS);
                            // A blank Basis passes here. A row without a Basis is then skipped by
                            // ValidateRow.
                            if (!CommonFunctions.BlankStr(basis)
                                && basis != "Upto" && basis != "Above")
                            {
                                e.Cancel = true;
                                e.ErrorMessage = "Invalid Discount Basis.";
                            }
                            break;
                        }
                    case COL_COMP_DISC: // Compound Disc.%
                        // While the column is hidden, any text in it goes unchecked.
                        if (_showCompoundDisc)
                        {
                            string cd = grdSlabs.GetGridText(e.p_RowNo, COL_COMP_DISC);
                            // Only validate once the user has typed something.
                            if (!CommonFunctions.BlankStr(cd))
                            {
                                string errMsg = "";
                                if (!CommonFunctions.ValidateCompoundDiscount(cd, ref errMsg))
                                {
                                    e.Cancel = true;
                                    e.ErrorMessage = CommonFunctions.BlankStr(errMsg)
                                                       ? "Compound Discount is Invalid."
                                                       : errMsg;
                                }
                            }
                        }
                        break;
                    case COL_COMP_MARKUP: // Compound MarkUp %
                        if (_showCompoundMarkUp)
                        {
                            string cm = grdSlabs.GetGridText(e.p_RowNo, COL_COMP_MARKUP);
                            if (!CommonFunctions.BlankStr(cm))
                            {
                                string errMsg = "";
                                if (!CommonFunctions.ValidateCompoundDiscount(cm, ref errMsg))
                                {
                                    e.Cancel = true;
                                    e.ErrorMessage = CommonFunctions.BlankStr(errMsg)
                                                       ? "Compound Discount is Invalid."
                                                       : errMsg;
                                }
                            }
                        }
                        break;
                }
            };

            // ── ValidateRow ────────────────────────────────────────────────────
            // Rows with a blank Basis are skipped entirely.
            grdSlabs.ValidateRow += (s, e) =>
            {
                // Row numbers outside 0 to 127 are ignored.
                if (e.p_RowNo < 0 || e.p_RowNo >= SLAB_ROW_COUNT) return;

                string basis = grdSlabs.GetGridText(e.p_RowNo, COL_BASIS);

                // Skip row if no basis — all fields optional
                if (CommonFunctions.BlankStr(basis)) return;

                // Reject invalid basis values
                if (basis != "Upto" && basis != "Above")
                {
                    e.Cancel = true;
                    e.ErrorMessage = $"Invalid Discount Basis (S.No. - {e.p_RowNo + 1})";
                    return;
                }

                // Quantity must not be zero
                if (Controller.Helpers.CommonFnc.ifZero(
                        parseDouble(grdSlabs.GetGridText(e.p_RowNo, COL_QTY))))
                {
                    // parseDouble returns 0 for blank or unparsable text, so a row with a Basis
                    // but no valid quantity is rejected here too.
                    e.Cancel = true;
                    e.ErrorMessage = $"Invalid Quantity ( S.No. - {e.p_RowNo + 1} )";
                    return;
                }

                // Discount % cannot exceed 100
                if (parseDouble(grdSlabs.GetGridText(e.p_RowNo, COL_DISC)) > 100)
                {
                    e.Cancel = true;
                    e.ErrorMessage = $"Discount Percentage can not be greater than 100 ( S.No. - {e.p_RowNo + 1} )";
                    return;
                }

                // Compound Discount validation
                if (_showCompoundDisc)
                {
                    string cd = grdSlabs.GetGridText(e.p_RowNo, COL_COMP_DISC);
                    if (!CommonFunctions.BlankStr(cd))
                    {
                        string errMsg = "";
                        if (!CommonFunctions.ValidateCompoundDiscount(cd, ref errMsg))
                        {
                            e.Cancel = true;
                            e.ErrorMessage = CommonFunctions.BlankStr(errMsg)
                                               ? "Compound Discount is Invalid."
                                               : errMsg;
                            return;
                        }
                    }
                }

                // Compound MarkUp validation
                if (_showCompoundMarkUp)
                {
                    string cm = grdSlabs.GetGridText(e.p_RowNo, COL_COMP_MARKUP);
                    if (!CommonFunctions.BlankStr(cm))
                    {
                        string errMsg = "";
                        if (!CommonFunctions.ValidateCompoundDiscount(cm, ref errMsg))
                        {
                            e.Cancel = true;
                            e.ErrorMessage = CommonFunctions.BlankStr(errMsg)
                                               ? "Compound Discount is Invalid."
                                               : errMsg;
                            return;
                        }
                    }
                }
            };

            // ── Save button ────────────────────────────────────────────────────
            // PreviewMouseLeftButtonDown and PreviewKeyDown run before the button's command, so
            // Save sees the current grid text whether clicked or activated from the keyboard.
            BtnSave.PreviewMouseLeftButtonDown += (s, e) => syncGridToVm();
            BtnSave.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Space || e.Key == Key.Return)
                    syncGridToVm();
            };
        }

        /// <summary>
        /// Enter key when the editable grid DataGrid is focused — opens the cell's
        /// editor (BusyGrid does not handle this; Enter behaves like the mouse
        /// double-click that BusyGrid already opens the editor with).
        /// </summary>
        private void page_PreviewKeyDown_EnterOpensEditor(object sender, KeyEventArgs e)
        {
            // Keys already handled, such as Escape or F2, are left alone.
            if (e.Handled) return;
            if (e.Key != Key.Return) return;
            if (Keyboard.Modifiers != ModifierKeys.None) return;

            // Don't hijack Enter inside an already-open editor
            if (Keyboard.FocusedElement is System.Windows.Controls.TextBox) return;

            var dg = findChildDataGrid(grdSlabs);
            if (dg == null) return;

            // Only act on editable cells; fixed columns are skipped
            if (dg.CurrentCell.Column == null) return;
            // Fixed columns such as # never open an editor.
            if (dg.CurrentCell.Column.DisplayIndex < grdSlabs.FixedCols) return;

            int row = dg.Items.IndexOf(dg.CurrentItem);
            int col = dg.CurrentCell.Column.DisplayIndex;
            // The row is -1 when the current item is not in Items, so nothing opens.
            if (row < 0) return;

            invokeShowEditor(grdSlabs, row, col);
            // The key is marked handled so Enter opens the editor instead of being processed
            // further by the grid.
            e.Handled = true;

            // For list editors (e.g. Basis), auto-trigger the dropdown list afterwards
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                int editorIdx = col - grdSlabs.FixedCols;
                var ed = grdSlabs.GetEditor(editorIdx);
                // BoxType 4 and 5 are the list editors in this file: Basis in the grid, and Item
                // Name and Item Group above it.
                if (ed != null && (ed.BoxType == 4 || ed.BoxType == 5)) ed.ShowList(false);
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        // BusyGrid.ShowEditor is private — call it via reflection so we don't have
        // to widen its accessibility just for this hook.
        private static MethodInfo _showEditorMethod;
        private static void invokeShowEditor(Controls.BusyGrid grid, int row, int col)
        {
            try
            {
                // The MethodInfo is cached in a static field and shared by every page instance.
                if (_showEditorMethod == null)
                    _showEditorMethod = typeof(Controls.BusyGrid)
                        .GetMethod("ShowEditor", BindingFlags.Instance | BindingFlags.NonPublic);
                // The argument list must match ShowEditor as (int, int, MouseButtonEventArgs,
                // bool). A changed signature throws inside Invoke and is swallowed. A renamed
                // method leaves the cache null, so nothing happens.
                _showEditorMethod?.Invoke(grid, new object[] { row, col, (MouseButtonEventArgs)null, true });
            }
            catch (Exception)
            {
                // Fall through — worst case Enter just moves the grid cell without opening the editor
            }
        }

        /// <summary>Depth-first visual-tree search for the first DataGrid descendant.</summary>
        private static DataGrid findChildDataGrid(DependencyObject parent)
        {
            if (parent == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // The search returns the first DataGrid found in depth-first order, which is the
                // grid inside grdSlabs.
                if (child is DataGrid dg) return dg;
                var found = findChildDataGrid(child);
                if (found != null) return found;
            }
            return null;
        }
        #endregion
        #region Item Name and Item Group
        // -----------------------------------------------------------------------
        // Item Name / Item Group control init
        // -----------------------------------------------------------------------
        private void initializeItemNameControl()
        {
            var oBr = new CBrHelp1();
            oBr.MaxElmt = 10;
            oBr.RecType = 3; // item browse

            LstItemName.Visibility = Visibility.Visible;
            LstItemName.Items.Clear();

            // BoxType 5 makes this a list editor, which is also how the Enter handler recognises
            // it.
            txtItemName.BoxType = 5;
            txtItemName.MaxChar = 40;
            txtItemName.MasterType = MasterConstants.ITEM_MAST; // item master
            txtItemName.MaxElmt = 10;
            txtItemName.ShowListAtStartup = true;
            txtItemName.UpdateBrowse(oBr, false);
            txtItemName.UpdateListBox(LstItemName);

            oBr = null;
        }

        private void initializeItemGroupControl()
        {
            var oBr = new CBrHelp1();
            oBr.MaxElmt = 10;
            oBr.RecType = 4; // item group browse

            LstItemGroup.Visibility = Visibility.Visible;
            LstItemGroup.Items.Clear();

            txtItemGroup.BoxType = 5;
            txtItemGroup.MaxChar = 40;
            txtItemGroup.MasterType = MasterConstants.IGRP_MAST; // item group master
            txtItemGroup.MaxElmt = 10;
            txtItemGroup.ShowListAtStartup = true;
            txtItemGroup.UpdateBrowse(oBr, false);
            txtItemGroup.UpdateListBox(LstItemGroup);

            oBr = null;
        }
        #endregion


        private void quaraNex_EntryDone(object sender, EventArgs e)
        {
            Action moveFocus = () =>
            {
                // Focus MoveDown button — gives visual confirmation that
                // entry is complete.
                BtnMoveDown.Focus();
            };
            Dispatcher.BeginInvoke(moveFocus, System.Windows.Threading.DispatcherPriority.Input);
            // As with the item focus, the button may be focused twice. Both calls target the same
            // button.
            Dispatcher.BeginInvoke(moveFocus, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void focusFirstBasisCell()
        {
            grdSlabs.Focus();
            // Wait for focus/layout to render the first cell, then open its editor
            Dispatcher.BeginInvoke(
                new System.Action(() =>
                {
                    invokeShowEditor(grdSlabs, 0, COL_BASIS);

                    // Basis is a HelpCombobox (BoxType 4) — open its list once the
                    // editor is shown.
                    Dispatcher.BeginInvoke(
                        new System.Action(() =>
                        {
                            // This is editor 0, because Basis is grid column 1 and FixedCols is 1.
                            int editorIdx = COL_BASIS - grdSlabs.FixedCols;
                            var ed = grdSlabs.GetEditor(editorIdx);
                            if (ed != null && ed.BoxType == 4)
                                ed.ShowList(false);
                        }),
                        System.Windows.Threading.DispatcherPriority.Input);
                }),
                System.Windows.Threading.DispatcherPriority.Input);
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (vm.QuitCommand.CanExecute(null))
                    vm.QuitCommand.Execute(null);
                // Escape is always marked handled, even when QuitCommand cannot execute.
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                if (vm.IsTopSectionEnabled)
                {
                    // Top section active — move focus to the Move Down button.
                    BtnMoveDown.Focus();
                }
                else if (vm.IsBottomSectionEnabled)
                {
                    // The grid is copied into the view model before saving (syncGridToVm commits
                    // the live editor first), so unsaved cell text reaches SaveCommand.
                    syncGridToVm();
                    if (vm.SaveCommand.CanExecute(null))
                        vm.SaveCommand.Execute(null);
                }
                // F2 is always marked handled, even when nothing was saved or focused.
                e.Handled = true;
            }
        }

        // ------------------------------------------------------------------ Helpers
        private static double parseDouble(string s)
            => double.TryParse((s ?? "").Replace(",", ""), out double v) ? v : 0;

    }
}
