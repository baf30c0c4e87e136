using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class frmStockJournalVchViewModel : System.ComponentModel.INotifyPropertyChanged,
                                                       System.ComponentModel.IDataErrorInfo
    {
        #region Data Loading

        /// <summary>
        /// Loads an existing voucher and populates all ViewModel properties.
        ///
        /// Steps:
        ///  1. For current FY views: calls getInvoiceByCode.
        ///     For prev FY views: calls getInvoiceFromOtherFY.
        ///  2. updateUserDetailsLabel — shows the added/modified user details.
        ///  3. Hydrates ItemsGenerated (items produced) and ItemsConsumed (items
        ///     consumed) from the fetched DTO.
        ///  4. Loads series, material centres, BOM, narration and extra expense.
        ///  5. Updates cancelled-voucher flag and calls updateTotals.
        ///  6. Sets _loadedStamp for concurrent-edit detection.
        ///  7. Refreshes item and voucher image tiles, then clears dirty flags via
        ///     KeyPressed=false in the finally block.
        ///
        /// All changes are wrapped in a <c>m_LoadingDataFromDB = true / false</c> guard.
        /// </summary>
        /// <param name="p_CopyRec">
        /// When TRUE: repopulates using the DTO already in memory (_loadedDto) without
        /// a database round-trip.
        /// </param>
        public void loadDataFromObject(long vchCode, bool p_CopyRec = false)
        {
            m_LoadingDataFromDB = true;
            try
            {
                InvoiceDTO udtObj;
                if (!p_CopyRec)
                {
                    // ── Previous-FY guard ──────────────────────────────────────────
                    // If this window is a read-only prev-FY view, abort early when
                    // the requested financial year is not available.
                    if (_isPrevFyView && !DbContextLifecycle.financialYearAvailable(_prevFyYear))
                    {
                        PopupService.Instance.ShowError("Can't View", String.Format(
                            "Data for financial year {0}-{1:00} is not available.",
                            _prevFyYear, (_prevFyYear + 1) % 100), null);
                        return;
                    }
                    udtObj = _isPrevFyView
                        ? _invoiceService.getInvoiceFromOtherFY(vchCode, _vchType, _prevFyYear)
                        : _invoiceService.getInvoiceByCode(vchCode, _vchType);
                    if (udtObj == null)
                    {
                        PopupService.Instance.ShowError("Load Failed", "Voucher not found.", null);
                        return;
                    }
                    // ── Load creation/modification details ──────────────────────
                    updateUserDetailsLabel(udtObj);
                    _loadedDto = udtObj;
                    CCEntries = _invoiceService.getCCEntriesByVchCode(vchCode);
                }
                else
                {
                    // Copy from the in-memory DTO.
                    udtObj = _loadedDto;
                    if (udtObj == null) return;
                    CCEntries = udtObj.CCEntries ?? new List<CCDataDTO>();
                }

                // ── Grid offset for check-list/approval panels ─────────
                // When the check-list or approval details are configured to show,
                // the item grid is pushed down by 300 px (not for new vouchers).
                bool showCheckListOrApproval = (CompSettings.ShowCheckListDet || CompSettings.ShowApprovalDet);
                m_GrdTopVal    = (showCheckListOrApproval && _inputMode != 1 ? 300 : 0);
                m_CheckSetGrid = false;
                DateTime tmpVchDate;
                if (p_CopyRec && Date != null)
                {
                    tmpVchDate = Date.GetValueOrDefault();
                }
                else
                {
                    // Uses the date already on screen when copying, so a copied record keeps
                    // the date the user typed; otherwise the saved date, and DateTime.MinValue (an
                    // unset date) falls back to today.
                    tmpVchDate = udtObj.Date != DateTime.MinValue ? udtObj.Date : DateTime.Today;
                }

                // Items Generated (ItemEntries)
                ItemsGenerated.Clear();
                m_udtItemData.Clear();
                foreach (var itemData in udtObj.ItemEntries)
                {
                    // Item masters are hydrated with the voucher date so that anything read from
                    // the master as of that date matches the voucher rather than today.
                    hydrateItemMast(itemData, tmpVchDate);
                    m_udtItemData.Add(itemData);
                    ItemsGenerated.Add(fromItemDetail(itemData));
                }
                // Items Consumed (ItemEntries1)
                ItemsConsumed.Clear();
                m_udtRMData.Clear();
                // ItemEntries1 is a list of object; rows that are not ItemDetail are skipped
                // rather than failing the whole load.
                foreach (var entry in udtObj.ItemEntries1 ?? new List<object>())
                {
                    var itemData = entry as ItemDetail;
                    if (itemData == null) continue;

                    hydrateItemMast(itemData, tmpVchDate);

                    // STOCK_TRANSFER_OFFSET segregation
                    if (itemData.SrNo > STOCK_TRANSFER_OFFSET)
                        itemData.SrNo -= STOCK_TRANSFER_OFFSET;

                    // normalize tmpItemBatchesDet ItemSrNo
                    if (itemData.tmpItemBatchesDet != null)
                    {
                        // Batch rows point to their item by ItemSrNo, so they take the same offset
                        // removal; otherwise they would no longer match the adjusted SrNo of their
                        // item.
                        foreach (var brr in itemData.tmpItemBatchesDet)
                        {
                            if (brr != null && brr.ItemSrNo > STOCK_TRANSFER_OFFSET)
                                brr.ItemSrNo -= STOCK_TRANSFER_OFFSET;
                        }
                    }

                    m_udtRMData.Add(itemData);
                    ItemsConsumed.Add(fromItemDetail(itemData));
                }
                // Snapshot copies of the loaded rows. They are new lists that hold the same
                // ItemDetail objects, so edits to a row's fields also show up in these snapshots,
                // while adding or removing rows does not.
                m_OldItemDataArr = new System.Collections.Generic.List<ItemDetail>(m_udtItemData);
                m_OldRMDataArr   = new System.Collections.Generic.List<ItemDetail>(m_udtRMData);

                SeriesName = udtObj.VchSeriesName;
                _vchSeriesCode = udtObj.tmpVchSeriesCode;
                m_OldVchSeriesCode = _vchSeriesCode;
                _vchCode = vchCode;
                // The stamp is only taken for the current financial year; previous-year views are
                // read-only, so no concurrent-edit check is needed for them.
                if (!_isPrevFyView) _loadedStamp = _invoiceService.getVchStamp(vchCode);
                m_udtVchConfig = udtObj.tmpVchConfig;
                ensureVchConfigLoaded();

                VchNumber = udtObj.VchNo;
                Narration = udtObj.VchOtherInfoDetails?.Narration1 ?? udtObj.ShortNar ?? "";
                _vchOtherInfo = udtObj.VchOtherInfoDetails ?? new VchOtherInfoDTO();

                MatCentreGenerated = udtObj.MasterName1 ?? "";
                _bomName           = udtObj.MasterName2 ?? "";
                m_OldBom           = _bomName;
                MatCentreConsumed  = udtObj.ConMCName  ?? "";
                m_OldGenMCCode     = udtObj.tmpMasterCode1;
                m_OldGenMCName     = udtObj.MasterName1 ?? "";
                m_GenMCCode        = udtObj.tmpMasterCode1;
                m_OldConMCCode     = udtObj.tmpOtherMCCode;
                m_OldConMCName     = udtObj.ConMCName ?? "";
                m_ConMCCode        = m_OldConMCCode;
                // Older records may carry only a warehouse name with no code. The code is looked
                // up by name (master type 11), and both the old and current codes are set so the
                // record is not seen as changed.
                if (m_GenMCCode == 0 && !CommonFnc.BlankStr(m_OldGenMCName))
                {
                    long c = MasterHelper.masterName2CodeIfExist(m_OldGenMCName, MasterConstants.MC_MAST);
                    if (c > 0) { m_OldGenMCCode = (int)c; m_GenMCCode = (int)c; }
                }
                if (m_ConMCCode == 0 && !CommonFnc.BlankStr(m_OldConMCName))
                {
                    long c = MasterHelper.masterName2CodeIfExist(m_OldConMCName, MasterConstants.MC_MAST);
                    if (c > 0) { m_OldConMCCode = (int)c; m_ConMCCode = (int)c; }
                }
                _extraExpense = udtObj.ExtraExpenseInBOM;

                // On a copy the date already on screen is kept; only a real load overwrites it
                // with the saved date.
                if (!p_CopyRec) VchDate = udtObj.Date.ToString("dd-MM-yyyy");

                // _oldVchData holds the saved date and number that the modify-mode renumbering
                // compares against and restores.
                _oldVchData = udtObj;
                updateTotals();

                if (_inputMode == 2)     IsCancelledVoucher = udtObj.Cancelled;
                // These baseline totals are taken after updateTotals so they reflect the rows just
                // loaded.
                m_OldAmt   = AmountTotalGenerated;
                m_OldAmtRM = AmountTotalConsumed;

                ModifyRemarks = udtObj.ModifyRemarks ?? "";
                RequestRefreshItemGrid?.Invoke(this, EventArgs.Empty);
                setCmdSaveEnableDisable();
            }
            finally
            {
                // The finally block runs even on the early returns (FY unavailable, voucher not
                // found), so the loading flag is always cleared and the image tiles are always
                // refreshed.
                m_LoadingDataFromDB = false;
                // Setting KeyPressed after m_LoadingDataFromDB is cleared means the property
                // changes made during load do not leave the form marked as edited.
                KeyPressed = false;
                refreshImageTilesAfterLoad();
                refreshVoucherImageInDbCache();
            }
        }

        #endregion

        #region Computed Properties

        /// <summary>TRUE while loadDataFromObject is running.</summary>
        internal bool IsLoadingDataFromDb => m_LoadingDataFromDB;

        public bool IsCancelledVoucher
        {
            get => _isCancelledVoucher;
            private set
            {
                if (_isCancelledVoucher != value)
                {
                    _isCancelledVoucher = value;
                    raisePropertyChanged();
                    raisePropertyChanged(nameof(IsItemGridEnabled));
                    raisePropertyChanged(nameof(IsRMGridEnabled));
                    raisePropertyChanged(nameof(ShowCancelledLabel));
                }
            }
        }
        public bool IsItemGridEnabled  => !IsCancelledVoucher;
        public bool IsRMGridEnabled    => !IsCancelledVoucher;
        public bool ShowCancelledLabel => IsCancelledVoucher;

        public bool ShowWarehouse =>
            CompSettings.MultiGodown && !CompSettings.MCAtItemLevel;

        #endregion

        #region Logic & Stock Methods

        /// <summary>
        /// Grid totals come from the display rows. The main and alternate unit totals come from the
        /// ItemDetail lists, which are kept in step with the grids.
        /// </summary>
        internal void updateTotals()
        {
            double mainQtyGen = 0, amtGen = 0;
            double mainQtyCon = 0, amtCon = 0;

            foreach (var item in ItemsGenerated) { mainQtyGen += item.Qty; amtGen += item.Amount; }
            foreach (var item in ItemsConsumed) { mainQtyCon += item.Qty; amtCon += item.Amount; }

            QtyTotalGenerated    = mainQtyGen;
            AmountTotalGenerated = amtGen;
            QtyTotalConsumed     = mainQtyCon;
            AmountTotalConsumed  = amtCon;
            double mainU0 = 0, altU0 = 0, mainU1 = 0, altU1 = 0;
            if (m_udtItemData != null)
            {
                foreach (var itemData in m_udtItemData)
                {
                    // Uses break, not continue: the first null or unnamed row ends the sum, on the
                    // basis that blank rows only come after the filled ones. Any rows after a
                    // blank row are not counted.
                    if (itemData == null) break;
                    if (string.IsNullOrWhiteSpace(itemData.ItemName)) break;
                    mainU0 += itemData.QtyMainUnit;
                    altU0  += itemData.QtyAltUnit;
                }
            }
            if (m_udtRMData != null)
            {
                foreach (var itemData in m_udtRMData)
                {
                    if (itemData == null) break;
                    if (string.IsNullOrWhiteSpace(itemData.ItemName)) break;
                    mainU1 += itemData.QtyMainUnit;
                    altU1  += itemData.QtyAltUnit;
                }
            }
            MainQtyTotalGenerated = mainU0;
            AltQtyTotalGenerated  = altU0;
            MainQtyTotalConsumed  = mainU1;
            AltQtyTotalConsumed   = altU1;
        }

        // Updates itemData.QtyMainUnit from itemData.Qty and the unit
        // conversion factor of the selected unit.
        public static void updateMainUnitQty(ItemDetail itemData)
        {
            if (itemData == null) return;
            itemData.tmpMainUCFactor =
                Presentation.Helpers.CommonFunctions.GetUCFactorForUnit(
                    itemData.ItemName ?? "", itemData.UnitName ?? "", itemData.tmpItemMast, false);
            // QtyMainUnit = Qty × factor of the selected unit; for example, 5 boxes with a factor
            // of 12 gives 60 in the main unit.
            itemData.QtyMainUnit = itemData.Qty * itemData.tmpMainUCFactor;
        }

        // Decides whether an expired batch may be offered for this
        // reference's voucher type and transaction type.
        public static bool allowExpiredBatches(BatchReference udtRef, int tranType = 0)
        {
            if (udtRef == null) return false;
            var vt = (voucherTypes)udtRef.VchType;
            // Receipt and production vouchers bring stock in, so expired batches are always
            // allowed for them.
            if (vt == voucherTypes.pReceipt ||
                vt == voucherTypes.Production) return true;

            if ((vt == voucherTypes.Jv || vt == voucherTypes.memoInvoice) && tranType == 4)
                return true;
            // The comparison against −1e-09 allows for floating-point noise around zero. Credit
            // notes allow expired batches when Value1 is zero or positive, and debit notes only
            // when it is negative.
            if (vt == voucherTypes.Credit_Note     && udtRef.Value1 > (-1e-09)) return true;
            if (vt == voucherTypes.Debit_Note      && udtRef.Value1 < (-1e-09)) return true;
            return false;
        }

        // Public bridge for recomputing the alternate-unit quantity on a
        // cloned row.
        public static void updateAltQtyInTempUdt(ItemDetail clonedItemData, VchConfigDTO vchConfig)
        {
            updateAltQty(clonedItemData, vchConfig);
        }

        // Updates itemData.QtyAltUnit / AltQtyConfactor / CFMode from itemData.Qty and
        // itemData.tmpItemMast — pure DTO math with no UI or persistence dependency.
        public static void updateAltQty(ItemDetail itemData, VchConfigDTO vchConfig)
        {
            if (itemData == null || itemData.tmpItemMast == null) return;
            // QtyAltUnit is reset unless item sizing drives it, so the IfZero test further down
            // recomputes it instead of keeping a stale value.
            if (!(vchConfig != null && vchConfig.ItemDescConfig != null && vchConfig.ItemDescConfig.ItemSizingRequired &&
                  itemData.tmpItemMast.EnableItemSizingInfo &&
                  itemData.tmpItemMast.SizingInfoAppliedOn != 1))
                itemData.QtyAltUnit = 0;

            // With alternate units turned off for the company, the alternate quantity simply
            // mirrors the main quantity.
            if (!CompSettings.AlternateUnit)
            {
                itemData.QtyAltUnit = itemData.QtyMainUnit;
                return;
            }

            if (CommonFnc.CompareStr(itemData.tmpItemMast.AltUnitName ?? "",
                                     itemData.tmpItemMast.MainUnitName ?? "") == 0)
            {
                itemData.QtyAltUnit = itemData.QtyMainUnit;
                return;
            }

            if (CommonFnc.CompareStr(itemData.UnitName ?? "",
                                     itemData.tmpItemMast.AltUnitName ?? "") != 0)
            {
                // Values already on the row take priority, and the item master only fills in what
                // is zero or unset, so factors saved per row survive a recompute.
                if (itemData.CFMode == 0)
                    itemData.CFMode = (short)itemData.tmpItemMast.CFMode;
                if (CommonFnc.IfZero(itemData.AltQtyConfactor))
                    itemData.AltQtyConfactor = itemData.tmpItemMast.ConFactor;

                if (CommonFnc.IfZero(itemData.QtyAltUnit))
                    itemData.QtyAltUnit = itemData.QtyMainUnit * itemData.AltQtyConfactor;
            }
            else
            {
                // The quantity was entered in the alternate unit, so it is the alternate quantity
                // as it stands.
                itemData.QtyAltUnit = itemData.Qty;
            }
        }

        /// <summary>The columns of the page's two item grids (column 0 holds the row's number).</summary>
        public const int COL_ITEM = 1, COL_QTY = 2, COL_UNIT = 3, COL_PRICE = 4, COL_AMOUNT = 5, COL_MC = 6;

        /// <summary>
        /// A cell typed in row (0-based) of one side's grid: the side's line takes it. An item brings its
        /// master's units (and, with warehouses kept per item, its default warehouse); a quantity or price
        /// works out the amount, an amount the price. The side's ItemDetail lines, which the save, the checks
        /// and the stock steps read, follow the grid (prepareSaveItemDetails), and so do the totals.
        /// </summary>
        public void takeItemGridEntry(bool consumed, int row, int col, string text)
        {
            if (row < 0) return;
            var lines = consumed ? ItemsConsumed : ItemsGenerated;
            while (lines.Count <= row) lines.Add(new CreateInvoiceViewModel.ItemViewModel { SrNo = lines.Count + 1 });
            var line = lines[row];
            text = (text ?? "").Trim();
            double.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out double value);
            bool newItem = col == COL_ITEM && CommonFnc.CompareStr(line.ItemName ?? "", text) != 0;
            switch (col)
            {
                case COL_ITEM:
                    if (!newItem) break;
                    ItemDTO mast = CommonFnc.BlankStr(text) ? null : _invoiceService.getItemDetails(text, Date ?? DateTime.Today);
                    if (mast != null && mast.Code > 0 && mast.tmpCode == 0) mast.tmpCode = mast.Code;
                    line.ItemName = text;
                    line.tmpItemMast = mast;
                    line.MainUnit = mast == null ? "" : mast.MainUnitName ?? mast.MainUnit ?? "";
                    line.AltUnit = mast == null ? "" : mast.AltUnitName ?? mast.AltUnit ?? "";
                    line.ConFactor = mast?.ConFactor ?? 0;
                    if (text.Length == 0) line.Qty = line.Price = line.Amount = 0;
                    // The old item's warehouse, batches, serial numbers and parameters are not the new one's.
                    line.tmpMCCode = 0;
                    line.ItemMCName = "";
                    line.tmpItemBatchesDet = new List<BatchReference>();
                    line.SerialNoEntries = new List<ItemSerialNoDetail>();
                    line.ParamStockEntries = new List<ParamStockDetails>();
                    break;
                case COL_QTY:
                    line.Qty = value;
                    line.Amount = Math.Round(value * line.Price, CompSettings.CurDecimal);
                    break;
                case COL_UNIT:
                    line.MainUnit = text;
                    break;
                case COL_PRICE:
                    line.Price = value;
                    line.Amount = Math.Round(line.Qty * value, CompSettings.CurDecimal);
                    break;
                case COL_AMOUNT:
                    line.Amount = Math.Round(value, CompSettings.CurDecimal);
                    if (!CommonFnc.IfZero(line.Qty)) line.Price = Math.Round(line.Amount / line.Qty, CompSettings.CurDecimal);
                    break;
                case COL_MC:
                    line.ItemMCName = text;
                    line.tmpMCCode = MasterHelper.masterName2CodeIfExist(text, MasterConstants.MC_MAST);
                    break;
            }
            prepareSaveItemDetails();
            var detail = (consumed ? m_udtRMData : m_udtItemData)[row];
            detail.tmpItemMast = line.tmpItemMast;
            if (newItem)
            {
                detail.tmpItemBatchesDet = new List<BatchReference>();
                detail.ItemSerialNoDet = new List<ItemSerialNoDataDTO>();
                detail.MultiParamStockDet = new List<object>();
                applyItemMasterDefaults(detail);
                line.tmpMCCode = detail.tmpMCCode;
                line.ItemMCName = detail.ItemMCName ?? "";
            }
            updateMainUnitQty(detail);
            updateAltQty(detail, m_udtVchConfig);
            line.QtyMainUnit = detail.QtyMainUnit;
            line.AltQty = line.QtyAltUnit = detail.QtyAltUnit;   // the zero alt. quantity check reads QtyAltUnit
            updateTotals();
            if (newItem) updateItemCurBal(line.tmpItemMast, line.tmpMCCode != 0 ? line.tmpMCCode : consumed ? m_ConMCCode : m_GenMCCode, Date ?? DateTime.Today, 0, _vchCode, 0, consumed);
        }

        /// <summary>
        /// A row deleted (F9) or inserted (Ctrl+I) in one side's grid: its line and its ItemDetail line go or
        /// come with it, so the lines below keep their own details.
        /// </summary>
        public void itemGridRowDeletedOrInserted(bool consumed, int row, bool inserted)
        {
            var lines = consumed ? ItemsConsumed : ItemsGenerated;
            var details = consumed ? m_udtRMData : m_udtItemData;
            if (row < 0 || row >= lines.Count) return;
            if (inserted)
            {
                var blank = new CreateInvoiceViewModel.ItemViewModel();
                lines.Insert(row, blank);
                if (row <= details.Count) details.Insert(row, toItemDetail(blank));
            }
            else
            {
                lines.RemoveAt(row);
                if (row < details.Count) details.RemoveAt(row);
            }
            updateTotals();
        }

        /// <summary>
        /// Map a loaded engine <see cref="ItemDetail"/> into the view-model's
        /// display <see cref="ItemViewModel"/>. Single source of truth for
        /// engine→grid mapping (used by <c>loadDataFromObject</c>). Includes
        /// <c>tmpMCCode</c> + <c>ItemMCName</c> for the per-item Warehouse
        /// column.
        /// </summary>
        static CreateInvoiceViewModel.ItemViewModel fromItemDetail(ItemDetail d)
        {
            // The display Qty leaves out free quantity, which is shown separately. For example,
            // with d.Qty 10 and FreeQty 2, the grid shows a Qty of 8 and a FreeQty of 2.
            double itemFreeQty    = d.ItemDescInfo?.FreeQty ?? 0;
            double itemFreeQtyAlt = d.ItemDescInfo?.FreeQtyAltUnit ?? 0;
            return new CreateInvoiceViewModel.ItemViewModel
            {
                ItemName     = d.ItemName,
                MainUnit     = d.UnitName,
                AltUnit      = d.AltUnitName,
                ConFactor    = d.ConFactor,
                Qty          = d.Qty - itemFreeQty,
                QtyMainUnit  = d.QtyMainUnit,
                AltQty       = d.QtyAltUnit,
                QtyAltUnit   = d.QtyAltUnit,   // read by disAllowZeroQtyAmtChecks
                FreeQty      = itemFreeQty,
                FreeQtyAlt   = itemFreeQtyAlt,
                Price        = d.Price,
                PriceAltUnit = d.PriceAltUnit,
                ListPrice    = d.ListPrice,
                Amount       = d.Amt,
                Discount     = d.DiscountPercent,
                DiscAmt      = d.Discount,
                tmpMCCode    = d.tmpMCCode, // Per-item warehouse code.
                ItemMCName   = d.ItemMCName ?? string.Empty,
                ItemMRP      = d.ItemMRP,
                SalesPrice   = d.SalesPrice,
                // tmpItemMast carried through for static-helper parity (e.g. updateAltQty)
                // and for downstream post-load code that still reads it.
                tmpItemMast        = d.tmpItemMast,
                // Batch detail list — ?? new List<>() guards against null for non-batch items.
                tmpItemBatchesDet  = d.tmpItemBatchesDet ?? new List<BatchReference>(),
                // Serial-no detail list — ToSerialNoEntries maps
                // ItemSerialNoDataDTO → ItemSerialNoDetail field by field.
                SerialNoEntries    = ToSerialNoEntries(d.ItemSerialNoDet),
                // Parametrized stock list. Empty, NOT null, when the item isn't
                // parametrized — consumers can iterate without a null check.
                ParamStockEntries  = d.ParamStockEntries ?? new List<ParamStockDetails>(),
            };
        }

        static List<ItemSerialNoDetail> ToSerialNoEntries(List<ItemSerialNoDataDTO> source)
        {
            var result = new List<ItemSerialNoDetail>();
            if (source == null) return result;
            foreach (var s in source)
            {
                if (s == null) continue;
                result.Add(new ItemSerialNoDetail
                {
                    SerialNo   = s.SerialNo,
                    Date       = s.Date,
                    MainQty    = s.MainQty,
                    AltQty     = s.AltQty,
                    MRP        = s.MRP,
                    SalesPrice = s.SalesPrice,
                });
            }
            return result;
        }

        /// <summary>
        /// A row is "blank" when either it is null or its
        /// <see cref="ItemDetail.ItemName"/> is whitespace.
        /// </summary>
        public static bool blankEntryItem(ItemDetail row)
        {
            return row == null || CommonFnc.BlankStr(row.ItemName);
        }

        /// <summary>
        /// Reset the ViewModel back to NEW-voucher mode: every per-voucher field
        /// is zeroed, every grid row is cleared, and the numbering configuration
        /// is re-applied.
        /// </summary>
        void reInitVars()
        {
            // ── Per-voucher identity ──────────────────────────────────
            _vchCode            = 0;
            // Mode 1 means a new voucher and mode 2 means modify; other checks in this file depend
            // on these values (grid offset, cancelled flag, renumbering, image menu).
            _inputMode          = 1;

            // ── Dirty-tracking flag ──────────────────────────────────
            KeyPressed = false;

            // ── Voucher image fields — clear stale path from previous voucher ──────────────
            ItemImagePath    = "";
            VoucherImagePath = "";
            _isVoucherImageInDb = false;
            EnlargeVoucherImageCommand?.RaiseCanExecuteChanged();
            ExtractVoucherImageCommand?.RaiseCanExecuteChanged();
            DeleteVoucherImageCommand?.RaiseCanExecuteChanged();
            raisePropertyChanged(nameof(IsVoucherImageMenuAvailable));

            // ── Header fields ─────────────────────────────────────────
            VchNumber           = string.Empty;
            Narration           = string.Empty;
            ModifyRemarks       = string.Empty;

            _extraExpense       = 0;
            // The backing fields are set directly, and the property changes are raised at the end
            // once numbering and date settings have been applied.
            matCentreGenerated           = string.Empty;
            matCentreConsumed            = string.Empty;

            // ── Grids ─────────────────────────────────────────────────
            ItemsGenerated.Clear();
            ItemsConsumed.Clear();
            m_udtItemData.Clear();
            m_udtRMData.Clear();
            QtyTotalGenerated    = 0;
            AmountTotalGenerated = 0;
            QtyTotalConsumed     = 0;
            AmountTotalConsumed  = 0;
            ItemCurStockText     = string.Empty;
            ItemCurStockTextRM   = string.Empty;

            RequestRefreshItemGrid?.Invoke(this, EventArgs.Empty);

            // Must run after VchNumber is cleared: the blank number is what prompts a fresh
            // automatic number.
            applyVchNumberingLogic();
            updateTranDateSetting();
            setLastVchDet();
            raisePropertyChanged(nameof(MatCentreGenerated));
            raisePropertyChanged(nameof(MatCentreConsumed));
        }

        /// <summary>
        /// Apply the voucher numbering configuration to VchNo: for automatic numbering
        /// a new number is generated for a new voucher when the series changed or no
        /// number is set yet; for other numbering types an empty number is kept empty.
        /// </summary>
        internal void applyVchNumberingLogic()
        {
            if (m_udtVchNum == null) return; // fallthrough if no numbering configuration is found

            raisePropertyChanged(nameof(IsVchNoEditable));
            raisePropertyChanged(nameof(IsVchNoVisible));

            // NumberingType 1 is automatic. A number is only generated for a non-modify voucher,
            // and only when the series changed or no number is set yet, so an existing number is
            // never replaced.
            if (m_udtVchNum.NumberingType == 1)
            {
                if (_inputMode != 2)
                {
                    if (m_OldVchSeriesCode != _vchSeriesCode || CommonFnc.BlankStr(vchNumber))
                    {
                        try
                        {
                            // A date that does not parse as dd-MM-yyyy falls back to today for
                            // number generation.
                            DateTime vchDate = DateTime.TryParseExact(
                                this.vchDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                                System.Globalization.DateTimeStyles.None, out DateTime _parsedDate)
                                ? _parsedDate
                                : DateTime.Today;
                            VoucherNumberingDTO vchNo = m_udtVchNum;
                            string s = "";
                            _autoVchNo = VchHelper.GenerateAutoVchNumber(vchNo, ref s, vchDate);
                            // An empty generated number leaves the current one in place. Any
                            // exception from generation is swallowed, and in that case the series
                            // baseline is not updated.
                            if (!CommonFnc.BlankStr(s))
                                VchNumber = s;
                            m_OldVchSeriesCode = _vchSeriesCode;
                        }
                        catch {}
                    }
                }
                RefreshVoucherImage();
                return;
            }

            if (m_udtVchNum.NumberingType == 2)
            {
                if (String.IsNullOrEmpty(vchNumber)) { VchNumber = ""; }
                return;
            }

            if (String.IsNullOrEmpty(vchNumber)) { VchNumber = ""; }
        }

        private void updateAutoVchNoOnDateChange()
        {
            // Skipped during load and save so that assigning a date programmatically does not
            // renumber the voucher.
            if (m_LoadingDataFromDB || _isSaving) return;
            if (m_udtVchNum == null || m_udtVchNum.NumberingType != 1) return;
            // Only ReNumFrequency 1 and 2 tie the number to the date; other settings never
            // renumber on a date change.
            if (m_udtVchNum.ReNumFrequency != 1 && m_udtVchNum.ReNumFrequency != 2) return;

            DateTime newDate = DateTime.TryParseExact(
                vchDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out DateTime _parsedDate)
                ? _parsedDate
                : DateTime.Today;

            if (_inputMode != 2)
            {
                // NEW voucher path — always regenerate.
                regenerateAutoVchNoForDate(newDate);
                return;
            }

            // MODIFY voucher path — only regenerate when period actually changes.
            if (_oldVchData == null) return;
            DateTime origDate = _oldVchData.Date;
            // Returning to the original date brings back the original number and AutoVchNo, which
            // undoes any earlier regeneration.
            if (origDate.Date == newDate.Date) { restoreOriginalVchNoIfChanged(); return; }
            // With frequency 2, only a change of month triggers renumbering; the comparison uses
            // Month alone, so the year is not checked. Frequency 1 renumbers on any date change.
            if (m_udtVchNum.ReNumFrequency == 2)
            {
                if (origDate.Month != newDate.Month) regenerateAutoVchNoForDate(newDate);
                else restoreOriginalVchNoIfChanged();
            }
            else
            {
                regenerateAutoVchNoForDate(newDate);
            }
        }

        private void regenerateAutoVchNoForDate(DateTime forDate)
        {
            string s = "";
            _autoVchNo = VchHelper.GenerateAutoVchNumber(m_udtVchNum, ref s, forDate);
            VchNumber = s;
            m_OldVchSeriesCode = _vchSeriesCode;
        }

        private void restoreOriginalVchNoIfChanged()
        {
            // AutoVchNo is restored together with VchNo so that the stored sequence value matches
            // the number shown.
            if (_oldVchData != null) _autoVchNo = _oldVchData.AutoVchNo;
            string origVchNo = _oldVchData?.VchNo ?? "";
            if (!string.Equals(origVchNo, vchNumber ?? "", StringComparison.Ordinal))
                VchNumber = origVchNo;
        }

        private void updateAutoVchNoOnSeriesChange()
        {
            if (m_LoadingDataFromDB || _isSaving) return;
            // Only for modify mode; for new vouchers the series change is handled by
            // applyVchNumberingLogic.
            if (_inputMode != 2) return;
            if (m_udtVchNum == null || m_udtVchNum.NumberingType != 1) return;

            // A missing loaded DTO is treated as series code 0.
            if (_vchSeriesCode == (_loadedDto?.tmpVchSeriesCode ?? 0))
            {
                // Series restored to original — restore VchNo
                restoreOriginalVchNoIfChanged();
                return;
            }

            DateTime vchDate = DateTime.TryParseExact(
                this.vchDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out DateTime _parsedDate)
                ? _parsedDate
                : DateTime.Today;
            regenerateAutoVchNoForDate(vchDate);
        }

        /// <summary>
        /// Returns false to block the save. When the series changes on an automatically numbered
        /// voucher being modified, only the last voucher in that series may be changed without a
        /// warning.
        /// </summary>
        private bool checkSeriesModifyWarning()
        {
            if (_inputMode != 2) return true;
            if (m_udtVchNum == null || m_udtVchNum.NumberingType != 1) return true;
            if (_vchSeriesCode == (_loadedDto?.tmpVchSeriesCode ?? 0)) return true;

            DateTime vchDate = DateTime.TryParseExact(
                this.vchDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out DateTime _parsedDate)
                ? _parsedDate
                : DateTime.Today;
            long lastCode;
            // If the last voucher cannot be found, nothing is blocked.
            if (!_invoiceService.getLastVchInSeries4AutomaticNum(_vchSeriesCode, m_udtVchNum.ReNumFrequency, vchDate, out lastCode)) return true;

            if (lastCode == _vchCode) return true;

            int setting = new Controller.Services.WarningAlarmService()
                              .loadWarningAlarmConfiguration(CompSettings.Country, false).AutoVchNumVchs;
            // Warning setting 3 blocks the save outright, setting 2 asks the user, and any other
            // value allows it.
            if (setting == 3)
            {
                PopupService.Instance.ShowWarning("Save Voucher !",
                    "In case of automatic voucher numbering, modifying series will disturb the voucher numbering sequence, hence only the last voucher feeded in that series can be modified.",
                    null);
                return false;
            }
            if (setting == 2)
                return PopupService.Instance.AskYesNo(
                    "Modifying series will disturb the voucher numbering sequence, hence only the last voucher feeded in that series should be modified. Are you sure you want to modify the series ?",
                    "Save Voucher !");
            return true;
        }

        #endregion

        #region Events

        public event System.EventHandler               RequestClose;
        public event System.ComponentModel.CancelEventHandler BeforeSave;
        public event System.EventHandler               RequestFocusOnSeries;
        public event System.EventHandler RequestRefreshItemGrid;

        #endregion

        #region IDataErrorInfo

        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(SeriesName):
                        return CommonFnc.BlankStr(seriesName) ? "Series is required" : null;
                    case nameof(VchDate):
                        if (CommonFnc.BlankStr(vchDate)) return "Date is required";
                        if (Date == null) return "Invalid date";
                        break;
                    case nameof(MatCentreGenerated):
                        return CommonFnc.BlankStr(matCentreGenerated) ? "Warehouse (Items Generated) is required" : null;
                    case nameof(MatCentreConsumed):
                        return CommonFnc.BlankStr(matCentreConsumed) ? "Warehouse (Items Consumed) is required" : null;
                }
                return null;
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void raisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Day Of Week

        private void updateDayOfWeek()
        {
            DateTime? selectedDate = Date;
            // Shows the first three letters of the DayOfWeek enum name, for example "(Mon)"; this
            // is not localized.
            DayOfWeekText = selectedDate.HasValue
                ? "(" + selectedDate.Value.DayOfWeek.ToString().Substring(0, 3) + ")"
                : string.Empty;
        }

        #endregion

        #region Voucher Image & Item Image

        public string ItemImagePath
        {
            get => _itemImagePath;
            set { _itemImagePath = value; raisePropertyChanged(); }
        }
        /// <summary>Local file path of the loaded voucher image.</summary>
        public string VoucherImagePath
        {
            get => _voucherImagePath;
            set { _voucherImagePath = value; raisePropertyChanged(); raisePropertyChanged(nameof(VoucherImageTooltip)); }
        }

        public bool IsItemImageControlVisible    => Controller.Constants.CompSettings.EnableItemMastImage;
        public bool IsVoucherImageControlVisible => Controller.Constants.CompSettings.EnableImagesInInvVch;
        /// <summary>Save menu item — only with DB-storage mode enabled and only for existing vouchers.</summary>
        public bool IsVoucherImageMenuAvailable =>
            Controller.Constants.GlobalVars.provider != 1 &&
            Controller.Constants.CompSettings.EnableInvVchImageSaving &&
            _inputMode == 2;

        public RelayCommand SaveVoucherImageCommand    { get; private set; }
        public RelayCommand EnlargeVoucherImageCommand { get; private set; }
        public RelayCommand ExtractVoucherImageCommand { get; private set; }
        public RelayCommand DeleteVoucherImageCommand  { get; private set; }

        /// <summary>Reads VchImageFolderPath from the loaded VchConfigDTO.</summary>
        public string getVchImageFolderPath() =>
            m_udtVchConfig?.VchImageFolderPath ?? "";

        /// <summary>
        /// Tooltip of the voucher image tile:
        ///   ""                       → image control hidden, or no folder / voucher number
        ///   "Voucher Image"          → in-DB mode
        ///   Folder\VchNo             → shown when image found on disk
        ///   "Image Not Found - path" → shown when no file at that path
        /// </summary>
        public string VoucherImageTooltip
        {
            get
            {
                if (!IsVoucherImageControlVisible) return "";

                // In-DB mode: path not a disk path; show fixed label
                if (Controller.Constants.GlobalVars.provider != 1
                    && Controller.Constants.CompSettings.EnableInvVchImageSaving)
                    return "Voucher Image";

                string folderPath = m_udtVchConfig?.VchImageFolderPath ?? "";
                string vchNo      = VchNumber ?? "";
                if (string.IsNullOrWhiteSpace(folderPath) || string.IsNullOrWhiteSpace(vchNo)) return "";

                // The voucher number is joined to the folder as a path segment without an
                // extension; for example "C:\Img\" and "SJ/12" give "C:\Img\SJ/12".
                string fullPath = folderPath.TrimEnd('\\') + "\\" + vchNo;
                return !string.IsNullOrEmpty(VoucherImagePath) ? fullPath : "Image Not Found - " + fullPath;
            }
        }

        /// <summary>
        /// Loads item image for the given item master name.
        /// </summary>
        public void loadItemImage(string itemName)
        {
            ItemImagePath = "";
            if (!IsItemImageControlVisible) return;
            if (string.IsNullOrWhiteSpace(itemName)) return;

            try
            {
                // Master type 6 is used for items here. The alias is only looked up when the item
                // exists, and it is passed to the image path lookup.
                int itemMastCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(itemName, MasterConstants.ITEM_MAST);
                string alias     = "";
                if (itemMastCode > 0)
                    alias = Controller.Helpers.MasterHelper.masterCode2Alias(itemMastCode, MasterConstants.ITEM_MAST) ?? "";
                string path      = Controller.Helpers.ImageHelper.getMasterImagePath(6, itemName, alias);
                if (!string.IsNullOrEmpty(path))
                {
                    ItemImagePath = path;
                    return;
                }
                // Not on disk — try DB if save enabled
                if (Controller.Constants.CompSettings.EnableItemMastImageSaving && itemMastCode > 0)
                {
                    var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                    string tempPath = repo?.loadImageToTempFile(itemMastCode, 1, itemName) ?? "";
                    if (!string.IsNullOrEmpty(tempPath)) ItemImagePath = tempPath;
                }
            }
            catch { }
        }

        /// <summary>
        /// Public entry point to reload the voucher image.
        /// </summary>
        public void RefreshVoucherImage() => loadVoucherImage();

        /// <summary>
        /// Loads the existing voucher image for the currently loaded voucher,
        /// either from the database or from the configured image folder.
        /// </summary>
        void loadVoucherImage()
        {
            VoucherImagePath = "";
            if (!IsVoucherImageControlVisible) return;

            bool inDbMode = Controller.Constants.GlobalVars.provider != 1
                            && Controller.Constants.CompSettings.EnableInvVchImageSaving;

            if (inDbMode)
            {
                // DB mode — VchCode is required (0 for new voucher).
                if (_vchCode <= 0) return;
                try
                {
                    var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                    string tempPath = repo?.loadImageToTempFile((int)_vchCode, 2, VchNumber) ?? "";
                    if (!string.IsNullOrEmpty(tempPath)) VoucherImagePath = tempPath;
                }
                catch { }
                return;
            }

            // File-system mode — look up the image in VchImageFolderPath by voucher number.
            try
            {
                string vchNo      = VchNumber ?? "";
                string folderPath = m_udtVchConfig?.VchImageFolderPath ?? "";
                if (!string.IsNullOrWhiteSpace(vchNo) && !string.IsNullOrWhiteSpace(folderPath))
                {
                    string path = Controller.Helpers.ImageHelper.getVoucherImagePath(folderPath, vchNo);
                    if (!string.IsNullOrEmpty(path)) VoucherImagePath = path;
                }
            }
            catch { }
        }

        /// <summary>Registers voucher image commands.</summary>
        public void initializeVoucherImageCommands()
        {
            SaveVoucherImageCommand    = new RelayCommand(saveVoucherImage);
            // These commands depend on _isVoucherImageInDb, which is refreshed by
            // refreshVoucherImageInDbCache; they need RaiseCanExecuteChanged after it changes.
            EnlargeVoucherImageCommand = new RelayCommand(enlargeVoucherImage, _ => _isVoucherImageInDb);    // enabled only when image exists
            ExtractVoucherImageCommand = new RelayCommand(extractVoucherImage, _ => _isVoucherImageInDb);    // enabled only when image exists
            DeleteVoucherImageCommand  = new RelayCommand(deleteVoucherImage,  _ => _isVoucherImageInDb);    // enabled only when image exists
        }

        /// <summary>
        /// Checks whether the current voucher has an image in the DB and updates
        /// the states of the voucher image commands. Must be called after any
        /// operation that changes that state (save upload, load voucher, load blank).
        /// </summary>
        public void refreshVoucherImageInDbCache()
        {
            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                // Any failure in the repository counts as no image, which disables the enlarge,
                // extract and delete commands.
                _isVoucherImageInDb = repo?.imageExistsInDB((int)_vchCode, 2) ?? false;
            }
            catch
            {
                _isVoucherImageInDb = false;
            }

            SaveVoucherImageCommand   ?.RaiseCanExecuteChanged();
            EnlargeVoucherImageCommand?.RaiseCanExecuteChanged();
            ExtractVoucherImageCommand?.RaiseCanExecuteChanged();
            DeleteVoucherImageCommand ?.RaiseCanExecuteChanged();
        }

        void saveVoucherImage(object _)
        {
            // DB mode only: check if image already exists in DB
            bool exists;
            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                exists = repo?.imageExistsInDB((int)_vchCode, 2) ?? false;
            }
            catch { return; }

            if (exists)
            {
                // The default answer is No, so an existing image is only replaced when the user
                // confirms.
                if (!Services.PopupService.Instance.AskYesNoDefaultNo("Image Exist in Voucher. Do you want to Overwrite Voucher Image in Database? ", "Save Images"))
                    return;
                openUploadImagesPopupSync((int)_vchCode, 2);
            }
            else
            {
                openUploadImagesPopupSync((int)_vchCode, 1);
            }

            // Reloads the path first and then the existence flag, so the tile and the command
            // states show the result of the upload.
            loadVoucherImage();
            refreshVoucherImageInDbCache();
        }

        void enlargeVoucherImage(object _)
        {
            if (string.IsNullOrEmpty(VoucherImagePath)) return;
            FrmImagePreview.OpenFor(VoucherImagePath);
        }
        #endregion
    }
}
