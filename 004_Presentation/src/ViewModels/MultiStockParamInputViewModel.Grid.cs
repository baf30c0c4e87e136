/*
 * Fills and refreshes one row of the multi-parameter stock grid and builds the lists of pending
 * parameter stock that a row can choose from. UpdateRowInGridForManualMode reads a row model,
 * works out its quantity and price, and pushes each display value through OnSetGridTextRequested
 * as a row and column. For sale returns it uses GetBCNLastQtyOutDet to take prices from the
 * barcode's last outward entry. LoadMasterPendingParamStock fills the master stock list and its
 * parallel sale-price list once, and UpdatePendingParamStock or UpdatePendingParamBCNStock then
 * filter entries for a given row. Both filters use IsParamUsedInGrid and UpdateInList to fill
 * _pendingParamStock, _pendingAutoBCNList and _pendingParamDisplayList, which stay index-aligned.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using System;
using System.Collections.Generic;

namespace Presentation.ViewModels
{
    public partial class MultiStockParamInputViewModel
    {
        #region Grid Operations — UpdateRowInGridForManualMode

        /// <summary>
        /// Rebuilds the visible cells of one row from its model. Quantity is capped by what remains
        /// of _mainQty. The price source depends on voucher type, return kind and the
        /// discount/markup settings. pMRP is not read here.
        /// </summary>
        private void UpdateRowInGridForManualMode(int row, double pMRP = 0)
        {
            // Out-of-range rows are ignored, so callers may pass a grid index without checking it
            // first.
            if (row < 0 || row >= ParamRows.Count) return;
            var rowModel = ParamRows[row];

            double totQty, maxQty = 0, altQty1 = 0, mrp = 0, conFact = 0, dblQty, salePrice = 0;
            int controlType = 0;
            totQty = 0;
            // The row's old quantity and alternate quantity are captured before Qty is cleared,
            // because they drive the cap and the conversion factor below.
            dblQty = (double)rowModel.Qty;
            altQty1 = (double)rowModel.AltQty;
            rowModel.Qty = 0;
            totQty = GetTotQty(row);

            // Parameter text goes to columns 2 to 6, but only for as many stock parameters as are
            // configured, up to five.
            if (_paramStockInput?.StockParamCol?.Count > 0) OnSetGridTextRequested?.Invoke(row, 2, rowModel.Param1 ?? "");
            if (_paramStockInput?.StockParamCol?.Count > 1) OnSetGridTextRequested?.Invoke(row, 3, rowModel.Param2 ?? "");
            if (_paramStockInput?.StockParamCol?.Count > 2) OnSetGridTextRequested?.Invoke(row, 4, rowModel.Param3 ?? "");
            if (_paramStockInput?.StockParamCol?.Count > 3) OnSetGridTextRequested?.Invoke(row, 5, rowModel.Param4 ?? "");
            if (_paramStockInput?.StockParamCol?.Count > 4) OnSetGridTextRequested?.Invoke(row, 6, rowModel.Param5 ?? "");

            // maxQty is what is still unassigned. For example, _mainQty -10 and totQty 4 give 6.
            // With no main quantity, the row's old quantity is the cap.
            if (!CommonFnc.IfZero(_mainQty))
                maxQty = Math.Abs(_mainQty) - totQty;
            else
                maxQty = dblQty;

            // The conversion factor is alternate quantity per main unit: 24 alt over 2 main gives
            // 12. If it differs from the stored factor, AltQty is cleared so the alternate-unit
            // block below recalculates it.
            conFact = CommonFnc.DivideNum(altQty1, dblQty);
            if (!CommonFnc.EqualNums(conFact, rowModel.TmpConFactor))
            {
                rowModel.TmpConFactor = conFact;
                rowModel.AltQty = 0;
            }

            if (CommonFnc.IfZero((double)rowModel.Qty))
            {
                // In manual inward entry the row takes all of the remainder, floored at zero. A
                // remainder of -3 sets Qty to 0 and shows 0 in column 9.
                if (IsQtyIn() && _manualMode)
                {
                    rowModel.Qty = (decimal)Math.Max(0, maxQty);
                    OnSetGridTextRequested?.Invoke(row, 9, CommonFnc.FormatNum(Math.Max(0, maxQty), 16, CompSettings.QtyDecimal, true));
                }
                else if (maxQty > 0)
                {
                    // Otherwise the row keeps the smaller of its old quantity and the remainder.
                    // Old qty 5 with remainder 3 gives 3. A remainder of zero or less leaves Qty
                    // at zero.
                    double newMainQty = maxQty > dblQty ? dblQty : maxQty;
                    rowModel.Qty = (decimal)newMainQty;
                    OnSetGridTextRequested?.Invoke(row, 9, CommonFnc.FormatNum(newMainQty, 16, CompSettings.QtyDecimal, true));
                }
            }
            else if ((double)rowModel.Qty > dblQty)
            {
                // A quantity above the old quantity is cut back to it, so the row never grows past
                // what it held on entry.
                rowModel.Qty = (decimal)dblQty;
                OnSetGridTextRequested?.Invoke(row, 9, CommonFnc.FormatNum(dblQty, 16, CompSettings.QtyDecimal, true));
            }

            // When an alternate unit is in use, a zero AltQty is recalculated by
            // UpdateAltQtyInRow. A non-zero one is only redisplayed.
            if (_paramStockInput?.AltCurUnitReq == true)
            {
                if (CommonFnc.IfZero((double)rowModel.AltQty))
                    UpdateAltQtyInRow(row, false);
                else
                    OnSetGridTextRequested?.Invoke(row, CONTROL_ALT_QTY, CommonFnc.FormatNum((double)rowModel.AltQty, 16, CompSettings.QtyDecimal, true));
            }

            // MRP goes to column 7 only when MRP is kept per parameter combination.
            if (CompSettings.MaintainMRPwithParam)
            {
                mrp = (double)rowModel.MRP;
                OnSetGridTextRequested?.Invoke(row, 7, CommonFnc.FormatNum(mrp, 16, CompSettings.CurDecimal, true));
            }

            // With parameter discount or markup enabled, the price entered is the list price, and
            // the net price is shown separately. So controlType selects which column receives the
            // main price value.
            if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                controlType = CONTROL_LIST_PRICE;
            else
                controlType = CONTROL_PRICE;

            // Purchase returns skip to the else branch at the end, which always derives price from
            // the row amount.
            if (!IsPurcReturn())
            {
                // For a sale return whose barcode has a recorded outward entry, the row's sale
                // price is replaced by the price used on that entry.
                if (IsSaleReturn() && GetBCNLastQtyOutDet(rowModel.BarcodeNo, row, out ParamRowViewModel udtParamDet, out double mrpOut))
                {
                    // The list price is copied when discount or markup applies, otherwise the
                    // plain unit price. The alternate-unit or main-unit value is chosen by
                    // ApplyPriceOnAltUnit. A zero price in the found entry leaves the row's
                    // SalesPrice unchanged.
                    if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                    {
                        if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                        {
                            if (CommonFnc.IfNotZero((double)udtParamDet.ListPriceAlt))
                                rowModel.SalesPrice = udtParamDet.ListPriceAlt;
                        }
                        else
                        {
                            if (CommonFnc.IfNotZero((double)udtParamDet.ListPriceMain))
                                rowModel.SalesPrice = udtParamDet.ListPriceMain;
                        }

                        // Discount and markup strings are copied as they are, so the returned row
                        // gets the same terms as the original sale.
                        rowModel.DiscountStr = udtParamDet.DiscountStr;
                        rowModel.MarkupStr = udtParamDet.MarkupStr;
                    }
                    else
                    {
                        if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                        {
                            if (CommonFnc.IfNotZero((double)udtParamDet.AltUnitPrice))
                                rowModel.SalesPrice = udtParamDet.AltUnitPrice;
                        }
                        else
                        {
                            if (CommonFnc.IfNotZero((double)udtParamDet.MainUnitPrice))
                                rowModel.SalesPrice = udtParamDet.MainUnitPrice;
                        }
                    }

                    // The MRP from the barcode entry overwrites column 7, after any per-parameter
                    // MRP written above.
                    if (CompSettings.MaintainMultipleMRPwithBCN)
                        OnSetGridTextRequested?.Invoke(row, 7, CommonFnc.FormatNum((double)udtParamDet.MRP, 16, CompSettings.CurDecimal, true));
                }

                if (CompSettings.MaintainSalesPricewithParam)
                {
                    // Stock transfers have no separate sale price, so the unit price is derived
                    // from the row amount divided by quantity.
                    if (_vchType == VoucherConstants.STOCK_TRANSFER)
                    {
                        if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                        {
                            // The divisor is the alternate or main quantity, matching the unit
                            // prices are quoted in. Amount -250 over 10 units gives 25 after
                            // Math.Abs.
                            double amt = (double)rowModel.Amount;
                            if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                                altQty1 = (double)rowModel.AltQty;
                            else
                                altQty1 = (double)rowModel.Qty;

                            conFact = CommonFnc.DivideNum(amt, altQty1);
                            conFact = Math.Abs(conFact);

                            // A stored list price is preferred for the list column. Without one,
                            // the derived unit price is shown there as well.
                            if (CommonFnc.IfNotZero((double)rowModel.ListPrice))
                                OnSetGridTextRequested?.Invoke(row, CONTROL_LIST_PRICE, CommonFnc.FormatNum((double)rowModel.ListPrice, 16, CompSettings.CurDecimal, true));
                            else
                                OnSetGridTextRequested?.Invoke(row, CONTROL_LIST_PRICE, CommonFnc.FormatNum(conFact, 16, CompSettings.CurDecimal, true));

                            // A derived price of zero is not written, leaving whatever the price
                            // cell held.
                            if (!CommonFnc.IfZero(conFact))
                                OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE, CommonFnc.FormatNum(conFact, 16, CompSettings.CurDecimal, true));

                            // A DSType of 0 shows the discount as a number with two decimals
                            // parsed from the string. Any other type shows the raw discount
                            // string.
                            if (_discountStructure?.DSType == 0)
                                OnSetGridTextRequested?.Invoke(row, CONTROL_DISC, CommonFnc.FormatNum(CommonFnc.Text2Dbl(rowModel.DiscountStr), 16, 2, true));
                            else
                                OnSetGridTextRequested?.Invoke(row, CONTROL_DISC, rowModel.DiscountStr ?? "");

                            if (_markupStructure?.DSType == 0)
                                OnSetGridTextRequested?.Invoke(row, CONTROL_MARKUP, CommonFnc.FormatNum(CommonFnc.Text2Dbl(rowModel.MarkupStr), 16, 2, true));
                            else
                                OnSetGridTextRequested?.Invoke(row, CONTROL_MARKUP, rowModel.MarkupStr ?? "");
                        }
                        else
                        {
                            double amt = (double)rowModel.Amount;
                            if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                                altQty1 = (double)rowModel.AltQty;
                            else
                                altQty1 = (double)rowModel.Qty;

                            conFact = CommonFnc.DivideNum(amt, altQty1);
                            conFact = Math.Abs(conFact);
                            if (!CommonFnc.IfZero(conFact))
                                OnSetGridTextRequested?.Invoke(row, controlType, CommonFnc.FormatNum(conFact, 16, CompSettings.CurDecimal, true));
                        }
                    }
                    else
                    {
                        // For other vouchers the stored per-parameter sale price fills column 8.
                        // Which value fills the price column depends on the entry mode.
                        salePrice = (double)rowModel.SalesPrice;
                        if (!CommonFnc.IfZero(salePrice))
                        {
                            OnSetGridTextRequested?.Invoke(row, 8, CommonFnc.FormatNum(salePrice, 16, CompSettings.CurDecimal, true));

                            // Outward entries, non-manual entry and sale returns show the stored
                            // sale price in the price column.
                            if (!IsQtyIn() || !_manualMode || IsSaleReturn())
                            {
                                OnSetGridTextRequested?.Invoke(row, controlType, CommonFnc.FormatNum(salePrice, 16, CompSettings.CurDecimal, true));
                            }
                            else if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                            {
                                // Manual inward entry with discount or markup shows the list price
                                // in the chosen unit, and only when it is non-zero.
                                if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                                {
                                    if (CommonFnc.IfNotZero((double)rowModel.ListPriceAlt))
                                        OnSetGridTextRequested?.Invoke(row, controlType, CommonFnc.FormatNum((double)rowModel.ListPriceAlt, 16, CompSettings.CurDecimal, true));
                                }
                                else
                                {
                                    if (CommonFnc.IfNotZero((double)rowModel.ListPrice))
                                        OnSetGridTextRequested?.Invoke(row, controlType, CommonFnc.FormatNum((double)rowModel.ListPrice, 16, CompSettings.CurDecimal, true));
                                }
                            }
                            else
                            {
                                // Manual inward entry without discount or markup shows the unit
                                // price in the chosen unit, even when that price is zero.
                                if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                                    OnSetGridTextRequested?.Invoke(row, controlType, CommonFnc.FormatNum((double)rowModel.AltUnitPrice, 16, CompSettings.CurDecimal, true));
                                else
                                    OnSetGridTextRequested?.Invoke(row, controlType, CommonFnc.FormatNum((double)rowModel.MainUnitPrice, 16, CompSettings.CurDecimal, true));
                            }
                        }
                        else if (!IsQtyIn() || !_manualMode || IsSaleReturn())
                        {
                            // With no stored sale price, outward, non-manual and sale-return rows
                            // fall back to the item-level sale price from the input. Manual inward
                            // rows are left as they are.
                            OnSetGridTextRequested?.Invoke(row, controlType, CommonFnc.FormatNum(_paramStockInput?.SalesPrice ?? 0, 16, CompSettings.CurDecimal, true));
                        }
                    }
                }
                else if (!IsQtyIn() || !_manualMode || IsSaleReturn())
                {
                    // Without per-parameter sale prices, the item-level price is used when set.
                    // Stock transfers fall back to amount over quantity. Manual inward rows are
                    // not touched.
                    if (CommonFnc.IfNotZero(_paramStockInput?.SalesPrice ?? 0))
                    {
                        OnSetGridTextRequested?.Invoke(row, controlType, CommonFnc.FormatNum(_paramStockInput?.SalesPrice ?? 0, 16, CompSettings.CurDecimal, true));
                    }
                    else if (_vchType == VoucherConstants.STOCK_TRANSFER)
                    {
                        double amt = (double)rowModel.Amount;
                        if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                            altQty1 = (double)rowModel.AltQty;
                        else
                            altQty1 = (double)rowModel.Qty;

                        conFact = CommonFnc.DivideNum(amt, altQty1);
                        conFact = Math.Abs(conFact);
                        if (!CommonFnc.IfZero(conFact))
                            OnSetGridTextRequested?.Invoke(row, controlType, CommonFnc.FormatNum(conFact, 16, CompSettings.CurDecimal, true));
                    }
                }
            }
            else
            {
                // Purchase return: the price is always amount over quantity. With discount or
                // markup, the stored list price is shown first, and the derived price goes to the
                // net price column.
                if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                {
                    OnSetGridTextRequested?.Invoke(row, CONTROL_LIST_PRICE, CommonFnc.FormatNum((double)rowModel.ListPrice, 16, CompSettings.CurDecimal, true));
                    double amt = (double)rowModel.Amount;
                    if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                        altQty1 = (double)rowModel.AltQty;
                    else
                        altQty1 = (double)rowModel.Qty;

                    conFact = CommonFnc.DivideNum(amt, altQty1);
                    conFact = Math.Abs(conFact);
                    if (!CommonFnc.IfZero(conFact))
                        OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE, CommonFnc.FormatNum(conFact, 16, CompSettings.CurDecimal, true));
                }
                else
                {
                    double amt = (double)rowModel.Amount;
                    if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                        altQty1 = (double)rowModel.AltQty;
                    else
                        altQty1 = (double)rowModel.Qty;

                    conFact = CommonFnc.DivideNum(amt, altQty1);
                    conFact = Math.Abs(conFact);
                    if (!CommonFnc.IfZero(conFact))
                        OnSetGridTextRequested?.Invoke(row, controlType, CommonFnc.FormatNum(conFact, 16, CompSettings.CurDecimal, true));
                }
            }

            // Discount and markup cells are refreshed after the price. The value update then runs
            // with 0 as its second argument.
            if (CompSettings.EnableParamDisc)
            {
                if (_discountStructure?.DSType == 0)
                    OnSetGridTextRequested?.Invoke(row, CONTROL_DISC, CommonFnc.FormatNum(CommonFnc.Text2Dbl(rowModel.DiscountStr), 16, 2, true));
                else
                    OnSetGridTextRequested?.Invoke(row, CONTROL_DISC, rowModel.DiscountStr ?? "");

                UpdateDiscountValInGrid(row, 0);
            }

            if (CompSettings.EnableParamMarkup)
            {
                if (_markupStructure?.DSType == 0)
                    OnSetGridTextRequested?.Invoke(row, CONTROL_MARKUP, CommonFnc.FormatNum(CommonFnc.Text2Dbl(rowModel.MarkupStr), 16, 2, true));
                else
                    OnSetGridTextRequested?.Invoke(row, CONTROL_MARKUP, rowModel.MarkupStr ?? "");

                UpdateMarkupValInGrid(row, 0);
            }
        }
        #endregion

        #region Grid Operations — GetBCNLastQtyOutDet

        /// <summary>
        /// Finds the last outward entry for a barcode and copies it into a new row model. It
        /// returns false, with an empty model and mrp 0, for a blank barcode, a missing service, an
        /// unsuccessful result, or any exception.
        /// </summary>
        private bool GetBCNLastQtyOutDet(string bcn, int row, out ParamRowViewModel udtParam, out double mrp)
        {
            udtParam = new ParamRowViewModel();
            mrp = 0;
            if (CommonFnc.BlankStr(bcn)) return false;

            try
            {
                var masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (masterService == null) return false;

                // A missing input gives item code 0 and today's date for the lookup.
                long itemCode = _paramStockInput?.tmpItemCode ?? 0;
                DateTime vchDate = _paramStockInput?.VchDate ?? DateTime.Now;

                // mrp is still 0 when it is passed here. The out value is set from the returned
                // record only on success.
                var result = masterService.getBCNLastQtyOutDet(bcn, itemCode, vchDate, mrp);

                if (result.Item1 && result.Item2 != null)
                {
                    var data = result.Item2;
                    udtParam.Param1 = data.Param1;
                    udtParam.Param2 = data.Param2;
                    udtParam.Param3 = data.Param3;
                    udtParam.Param4 = data.Param4;
                    udtParam.Param5 = data.Param5;
                    udtParam.MRP = (decimal)data.MRP;
                    udtParam.SalesPrice = (decimal)data.SalesPrice;
                    udtParam.Qty = (decimal)data.MainQty;
                    udtParam.AltQty = (decimal)data.AltQty;
                    udtParam.ListPrice = (decimal)data.ListPriceMain;
                    udtParam.ListPriceAlt = (decimal)data.ListPriceAlt;
                    udtParam.MainUnitPrice = (decimal)data.MainUnitPrice;
                    udtParam.AltUnitPrice = (decimal)data.AltUnitPrice;
                    // When no discount text is stored, the numeric discount is turned into text,
                    // so DiscountStr is always filled on success. Markup follows the same rule.
                    udtParam.DiscountStr = !string.IsNullOrEmpty(data.DiscountStr) ? data.DiscountStr : data.Discount.ToString();
                    udtParam.MarkupStr = !string.IsNullOrEmpty(data.MarkupStr) ? data.MarkupStr : data.Markup.ToString();
                    udtParam.Amount = (decimal)data.Amount;
                    mrp = data.MRP;
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }
        #endregion

        #region Pending Param Stock - BCN Mode — UpdatePendingParamBCNStock

        /// <summary>
        /// Rebuilds the pending list for one row in barcode mode by querying stock for the row's
        /// own parameter values and MRP. An invalid row returns before the lists are cleared, so
        /// they keep their previous contents.
        /// </summary>
        public void UpdatePendingParamBCNStock(int row)
        {
            if (row < 0 || row >= ParamRows.Count) return;
            var rowModel = ParamRows[row];

            // The three pending lists are reset together because they are read by the same index.
            // Any early exit below leaves them empty.
            _pendingParamStock = new List<ParamStockDetails>();
            _pendingAutoBCNList.Clear();
            _pendingParamDisplayList.Clear();

            try
            {
                var masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (masterService == null) return;

                long itemCode = _paramStockInput?.tmpItemCode ?? 0;
                long mcCode = _paramStockInput?.tmpMCCode ?? 0;
                long mastCode = _paramStockInput?.tmpVchCode ?? 0;
                DateTime vchDate = _paramStockInput?.VchDate ?? DateTime.Now;
                // Without configured stock parameters, the company-wide count is used, with a
                // minimum of one.
                int stockParamCount = _paramStockInput?.StockParamCol?.Count ?? CompSettings.NoOfStockParam;
                if (stockParamCount <= 0) stockParamCount = 1;

                var result = masterService.getPendingItemParamBCNStock(
                    itemCode, mcCode,
                    rowModel.Param1 ?? "", rowModel.Param2 ?? "", rowModel.Param3 ?? "",
                    rowModel.Param4 ?? "", rowModel.Param5 ?? "",
                    mastCode, vchDate, stockParamCount, (double)rowModel.MRP);

                if (result != null)
                {
                    foreach (var stock in result)
                    {
                        double salePrice = stock.SalesPrice;
                        // Only entries with a positive main balance that no earlier row already
                        // holds are offered. The sale price is taken from each entry as it comes.
                        if (stock.tmpBalance1 > 0 && !IsParamUsedInGrid(row, stock, salePrice))
                        {
                            UpdateInList(stock, salePrice);
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region Pending Param Stock - Dropdown Mode — LoadMasterPendingParamStock / UpdatePendingParamStock

        /// <summary>
        /// Loads the master pending stock for the item once, only in dropdown modes.
        /// _updatedSalePriceCol is rebuilt in step with it, one sale price per entry at the same
        /// index.
        /// </summary>
        private void LoadMasterPendingParamStock()
        {
            _masterPendingParamStock = new List<ParamStockDetails>();
            _updatedSalePriceCol = new List<double>();

            // Outside both dropdown modes, both lists are left empty, so UpdatePendingParamStock
            // has nothing to offer.
            if (!_dropdownMode && !_dropdownModeQtyIn) return;

            try
            {
                var masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (masterService == null) return;

                long itemCode = _paramStockInput?.tmpItemCode ?? 0;
                long mcCode = _paramStockInput?.tmpMCCode ?? 0;
                // A zero code is replaced by the fixed default 201 before the query.
                if (mcCode == 0) mcCode = 201;
                DateTime vchDate = _paramStockInput?.VchDate ?? DateTime.Now;
                int stockParamCount = _paramStockInput?.StockParamCol?.Count ?? CompSettings.NoOfStockParam;
                if (stockParamCount <= 0) stockParamCount = 1;

                // Outward dropdown entry queries against the current voucher and asks for packing
                // units only when barcodes are enabled, it is not a sale order and not consumed
                // goods. Inward dropdown entry passes voucher code 0 and no packing units. Any
                // other mode pairing leaves the list empty.
                if (_dropdownMode && !IsQtyIn())
                {
                    bool ifPackUnitReq = !IsSaleOrder() && !_ifConsumedGoods && _enableBCN;
                    long mastCode = _paramStockInput?.tmpVchCode ?? 0;
                    _masterPendingParamStock = masterService.getPendingItemParamStockForVch(itemCode, mcCode, mastCode, vchDate, stockParamCount, _vchType, _tranType, ifPackUnitReq, false)
                        ?? new List<ParamStockDetails>();
                }
                else if (_dropdownModeQtyIn && IsQtyIn())
                {
                    bool ifPackUnitReq = false;
                    long mastCode = 0;
                    _masterPendingParamStock = masterService.getPendingItemParamStockForVch(itemCode, mcCode, mastCode, vchDate, stockParamCount, _vchType, _tranType, ifPackUnitReq, false)
                        ?? new List<ParamStockDetails>();
                }

                // Every entry's sale price is copied, so UpdatePendingParamStock can read prices
                // by the same index without going past the end of the list.
                foreach (var data in _masterPendingParamStock)
                {
                    _updatedSalePriceCol.Add(data.SalesPrice);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Filters the preloaded master list for one row, with no service call. The lists are
        /// cleared before the row check, so an invalid row leaves them empty.
        /// </summary>
        public void UpdatePendingParamStock(int row)
        {
            _pendingParamStock = new List<ParamStockDetails>();
            _pendingAutoBCNList.Clear();
            _pendingParamDisplayList.Clear();

            if (row < 0 || row >= ParamRows.Count) return;
            if (_masterPendingParamStock == null || _masterPendingParamStock.Count == 0) return;

            for (int i = 0; i < _masterPendingParamStock.Count; i++)
            {
                var paramData = _masterPendingParamStock[i];
                double salePrice;
                // When a barcode or parameter utility configuration exists, the sale price comes
                // from the parallel price list. If that list is shorter, the entry's own price is
                // used.
                if (_bcnUtilityConfigExists || _paramUtilityConfigExists)
                    salePrice = i < _updatedSalePriceCol.Count ? _updatedSalePriceCol[i] : paramData.SalesPrice;
                else
                    salePrice = paramData.SalesPrice;

                if (!IsParamUsedInGrid(row, paramData, salePrice))
                {
                    UpdateInList(paramData, salePrice);
                    // In inward dropdown entry, other than sale returns, an offered entry has its
                    // quantities zeroed in the master list. Writing it back at index i keeps the
                    // zeroed values whether ParamStockDetails is a class or a struct.
                    if (CheckDropDownQtyIn() && !IsSaleReturn())
                    {
                        paramData.MainQty = 0;
                        paramData.AltQty = 0;
                        _masterPendingParamStock[i] = paramData;
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether any row above the given one already holds this stock entry. Only rows 0
        /// to row-1 are scanned, so row 0 always gets false.
        /// </summary>
        private bool IsParamUsedInGrid(int row, ParamStockDetails paramData, double salePrice)
        {
            bool isUsed = false;
            for (int i = 0; i < row; i++)
            {
                var rowModel = ParamRows[i];

                // All five parameters must match, ignoring case, with null treated as empty text.
                if (string.Equals(rowModel.Param1 ?? "", paramData.Param1 ?? "", StringComparison.OrdinalIgnoreCase))
                    if (string.Equals(rowModel.Param2 ?? "", paramData.Param2 ?? "", StringComparison.OrdinalIgnoreCase))
                        if (string.Equals(rowModel.Param3 ?? "", paramData.Param3 ?? "", StringComparison.OrdinalIgnoreCase))
                            if (string.Equals(rowModel.Param4 ?? "", paramData.Param4 ?? "", StringComparison.OrdinalIgnoreCase))
                                if (string.Equals(rowModel.Param5 ?? "", paramData.Param5 ?? "", StringComparison.OrdinalIgnoreCase))
                                    isUsed = true;

                // For ordinary goods, a parameter match also needs equal MRP and sale price when
                // those are kept per parameter. Consumed goods skip both checks.
                if (!_ifConsumedGoods)
                {
                    if (isUsed && CompSettings.MaintainMRPwithParam)
                        isUsed = CommonFnc.EqualNums((double)rowModel.MRP, paramData.MRP);

                    if (isUsed && CompSettings.MaintainSalesPricewithParam)
                        isUsed = CommonFnc.EqualNums((double)rowModel.SalesPrice, salePrice);
                }

                // When barcodes are generated per parameter, the barcode must match too. Different
                // barcodes with the same parameters count as different stock.
                if (isUsed && _enableParamBCNGeneration && !IsSaleOrder() && !_ifConsumedGoods)
                {
                    if (string.Equals(rowModel.BarcodeNo ?? "", paramData.BCN ?? "", StringComparison.OrdinalIgnoreCase))
                        isUsed = true;
                    else
                        isUsed = false;
                }

                // When alternate quantity is kept per parameter, the conversion factor must also
                // match.
                if (isUsed && CompSettings.MaintainAltQtyWithParam)
                {
                    if (CommonFnc.EqualNums((double)rowModel.ConFactor, paramData.tmpConFactor))
                        isUsed = true;
                    else
                        isUsed = false;
                }

                // The first matching row ends the scan. A row that fails a later check leaves
                // isUsed false for the next row.
                if (isUsed) break;
            }
            return isUsed;
        }

        /// <summary>
        /// Adds one stock entry to the pending lists. The AIB display format is used only when
        /// _showAIB is set.
        /// </summary>
        private void UpdateInList(ParamStockDetails paramData, double latestSP)
        {
            if (_showAIB)
                UpdateInListForAIB(paramData, latestSP);
            else
                UpdateInListWithoutAIB(paramData, latestSP);
        }

        /// <summary>
        /// Builds a fixed-width display line for one stock entry and appends the entry, its auto
        /// barcode and the line to the three parallel lists at the same index.
        /// </summary>
        private void UpdateInListForAIB(ParamStockDetails paramData, double latestSP)
        {
            string paramStr = "";
            var paramCol = _paramStockInput?.StockParamCol;
            int count = paramCol?.Count ?? 0;

            // The barcode leads the line, padded to 20 characters, when barcodes are generated and
            // it is neither a sale order nor consumed goods.
            if (_enableParamBCNGeneration && !IsSaleOrder() && !_ifConsumedGoods)
                paramStr = CommonFnc.PadRight(paramData.BCN ?? "", 20);

            if (count > 0)
            {
                // A separating space goes before the first parameter whenever barcode generation
                // is on outside sale orders.
                if (_enableParamBCNGeneration && !IsSaleOrder())
                    paramStr += " ";
                // Each parameter is padded to its configured ParamMaxChar width, so the columns
                // line up across entries.
                paramStr += CommonFnc.PadRight(paramData.Param1 ?? "", paramCol[0].ParamMaxChar);
            }
            if (count > 1) paramStr += " " + CommonFnc.PadRight(paramData.Param2 ?? "", paramCol[1].ParamMaxChar);
            if (count > 2) paramStr += " " + CommonFnc.PadRight(paramData.Param3 ?? "", paramCol[2].ParamMaxChar);
            if (count > 3) paramStr += " " + CommonFnc.PadRight(paramData.Param4 ?? "", paramCol[3].ParamMaxChar);
            if (count > 4) paramStr += " " + CommonFnc.PadRight(paramData.Param5 ?? "", paramCol[4].ParamMaxChar);

            string tmpStr1 = "";
            // The stock suffix lists the main balance with its unit name, and the alternate
            // balance when alternate units are used.
            tmpStr1 += " " + CommonFnc.FormatNum(paramData.tmpBalance1, 10, CompSettings.QtyDecimal, false, true) + " " + CommonFnc.PadRight(_paramStockInput?.MainCurUnitName ?? "", 5);
            if (_paramStockInput?.AltCurUnitReq == true)
                tmpStr1 += " " + CommonFnc.FormatNum(paramData.tmpBalance2, 10, CompSettings.QtyDecimal, false, true) + " " + CommonFnc.PadRight(_paramStockInput?.AltCurUnitName ?? "", 5);

            // With packaging units on, the current stock is also shown in packaging-unit form,
            // worked out from the main balance.
            if (CompSettings.PackagingUnit && _paramStockInput?.PackingUnitReq == true)
            {
                long itemCode = _paramStockInput?.tmpItemCode ?? 0;
                string mainUnit = _paramStockInput?.MainCurUnitName ?? string.Empty;
                string packUnit = _paramStockInput?.PackingUnitName ?? string.Empty;
                string pkgUnitStr = GetPackagingUnitStr(itemCode, paramData.tmpBalance1, mainUnit, packUnit);
                tmpStr1 += " | Cur. Stock: " + (pkgUnitStr ?? string.Empty);
            }

            if (!_ifConsumedGoods)
            {
                if (CompSettings.MaintainMRPwithParam)
                    tmpStr1 += " | M.R.P.: " + CommonFnc.FormatNum(paramData.MRP, 10, CompSettings.CurDecimal, false, true);

                if (CompSettings.MaintainSalesPricewithParam)
                    tmpStr1 += " | Sale Price: " + CommonFnc.FormatNum(latestSP, 10, CompSettings.CurDecimal, false, true);
            }

            // Inward dropdown entry hides the stock suffix unless it is a sale return or consumed
            // goods, so those lines show only barcode and parameters.
            if (!CheckDropDownQtyIn() || IsSaleReturn() || _ifConsumedGoods)
                paramStr += tmpStr1;

            // The three adds must stay together, because the lists are read by a shared index.
            _pendingParamStock.Add(paramData);
            _pendingAutoBCNList.Add(paramData.AutoBCN);
            _pendingParamDisplayList.Add(paramStr);
        }
        #endregion
    }
}
