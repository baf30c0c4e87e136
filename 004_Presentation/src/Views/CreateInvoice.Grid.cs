// The state and the item-grid members of CreateInvoice that its other
// pieces call and no piece declares: the loading flags, the services, the grid's columns and its
// text-changed dispatch (column 1 item, 5 quantity, 7 unit, as the pieces' handlers are named; 11 batch,
// 17 price, 18-21 discount and markup, 24 tax rate, 26 a service item's amount), and the row updates
// (units, quantities, MRP, HSN, tax rate, discount and markup structures, totals), the item's price
// category, batch and serial-number entries, and the quotations, orders and challans a row takes
// (takeOrderRefs, after its quantity).
// Rows of the grid are the view model's Items (0-based here, 1-based in the view model's calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class CreateInvoice
    {
        // ---- state ----
        private bool m_LoadingDataFromDB;
        private bool m_LoadingItemGrid;
        private bool m_LoadDataFromXML;
        private bool m_LoadDataFromBDEP;
        private bool m_CopyPasteActive;
        private bool m_ItemNameChanged;
        private bool m_ItemNameChanging;
        private bool m_Unitchanged;
        private bool m_UpdatePriceFromSVM;
        private bool m_PriceUpdatedAsPerTaxIncl;
        private bool m_MCAtItemLevel = CompSettings.MCAtItemLevel;
        private int m_ItemPopupsTriggeredForRow = -1;
        private bool _inCase1ItemNameCommit;
        private bool _refreshingDerivedCells;
        private bool _applyingAltUnitPrice;
        private long _oldPartyCode;
        private udtGeneral m_MultiAliasItemData = new udtGeneral();
        private InvoiceService _invoiceServiceInst;
        private InvoiceService m_InvoiceService => _invoiceServiceInst ?? (_invoiceServiceInst = new InvoiceService());
        private DSMastService _dsMastServiceInst;
        private DSMastService m_discMarkupServices => _dsMastServiceInst ?? (_dsMastServiceInst = new DSMastService());
        private readonly Dictionary<int, string> _lastCellText = new Dictionary<int, string>();

        /// <summary>Run when the saved voucher closes the page (the e-way bill list refreshes its row).</summary>
        public Action OnCloseCallback { get; set; }

        /// <summary>
        /// After a save: the print, e-mail and SMS its series sets (runAfterSaveSteps), then a caller's close
        /// callback, or back for a voucher opened to be modified or to quit after saving; a new voucher leaves
        /// the form empty for the next one.
        /// </summary>
        private void onVoucherSaved(object sender, EventArgs e) => viewModel.runAfterSaveSteps(afterOutputs);

        /// <summary>
        /// The print options page for the saved voucher (FrmRepoption, which follows the series' format, copies and
        /// print options): its document format slot, or sending it by e-mail (62) or SMS (63); next runs once the
        /// user is back here.
        /// </summary>
        private void openOutput(CreateAccVchDoubleEntryViewModel.AfterSaveActionType step, int slot, Action next)
            => VoucherOutputPages.openStep(viewModel.VchType, viewModel.VchCode, step, slot, viewModel.IsPrevFyView ? viewModel.PrevFyYear : 0, next);

        private void afterOutputs()
        {
            if (OnCloseCallback != null) { OnCloseCallback(); return; }
            if (_inputMode == 2 || viewModel.QuitAfterSaving) { Presentation.Services.NavigationService.Instance.GoBack(); return; }
            viewModel.Items.Clear();
            viewModel.BillSundries.Clear();
            viewModel.InvoiceNumber = "";
            viewModel.Narration = "";
            RefreshItemGridFromViewModel();
            viewModel.calculateTotals(true);
        }

        // ---- the grid ----
        private int _maxRowInGridItem;
        /// <summary>
        /// Item rows a voucher may hold: the company's "Maximum Entries in Vouchers" for items
        /// (MasterService.getMaxElmtInGrid), else 128, the items' default of that setting (frmMaxItemsInGrid).
        /// </summary>
        private int MAX_ROW_INGRID_ITEM
        {
            get
            {
                if (_maxRowInGridItem <= 0)
                {
                    try { _maxRowInGridItem = new MasterService().getMaxElmtInGrid()?.MaxItem ?? 0; } catch { _maxRowInGridItem = 0; }
                    if (_maxRowInGridItem <= 0) return 128;
                }
                return _maxRowInGridItem;
            }
        }

        private static readonly string[] itemColNames =
        {
            "Item", "Item Code", "Alias", "Qty", "Qty", "Free Qty", "Unit", "Alt. Qty", "Alt. Unit", "Con. Factor",
            "Batch No.", "Expiry", "Barcode", "Serial No.", "Cost Price", "Margin", "Price", "Disc. %", "Disc. Amt",
            "Markup %", "Markup Amt", "Nett Price", "Taxable Amt", "Tax %", "Tax Amt", "Amount"
        };

        /// <summary>Builds the item grid's columns, its rows and the text-changed dispatch (once the view model exists).</summary>
        private void initItemGrid()
        {
            if (grdItem.dg.Columns.Count > 0 || viewModel == null) return;
            var defs = new List<GridColDef>();
            foreach (string name in itemColNames) defs.Add(new GridColDef { Name = name });
            // The item cell picks from the item masters as the physical stock grid's does (the grid makes each
            // column's editor from its definition).
            defs[0] = new GridColDef { Name = "Item", HasList = true, BoxType = 5, MaxChar = 40, MasterType = MasterConstants.ITEM_MAST, RecType = 3, MaxElmt = 10, ShowListAtStartup = true };
            grdItem.FixedCols = 1;                 // column 0: S.N.; the named columns are 1 to 26
            grdItem.LoadColumns(defs);
            grdItem.SetColumnHeader(0, "S.N.");
            if (string.IsNullOrWhiteSpace(viewModel.SeriesName)) viewModel.SeriesName = viewModel.SeriesOptions.FirstOrDefault();
            // A new voucher starts with the series' default tran type (a challan with the challan's).
            if (_inputMode == 1 && viewModel.Items.Count == 0 && !viewModel.AsChallan) viewModel.TranType = (short)viewModel.VchConfig.DefaultTranType;
            grdItem.AddRows(Math.Max(viewModel.Items.Count + 1, 10));
            grdItem.MaxRows = MAX_ROW_INGRID_ITEM;   // Enter past the last row opens another, up to the maximum
            grdItem.SetColumnVisibility(2, false);
            grdItem.SetColumnVisibility(4, false);
            // SetGridText raises the change too; the page's own writes apply through
            // setGridTextAndApply only, so the cells it shows (amounts, discounts, the row drawn) are not taken as typed.
            grdItem.MyGridTextChanged += (s, e) =>
            {
                bool apply = _applyingCellText;
                _applyingCellText = false;
                if (e.FromEntry || apply && !m_LoadingDataFromDB && !m_LoadingItemGrid) onItemGridTextChanged(e.p_Row, e.p_Col, e.p_Contents);
            };
            // A row deleted in the grid (F9) leaves the voucher's items, and the rows below move up.
            grdItem.MyRowDeleted += (s, e) =>
            {
                if (e.RowNo >= viewModel.Items.Count) return;
                viewModel.Items.RemoveAt(e.RowNo);
                for (int i = 0; i < viewModel.Items.Count; i++) viewModel.Items[i].SrNo = i + 1;
                RefreshItemGridFromViewModel();
                UpdateTotalQty();
                UpdateBSAmtsBasedOnAmt();
            };
            // A row inserted in the grid (Ctrl+I) is a blank item at that place, so the rows below stay on their items.
            grdItem.MyCanInsertRow += (s, e) =>
            {
                if (e.RowNo >= viewModel.Items.Count) return;
                viewModel.Items.Insert(e.RowNo, new CreateInvoiceViewModel.ItemViewModel());
                for (int i = 0; i < viewModel.Items.Count; i++) viewModel.Items[i].SrNo = i + 1;
                Dispatcher.BeginInvoke(new Action(RefreshItemGridFromViewModel));
            };
            grdItem.MyColEntryDone += (s, e) =>
            {
                if (e.p_Col == 5) Dispatcher.BeginInvoke(new Action(() => takeOrderRefs(e.p_Row)), System.Windows.Threading.DispatcherPriority.Background);
            };
            viewModel.VoucherSaved += onVoucherSaved;
            // Another party takes its price category; with price lists, another date reprices the rows from the lists then in effect.
            _oldPartyCode = viewModel.getPartyCode();
            txtParty.EntryDone += (s, e) => { if (viewModel.getPartyCode() != _oldPartyCode) setPartyPriceCategory(true); };
            viewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(viewModel.Date) && itemEntriesExist() && (isSaleTypeVoucher() ? CompSettings.MultiplePriceList : CompSettings.MultiplePriceListForPurc))
                    UpdateAllPriceForDateWise();
            };
            viewModel.OutputRequested += openOutput;
            // A voucher loaded into the view model later (OCR result, duplicate) clears the rows
            // first: the grid is redrawn once the rows are in.
            viewModel.Items.CollectionChanged += (s, e) =>
            {
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset && !m_LoadingItemGrid)
                    Dispatcher.BeginInvoke(new Action(RefreshItemGridFromViewModel), System.Windows.Threading.DispatcherPriority.Background);
            };
            PopulateTopComboBoxes(_vchType);
            RefreshItemGridFromViewModel();
        }

        private bool _applyingCellText;

        /// <summary>
        /// Writes a value the row is to take into its cell: the change SetGridText raises for it runs the column's
        /// change handling when the text changed (not while rows load).
        /// </summary>
        private void setGridTextAndApply(int row, int col, string text)
        {
            _applyingCellText = true;
            try { grdItem.SetGridText(row, col, text); }
            finally { _applyingCellText = false; }
        }

        private void onItemGridTextChanged(int row, int col, string contents)
        {
            if (viewModel == null || row < 0) return;
            while (viewModel.Items.Count <= row)
                viewModel.Items.Add(new CreateInvoiceViewModel.ItemViewModel { SrNo = viewModel.Items.Count + 1 });
            var itemVm = viewModel.Items[row];
            switch (col)
            {
                case 1:
                    itemVm.OrderRefs = null;   // the orders taken were the old item's
                    GrdItem_TextChanged_Case1_ItemName(row, contents, itemVm);
                    break;
                case 4:
                case 5: GrdItem_TextChanged_Case2_Qty(row, contents, itemVm); break;
                case 7: GrdItem_TextChanged_Case3_Unit(row, contents, itemVm); break;
                case CONTROL_BATCHNO:
                    // A typed batch is the row's only batch, for its quantity.
                    itemVm.BatchNo = (contents ?? "").Trim();
                    itemVm.tmpItemBatchesDet = itemVm.BatchNo.Length == 0 ? new List<BatchReference>()
                        : new List<BatchReference> { new BatchReference { BatchNo = itemVm.BatchNo, Qty = itemVm.QtyMainUnit } };
                    break;
                case CONTROL_PRICE:
                    if (double.TryParse(contents, NumberStyles.Any, CultureInfo.CurrentCulture, out double price))
                    {
                        if (CommonFnc.alternateCurrency(viewModel.TranCurSymbol)) { itemVm.ListPriceAltCur = price; itemVm.PriceAltCur = price; }
                        else { itemVm.ListPrice = price; itemVm.Price = price; }
                        updateRowAfterDiscMarkupEntry(row, itemVm);
                    }
                    break;
                case CONTROL_DISCOUNT:
                case CONTROL_DISCAMT:
                case CONTROL_MARKUP:
                case CONTROL_MARKUPAMT:
                    if (readDiscMarkupCell(col, contents, itemVm)) updateRowAfterDiscMarkupEntry(row, itemVm);
                    break;
                case CONTROL_TAXPERCENT:
                    // "9+9": the two parts of a local rate.
                    string[] parts = (contents ?? "").Split('+');
                    if (!double.TryParse(parts[0], NumberStyles.Any, CultureInfo.CurrentCulture, out double tax)) break;
                    itemVm.TaxPercent = tax;
                    itemVm.TaxPercent1 = parts.Length > 1 && double.TryParse(parts[1], NumberStyles.Any, CultureInfo.CurrentCulture, out double tax1) ? tax1 : 0;
                    UpdateTaxAmtInGrid(row, itemVm);
                    UpdateTotalQty();
                    UpdateBSAmtsBasedOnAmt();
                    break;
                case CONTROL_NETTAMT:
                    // The amount is typed only for a service item in the NONE unit: it is the amount before tax.
                    if (!IfNoneUnit(row, itemVm) || !double.TryParse(contents, NumberStyles.Any, CultureInfo.CurrentCulture, out double amt)) break;
                    itemVm.TaxableAmt = itemVm.Amount = Math.Round(amt, CompSettings.CurDecimal);
                    UpdateTaxAmtInGrid(row, itemVm);
                    UpdateTotalQty();
                    UpdateBSAmtsBasedOnAmt();
                    break;
            }
        }

        /// <summary>
        /// A typed discount or markup (percent, amount, or the compound text "10+5" of a compound structure)
        /// replaces the row's; false when the text is no value.
        /// </summary>
        private bool readDiscMarkupCell(int col, string contents, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            bool disc = col == CONTROL_DISCOUNT || col == CONTROL_DISCAMT;
            string text = (contents ?? "").Trim();
            var ds = disc ? MasterHelper.GetDiscountStructDetails(itemVm.DiscountStructure) : MasterHelper.GetMarkupStructDetails(itemVm.MarkupStructure);
            bool compound = (col == CONTROL_DISCOUNT || col == CONTROL_MARKUP) && ds != null && ds.DSType != 0;
            double v = 0;
            if (!compound && !double.TryParse(text.Length == 0 ? "0" : text, NumberStyles.Any, CultureInfo.CurrentCulture, out v)) return false;
            // The percent column holds an amount under a structure of an amount basis.
            bool pct = (col == CONTROL_DISCOUNT || col == CONTROL_MARKUP) && GetValidDiscountBasis(disc ? itemVm.DiscountStructure : itemVm.MarkupStructure, out _) != 0;
            if (disc)
            {
                itemVm.CompoundDiscount = compound ? text : "";
                itemVm.Discount = itemVm.DiscountPercent = pct ? v : 0;
                itemVm.DiscAmt = pct || compound ? 0 : v;
            }
            else
            {
                itemVm.CompoundMarkup = compound ? text : "";
                itemVm.Markup = itemVm.MarkupPercent = pct ? v : 0;
                itemVm.MarkupAmt = pct || compound ? 0 : v;
            }
            return true;
        }

        /// <summary>A row's price, discount or markup typed: the discount and markup are worked out again on it, then its amount and the totals.</summary>
        private void updateRowAfterDiscMarkupEntry(int row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (viewModel.VchConfig.ItemwiseDiscount) UpdateDiscountValInGrid(row, itemVm);
            if (viewModel.VchConfig.ItemwiseMarkup) UpdateMarkupValInGrid(row, itemVm);
            if (viewModel.VchConfig.ItemwiseDiscount || viewModel.VchConfig.ItemwiseMarkup) UpdateAmtAfterDiscMarkupChange(row, itemVm);
            else UpdateAmtInGrid(row, itemVm);
            UpdateTotalQty();
            UpdateBSAmtsBasedOnAmt();
        }

        /// <summary>
        /// Once the quantity of a row is entered, each kind of reference the row may take (see
        /// refKindsTaken) that has pending references of its party and item is asked for in the
        /// adjustment popup (FrmOrderDet), offering what the row took of that kind before; its
        /// references replace the row's OrderRefs of the kind.
        /// </summary>
        private void takeOrderRefs(int row)
        {
            if (row < 0 || row >= viewModel.Items.Count) return;
            var itemVm = viewModel.Items[row];
            long item = MasterHelper.masterName2CodeIfExist(itemVm.ItemName, MasterConstants.ITEM_MAST), party = viewModel.getPartyCode();
            if (item <= 0 || party <= 0 || CommonFnc.IfZero(itemVm.Qty)) return;
            foreach (int kind in refKindsTaken())
            {
                var others = (itemVm.OrderRefs ?? new List<ReferenceDTO>()).Where(r => r.tmpRecType != kind).ToList();
                var page = new FrmOrderDet(new RefInputData
                {
                    tmpMasterCode1 = item, tmpMasterCode2 = party, MasterName1 = itemVm.ItemName, Value1 = Math.Abs(itemVm.Qty), Value2 = Math.Abs(itemVm.Qty),
                    TotalAmt = Math.Abs(itemVm.Amount), MainCurUnitName = itemVm.Unit, VchDate = viewModel.Date ?? DateTime.Today, VchNo = viewModel.InvoiceNumber,
                    RecType = kind, InputMode = _inputMode, tmpVchCode = viewModel.VchCode, References = (itemVm.OrderRefs ?? new List<ReferenceDTO>()).Where(r => r.tmpRecType == kind).ToList()
                }, _vchType, false);
                if (!page._vm.HasPendingRefs) { itemVm.OrderRefs = others; continue; }
                page._vm.RequestClose += (s, e) => viewModel.ClosePopup();
                if (viewModel.OpenPopupModal(page, () => page.EntryDone))
                    itemVm.OrderRefs = others.Concat(page.GetReferences().Select(r => { r.tmpRecType = kind; return r; })).ToList();
            }
        }

        /// <summary>
        /// The kinds of reference (FrmOrderDet's RecType) a row of the voucher takes: quotations (5) into a
        /// sale, purchase or order when the side's quotations are on; orders (4) into a sale or purchase with
        /// order processing; challans (3) into a sale, purchase or return of the type Against Challan (6).
        /// </summary>
        private IEnumerable<int> refKindsTaken()
        {
            if ((_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.SALE_ORDER) && CompSettings.EnableSaleQuotation
                || (_vchType == VoucherConstants.PURCHASE || _vchType == VoucherConstants.PURCHASE_ORDER) && CompSettings.EnablePurchaseQuotation)
                yield return 5;
            if (CompSettings.OrderProcessing && (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.PURCHASE)) yield return 4;
            if (CompSettings.EnableChallan && viewModel.TranType == 6 && (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.PURCHASE
                || _vchType == VoucherConstants.SALE_RETURN || _vchType == VoucherConstants.PURCHASE_RETURN))
                yield return 3;
        }

        /// <summary>The grid's DataGrid (the cursor is placed on its cells).</summary>
        private DataGrid GetItemGridDataGrid() => grdItem?.dg;

        /// <summary>Column a service (NONE unit) item's amount is typed in.</summary>
        private int GetServiceItemEditableAmountColumn() => CONTROL_NETTAMT;

        /// <summary>The next column after <paramref name="col"/> of the row the cursor may stop at; 0 when none.</summary>
        private int FindNextTabbableItemColumn(int col, int row)
        {
            if (row < 0) return 0;
            for (int c = col + 1; c < grdItem.dg.Columns.Count; c++)
                if (grdItem.IsColumnTabbable(c)) return c;
            return 0;
        }

        /// <summary>
        /// Once per row: the batch entry (BatchAtItemEntry) of a batch-wise item, else the serial-number
        /// entry (FrmItemSNQtyIn / FrmItemSNQtyOut) of an item tracked by serial numbers, as StdModule opens
        /// them for a voucher line at the row's material centre; the flag is reset when one was opened, and
        /// the cursor is left on its column.
        /// </summary>
        private void TriggerItemColumnPopups(int row)
        {
            if (viewModel == null || row < 0 || row >= viewModel.Items.Count) return;
            if (m_ItemPopupsTriggeredForRow == row) return;
            m_ItemPopupsTriggeredForRow = row;
            setItemPriceCategory(row);
            var itemVm = viewModel.Items[row];
            var item = itemVm.tmpItemMast;
            if (item == null) return;
            bool batches = item.BatchByBatchDetails && CompSettings.BatchByBatch;
            if (!batches && !(item.MaintainSerialNoTracking && CompSettings.EnableSerialNoTracking)) return;
            m_ItemPopupsTriggeredForRow = -1;
            var line = viewModel.itemDetailOf(itemVm, row + 1);
            long mc = itemVm.tmpMCCode > 0 ? itemVm.tmpMCCode : MasterHelper.masterName2CodeIfExist(viewModel.SelectedWarehouse, MasterConstants.MC_MAST);
            string mcName = MasterHelper.masterCode2NameIfExist(mc);
            DateTime date = viewModel.Date ?? DateTime.Today;
            bool qtyIn = IsQtyInVoucher(_vchType, viewModel.TranType);
            if (batches)
            {
                StdModule.getItemWiseMultipleBatchesInVch(line, _inputMode, date, viewModel.InvoiceNumber, viewModel.VchCode, mc, mcName, false, viewModel,
                    null, qtyIn, out _, false, _vchType, viewModel.TranType, 0, viewModel.getPartyCode());
                itemVm.tmpItemBatchesDet = line.tmpItemBatchesDet;
                itemVm.BatchNo = line.tmpItemBatchesDet?.FirstOrDefault(b => !string.IsNullOrWhiteSpace(b?.BatchNo))?.BatchNo ?? "";
                grdItem.SetGridText(row, CONTROL_BATCHNO, itemVm.BatchNo);
            }
            else
            {
                var before = line.ItemSerialNoDet;
                StdModule.getItemSerialNumberWiseDet(line, _inputMode, date, viewModel.InvoiceNumber, viewModel.VchCode, mcName, viewModel, viewModel.VchConfig,
                    qtyIn, null, out _, mc, viewModel.getPartyCode(), false, viewModel.Party, viewModel.TranType);
                // The entry hands its list back only when confirmed.
                if (!ReferenceEquals(before, line.ItemSerialNoDet)) itemVm.SerialNoEntries = CreateInvoiceViewModel.serialNosOf(line);
            }
            grdItem.PositionCursorOnCell(row, batches ? CONTROL_BATCHNO : CONTROL_SERIALNO);
        }

        /// <summary>Writes every row of the view model to the grid.</summary>
        private void RefreshItemGridFromViewModel()
        {
            if (viewModel == null) return;
            bool oldLoading = m_LoadingItemGrid;
            m_LoadingItemGrid = true;
            try
            {
                int need = viewModel.Items.Count + 1;
                int have = grdItem.RowCount;
                if (have < need) grdItem.AppendRows(need - have);
                for (int i = 0; i < viewModel.Items.Count; i++) writeRow(i, viewModel.Items[i]);
                for (int i = viewModel.Items.Count; i < Math.Max(have, need); i++)
                    for (int c = 1; c <= CONTROL_NETTAMT; c++) grdItem.SetGridText(i, c, "");
            }
            finally { m_LoadingItemGrid = oldLoading; }
        }

        private void writeRow(int i, CreateInvoiceViewModel.ItemViewModel r)
        {
            string cur(double v) => CommonFnc.FormatNum(v, CONTROL_COSTPRICE, CompSettings.CurDecimal, true);
            string qty(double v) => CommonFnc.FormatNum(v, CONTROL_COSTPRICE, CompSettings.QtyDecimal, true);
            bool named = !string.IsNullOrWhiteSpace(r.ItemName);
            grdItem.SetGridText(i, 0, named ? (i + 1).ToString() : "");
            grdItem.SetGridText(i, 1, r.ItemName ?? "");
            grdItem.SetGridText(i, 3, r.Alias ?? "");
            grdItem.SetGridText(i, 5, named ? qty(r.Qty) : "");
            grdItem.SetGridText(i, 7, r.Unit ?? "");
            grdItem.SetGridText(i, 8, named && !CommonFnc.IfZero(r.AltQty) ? qty(r.AltQty) : "");
            grdItem.SetGridText(i, 9, r.AltUnit ?? "");
            grdItem.SetGridText(i, CONTROL_BATCHNO, r.BatchNo ?? "");
            grdItem.SetGridText(i, CONTROL_PRICE, named ? cur(r.ListPrice > 0 ? r.ListPrice : r.Price) : "");
            grdItem.SetGridText(i, CONTROL_TAXABLEAMT, named ? cur(r.TaxableAmt) : "");
            grdItem.SetGridText(i, CONTROL_TAXPERCENT, named && !CommonFnc.IfZero(r.TaxPercent) ? CommonFnc.FormatNum(r.TaxPercent, 6, 2, true) : "");
            grdItem.SetGridText(i, CONTROL_TAXAMT, named ? cur(r.TaxAmt) : "");
            grdItem.SetGridText(i, CONTROL_NETTAMT, named ? cur(r.Amount) : "");
        }

        // ---- small rules ----
        private static bool EqualNums(double a, double b) => CommonFnc.IfZero(a - b);

        /// <summary>The quantity that is billed: the quantity less the free quantity.</summary>
        private static double GetBilledQty(double qty, double freeQty) => qty - freeQty;

        private bool IfSkipPriceAmtDueToConsignment() => ifSkipPriceAmtDueToConsignmentStub();

        /// <summary>A row in the NONE unit (service items): its amount is typed, not worked out.</summary>
        private bool IfNoneUnit(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
            => string.Equals((itemVm?.Unit ?? "").Trim(), "NONE", StringComparison.OrdinalIgnoreCase);

        /// <summary>With the NONE unit the quantity and price are cleared (the amount is typed).</summary>
        private void CheckForNoneUnit(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (!IfNoneUnit(p_Row, itemVm)) return;
            itemVm.Qty = 0;
            itemVm.AltQty = 0;
            itemVm.Price = 0;
            grdItem.SetGridText(p_Row, 5, CommonFnc.FormatNum(0, CONTROL_COSTPRICE, CompSettings.QtyDecimal, true));
            grdItem.SetGridText(p_Row, CONTROL_PRICE, "");
        }

        /// <summary>Price category of a price level (the view model's parsePriceCategory).</summary>
        private static int parsePriceCategory(string text) => CreateInvoiceViewModel.parsePriceCategory(text);

        /// <summary>Sets the lists of the party box for the voucher type (sundry debtors/creditors side, master type 2; a stock transfer's source, the material centres).</summary>
        private void applyPartyMasterForVchType(short vchType)
        {
            var help = new CBrHelp1 { MaxElmt = 10, ShowAllMasters = false, RecType = 1 };
            txtParty.MasterType = MasterConstants.ACC_MAST;
            if (vchType == VoucherConstants.STOCK_TRANSFER)
            {
                help.RecType = 10;
                help.ShowAllMastForUser = true;
                txtParty.MasterType = MasterConstants.MC_MAST;
            }
            txtParty.UpdateBrowse(help, false);
            txtParty.UpdateListBox(lstParty);
        }

        /// <summary>On a sale, a party with a debit balance due (PendingBills setting); false when the save stops.</summary>
        private bool checkDueBillsWarning()
        {
            int setting = warningAlarms.PendingBills;
            if (setting != WARN_ONLY && setting != DONT_ALLOW) return true;
            long partyCode = viewModel?.getPartyCode() ?? 0;
            if (partyCode <= 0 || !isSaleTypeVoucher()) return true;
            var acc = MasterHelper.getAccountDTO(partyCode);
            if (acc == null) return true;
            double bal = -m_InvoiceService.getAccountBalance(partyCode, viewModel.Date ?? DateTime.Today, viewModel.VchCode); // what the party owes (the balance is credit positive)
            if (bal <= 0) return true;
            return warnOrStop(setting, $"Party {acc.Name} has a balance of {CommonFnc.FormatNum(bal, 16, CompSettings.CurDecimal, true).Trim()} due.", "Due Bills");
        }

        // ---- row references ----
        private void InitUdtReference(CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (itemVm == null) return;
            itemVm.tmpItemBatchesDet = new List<BatchReference>();
            itemVm.ParamStockEntries = new List<ParamStockDetails>();
            itemVm.tmpTotalMarkupAmtCol = new List<double>();
            itemVm.tmpSchemeInfo = null;
            itemVm.BatchNo = "";
        }

        /// <summary>Reads the quantity typed in the cell ("12", "12.5", "1/2"); a blank cell is read as none.</summary>
        private void ReadQtyFromContents(string p_Contents, int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm, ref bool bQtyExtracted)
        {
            bQtyExtracted = false;
            string s = (p_Contents ?? "").Trim();
            if (s.Length == 0 || s == "---") return;
            double q;
            int slash = s.IndexOf('/');
            if (slash > 0 && double.TryParse(s.Substring(0, slash), NumberStyles.Any, CultureInfo.CurrentCulture, out double num)
                && double.TryParse(s.Substring(slash + 1), NumberStyles.Any, CultureInfo.CurrentCulture, out double den) && den != 0)
                q = num / den;
            else if (!double.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out q))
                return;
            itemVm.Qty = Math.Round(q, CompSettings.QtyDecimal);
            bQtyExtracted = true;
        }

        // ---- units and quantities ----
        private double conFactorOf(CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (!CommonFnc.IfZero(itemVm.ConFactor)) return itemVm.ConFactor;
            double cf = itemVm.tmpItemMast?.ConFactor ?? 0;
            return CommonFnc.IfZero(cf) ? 1 : cf;
        }

        private bool rowInAltUnit(CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            var m = itemVm.tmpItemMast;
            if (m == null || !m.AltUnitReq || string.IsNullOrWhiteSpace(itemVm.Unit)) return false;
            return string.Equals(itemVm.Unit, m.AltUnitName ?? m.AltUnit, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(m.AltUnitName ?? m.AltUnit, m.MainUnitName ?? m.MainUnit, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Puts the item's unit in the row: its default unit of the voucher side, else the main unit.</summary>
        private void UpdateUnitInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm, ItemDTO itemMast)
        {
            if (itemMast == null) return;
            string main = !string.IsNullOrEmpty(itemMast.MainUnitName) ? itemMast.MainUnitName : itemMast.MainUnit;
            string alt = !string.IsNullOrEmpty(itemMast.AltUnitName) ? itemMast.AltUnitName : itemMast.AltUnit;
            short defUnit = isSaleTypeVoucher() ? itemMast.DefaultUnitSales : itemMast.DefaultUnitPurc;
            string unit = defUnit == 1 && CompSettings.AlternateUnit && itemMast.AltUnitReq && !string.IsNullOrEmpty(alt) ? alt : main;
            itemVm.MainUnit = main;
            itemVm.AltUnit = alt;
            itemVm.Unit = unit ?? "";
            itemMast.tmpUnitCode = (int)viewModel.getCachedUnitCode(itemVm.Unit);
            grdItem.SetGridText(p_Row, 7, itemVm.Unit);
        }

        private void UpdateAltUnitInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            var m = itemVm.tmpItemMast;
            bool show = m != null && m.AltUnitReq && CompSettings.AlternateUnit;
            itemVm.AltUnit = show ? (!string.IsNullOrEmpty(m.AltUnitName) ? m.AltUnitName : m.AltUnit) : "";
            grdItem.SetGridText(p_Row, 9, itemVm.AltUnit ?? "");
        }

        private void UpdateAltQtyConFactorInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            var m = itemVm.tmpItemMast;
            if (!itemVm.ConFactorUserEdited) itemVm.ConFactor = m != null && m.AltUnitReq ? (CommonFnc.IfZero(m.ConFactor) ? 1 : m.ConFactor) : 1;
            grdItem.SetGridText(p_Row, CONTROL_ALTUNIT, m != null && m.AltUnitReq
                ? CommonFnc.FormatNum(itemVm.ConFactor, CONTROL_COSTPRICE, CompSettings.QtyDecimal, true) : "");
        }

        /// <summary>The quantity in the main unit: the typed quantity, times the con. factor when it is in the alternate unit.</summary>
        private void UpdateItemMainUnitQty(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            itemVm.QtyMainUnit = rowInAltUnit(itemVm) ? itemVm.Qty * conFactorOf(itemVm) : itemVm.Qty;
        }

        /// <summary>The alternate quantity: the main-unit quantity over the con. factor (or the typed one in the alternate unit).</summary>
        private void UpdateAltQtyInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            var m = itemVm.tmpItemMast;
            if (itemVm.SuppressAltQtyUpdate) return;
            if (m == null || !m.AltUnitReq)
            {
                itemVm.AltQty = itemVm.Qty;
                itemVm.QtyAltUnit = itemVm.Qty;
                grdItem.SetGridText(p_Row, 8, "");
                return;
            }
            itemVm.AltQty = rowInAltUnit(itemVm) ? itemVm.Qty : Math.Round(itemVm.QtyMainUnit / conFactorOf(itemVm), CompSettings.QtyDecimal);
            itemVm.QtyAltUnit = itemVm.AltQty;
            grdItem.SetGridText(p_Row, 8, CommonFnc.FormatNum(itemVm.AltQty, CONTROL_COSTPRICE, CompSettings.QtyDecimal, true));
        }

        /// <summary>Spreads a new quantity over the row's parameter entries (the first entry takes the difference).</summary>
        private void changeParamQty(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            var list = itemVm.ParamStockEntries;
            if (list == null || list.Count != 1) return;
            list[0].Qty = itemVm.QtyMainUnit;
        }

        /// <summary>A single batch of the row follows the row's quantity.</summary>
        private void changeBatchQty(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            var list = itemVm.tmpItemBatchesDet;
            if (list == null || list.Count != 1) return;
            list[0].Qty = itemVm.QtyMainUnit;
        }

        // ---- item master values in the row ----
        private void UpdateItemAliasInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            itemVm.Alias = !string.IsNullOrWhiteSpace(itemVm.MultiAliasName) ? itemVm.MultiAliasName : itemVm.tmpItemMast?.Alias ?? "";
            grdItem.SetGridText(p_Row, 3, itemVm.Alias);
        }

        private void UpdateItemHSNInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            var m = itemVm.tmpItemMast;
            grdItem.SetGridText(p_Row, 2, m == null ? "" : (!string.IsNullOrWhiteSpace(m.HSNCodeGST) ? m.HSNCodeGST : m.HSNCode ?? ""));
        }

        /// <summary>Keeps the MRP in the row, on the currency side of the voucher.</summary>
        private void UpdateItemMRPInItemData(double mrp, CreateInvoiceViewModel.ItemViewModel itemVm, string tranCurSymbol)
        {
            if (itemVm == null) return;
            if (CommonFnc.alternateCurrency(tranCurSymbol)) itemVm.ItemMRPAltCur = mrp;
            else { itemVm.ItemMRP = mrp; itemVm.MRP = mrp; }
        }

        private void UpdateItemMRPInGridFromMaster(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (itemVm.tmpItemMast == null) return;
            UpdateItemMRPInItemData(itemVm.tmpItemMast.MRP, itemVm, viewModel?.TranCurSymbol);
        }

        /// <summary>The item's tax rate for the sale type: local or central.</summary>
        private void GetItemSTInfo(ItemDTO item, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (item == null) return;
            bool central = viewModel?.STPTMast != null && viewModel.STPTMast.Type != 0;
            itemVm.TaxPercent = central ? item.TaxRateCentral : item.TaxRateLocal;
            itemVm.TaxPercent1 = central ? 0 : item.TaxRateLocal1;
            itemVm.SchgPercent = central ? item.SchgRateCentral : item.SchgRateLocal;
        }

        private void UpdateItemDataSTPercentInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
            => grdItem.SetGridText(p_Row, CONTROL_TAXPERCENT, CommonFnc.IfZero(itemVm.TaxPercent) ? "" : CommonFnc.FormatNum(itemVm.TaxPercent, 6, 2, true));

        // ---- discount and markup structures ----
        /// <summary>The structure the item names for the voucher side (1 = discount, 2 = markup).</summary>
        private void UpdateDiscMarkupStructureInItemData(int type, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            var m = itemVm?.tmpItemMast;
            bool sale = isSaleTypeVoucher();
            string structName = null;
            if (m != null)
            {
                // The tagging in effect on the voucher date (the latest one from on or before it).
                DateTime onDate = viewModel?.Date ?? DateTime.Today;
                string inEffect<T>(IEnumerable<T> tags, Func<T, string> name, Func<T, string> wef) => tags?
                    .Where(t => t != null && !string.IsNullOrWhiteSpace(name(t)))
                    .Select(t => new { n = name(t), d = DateTime.TryParse(wef(t), out DateTime w) ? w : DateTime.MinValue })
                    .Where(t => t.d <= onDate).OrderByDescending(t => t.d).Select(t => t.n).FirstOrDefault();
                if (type == 1)
                    structName = sale ? inEffect(m.SaleDiscStructTagging, t => t.StructName, t => t.WithEffectFrom)
                                      : inEffect(m.PurcDiscStructTagging, t => t.StructName, t => t.WithEffectFrom);
                else
                    structName = sale ? inEffect(m.SaleMarkupStructTagging, t => t.StructName, t => t.WithEffectFrom)
                                      : inEffect(m.PurcMarkupStructTagging, t => t.StructName, t => t.WithEffectFrom);
            }
            if (string.IsNullOrWhiteSpace(structName) || MasterHelper.GetDiscountStructDetails(structName) == null)
                structName = type == 1 ? viewModel?.VchConfig?.DiscStructName : viewModel?.VchConfig?.MarkupStructName;
            if (type == 1) itemVm.DiscountStructure = structName ?? "";
            else itemVm.MarkupStructure = structName ?? "";
        }

        /// <summary>Clears the discount and markup values of the row before the item's defaults are applied.</summary>
        private void InitDiscMarkupValueInItemData(CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (itemVm == null) return;
            itemVm.Discount = 0; itemVm.DiscountPercent = 0; itemVm.DiscAmt = 0; itemVm.CompoundDiscount = "";
            itemVm.Markup = 0; itemVm.MarkupPercent = 0; itemVm.MarkupAmt = 0; itemVm.CompoundMarkup = "";
            itemVm.tmpDiscOnAmtUsed = false; itemVm.tmpMkpOnAmtUsed = false;
        }

        /// <summary>
        /// Basis of a structure: the raw basis of its first nature goes to <paramref name="basisForView"/>;
        /// the result is 1 for a percentage-type basis and 0 for an amount basis (0, 2, 3).
        /// </summary>
        private int GetValidDiscountBasis(string structName, out int basisForView)
        {
            var ds = MasterHelper.GetDiscountStructDetails(structName);
            int raw = ds == null ? 1 : (ds.DSNatures != null && ds.DSNatures.Count > 0 ? ds.DSNatures[0].DiscountBasis : ds.DiscountBasis);
            basisForView = raw;
            return raw == 0 || raw == 2 || raw == 3 ? 0 : 1;
        }

        private int GetValidMarkupBasis(string structName, out int basisForView) => GetValidDiscountBasis(structName, out basisForView);

        /// <summary>The item master's default discount of the voucher side.</summary>
        private void SetDefaultDiscountFromItemMaster(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm, ItemDTO item)
        {
            if (item == null) return;
            bool sale = isSaleTypeVoucher();
            itemVm.Discount = sale ? item.SalesDiscount : item.PurcDiscount;
            itemVm.DiscountPercent = itemVm.Discount;
            string compound = sale ? item.CompoundSalesDisc : item.CompoundPurcDisc;
            if (!string.IsNullOrWhiteSpace(compound)) itemVm.CompoundDiscount = compound;
        }

        private void SetDefaultMarkupFromItemMaster(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm, ItemDTO item)
        {
            if (item == null) return;
            bool sale = isSaleTypeVoucher();
            itemVm.Markup = sale ? item.SaleMarkup : item.PurcMarkup;
            itemVm.MarkupPercent = itemVm.Markup;
            string compound = sale ? item.CompoundSalesMarkup : item.CompoundPurcMarkup;
            if (!string.IsNullOrWhiteSpace(compound)) itemVm.CompoundMarkup = compound;
        }

        /// <summary>Shows the row's discount (percent, amount or compound text) and works out its amount, as UpdateMarkupValInGrid does for the markup.</summary>
        private void UpdateDiscountValInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (viewModel?.VchConfig?.ItemwiseDiscount != true) return;
            if (CommonFnc.IfZero(itemVm.Qty))
            {
                itemVm.DiscAmt = 0;
                grdItem.SetGridText(p_Row, CONTROL_DISCAMT, CommonFnc.FormatNum(0, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
                return;
            }
            DSMastDTO ds = MasterHelper.GetDiscountStructDetails(itemVm.DiscountStructure);
            int valBasis = GetValidDiscountBasis(itemVm.DiscountStructure, out _);
            UpdateDiscountAmount(p_Row, itemVm);
            if (ds == null || ds.DSType == 0)
            {
                if (ds != null) itemVm.CompoundDiscount = CommonFunctions.GetCompoundDiscFromSimpleDisc(ds, itemVm.Discount, itemVm.DiscAmt);
                grdItem.SetGridText(p_Row, CONTROL_DISCOUNT, valBasis != 0
                    ? CommonFnc.FormatNum(Math.Abs(itemVm.Discount), CONTROL_MARGIN, CompSettings.ItemwiseDiscDecimal, true)
                    : CommonFnc.FormatNum(Math.Abs(itemVm.DiscAmt), CONTROL_MARGIN, CompSettings.CurDecimal, true));
            }
            else
                grdItem.SetGridText(p_Row, CONTROL_DISCOUNT, itemVm.CompoundDiscount ?? "");
            grdItem.SetGridText(p_Row, CONTROL_DISCAMT, CommonFnc.FormatNum(itemVm.DiscAmt, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
        }

        /// <summary>The amount after the row's discount and markup (the view model's updateAmtAfterDiscMarkup), shown, then its tax.</summary>
        private void UpdateAmtAfterDiscMarkupChange(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            viewModel.updateAmtAfterDiscMarkup(itemVm);
            grdItem.SetGridText(p_Row, CONTROL_NETTPRICE, CommonFnc.FormatNum(itemVm.NettPrice, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
            grdItem.SetGridText(p_Row, CONTROL_TAXABLEAMT, CommonFnc.FormatNum(itemVm.TaxableAmt, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
            grdItem.SetGridText(p_Row, CONTROL_NETTAMT, CommonFnc.FormatNum(itemVm.Amount, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
            UpdateTaxAmtInGrid(p_Row, itemVm);
        }

        // ---- totals ----
        /// <summary>Totals of the rows (quantity and amount) for the footer.</summary>
        private void UpdateTotalQty() => viewModel?.calculateTotals(false);

        /// <summary>
        /// Recomputes the bill sundries that follow the item amounts (percentage of the total, unless
        /// entered by hand) from row <paramref name="fromRow"/> of the sundries on, then the totals.
        /// </summary>
        private void UpdateBSAmtsBasedOnAmt(int fromRow = 0)
        {
            if (viewModel == null) return;
            double itemsTotal = viewModel.GrandTotal;
            var list = viewModel.BillSundries;
            for (int i = Math.Max(0, fromRow); i < list.Count; i++)
            {
                var bs = list[i];
                if (bs.AmtOverridden || CommonFnc.IfZero(bs.Percent)) continue;
                bs.Amount = Math.Round(itemsTotal * bs.Percent / 100.0, CompSettings.CurDecimal);
            }
            viewModel.calculateTotals(true);
        }

        // ---- prices ----
        /// <summary>The item's default price for the voucher side (sale or purchase price, in the main or alternate unit).</summary>
        private double defaultPrice(ItemDTO item, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (item == null) return 0;
            bool sale = isSaleTypeVoucher();
            double price = sale ? (CompSettings.MakeMRPAsSalePrice && !CommonFnc.IfZero(item.MRP) ? item.MRP : item.SalePrice) : item.PurchasePrice;
            if (rowInAltUnit(itemVm))
            {
                double du = sale ? item.SalePriceDU : item.PurchasePriceDU;
                price = !CommonFnc.IfZero(du) ? du : price * conFactorOf(itemVm);
            }
            return price;
        }

        /// <summary>A new item's price as the pricing mode gives it (GetPriceFromPricingMode).</summary>
        private void UpdatePriceFromConfig(int p_Row, string oldName, CreateInvoiceViewModel.ItemViewModel itemVm, ref PricingInfo pd)
        {
            if (pd == null) pd = new PricingInfo();
            pd.Init();
            var item = itemVm.tmpItemMast;
            if (item == null || IfSkipPriceAmtDueToConsignment()) return;
            int best = 0;
            pd = GetPriceFromPricingMode(itemVm, 0, viewModel?.Party ?? "", ref best, itemVm.Unit);
            bool tmpNewItem = string.IsNullOrWhiteSpace(oldName);
            double price = pd.Price;
            SplitPriceForItemTaxInclPrice(p_Row, itemVm, ref price, ref tmpNewItem);
            pd.Price = price;
            UpdateItemPriceInGrid(p_Row, itemVm, pd, skipRowEnter: true, skipCalcAmt: true);
        }

        /// <summary>The price of the item in a price category (the view model's getItemCategoryPrice).</summary>
        private void GetItemCategoryPrice(short priceCategory, ItemDTO item, short vchType, int tranType, PricingInfo pinfo, bool foundAll)
            => viewModel?.getItemCategoryPrice(priceCategory, item, vchType, tranType, pinfo, foundAll);

        /// <summary>
        /// The row's price: the category price, else the item's default; over it, as the voucher side's
        /// pricing mode says, the party's party-item structure (2) or the item's quantity slab (3).
        /// </summary>
        private PricingInfo GetPriceFromPricingMode(CreateInvoiceViewModel.ItemViewModel row, long warehouse, string party, ref int rateBestMatchFor, string unit)
        {
            var pinfo = new PricingInfo();
            pinfo.Init();
            var item = row?.tmpItemMast;
            if (item == null) return pinfo;
            short cat = row.PriceCategory != 0 ? row.PriceCategory : (viewModel?.PriceCategory ?? 0);
            if (cat > 0) GetItemCategoryPrice(cat, item, _vchType, viewModel?.TranType ?? 0, pinfo, foundAll: false);
            rateBestMatchFor = pinfo.tmpCategoryPriceFound ? 1 : 0;
            if (!pinfo.tmpCategoryPriceFound)
            {
                pinfo.Price = defaultPrice(item, row);
                pinfo.PriceDU = isSaleTypeVoucher() ? item.SalePriceDU : item.PurchasePriceDU;
            }
            if (CommonFnc.IfZero(pinfo.MRP)) pinfo.MRP = item.MRP;
            int mode = CommonFunctions.GetPricingMode(_vchType, viewModel?.TranType ?? 0, viewModel?.ConsignmentType ?? 0);
            var repo = mode == 2 || mode == 3 ? Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>() : null;
            int side = isSaleTypeVoucher() ? VoucherConstants.SALE : VoucherConstants.PURCHASE;
            DateTime onDate = viewModel?.Date ?? DateTime.Today;
            if (mode == 2 && repo.getPIRPrice1(side, item.tmpCode, MasterHelper.masterName2CodeIfExist(party ?? "", MasterConstants.ACC_MAST), warehouse, 0, ref pinfo, onDate, !CompSettings.EnableDatewisePricing)
                || mode == 3 && repo.getIQDPrice(side, item.tmpCode, 0, row.Qty, onDate, ref pinfo))
                rateBestMatchFor = mode;
            return pinfo;
        }

        /// <summary>Marks whether a pricing-mode entry gave the row its price.</summary>
        private void CheckForPricingModeEntry(int p_Row, CreateInvoiceViewModel.ItemViewModel row, PricingInfo pinfo, bool skipRowEnter)
        {
            if (row == null) return;
            row.tmpPricingModeEntryFound = pinfo != null && (pinfo.tmpCategoryPriceFound || !CommonFnc.IfZero(pinfo.Price));
        }

        /// <summary>
        /// An item whose price includes tax: the price is brought to the price before tax at the
        /// row's tax rate (once per new price).
        /// </summary>
        private void SplitPriceForItemTaxInclPrice(int p_Row, CreateInvoiceViewModel.ItemViewModel row, ref double price, ref bool newItem)
        {
            var item = row?.tmpItemMast;
            if (item == null) return;
            bool incl = isSaleTypeVoucher() ? item.TaxInclSalePrice : item.TaxInclPurcPrice;
            if (!incl || CommonFnc.IfZero(row.TaxPercent)) return;
            price = Math.Round(price * 100.0 / (100.0 + row.TaxPercent + row.TaxPercent1), CompSettings.CurDecimal);
            m_PriceUpdatedAsPerTaxIncl = true;
            newItem = true;
        }

        /// <summary>Writes a worked-out price (and its discount and markup) to the row and the grid; the amount follows unless skipped.</summary>
        private void UpdateItemPriceInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel row, PricingInfo pinfo, bool skipRowEnter, bool skipCalcAmt)
        {
            if (row == null || pinfo == null) return;
            if (CommonFnc.alternateCurrency(viewModel?.TranCurSymbol)) { row.PriceAltCur = pinfo.Price; row.ListPriceAltCur = pinfo.Price; }
            else { row.Price = pinfo.Price; row.ListPrice = pinfo.Price; }
            if (!CommonFnc.IfZero(pinfo.DiscPercentage) || !CommonFnc.IfZero(pinfo.DiscAmt))
            { row.Discount = pinfo.DiscPercentage; row.DiscAmt = pinfo.DiscAmt; row.CompoundDiscount = pinfo.CompoundDisc; }
            if (!CommonFnc.IfZero(pinfo.MarkupPercentage) || !CommonFnc.IfZero(pinfo.MarkupAmt))
            { row.Markup = pinfo.MarkupPercentage; row.MarkupAmt = pinfo.MarkupAmt; row.CompoundMarkup = pinfo.CompoundMarkup; }
            if (p_Row >= 0)
                grdItem.SetGridText(p_Row, CONTROL_PRICE, CommonFnc.FormatNum(pinfo.Price, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
            if (!skipCalcAmt && p_Row >= 0) UpdateAmtInGrid(p_Row, row);
        }

        /// <summary>A quantity change may change the category (slab) price; the row is repriced when no price was typed, and always under quantity slabs (pricing mode 3).</summary>
        private void UpdatePriceFromQty(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            bool slabs = CommonFunctions.GetPricingMode(_vchType, viewModel?.TranType ?? 0, viewModel?.ConsignmentType ?? 0) == 3;
            if (itemVm.tmpItemMast == null || !m_UpdatePriceFromSVM || !CommonFnc.IfZero(itemVm.Price) && !slabs) return;
            int best = 0;
            var pinfo = GetPriceFromPricingMode(itemVm, 0, viewModel?.Party ?? "", ref best, itemVm.Unit);
            UpdateItemPriceInGrid(p_Row, itemVm, pinfo, skipRowEnter: true, skipCalcAmt: false);
        }

        /// <summary>A unit change converts the price: to the alternate unit it is times the con. factor, back it is divided by it.</summary>
        private void UpdatePriceFromUnit(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm, string oldUnit)
        {
            var m = itemVm.tmpItemMast;
            if (m == null || string.Equals(oldUnit ?? "", itemVm.Unit ?? "", StringComparison.OrdinalIgnoreCase)) return;
            string alt = !string.IsNullOrEmpty(m.AltUnitName) ? m.AltUnitName : m.AltUnit;
            double cf = conFactorOf(itemVm);
            double price = itemVm.ListPrice > 0 ? itemVm.ListPrice : itemVm.Price;
            if (string.Equals(itemVm.Unit, alt, StringComparison.OrdinalIgnoreCase)) price *= cf;
            else if (string.Equals(oldUnit, alt, StringComparison.OrdinalIgnoreCase)) price /= cf;
            else return;
            itemVm.Price = itemVm.ListPrice = Math.Round(price, CompSettings.CurDecimal);
            grdItem.SetGridText(p_Row, CONTROL_PRICE, CommonFnc.FormatNum(itemVm.ListPrice, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
        }

        /// <summary>A margin typed on a sale row sets the list price from the cost price.</summary>
        private void ApplyMarginToListPrice(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (!itemVm.MarginUserEdited || CommonFnc.IfZero(itemVm.CostPrice) || !isSaleTypeVoucher()) return;
            double list = Math.Round(itemVm.CostPrice * (1 + itemVm.Margin / 100.0), CompSettings.CurDecimal);
            if (EqualNums(list, itemVm.ListPrice)) return;
            itemVm.ListPrice = list;
            grdItem.SetGridText(p_Row, CONTROL_PRICE, CommonFnc.FormatNum(list, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
        }

        /// <summary>Picks the MRP of an item kept MRP-wise (the stock rows shown by InvoiceService): the row's MRP stays unless another is chosen.</summary>
        private bool ShowPickMRPDialog(ItemMRPInput input)
        {
            var frm = new frmItemMRP();
            frm.SetData(input);
            frm.ViewModel.RequestClose += (s, e) => viewModel.ClosePopup();
            return viewModel.OpenPopupModal(frm, () => frm.IsSaved);
        }
    }
}
