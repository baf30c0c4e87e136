/*
 * Handles edits in a multi-row stock parameter grid and keeps each row's prices, conversion
 * factor, quantities and amount consistent. When a parameter, MRP, sale price or main quantity
 * cell changes, a handler writes the new value into the row in `ParamRows` and raises
 * `OnSetGridTextRequested` or another grid event so the view shows recomputed cells.
 * `ReplacePurcSaleMRP` pulls the prices saved for a parameter combination from the master service
 * into the grid. `UpdateConFactorInRow` multiplies together the factors implied by each parameter
 * value. The handlers share `_stockParamCol`, `_paramStockInput` and the `_dropdownMode`,
 * `_manualMode` and `_loadingDb` flags, and after a parameter change they call `InitConFactor`
 * before `UpdateConFactorInRow`, then the main and alt quantity updates, then the totals.
 */
using System;
using System.Linq;
using System.Windows;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Partial class containing parameter handling logic for MultiStockParamInputViewModel
    /// </summary>
    public partial class MultiStockParamInputViewModel
    {
        #region Logic Methods

        /// <summary>
        /// Replaces purchase/sale/MRP prices when param is selected
        /// </summary>
        private void ReplacePurcSaleMRP(ParamRowViewModel paramRow, int row, bool forceReplace = false, bool pickDiscOnly = false)
        {
            // Don't replace for challan/sale return in certain modes
            bool shouldReplace = true;
            // The voucher and transaction types are read once into locals because every branch
            // below tests them repeatedly.
            short vchTypeInt = _vchType;
            short tranTypeInt = _tranType;

            // For stock transfer, stock journal, production and unassemble vouchers, and for
            // material receipt or issue with transaction type 0 or 2, `shouldReplace` becomes
            // false. All remaining work sits inside the `shouldReplace` block, so for these
            // vouchers the method changes nothing.
            if (vchTypeInt == VoucherConstants.STOCK_TRANSFER || vchTypeInt == VoucherConstants.STOCK_JOURNAL || vchTypeInt == VoucherConstants.PRODUCTION || vchTypeInt == VoucherConstants.UNASSEMBLE ||
                (vchTypeInt == VoucherConstants.MATERIAL_RECEIPT && tranTypeInt == 0) || (vchTypeInt == VoucherConstants.MATERIAL_ISSUE && tranTypeInt == 0) ||
                (vchTypeInt == VoucherConstants.MATERIAL_RECEIPT && tranTypeInt == 2) || (vchTypeInt == VoucherConstants.MATERIAL_ISSUE && tranTypeInt == 2))
            {
                shouldReplace = false;
            }

            // `mntcontrol` is the grid column that receives the purchase price and, in the final
            // branch, the sale price. It is column 11 when parameter discount or markup is enabled
            // and column 14 otherwise; for example, with `EnableParamDisc` on, prices go to column
            // 11.
            int mntcontrol = (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup) ? 11 : 14;

            if (shouldReplace)
            {
                // The master service is resolved from the registry on each call; if none is
                // registered the method returns without touching the row.
                var masterService = ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                if (masterService == null) return;

                // Check if param combination exists
                long tmpItemCode = _paramStockInput?.tmpItemCode ?? 0;
                // With no `_paramStockInput`, the item code falls back to 0 and the date to the
                // current time, so the lookup still runs but is keyed on those defaults.
                DateTime vchDate = _paramStockInput?.VchDate ?? DateTime.Now;
                // The barcode is read from the row at `row`, while the parameter values come from
                // the `paramRow` argument, so callers pass the matching row and index.
                string barcodeNo = ParamRows[row].BarcodeNo;

                // Prices are replaced only when the master data holds saved information for
                // exactly this five-parameter combination and barcode. Otherwise the row keeps
                // whatever prices it already has.
                if (masterService.infoSavedOrNotForParticularParams(
                    tmpItemCode, 9, vchDate,
                    paramRow.Param1, paramRow.Param2, paramRow.Param3, paramRow.Param4, paramRow.Param5,
                    barcodeNo))
                {
                    // A saved combination that returns no price record also leaves the row
                    // unchanged.
                    var paramPrice = masterService.getItemParamPrice(
                        tmpItemCode, vchDate,
                        paramRow.Param1, paramRow.Param2, paramRow.Param3, paramRow.Param4, paramRow.Param5);
                    if (paramPrice == null) return;

                    // `decimalValues` is the item's conversion factor (1 when missing). It
                    // converts between units: alt price = main price / factor, and main price =
                    // alt price × factor.
                    double decimalValues = _itemData?.tmpItemMast?.ConFactor ?? 1;
                    // `applyPriceOnAlt` decides whether grid prices are shown per alt unit or per
                    // main unit in the branches below.
                    bool applyPriceOnAlt = _paramStockInput?.ApplyPriceOnAltUnit ?? false;

                    // Replace Sale and Purchase Prices
                    if (vchTypeInt == VoucherConstants.PURCHASE || vchTypeInt == VoucherConstants.PURCHASE_ORDER || vchTypeInt == VoucherConstants.PURCHASE_QUOTATION || vchTypeInt == VoucherConstants.PURCHASE_RETURN ||
                        (vchTypeInt == VoucherConstants.MATERIAL_RECEIPT && tranTypeInt == 3) || (vchTypeInt == VoucherConstants.MATERIAL_ISSUE && tranTypeInt == 4))
                    {
                        // Purchase-side vouchers (purchase, purchase order, quotation, return,
                        // material receipt with type 3, material issue with type 4) show the
                        // purchase discount and markup in the visible strings. Every other voucher
                        // shows the sale discount and markup.
                        ParamRows[row].DiscountStr = paramPrice.PurcDisc.ToString();
                        ParamRows[row].MarkupStr = paramPrice.PurcMarkup.ToString();
                    }
                    else
                    {
                        ParamRows[row].DiscountStr = paramPrice.SaleDisc.ToString();
                        ParamRows[row].MarkupStr = paramPrice.SaleMarkup.ToString();
                    }

                    // Update disc and markup from param
                    ParamRows[row].SaleDisc = paramPrice.SaleDisc.ToString();
                    // All four discount and markup values are stored on the row whichever side was
                    // chosen above, so both sides stay available on the row.
                    ParamRows[row].PurcDisc = paramPrice.PurcDisc.ToString();
                    ParamRows[row].SaleMarkup = paramPrice.SaleMarkup.ToString();
                    ParamRows[row].PurcMarkup = paramPrice.PurcMarkup.ToString();

                    // These are working copies of the fetched prices, so a substitution made here
                    // does not alter `paramPrice` itself.
                    double salePrice = paramPrice.SalePrice;
                    double mrp = paramPrice.MRP;
                    double purchasePrice = paramPrice.PurchasePrice;
                    double saleAlt_Price = paramPrice.AltSalePrice;
                    double purchaseAlt_Price = paramPrice.AltPurchasePrice;

                    // Special case: MakeMRPAsSalePrice
                    if (CompSettings.MaintainMRPwithParam && !CommonFnc.IfZero(mrp) &&
                        !CompSettings.MaintainSalesPricewithParam && CompSettings.MakeMRPAsSalePrice &&
                        !IsPurcReturn())
                    {
                        salePrice = mrp;
                    }

                    // Handle MaintainMRPwithParam and MaintainSalesPricewithParam
                    if (CompSettings.MaintainSalesPricewithParam)
                    {
                        // The MRP column (7) is written only when the row's MRP is still zero or
                        // `forceReplace` is set, so a value the user already entered survives
                        // unless the caller forces a refresh.
                        if (CommonFnc.IfZero((double)ParamRows[row].MRP) || forceReplace)
                        {
                            if (CompSettings.MaintainMRPwithParam)
                            {
                                OnSetGridTextRequested?.Invoke(row, 7, CommonFnc.FormatNum(mrp, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                            }
                        }

                        // Sales ke time - MRP column pick nahi hota
                        if (applyPriceOnAlt)
                        {
                            // In alt-unit mode the stored alt sale price is preferred; otherwise
                            // the main sale price is divided by the factor. For example, a sale
                            // price of 120 with factor 12 and no alt price puts 10 into column 8.
                            if (CommonFnc.IfZero((double)ParamRows[row].SalesPrice) || forceReplace)
                            {
                                if (CommonFnc.IfNotZero(saleAlt_Price))
                                    OnSetGridTextRequested?.Invoke(row, 8, CommonFnc.FormatNum(saleAlt_Price, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                else if (CommonFnc.IfNotZero(salePrice))
                                    OnSetGridTextRequested?.Invoke(row, 8, CommonFnc.FormatNum(CommonFnc.DivideNum((double)salePrice, decimalValues), CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                            }
                        }
                        else
                        {
                            // In main-unit mode the main sale price is preferred; otherwise the
                            // alt price is multiplied by the factor, so an alt price of 10 with
                            // factor 12 shows 120 in column 8. Nothing is written when both prices
                            // are zero.
                            if (CommonFnc.IfZero((double)ParamRows[row].SalesPrice) || forceReplace)
                            {
                                if (CommonFnc.IfNotZero(salePrice))
                                    OnSetGridTextRequested?.Invoke(row, 8, CommonFnc.FormatNum(salePrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                else if (CommonFnc.IfNotZero(saleAlt_Price))
                                    OnSetGridTextRequested?.Invoke(row, 8, CommonFnc.FormatNum(saleAlt_Price * decimalValues, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                            }
                        }

                        // Purchase ke time - MRP column pick nahi hota
                        if (applyPriceOnAlt)
                        {
                            // The purchase price follows the same alt/main fallback as the sale
                            // price, but it goes to the `mntcontrol` column and is guarded by the
                            // row's `Price` rather than `SalesPrice`.
                            if (CommonFnc.IfZero((double)ParamRows[row].Price) || forceReplace)
                            {
                                if (CommonFnc.IfNotZero(purchaseAlt_Price))
                                    OnSetGridTextRequested?.Invoke(row, mntcontrol, CommonFnc.FormatNum(purchaseAlt_Price, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                else if (CommonFnc.IfNotZero(purchasePrice))
                                    OnSetGridTextRequested?.Invoke(row, mntcontrol, CommonFnc.FormatNum(CommonFnc.DivideNum((double)purchasePrice, decimalValues), CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                            }
                        }
                        else
                        {
                            if (CommonFnc.IfZero((double)ParamRows[row].Price) || forceReplace)
                            {
                                if (CommonFnc.IfNotZero(purchasePrice))
                                    OnSetGridTextRequested?.Invoke(row, mntcontrol, CommonFnc.FormatNum(purchasePrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                else if (CommonFnc.IfNotZero(purchaseAlt_Price))
                                    OnSetGridTextRequested?.Invoke(row, mntcontrol, CommonFnc.FormatNum(purchaseAlt_Price * decimalValues, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                            }
                        }
                    }
                    else if (CompSettings.MaintainMRPwithParam && !CommonFnc.IfZero(mrp) &&
                             !CompSettings.MaintainSalesPricewithParam && CompSettings.MakeMRPAsSalePrice &&
                             !IsPurcReturn())
                    {
                        // When MRP doubles as the sale price, the fetched MRP goes into both the
                        // MRP column and the `mntcontrol` price column. This happens only if the
                        // row's MRP is zero or the call is forced.
                        if (CommonFnc.IfZero((double)ParamRows[row].MRP) || forceReplace)
                        {
                            if (CompSettings.MaintainMRPwithParam)
                            {
                                OnSetGridTextRequested?.Invoke(row, 7, CommonFnc.FormatNum(mrp, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                OnSetGridTextRequested?.Invoke(row, mntcontrol, CommonFnc.FormatNum(mrp, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                            }
                        }
                    }
                    else
                    {
                        // This is the default branch, where sale prices are not kept per parameter
                        // and MRP is not used as the sale price. The MRP is still filled when it
                        // is kept per parameter, and the sale price lands in the `mntcontrol`
                        // column.
                        if (CommonFnc.IfZero((double)ParamRows[row].MRP) || forceReplace)
                        {
                            if (CompSettings.MaintainMRPwithParam)
                            {
                                OnSetGridTextRequested?.Invoke(row, 7, CommonFnc.FormatNum(mrp, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                            }
                        }

                        if (applyPriceOnAlt)
                        {
                            // Unlike the `MaintainSalesPricewithParam` branch, this branch also
                            // stores the chosen price on the row's `SalesPrice`, so the zero check
                            // guards later calls too.
                            if (CommonFnc.IfZero((double)ParamRows[row].SalesPrice) || forceReplace)
                            {
                                if (CommonFnc.IfNotZero(saleAlt_Price))
                                {
                                    ParamRows[row].SalesPrice = (decimal)saleAlt_Price;
                                    OnSetGridTextRequested?.Invoke(row, mntcontrol, CommonFnc.FormatNum(saleAlt_Price, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                }
                                else if (CommonFnc.IfNotZero(salePrice))
                                {
                                    // An example of the conversion: a main sale price of 120 with
                                    // a conversion factor of 12 gives an alt price of 10, which is
                                    // stored on the row and shown in the grid.
                                    double altPrice = CommonFnc.DivideNum((double)salePrice, decimalValues);
                                    ParamRows[row].SalesPrice = (decimal)altPrice;
                                    OnSetGridTextRequested?.Invoke(row, mntcontrol, CommonFnc.FormatNum(altPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                }
                            }
                        }
                        else
                        {
                            if (CommonFnc.IfZero((double)ParamRows[row].SalesPrice) || forceReplace)
                            {
                                if (CommonFnc.IfNotZero(salePrice))
                                {
                                    ParamRows[row].SalesPrice = (decimal)salePrice;
                                    OnSetGridTextRequested?.Invoke(row, mntcontrol, CommonFnc.FormatNum(salePrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                }
                                else if (CommonFnc.IfNotZero(saleAlt_Price))
                                {
                                    // The main-unit price is rebuilt from the alt price, e.g. an
                                    // alt price of 10 with factor 12 becomes 120.
                                    double actualPrice = saleAlt_Price * decimalValues;
                                    ParamRows[row].SalesPrice = (decimal)actualPrice;
                                    OnSetGridTextRequested?.Invoke(row, mntcontrol, CommonFnc.FormatNum(actualPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates conversion factor in a row based on param values
        /// </summary>
        public void UpdateConFactorInRow(int row, int col)
        {
            // Recomputes `TmpConFactor` for one row by combining the conversion factors implied by
            // each filled parameter. An out-of-range row, or an item with no stock parameters,
            // leaves the row untouched.
            if (row < 0 || row >= ParamRows.Count) return;

            var paramRow = ParamRows[row];
            // `tmpConFtr` accumulates the product of factors. Zero means "not yet set", so the
            // first non-zero factor is assigned instead of being multiplied into zero.
            double tmpConFtr = 0;

            if (_stockParamCol == null || _stockParamCol.Count == 0)
                return;

            // Index `i` maps to `Param1`..`Param5`. A sixth or later parameter leaves `paramValue`
            // empty and is skipped.
            for (int i = 0; i < _stockParamCol.Count; i++)
            {
                var stockParam = _stockParamCol[i];
                string paramValue = "";

                // Get param value for this param number
                switch (i + 1)
                {
                    case 1: paramValue = paramRow.Param1 ?? ""; break;
                    case 2: paramValue = paramRow.Param2 ?? ""; break;
                    case 3: paramValue = paramRow.Param3 ?? ""; break;
                    case 4: paramValue = paramRow.Param4 ?? ""; break;
                    case 5: paramValue = paramRow.Param5 ?? ""; break;
                }

                if (!string.IsNullOrEmpty(paramValue))
                {
                    bool shouldApplyCF = false;

                    // For outgoing vouchers, or incoming ones in manual mode, the row's current
                    // `TmpConFactor` seeds the product, and factors apply only when that seed is
                    // non-zero. For example, a seed of 2 times a parameter factor of 3 gives 6.
                    // Incoming vouchers in automatic mode start from zero and always apply.
                    if (!IsQtyIn() || (IsQtyIn() && _manualMode))
                    {
                        if (!CommonFnc.IfZero(paramRow.TmpConFactor) && CommonFnc.IfZero(tmpConFtr))
                        {
                            tmpConFtr = paramRow.TmpConFactor;
                        }
                        shouldApplyCF = !CommonFnc.IfZero(tmpConFtr);
                    }
                    else
                    {
                        shouldApplyCF = true;
                    }

                    if (shouldApplyCF)
                    {
                        // Three configurations are handled: restricted only, open plus restricted,
                        // and open only. If neither `_paramConfigOpen` nor
                        // `_paramConfigRestricted` is set, no factor is applied.
                        if (_paramConfigRestricted && !_paramConfigOpen)
                        {
                            // Restricted Config
                            // Find the param value and get conversion factor
                            if (stockParam.ParamValues != null)
                            {
                                foreach (var pv in stockParam.ParamValues)
                                {
                                    // Values match either by value or by alias, ignoring case. The
                                    // first match ends the search even if its `ConFactor` is zero,
                                    // which then contributes nothing.
                                    if (string.Equals(pv.Value, paramValue, StringComparison.OrdinalIgnoreCase) ||
                                        string.Equals(pv.Alias, paramValue, StringComparison.OrdinalIgnoreCase))
                                    {
                                        if (!CommonFnc.IfZero(pv.ConFactor))
                                        {
                                            double cf = pv.ConFactor;
                                            // `CFMode` 2 uses the reciprocal, so a listed factor
                                            // of 4 contributes 0.25.
                                            if (_paramStockInput?.CFMode == 2)
                                                cf = CommonFnc.DivideNum(1, cf);

                                            if (CommonFnc.IfZero(tmpConFtr))
                                                tmpConFtr = cf;
                                            else
                                                tmpConFtr *= cf;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        else if (_paramConfigOpen && _paramConfigRestricted)
                        {
                            // Open Param Config with Restricted
                            if (stockParam.ParamType == StockParamType.OpenConfig)
                            {
                                // Product Params
                                if (stockParam.ParamValues != null)
                                {
                                    // In open-plus-restricted mode, open-config parameters take
                                    // factors from their listed values without the `CFMode`
                                    // inversion. Other parameters contribute only when
                                    // `TreatPValueAsCF` is set, in which case the factor is parsed
                                    // from the typed value itself.
                                    foreach (var pv in stockParam.ParamValues)
                                    {
                                        if (string.Equals(pv.Value, paramValue, StringComparison.OrdinalIgnoreCase) ||
                                            string.Equals(pv.Alias, paramValue, StringComparison.OrdinalIgnoreCase))
                                        {
                                            if (!CommonFnc.IfZero(pv.ConFactor))
                                            {
                                                if (CommonFnc.IfZero(tmpConFtr))
                                                    tmpConFtr = pv.ConFactor;
                                                else
                                                    tmpConFtr *= pv.ConFactor;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (stockParam.TreatPValueAsCF) // Custom parameter data for sizing
                            {
                                string unitCode = "";
                                bool isCodePicked = false;
                                // The numeric sizing value parsed from the parameter text becomes
                                // the factor; a zero result is ignored.
                                double sizingValue = CommonFnc.GetItemSizingValue(paramValue, ref unitCode, ref isCodePicked);
                                if (!CommonFnc.IfZero(sizingValue))
                                {
                                    if (CommonFnc.IfZero(tmpConFtr))
                                        tmpConFtr = sizingValue;
                                    else
                                        tmpConFtr *= sizingValue;
                                }
                            }
                        }
                        else if (_paramConfigOpen && !_paramConfigRestricted)
                        {
                            // Open Param Config without Restriction
                            if (stockParam.TreatPValueAsCF) // Custom parameter data for sizing
                            {
                                string unitCode = "";
                                bool isCodePicked = false;
                                double sizingValue = CommonFnc.GetItemSizingValue(paramValue, ref unitCode, ref isCodePicked);
                                if (!CommonFnc.IfZero(sizingValue))
                                {
                                    // In open-only mode the first sizing value is also scaled by
                                    // the input's `ConFactor` (1 when there is no input), and
                                    // later ones are not. For example, with `ConFactor` 2 and
                                    // sizes 3 and 4, the result is 2×3 = 6, then 6×4 = 24.
                                    if (CommonFnc.IfZero(tmpConFtr))
                                        tmpConFtr = sizingValue * (_paramStockInput?.ConFactor ?? 1);
                                    else
                                        tmpConFtr *= sizingValue;
                                }
                            }
                        }
                    }
                }
            }

            // A changed factor clears `AltQty` so it can be recomputed from the new factor. A zero
            // result still clears `AltQty` but keeps the previous `TmpConFactor`.
            if (!CommonFnc.EqualNums(tmpConFtr, paramRow.TmpConFactor))
            {
                paramRow.AltQty = 0M;
                if (CommonFnc.IfNotZero(tmpConFtr))
                    paramRow.TmpConFactor = tmpConFtr;
            }
        }

        /// <summary>
        /// Handles param change event - main logic for param changes
        /// paramNum: 1-5 for Param1-Param5
        /// </summary>
        private void handleParamChange(int row, ParamRowViewModel paramRow, int paramNum, string value)
        {
            // Central handler for a parameter cell edit; it does nothing while `_loadingDb` is
            // set.
            if (_loadingDb) return;

            bool combinationFound = false;
            // `maxParams` is the number of configured stock parameters, falling back to the
            // company setting and never below 1. It decides below whether the edited parameter is
            // the last one.
            int maxParams = _stockParamCol?.Count ?? CompSettings.NoOfStockParam;
            if (maxParams <= 0) maxParams = 1;

            // The old value is captured before any write, so later steps can tell whether the
            // parameter really changed.
            string oldVal = paramRow.GetParam(paramNum);

            // Check alias mapping for this param
            if (paramNum <= maxParams)
            {
                if (_stockParamCol != null && paramNum <= _stockParamCol.Count)
                {
                    var stockParam = _stockParamCol[paramNum - 1];
                    // For fixed-config parameters, the typed text is resolved through the alias
                    // list. If the full value differs from the typed text and both are non-blank,
                    // the full value is written to grid column 2 + (paramNum − 1), e.g. column 4
                    // for `Param3`. Otherwise the trimmed text is stored and the existing alias
                    // kept.
                    if (stockParam.ParamType == StockParamType.FixedConfig)
                    {
                        string alias = paramRow.GetParamAlias(paramNum);
                        string fullVal = CommonFnc.GetValueFromAlias(stockParam.ParamValues, value, alias)?.Trim() ?? "";
                        if (!string.Equals(fullVal, value, StringComparison.OrdinalIgnoreCase) &&
                            !CommonFnc.BlankStr(fullVal) && !CommonFnc.BlankStr(value))
                        {
                            // Fire event to update grid cell
                            int gridCol = 2 + (paramNum - 1);
                            OnSetGridTextRequested?.Invoke(row, gridCol, fullVal);
                            paramRow.SetParam(paramNum, fullVal);
                        }
                        else
                        {
                            paramRow.SetParam(paramNum, value?.Trim() ?? "");
                        }
                    }
                    else // OpenConfig
                    {
                        // Open-config parameters, and parameter numbers beyond the configured set,
                        // store the trimmed text and clear the alias, since there is no value list
                        // to map against.
                        paramRow.SetParam(paramNum, value?.Trim() ?? "");
                        paramRow.SetParamAlias(paramNum, "");
                    }
                }
                else
                {
                    paramRow.SetParam(paramNum, value?.Trim() ?? "");
                    paramRow.SetParamAlias(paramNum, "");
                }
            }
            else
            {
                paramRow.SetParam(paramNum, value?.Trim() ?? "");
                paramRow.SetParamAlias(paramNum, "");
            }

            // If not BCN mode
            if (!_enableParamBCNGeneration || IsSaleOrder() || _ifConsumedGoods)
            {
                // A combination lookup happens only when parameter barcode generation is off, the
                // voucher is a sale order, or the goods are consumed. In every other case
                // `combinationFound` stays false.
                if (!IsQtyIn())
                {
                    // In dropdown mode for outgoing vouchers, the typed value selects a pending
                    // stock entry. All five parameters, the MRP and the sales price are copied
                    // from that entry onto the row.
                    if (_dropdownMode)
                    {
                        // When param is selected in dropdown mode
                        if (_pendingParamStock != null && _pendingParamStock.Count > 0)
                        {
                            bool foundMatch = false;

                            if (_pendingParamDisplayList != null && _pendingParamDisplayList.Count > 0)
                            {
                                // Tolerant matching: exact BarCode first, then combination code, then case-insensitive combination code
                                int selectedIndex = findPendingParamIndexTolerant(value);

                                if (selectedIndex >= 0 && selectedIndex < _pendingParamStock.Count)
                                {
                                    foundMatch = true;
                                    SetSelectedPendingParamIndex(selectedIndex);
                                    var selectedParam = _pendingParamStock[selectedIndex];

                                    paramRow.Param1 = selectedParam.Param1 ?? "";
                                    paramRow.Param2 = selectedParam.Param2 ?? "";
                                    paramRow.Param3 = selectedParam.Param3 ?? "";
                                    paramRow.Param4 = selectedParam.Param4 ?? "";
                                    paramRow.Param5 = selectedParam.Param5 ?? "";
                                    paramRow.MRP = (decimal)selectedParam.MRP;
                                    paramRow.SalesPrice = (decimal)selectedParam.SalesPrice;
                                }
                            }

                            if (foundMatch)
                            {
                                OnUpdateRowInGridRequested?.Invoke(row);
                                // Only this outgoing dropdown path and the text checks set
                                // `combinationFound`. The incoming dropdown path below sets it
                                // false, so the conversion factor recalculation after the change
                                // check does not run there.
                                combinationFound = true;

                                if (IfParamDetPickedFromParamUtility(paramRow))
                                {
                                    // `forceReplace` is true here so that the prices of the newly
                                    // selected combination overwrite what the row already shows.
                                    ReplacePurcSaleMRP(paramRow, row, forceReplace: true);

                                    if (CompSettings.EnableParamDisc)
                                        UpdateDiscountValInGrid(row, 0);

                                    if (CompSettings.EnableParamMarkup)
                                        UpdateMarkupValInGrid(row, 0);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Textbox mode - check if param combination exists
                        combinationFound = CheckIfParamCombinationExists(row);
                    }
                }
                else
                {
                    // Incoming vouchers use the pending stock list only when `CheckDropDownQtyIn`
                    // allows it. Sale returns check the typed combination instead, and all other
                    // incoming vouchers treat it as not found.
                    if (CheckDropDownQtyIn())
                    {
                        // Purchase in dropdown mode
                        if (_pendingParamStock != null && _pendingParamStock.Count > 0)
                        {
                            bool foundMatch = false;

                            if (_pendingParamDisplayList != null && _pendingParamDisplayList.Count > 0)
                            {
                                // Tolerant matching: exact BarCode first, then combination code, then case-insensitive combination code
                                int selectedIndex = findPendingParamIndexTolerant(value);

                                if (selectedIndex >= 0 && selectedIndex < _pendingParamStock.Count)
                                {
                                    foundMatch = true;
                                    SetSelectedPendingParamIndex(selectedIndex);
                                    var selectedParam = _pendingParamStock[selectedIndex];

                                    paramRow.Param1 = selectedParam.Param1 ?? "";
                                    paramRow.Param2 = selectedParam.Param2 ?? "";
                                    paramRow.Param3 = selectedParam.Param3 ?? "";
                                    paramRow.Param4 = selectedParam.Param4 ?? "";
                                    paramRow.Param5 = selectedParam.Param5 ?? "";
                                    paramRow.MRP = (decimal)selectedParam.MRP;
                                    paramRow.SalesPrice = (decimal)selectedParam.SalesPrice;
                                }
                            }

                            if (foundMatch)
                            {
                                OnUpdateRowInGridRequested?.Invoke(row);
                                combinationFound = false;

                                if (IfParamDetPickedFromParamUtility(paramRow))
                                {
                                    ReplacePurcSaleMRP(paramRow, row, forceReplace: true);

                                    if (CompSettings.EnableParamDisc)
                                        UpdateDiscountValInGrid(row, 0);

                                    if (CompSettings.EnableParamMarkup)
                                        UpdateMarkupValInGrid(row, 0);
                                }
                            }
                        }
                    }
                    else if (IsSaleReturn())
                    {
                        combinationFound = CheckIfParamCombinationExists(row);
                    }
                    else
                    {
                        combinationFound = false;
                    }
                }
            }
            else
            {
                combinationFound = false;
            }

            // Check if param changed
            string newVal = paramRow.GetParam(paramNum);
            // The change test ignores case and treats null as empty, so retyping a value with
            // different capitalisation triggers no recalculation.
            if (!string.Equals(oldVal ?? "", newVal ?? "", StringComparison.OrdinalIgnoreCase))
            {
                // Clear BCN if it was generated
                if (CommonFnc.bcnGenerationBasisName2Code(CompSettings.BCNGenerationBasis) == 1 && !CommonFnc.BlankStr(paramRow.BarcodeNo))
                {
                    // The column passed depends on direction: `CONTROL_BCN_PURC` for incoming
                    // vouchers and 1 otherwise.
                    OnUpdateBCNInGridRequested?.Invoke(row, IsQtyIn() ? CONTROL_BCN_PURC : 1);
                }

                if (combinationFound)
                {
                    // The order matters: the factor is reset, rebuilt from the parameters, and
                    // only then used for the main quantity, the alt quantity (flagged as a
                    // parameter change) and the total alt quantity.
                    InitConFactor(row);
                    int col = 2 + (paramNum - 1);
                    UpdateConFactorInRow(row, col);
                    UpdateMainQtyInRow(row);
                    UpdateAltQtyInRow(row, true);
                    UpdateTotalAltQty();
                }
            }

            // If only one param defined, update sale price
            if (maxParams == paramNum)
            {
                // The sale price is refreshed only after editing the last configured parameter,
                // e.g. `Param3` when three are defined. It runs when that value changed or was
                // previously empty.
                if (!string.Equals(oldVal ?? "", newVal ?? "", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(oldVal))
                {
                    UpdateSalePriceIfZero(row);
                }
            }

            // Totals are recomputed after every edit, even when nothing changed.
            UpdateTotals();
        }

        /// <summary>
        /// Handles MRP change event
        /// </summary>
        private void handleMRPChange(int row, ParamRowViewModel paramRow, string value)
        {
            // The previous MRP is kept for comparison, and unparsable text is converted by
            // `Text2Dbl`. An unchanged MRP skips all further work.
            decimal currentVal = paramRow.MRP;
            paramRow.MRP = (decimal)CommonFnc.Text2Dbl(value);

            if (!CommonFnc.EqualNums((double)currentVal, (double)paramRow.MRP))
            {
                // Row details are reloaded from the barcode only when parameter barcode generation
                // and multiple MRPs per barcode are both on. For incoming vouchers this also
                // requires manual mode. Outgoing text-mode entry without that setting instead
                // rechecks the combination and refreshes closing stock.
                bool loadFromBarcode = false;
                if (!IsQtyIn())
                {
                    if (!_dropdownMode)
                    {
                        if (_enableParamBCNGeneration && CompSettings.MaintainMultipleMRPwithBCN)
                            loadFromBarcode = true;
                        else
                        {
                            CheckIfParamCombinationExists(row);
                            UpdateClosingStock(row, 0);
                        }
                    }
                    else if (_enableParamBCNGeneration && CompSettings.MaintainMultipleMRPwithBCN)
                        loadFromBarcode = true;
                }
                else
                {
                    if (_enableParamBCNGeneration && CompSettings.MaintainMultipleMRPwithBCN && _manualMode)
                        loadFromBarcode = true;
                }

                if (loadFromBarcode)
                {
                    // When the barcode resolves, the row's parameters and sales price are taken
                    // from the barcode record. Discount and markup strings are cleared except on
                    // purchases and purchase returns.
                    if (GetParamDetailsFromBCN(paramRow.BarcodeNo, row, out var parDetBCN, out var Qty))
                    {
                        GetBCNClosingStock(paramRow.BarcodeNo, row);
                        paramRow.Param1 = parDetBCN.Param1;
                        paramRow.Param2 = parDetBCN.Param2;
                        paramRow.Param3 = parDetBCN.Param3;
                        paramRow.Param4 = parDetBCN.Param4;
                        paramRow.Param5 = parDetBCN.Param5;
                        paramRow.SalesPrice = parDetBCN.SalesPrice;

                        if (!IsPurchase() && !IsPurcReturn())
                        {
                            paramRow.DiscountStr = "";
                            paramRow.MarkupStr = "";
                        }

                        // Set manual mode stuff
                        UpdateRowInGridForManualMode(row, (double)paramRow.MRP);
                    }
                }

                // The conversion factor is reset for every MRP change. It is rebuilt from the
                // parameters, and the alt quantity recomputed, only when the input requires an alt
                // unit.
                InitConFactor(row);

                if (_paramStockInput?.AltCurUnitReq ?? false)
                {
                    UpdateConFactorInRow(row, col: 7);
                    UpdateAltQtyInRow(row, paramChanged: false);
                }

                // When MRP is used as the sale price, the new non-zero MRP is copied into the list
                // price column if discount or markup is enabled, or into the price column
                // otherwise.
                if (!CompSettings.MaintainSalesPricewithParam &&
                    CompSettings.MaintainMRPwithParam && CompSettings.MakeMRPAsSalePrice &&
                    !CommonFnc.IfZero((double)paramRow.MRP))
                {
                    string formattedMRP = CommonFnc.FormatNum((double)paramRow.MRP, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                    if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                        OnSetGridTextRequested?.Invoke(row, CONTROL_LIST_PRICE, formattedMRP);
                    else
                        OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE, formattedMRP);
                }
            }
        }

        /// <summary>
        /// Handles sale price change event
        /// </summary>
        private void handleSalePriceChange(int row, ParamRowViewModel paramRow, string value)
        {
            // Unparsable text leaves the previous `SalesPrice` in place, and parsing follows the
            // current culture.
            decimal parsedVal;
            if (decimal.TryParse(value, out parsedVal))
                paramRow.SalesPrice = parsedVal;

            // Only sale-side vouchers carry a new rate: sale, sale return, sale order, sale
            // quotation and sale challan.
            bool hasNewRate = _vchType == VoucherConstants.SALE || IsSaleReturn() || _vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.SALE_QUOTATION || IsSaleChallan();
            // A non-zero sales price is mirrored into `ListPrice` when discount or markup is
            // enabled, so those settings derive the net price from it. Otherwise it goes straight
            // into `Price`.
            if (CompSettings.MaintainSalesPricewithParam && hasNewRate && paramRow.SalesPrice != 0)
            {
                string formattedPrice = CommonFnc.FormatNum((double)paramRow.SalesPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                {
                    paramRow.ListPrice = paramRow.SalesPrice;
                    OnSetGridTextRequested?.Invoke(row, CONTROL_LIST_PRICE, formattedPrice);
                }
                else
                {
                    paramRow.Price = paramRow.SalesPrice;
                    OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE, formattedPrice);
                }
            }
        }

        /// <summary>
        /// Handles a main quantity edit. It resets and rebuilds the alt quantity, and when prices
        /// are entered per parameter it recomputes the row amount from the price, discount, markup
        /// and free quantity.
        /// </summary>
        private void handleMainQtyChange(int row, ParamRowViewModel paramRow, string value)
        {
            // Unparsable text keeps the old quantity, and an unchanged quantity only refreshes
            // totals.
            decimal lastVal = paramRow.Qty;
            decimal parsedVal;
            if (decimal.TryParse(value, out parsedVal))
                paramRow.Qty = parsedVal;

            if (lastVal != paramRow.Qty)
            {
                if (!_loadingDb)
                {
                    // `AltQty` is cleared before the factor reset, so the alt quantity is
                    // recomputed from the new main quantity rather than kept.
                    paramRow.AltQty = 0;
                    InitConFactor(row);

                    if ((_paramStockInput?.AltCurUnitReq ?? false) && paramRow.AltQty == 0)
                    {
                        UpdateConFactorInRow(row, 9);
                        UpdateAltQtyInRow(row, false);
                        UpdateTotalAltQty();
                    }

                    if (CompSettings.InputPriceValueForParam)
                    {
                        decimal priceNet;
                        // The unit price used is the alt unit price when prices apply to the alt
                        // unit, or the main price otherwise. Each falls back to the input-level
                        // `_altPrice` or `_mainPrice` when the row's value is zero.
                        bool applyPriceOnAlt = _paramStockInput?.ApplyPriceOnAltUnit ?? false;
                        if (applyPriceOnAlt && CompSettings.InputPriceValueForParam)
                            priceNet = paramRow.AltUnitPrice == 0 ? _altPrice : paramRow.AltUnitPrice;
                        else
                            priceNet = paramRow.Price == 0 ? _mainPrice : paramRow.Price;

                        decimal amountRow;
                        string _str;

                        if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                        {
                            if (applyPriceOnAlt && CompSettings.InputPriceValueForParam)
                            {
                                // A zero list price is filled from the chosen unit price before
                                // discount or markup is applied, so the grid never shows an empty
                                // list price here.
                                decimal listPriceAlt = paramRow.ListPriceAlt == 0 ? priceNet : paramRow.ListPriceAlt;
                                string strListPriceAlt = CommonFnc.FormatNum((double)listPriceAlt, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                                paramRow.ListPrice = listPriceAlt;
                                OnSetGridTextRequested?.Invoke(row, CONTROL_LIST_PRICE, strListPriceAlt);
                            }
                            else
                            {
                                decimal listPrice = paramRow.ListPrice == 0 ? priceNet : paramRow.ListPrice;
                                string strListPrice = CommonFnc.FormatNum((double)listPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                                paramRow.ListPrice = listPrice;
                                OnSetGridTextRequested?.Invoke(row, CONTROL_LIST_PRICE, strListPrice);
                            }

                            if (CompSettings.EnableParamDisc)
                            {
                                // When the discount type is 0, the discount string is reformatted
                                // as a number. Otherwise the raw text is passed through unchanged.
                                if (GetDSMastDSType() == 0)
                                {
                                    string discStr = CommonFnc.FormatNum(CommonFnc.Text2Dbl(paramRow.DiscountStr ?? ""), CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                                    OnSetGridTextRequested?.Invoke(row, CONTROL_DISC, discStr);
                                }
                                else
                                    OnSetGridTextRequested?.Invoke(row, CONTROL_DISC, paramRow.DiscountStr ?? "");

                                UpdateDiscountValInGrid(row, 0);
                            }

                            if (CompSettings.EnableParamMarkup)
                            {
                                if (GetMSMastDSType() == 0)
                                {
                                    string markupStr = CommonFnc.FormatNum(CommonFnc.Text2Dbl(paramRow.MarkupStr ?? ""), CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                                    OnSetGridTextRequested?.Invoke(row, CONTROL_MARKUP, markupStr);
                                }
                                else
                                    OnSetGridTextRequested?.Invoke(row, CONTROL_MARKUP, paramRow.MarkupStr ?? "");

                                UpdateMarkupValInGrid(row, 0);
                            }
                        }

                        // After the discount and markup cells are refreshed, the net price comes
                        // from the row's post-discount value, then from the post-markup value.
                        // When both are enabled, the markup result is the one used.
                        if (CompSettings.EnableParamDisc)
                            priceNet = paramRow.tmpNettPriceAfterDisc;

                        if (CompSettings.EnableParamMarkup)
                            priceNet = paramRow.tmpNettPriceAfterMarkup;

                        if (applyPriceOnAlt && CompSettings.InputPriceValueForParam)
                        {
                            // Only the first row deducts the free quantity. For example, with
                            // `Qty` 10, `MainFreeQty` 2 and net price 5, the amount is (10 − 2) ×
                            // 5 = 40. A `Qty` of 1 gives 0, except on opening balance vouchers,
                            // where it gives (1 − 2) × 5 = −5.
                            if (row == 0)
                            {
                                decimal rowVal = (decimal)(_paramStockInput?.AltFreeQty ?? 0);
                                if (paramRow.AltQty < rowVal && _vchType != VoucherConstants.OP_BAL)
                                    amountRow = 0;
                                else
                                    amountRow = (paramRow.AltQty - rowVal) * priceNet;
                            }
                            else
                                amountRow = paramRow.AltQty * priceNet;
                        }
                        else
                        {
                            if (row == 0)
                            {
                                decimal rowVal = (decimal)(_paramStockInput?.MainFreeQty ?? 0);
                                if (paramRow.Qty < rowVal && _vchType != VoucherConstants.OP_BAL)
                                    amountRow = 0;
                                else
                                    amountRow = (paramRow.Qty - rowVal) * priceNet;
                            }
                            else
                                amountRow = paramRow.Qty * priceNet;
                        }

                        // The amount is stored on the row and pushed to the amount column using
                        // the same number formatting as the price cells.
                        paramRow.Amount = amountRow;
                        _str = CommonFnc.FormatNum((double)amountRow, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                        OnSetGridTextRequested?.Invoke(row, CONTROL_AMOUNT, _str);
                    }
                }
            }

            // Totals are refreshed on every quantity edit, including ones that did not change the
            // value.
            UpdateTotals();
        }

        #endregion
    }
}
