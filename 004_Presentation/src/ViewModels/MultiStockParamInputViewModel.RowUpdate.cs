/*
 * Builds and applies rows of a multi-stock parameter grid from pending stock entries, and prices
 * those rows through repository lookups. UpdateInListWithoutAIB turns each stock entry into one
 * fixed-layout text line and appends it to three parallel pending lists. The grid's focus handlers
 * refresh those lists and raise OnBCNDropdownListChanged with the display lines. UpdateRowInGrid
 * takes an index into the same lists and copies that entry's params, quantity, MRP, price,
 * discount and markup into a row, branching on voucher type and company settings. It then
 * recomputes the row amount, while UpdateDiscountValInGrid re-derives price and amount after a
 * discount edit and reports them through OnUpdateDiscountGridRequested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Controller.Registry;
using Controller.Interfaces;
using Controller.DTOs;
using Controller.Constants;

using Controller.Helpers;
namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for MultiStockParamInput dialog - handles all business logic
    /// </summary>
    public partial class MultiStockParamInputViewModel 
    {
        /// <summary>
        /// Update in list without AIB - uses TDB methods
        /// </summary>
        private void UpdateInListWithoutAIB(ParamStockDetails paramData, double latestSP)
        {
            // When the input or its StockParamCol is null, numParams is 0, so no param columns are
            // added and the indexed reads below never run.
            var stockParamCol = _paramStockInput?.StockParamCol;
            int numParams = stockParamCol?.Count ?? 0;

            // detail becomes one display line per stock entry; the balance section is built
            // separately and appended only under the condition further down.
            string detail = "";
            // The BCN leads the line only when param BCN generation is on, the voucher is not a
            // sale order and goods are not consumed; otherwise the line starts empty.
            if (_enableParamBCNGeneration && !IsSaleOrder() && !_ifConsumedGoods)
            {
                detail = CommonFnc.PadRight(paramData.BCN ?? "", 20);
            }

            // Add Param1
            if (numParams > 0)
            {
                // This check does not test _ifConsumedGoods, so with consumed goods and BCN
                // generation on, Param1 follows a single leading space even though no BCN was
                // written.
                if (_enableParamBCNGeneration && !IsSaleOrder())
                {
                    detail += " ";
                }
                // A null Param1 becomes an empty string, and the first column's ParamMaxChar is
                // passed as the width argument.
                detail += CommonFnc.PadRight(paramData.Param1 ?? "", stockParamCol[0].ParamMaxChar);
            }

            // Add Param2
            if (numParams > 1)
            {
                // Each later param is preceded by one space and uses its own column's
                // ParamMaxChar, so the layout depends on how many columns the item defines (up to
                // five).
                detail += " " + CommonFnc.PadRight(paramData.Param2 ?? "", stockParamCol[1].ParamMaxChar);
            }

            // Add Param3
            if (numParams > 2)
            {
                detail += " " + CommonFnc.PadRight(paramData.Param3 ?? "", stockParamCol[2].ParamMaxChar);
            }

            // Add Param4
            if (numParams > 3)
            {
                detail += " " + CommonFnc.PadRight(paramData.Param4 ?? "", stockParamCol[3].ParamMaxChar);
            }

            // Add Param5
            if (numParams > 4)
            {
                detail += " " + CommonFnc.PadRight(paramData.Param5 ?? "", stockParamCol[4].ParamMaxChar);
            }

            // Add Stock Balance
            string stockBalDetail = "";
            // The first balance is formatted with width 10 and the company's quantity decimals,
            // followed by the main unit name with width 5.
            stockBalDetail += " " + CommonFnc.FormatNum(
                paramData.tmpBalance1, 10, 
                CompSettings.QtyDecimal, false, true) + " ";
            stockBalDetail += CommonFnc.PadRight(_paramStockInput?.MainCurUnitName ?? "", 5);

            // The second balance and the alternate unit name are added only when the item requires
            // an alternate unit.
            if (_paramStockInput?.AltCurUnitReq ?? false)
            {
                stockBalDetail += " " + CommonFnc.FormatNum(
                    paramData.tmpBalance2, 10, 
                    CompSettings.QtyDecimal, false, true) + " ";
                stockBalDetail += CommonFnc.PadRight(_paramStockInput?.AltCurUnitName ?? "", 5);
            }

            // Add Packaging Unit details
            if (CompSettings.PackagingUnit && (_paramStockInput?.PackingUnitReq ?? false))
            {
                // The packaging text needs both the company-wide PackagingUnit setting and the
                // item's PackingUnitReq; a null result from GetPackagingUnitStr is treated as
                // empty.
                long itemCode = _paramStockInput?.tmpItemCode ?? 0;
                string mainCurUnitName = _paramStockInput?.MainCurUnitName ?? string.Empty;
                string packingUnitName = _paramStockInput?.PackingUnitName ?? string.Empty;
                string stockBalDisp = GetPackagingUnitStr(itemCode, paramData.tmpBalance1, 
                    mainCurUnitName, packingUnitName);
                stockBalDetail += " Cur. Stock : " + CommonFnc.PadRight(stockBalDisp ?? "", 35);
            }

            // Add MRP
            if (CompSettings.MaintainMRPwithParam || CompSettings.MaintainSalesPricewithParam)
            {
                // The MRP and SP parts share one pair of parentheses: both settings give
                // "(MRP=x,SP=y)", MRP only gives "(MRP=x)", SP only gives "(SP=y)", and neither
                // adds nothing.
                stockBalDetail += "(";
            }
            if (CompSettings.MaintainMRPwithParam)
            {
                stockBalDetail += "MRP=" + CommonFnc.FormatNum(
                    paramData.MRP, 10, 
                    CompSettings.CurDecimal, false, true);
            }

            // The comma is written only when both MRP and SP parts are present.
            if (CompSettings.MaintainMRPwithParam && CompSettings.MaintainSalesPricewithParam)
            {
                stockBalDetail += ",";
            }

            if (CompSettings.MaintainSalesPricewithParam)
            {
                // SP comes from the latestSP argument, not from paramData, and its closing
                // parenthesis covers both the SP-only and the MRP-plus-SP cases.
                stockBalDetail += "SP=" + CommonFnc.FormatNum(
                    latestSP, 10, 
                    CompSettings.CurDecimal, false, true) + ")";
            }
            else if (CompSettings.MaintainMRPwithParam)
            {
                stockBalDetail += ")";
            }

            // The balance section is shown unless drop-down quantity-in mode applies; sale returns
            // and consumed goods always show it.
            if (!CheckDropDownQtyIn() || IsSaleReturn() || _ifConsumedGoods)
            {
                detail += stockBalDetail;
            }

            // Store in pending lists
            _pendingParamStock.Add(paramData);
            // All three lists are appended together, so index i of the display list matches
            // _pendingParamStock[i] and _pendingAutoBCNList[i]. UpdateRowInGrid relies on that
            // when it reads a selected index.
            _pendingAutoBCNList.Add(paramData.AutoBCN);
            _pendingParamDisplayList.Add(detail);
        }

        /// <summary>
        /// Get pending param display list - called when opening BCN dropdown
        /// </summary>
        public List<string> GetPendingParamDisplayList()
        {
            // Returns the list itself, not a copy, so callers see later changes; a new empty list
            // is returned only while the field is null.
            return _pendingParamDisplayList ?? new List<string>();
        }

        // Event to notify when BCN dropdown list is ready
        public event Action<int, List<string>> OnBCNDropdownListChanged;

        /// <summary>
        /// Check if param values are blank in ParamRow
        /// </summary>
        private bool IfParamValuesBlankInRow(int row)
        {
            // An out-of-range row counts as blank.
            if (row < 0 || row >= ParamRows.Count)
            {
                return true;
            }
            
            ParamRowViewModel rowData = ParamRows[row];
            // The param count falls back to CompSettings.NoOfStockParam when the item's column
            // collection is unavailable.
            int paramCount = _paramStockInput?.StockParamCol?.Count ?? CompSettings.NoOfStockParam;
            if (paramCount <= 0)
            {
                // A count of zero or less is raised to 1, so Param1 is always checked.
                paramCount = 1;
            }
            
            // The first non-empty param within the count makes the row non-blank. For example,
            // with two columns and only Param2 set, the method returns false at the second check.
            if (paramCount >= 1 && !string.IsNullOrEmpty(rowData.Param1))
            {
                return false;
            }
            if (paramCount >= 2 && !string.IsNullOrEmpty(rowData.Param2))
            {
                return false;
            }
            if (paramCount >= 3 && !string.IsNullOrEmpty(rowData.Param3))
            {
                return false;
            }
            if (paramCount >= 4 && !string.IsNullOrEmpty(rowData.Param4))
            {
                return false;
            }
            if (paramCount >= 5 && !string.IsNullOrEmpty(rowData.Param5))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handle BCN Sale Column got_focus event - call UpdatePendingParamBCNStock or UpdatePendingParamStock
        /// </summary>
        public void OnBCNSaleGotFocus(int row)
        {
            // Focus on the BCN column does nothing outside drop-down mode.
            if (!_dropdownMode)
            {
                return;
            }

            if (row < 0 || row >= ParamRows.Count)
            {
                return;
            }

            ParamRowViewModel rowData = ParamRows[row];
            // A plain sale voucher or a sale challan for the current voucher and transaction type
            // both count here.
            bool isSaleDelNote = _vchType == VoucherConstants.SALE || CommonFnc.IfSaleChallan(_vchType, _tranType);
            bool paramValuesNotBlank = !IfParamValuesBlankInRow(row);
            bool bcnBlank = string.IsNullOrEmpty(rowData.BarcodeNo);

            // The BCN-stock update is chosen only for a sale or challan row whose params are
            // filled but whose barcode is still empty; every other row uses the plain param-stock
            // update.
            if (isSaleDelNote && paramValuesNotBlank && bcnBlank)
            {
                UpdatePendingParamBCNStock(row);
            }
            else
            {
                UpdatePendingParamStock(row);
            }
            // The event carries the display list as it stands after the update, together with the
            // row index.
            OnBCNDropdownListChanged?.Invoke(row, _pendingParamDisplayList ?? new List<string>());
        }

        /// <summary>
        /// Handle Param1 Column got_focus event - call UpdatePendingParamStock
        /// </summary>
        public void OnParam1GotFocus(int row)
        {
            // Unlike the BCN column handler, this one does not require drop-down mode; it only
            // checks the row index.
            if (row < 0 || row >= ParamRows.Count)
            {
                return;
            }
            UpdatePendingParamStock(row);
        }

        /// <summary>
        /// Get pending param stock list - called when opening BCN dropdown
        /// </summary>
        public List<ParamStockDetails> GetPendingParamStockList()
        {
            // As with the display list, the live list is returned, and its indexes line up with
            // the display lines.
            return _pendingParamStock ?? new List<ParamStockDetails>();
        }

        /// <summary>
        /// Update row in grid - replaces UpdateInGrid method
        /// </summary>
        /// <param name="row">Row index</param>
        /// <param name="selectedIndex">Selected index from _pendingParamStock</param>
        private void UpdateRowInGrid(int row, int selectedIndex)
        {
            // Validate that ParamRows has the row (should already be added by caller)
            if (row < 0 || row >= ParamRows.Count)
            {
                // The row must already exist in ParamRows; this method never adds rows.
                return;
            }

            // selectedIndex must point into _pendingParamStock, which is built in step with the
            // display lines.
            if (_pendingParamStock == null || selectedIndex < 0 || selectedIndex >= _pendingParamStock.Count)
            {
                return;
            }

            // The quantity total is read before this row changes, so the remaining quantity
            // computed below excludes what this update sets.
            double oldQty = GetTotQty(row);

            // Get the row data
            ParamRowViewModel rowData = ParamRows[row];

            // Get param stock details
            ParamStockDetails paramStock = _pendingParamStock[selectedIndex];

            // Local variables
            double netPrice;
            double balQty;
            double avgBalQty;
            double finalMRP;
            double refPrice;
            string bcn;
            long autoBCN;
            double tmpBalAmt;
            double tmpAmt;
            double dAmt;
            double dAltAmt;
            double conFactor;
            bool discMkpStrFetched;

            // Initialize variables
            netPrice = 0;
            // bcn stays empty unless the AutoBCN branch runs; the purchase-return lookup later
            // uses this value.
            bcn = "";
            autoBCN = 0;
            discMkpStrFetched = false;

            // Handle AutoBCN
            if (_enableParamBCNGeneration && !IsQtyIn() && !IsSaleOrder() && !_ifConsumedGoods)
            {
                // AutoBCN and BCN are taken only for outgoing vouchers with BCN generation on,
                // excluding sale orders and consumed goods.
                autoBCN = paramStock.AutoBCN;
                bcn = paramStock.BCN;
                rowData.AutoBCN = autoBCN;
            }

            // Update Param 1-5 if they exist
            if (_paramStockInput?.StockParamCol?.Count > 0 && _enableParamBCNGeneration && 
                !IsSaleOrder() && !_ifConsumedGoods)
            {
                // Param1 is overwritten only under the same BCN conditions, while Param2 to Param5
                // depend only on how many columns exist.
                rowData.Param1 = paramStock.Param1;
            }

            if (_paramStockInput?.StockParamCol?.Count > 1)
            {
                rowData.Param2 = paramStock.Param2;
            }

            if (_paramStockInput?.StockParamCol?.Count > 2)
            {
                rowData.Param3 = paramStock.Param3;
            }

            if (_paramStockInput?.StockParamCol?.Count > 3)
            {
                rowData.Param4 = paramStock.Param4;
            }

            if (_paramStockInput?.StockParamCol?.Count > 4)
            {
                rowData.Param5 = paramStock.Param5;
            }

            // Update quantities
            balQty = paramStock.tmpBalance1;
            // avgBalQty starts as the second balance; later price lookups reuse it as the out
            // variable for the alternate price.
            avgBalQty = paramStock.tmpBalance2;

            // Handle Balance calculations if not QtyIn or if QtyIn and not drop-down mode
            if (!(IsQtyIn() && _dropdownModeQtyIn) || IsSaleReturn() || IsSaleOrder() || _ifConsumedGoods)
            {
                // A first balance at or below 1e-9, including a negative one, skips all quantity
                // handling, which also keeps the division below away from zero.
                if (balQty > 0.000000001)
                {
                    // conFactor is the second balance divided by the first; for example, a second
                    // balance of 20 over a first of 10 gives 2.
                    conFactor = CommonFnc.DivideNum(avgBalQty, balQty);

                    if (!CommonFnc.IfZero(_mainQty))
                    {
                        // With a main quantity set, the amount still open is its absolute value
                        // minus the total already entered. For example, a main quantity of -25
                        // with 18 entered gives 7. Without a main quantity, the whole balance is
                        // open.
                        tmpBalAmt = Math.Abs(_mainQty) - oldQty;
                    }
                    else
                    {
                        tmpBalAmt = balQty;
                    }

                    // A changed conversion factor is stored, and AltQty is cleared so it is not
                    // left computed with the old factor.
                    if (!CommonFnc.EqualNums(conFactor, rowData.TmpConFactor))
                    {
                        rowData.TmpConFactor = conFactor;
                        rowData.AltQty = decimal.Zero;
                    }

                    // Set Qty
                    if (CommonFnc.IfZero((double)rowData.Qty))
                    {
                        // An empty row takes the smaller of the open amount and the balance. With
                        // a balance of 10, an open amount of 7 gives Qty 7, and an open amount of
                        // 20 gives 10. An open amount of zero or less leaves Qty at zero.
                        if (tmpBalAmt > 0)
                        {
                            if (tmpBalAmt > balQty)
                            {
                                rowData.Qty = (decimal)balQty;
                            }
                            else
                            {
                                rowData.Qty = (decimal)tmpBalAmt;
                            }
                        }
                    }
                    else if ((double)rowData.Qty > balQty)
                    {
                        // A quantity already entered above the balance is cut down to the balance,
                        // for example 12 down to 10.
                        rowData.Qty = (decimal)balQty;
                    }
                    // Set AltQty
                    else if ((_paramStockInput?.AltCurUnitReq ?? false) && CommonFnc.IfZero((double)rowData.AltQty))
                    {
                        // AltQty is recalculated only when Qty was already set within the balance,
                        // an alternate unit is required, and AltQty is still zero.
                        UpdateTotalAltQty();
                        UpdateAltQtyInRow(row, false);
                    }
                }
            }

            // Handle MRP
            if (!(IsQtyIn() && _dropdownModeQtyIn) || IsSaleReturn() || IsSaleOrder())
            {
                // MRP is copied only when the company keeps MRP per param, and only outside
                // drop-down quantity-in mode, except for sale returns and sale orders.
                if (CompSettings.MaintainMRPwithParam)
                {
                    finalMRP = paramStock.MRP;
                    rowData.MRP = (decimal)finalMRP;
                }
            }

            // Purchase returns take the separate pricing path in the else branch below.
            if (!IsPurcReturn())
            {
                // Handle Price (non-Sale Return)
                if (!(IsQtyIn() && _dropdownModeQtyIn) || IsSaleReturn() || IsSaleOrder())
                {
                    if (_vchType == (int)VchType.SaleVoucher)
                    {
                        // With param discount or markup enabled, the unit price is derived from
                        // the stored amount and quantity, and discount and markup are copied as
                        // well.
                        if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                        {
                            tmpAmt = paramStock.Amount;
                            // The divisor is AltQty when price applies to the alternate unit,
                            // otherwise MainQty.
                            if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
                            {
                                dAltAmt = paramStock.AltQty;
                            }
                            else
                            {
                                dAltAmt = paramStock.MainQty;
                            }
                            // Unit price is the absolute value of amount divided by quantity; for
                            // example, an amount of -500 over a quantity of -4 gives 125.
                            dAmt = Math.Abs(CommonFnc.DivideNum(tmpAmt, dAltAmt));

                            // A stored main list price wins; without one, the derived unit price
                            // serves as the list price.
                            if (CommonFnc.IfNotZero(paramStock.ListPriceMain))
                            {
                                rowData.ListPrice = (decimal)paramStock.ListPriceMain;
                            }
                            else
                            {
                                rowData.ListPrice = (decimal)dAmt;
                            }
                            rowData.SalesPrice = (decimal)paramStock.SalesPrice;
                            // A zero derived price leaves the row's existing price unchanged.
                            if (!CommonFnc.IfZero(dAmt))
                            {
                                rowData.Price = (decimal)dAmt;
                            }

                            // Set Discount and Markup if exists
                            if (_discountStructure?.DSType == 0)
                            {
                                rowData.Disc = (decimal)paramStock.Discount;
                            }
                            else
                            {
                                rowData.DiscountStr = !string.IsNullOrEmpty(paramStock.DiscountStr) 
                                    ? paramStock.DiscountStr 
                                    : paramStock.Discount.ToString();
                            }

                            if (_markupStructure?.DSType == 0)
                            {
                                rowData.Mkp = (decimal)paramStock.Markup;
                            }
                            else
                            {
                                rowData.MarkupStr = !string.IsNullOrEmpty(paramStock.MarkupStr) 
                                    ? paramStock.MarkupStr 
                                    : paramStock.Markup.ToString();
                            }

                            // This flag stops the fallback after the pricing branches from
                            // overwriting the discount and markup set here.
                            discMkpStrFetched = true;
                        }
                        else
                        {
                            // Without discount or markup, only SalesPrice and the derived unit
                            // price are applied.
                            tmpAmt = paramStock.Amount;
                            if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
                            {
                                dAltAmt = paramStock.AltQty;
                            }
                            else
                            {
                                dAltAmt = paramStock.MainQty;
                            }
                            dAmt = Math.Abs(CommonFnc.DivideNum(tmpAmt, dAltAmt));

                            rowData.SalesPrice = (decimal)paramStock.SalesPrice;
                            if (!CommonFnc.IfZero(dAmt))
                            {
                                rowData.Price = (decimal)dAmt;
                            }
                        }
                    }
                    else
                    {
                        // For other voucher types
                        if (CompSettings.MaintainSalesPricewithParam && CompSettings.MaintainMRPwithParam)
                        {
                            // For other voucher types, the price comes from SalesPrice whenever
                            // sales price is kept per param, with or without MRP. If neither
                            // setting applies, this branch leaves SalesPrice and Price untouched.
                            netPrice = paramStock.SalesPrice;
                            rowData.SalesPrice = (decimal)netPrice;
                            if (!CommonFnc.IfZero(netPrice))
                            {
                                rowData.Price = (decimal)netPrice;
                            }
                        }
                        else if (CompSettings.MaintainSalesPricewithParam)
                        {
                            netPrice = paramStock.SalesPrice;
                            rowData.SalesPrice = (decimal)netPrice;
                            if (!CommonFnc.IfZero(netPrice))
                            {
                                rowData.Price = (decimal)netPrice;
                            }
                        }
                    }
                }
                // Handle Price (Sale Return)
                else if (IsQtyIn() && _dropdownModeQtyIn)
                {
                    // This branch is reached for quantity-in vouchers in drop-down quantity-in
                    // mode that are neither sale returns nor sale orders. netPrice stays 0 unless
                    // sales price is kept per param.
                    if (CompSettings.MaintainSalesPricewithParam && CompSettings.MaintainMRPwithParam)
                    {
                        netPrice = paramStock.SalesPrice;
                    }
                    else if (CompSettings.MaintainSalesPricewithParam)
                    {
                        netPrice = paramStock.SalesPrice;
                    }

                    // SalesPrice is written even when netPrice is 0, so the row's sales price can
                    // be cleared here.
                    rowData.SalesPrice = (decimal)netPrice;
                    // The out values map as mrp to finalMRP, sp to netPrice, price to refPrice and
                    // altPrice to avgBalQty. The lookup uses the row's current params, MRP and the
                    // SalesPrice just set.
                    if (GetParamNewRefPrice(rowData, out finalMRP, out netPrice, out refPrice, out avgBalQty))
                    {
                        if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
                        {
                            // With alternate-unit pricing, the alternate reference price replaces
                            // the main one.
                            refPrice = avgBalQty;
                        }
                        if (!CommonFnc.IfZero(refPrice))
                        {
                            rowData.Price = (decimal)refPrice;
                        }
                    }
                }
            }
            else
            {
                // Purchase Return specific handling
                if (_enableParamBCNGeneration && GetParamDetailsFromBCN(bcn, row, out ParamRowViewModel tmpParamData, out finalMRP))
                {
                    // This block runs only when the BCN captured above yields stored details.
                    // Those looked-up values, not the pending entry, drive the price, list price,
                    // discount and markup.
                    if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                    {
                        tmpAmt = (double)tmpParamData.Amount;
                        if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
                        {
                            dAltAmt = (double)tmpParamData.AltQty;
                        }
                        else
                        {
                            // MainQty is read directly here, while the alternate quantity is
                            // converted from decimal.
                            dAltAmt = tmpParamData.MainQty;
                        }
                        dAmt = Math.Abs(CommonFnc.DivideNum(tmpAmt, dAltAmt));

                        // As on the sale path, a stored list price wins and the derived unit price
                        // is the fallback.
                        if (CommonFnc.IfNotZero((double)tmpParamData.ListPriceMain))
                        {
                            rowData.ListPrice = tmpParamData.ListPriceMain;
                        }
                        else
                        {
                            rowData.ListPrice = (decimal)dAmt;
                        }
                        rowData.SalesPrice = tmpParamData.SalesPrice;
                        if (!CommonFnc.IfZero(dAmt))
                        {
                            rowData.Price = (decimal)dAmt;
                        }

                        // Set Discount and Markup if exists
                        if (_discountStructure?.DSType == 0)
                        {
                            rowData.Disc = (decimal)tmpParamData.Discount;
                        }
                        else
                        {
                            rowData.DiscountStr = !string.IsNullOrEmpty(tmpParamData.DiscountStr) 
                                ? tmpParamData.DiscountStr 
                                : tmpParamData.Discount.ToString();
                        }

                        if (_markupStructure?.DSType == 0)
                        {
                            rowData.Mkp = (decimal)tmpParamData.Markup;
                        }
                        else
                        {
                            rowData.MarkupStr = !string.IsNullOrEmpty(tmpParamData.MarkupStr) 
                                ? tmpParamData.MarkupStr 
                                : tmpParamData.Markup.ToString();
                        }

                        discMkpStrFetched = true;
                    }
                    else
                    {
                        tmpAmt = (double)tmpParamData.Amount;
                        if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
                        {
                            dAltAmt = (double)tmpParamData.AltQty;
                        }
                        else
                        {
                            dAltAmt = tmpParamData.MainQty;
                        }
                        dAmt = Math.Abs(CommonFnc.DivideNum(tmpAmt, dAltAmt));

                        rowData.SalesPrice = tmpParamData.SalesPrice;
                        if (!CommonFnc.IfZero(dAmt))
                        {
                            rowData.Price = (decimal)dAmt;
                        }
                    }
                }
                else if (_vchType == (int)VchType.SaleVoucher)
                {
                    if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                    {
                        // For a sale voucher without BCN details, a non-zero stored amount gives
                        // the derived unit price. Otherwise the reference-price lookup fills
                        // ListPrice only, and Price is left as it was.
                        if (CommonFnc.IfNotZero(paramStock.Amount))
                        {
                            tmpAmt = paramStock.Amount;
                            if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
                            {
                                dAltAmt = paramStock.AltQty;
                            }
                            else
                            {
                                dAltAmt = paramStock.MainQty;
                            }
                            dAmt = Math.Abs(CommonFnc.DivideNum(tmpAmt, dAltAmt));

                            if (CommonFnc.IfNotZero(paramStock.ListPriceMain))
                            {
                                rowData.ListPrice = (decimal)paramStock.ListPriceMain;
                            }
                            else
                            {
                                rowData.ListPrice = (decimal)dAmt;
                            }
                            rowData.SalesPrice = (decimal)paramStock.SalesPrice;
                            if (!CommonFnc.IfZero(dAmt))
                            {
                                rowData.Price = (decimal)dAmt;
                            }
                        }
                        else if (GetParamNewRefPrice(rowData, out finalMRP, out netPrice, out refPrice, out avgBalQty))
                        {
                            // The alternate price from the lookup replaces the main reference
                            // price when pricing is on the alternate unit.
                            if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
                            {
                                refPrice = avgBalQty;
                            }
                            if (!CommonFnc.IfZero(refPrice))
                            {
                                rowData.ListPrice = (decimal)refPrice;
                            }
                        }

                        // Set Discount and Markup if exists
                        if (_discountStructure?.DSType == 0)
                        {
                            // In this branch, discount and markup are copied from the pending
                            // entry whichever price source was used.
                            rowData.Disc = (decimal)paramStock.Discount;
                        }
                        else
                        {
                            rowData.DiscountStr = !string.IsNullOrEmpty(paramStock.DiscountStr) 
                                ? paramStock.DiscountStr 
                                : paramStock.Discount.ToString();
                        }

                        if (_markupStructure?.DSType == 0)
                        {
                            rowData.Mkp = (decimal)paramStock.Markup;
                        }
                        else
                        {
                            rowData.MarkupStr = !string.IsNullOrEmpty(paramStock.MarkupStr) 
                                ? paramStock.MarkupStr 
                                : paramStock.Markup.ToString();
                        }

                        discMkpStrFetched = true;
                    }
                    else if (CommonFnc.IfNotZero(paramStock.Amount))
                    {
                        // Without discount or markup, a non-zero stored amount still sets the unit
                        // price; the reference lookup below is tried only when the amount is zero.
                        tmpAmt = paramStock.Amount;
                        if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
                        {
                            dAltAmt = paramStock.AltQty;
                        }
                        else
                        {
                            dAltAmt = paramStock.MainQty;
                        }
                        dAmt = Math.Abs(CommonFnc.DivideNum(tmpAmt, dAltAmt));

                        rowData.SalesPrice = (decimal)paramStock.SalesPrice;
                        if (!CommonFnc.IfZero(dAmt))
                        {
                            rowData.Price = (decimal)dAmt;
                        }
                    }
                    else if (GetParamNewRefPrice(rowData, out finalMRP, out netPrice, out refPrice, out avgBalQty))
                    {
                        if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
                        {
                            refPrice = avgBalQty;
                        }
                        if (!CommonFnc.IfZero(refPrice))
                        {
                            // Here the reference price goes into Price, unlike the
                            // discount-enabled branch above, which fills ListPrice.
                            rowData.Price = (decimal)refPrice;
                        }
                    }
                }
                else
                {
                    // For other voucher types on a purchase return, pricing matches the drop-down
                    // quantity-in branch: SalesPrice is set first, then the reference price lookup
                    // may set Price.
                    if (CompSettings.MaintainSalesPricewithParam && CompSettings.MaintainMRPwithParam)
                    {
                        netPrice = paramStock.SalesPrice;
                    }
                    else if (CompSettings.MaintainSalesPricewithParam)
                    {
                        netPrice = paramStock.SalesPrice;
                    }

                    rowData.SalesPrice = (decimal)netPrice;
                    if (GetParamNewRefPrice(rowData, out finalMRP, out netPrice, out refPrice, out avgBalQty))
                    {
                        if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
                        {
                            refPrice = avgBalQty;
                        }
                        if (!CommonFnc.IfZero(refPrice))
                        {
                            rowData.Price = (decimal)refPrice;
                        }
                    }
                }
            }

            // Fallback for Discount and Markup if not retrieved from database
            if (!discMkpStrFetched)
            {
                // When no branch set discount or markup, numeric-type structures parse the row's
                // existing strings into Disc and Mkp, and the row amount is then recalculated from
                // the final quantity and price.
                if (CompSettings.EnableParamDisc)
                {
                    if (_discountStructure?.DSType == 0)
                    {
                        rowData.Disc = (decimal)CommonFnc.Text2Dbl(rowData.DiscountStr);
                    }
                }

                if (CompSettings.EnableParamMarkup)
                {
                    if (_markupStructure?.DSType == 0)
                    {
                        rowData.Mkp = (decimal)CommonFnc.Text2Dbl(rowData.MarkupStr);
                    }
                }
            }

            // Update amount
            CalculateRowAmount(row);
        }
        /// <summary>
        /// Get new reference price based on param values - TDB method
        /// </summary>
        public bool GetParamNewRefPrice(string param1, string param2, string param3, string param4, string param5,
            double mrpValue, double spValue, out double price, out double altPrice)
        {
            // Both out values stay zero on every failure path.
            price = 0;
            altPrice = 0;

            try
            {
                // A missing repository registration makes the lookup fail without an exception.
                var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if(repo == null)
                    return false;
                // Item and MC codes default to 0 when no input is loaded.
                long itemCode = _paramStockInput?.tmpItemCode ?? 0;
                long mcCode = _paramStockInput?.tmpMCCode ?? 0;
                // The tuple's first item is the success flag, the second the main price and the
                // third the alternate price.
                var result = repo.getParamNewRefPrice(itemCode, mcCode, param1, param2, param3, param4, param5, mrpValue, spValue);
                bool success = result.Item1;
                double priceVal = result.Item2;
                double altPriceVal = result.Item3;
                if (success)
                {
                    price = priceVal;
                    altPrice = altPriceVal;
                    return true;
                }
            }
            catch (Exception)
            {
            }

            // Any exception is swallowed and reported the same way as an unsuccessful lookup.
            return false;
        }

        /// <summary>
        /// Get new reference price from row data - TDB overload
        /// </summary>
        public bool GetParamNewRefPrice(ParamRowViewModel rowData, out double mrp, out double sp, out double price, out double altPrice)
        {
            mrp = 0;
            sp = 0;
            price = 0;
            altPrice = 0;

            try
            {
                var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if(repo== null)
                    return false;
                long itemCode = _paramStockInput?.tmpItemCode ?? 0;
                long mcCode = _paramStockInput?.tmpMCCode ?? 0;
                // The row's five params and its current MRP and SalesPrice go to the same
                // repository call as the string overload.
                var result = repo.getParamNewRefPrice(itemCode, mcCode, rowData.Param1, rowData.Param2, rowData.Param3, rowData.Param4, rowData.Param5,
                    (double)rowData.MRP, (double)rowData.SalesPrice);
                bool success = result.Item1;
                double priceVal = result.Item2;
                double altPriceVal = result.Item3;
                if (success)
                {
                    price = priceVal;
                    altPrice = altPriceVal;
                    // On success, mrp and sp echo the row values sent to the lookup rather than
                    // values returned by it.
                    mrp = (double)rowData.MRP;
                    sp = (double)rowData.SalesPrice;
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Get param details from BCN - TDB method
        /// </summary>
        public bool GetParamDetailsFromBCN(string bcn, int row, out ParamRowViewModel udtParam, out double mrp)
        {
            // udtParam is a new instance even on failure, so callers never get null from it.
            udtParam = new ParamRowViewModel();
            mrp = 0;

            // A blank BCN fails before the repository is touched.
            if (CommonFnc.BlankStr(bcn))
            {
                return false;
            }

            try
            {
                var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (repo == null)
                    return false;
                long itemCode = _paramStockInput?.tmpItemCode ?? 0;
                long mcCode = _paramStockInput?.tmpMCCode ?? 0;
                DateTime? vchDate = _paramStockInput?.VchDate;
                // mrp is still 0 when passed here; the found MRP is written back after a
                // successful lookup.
                var result = repo.getParamDetailsFromBCN(bcn, itemCode, mcCode, mrp, vchDate);
                bool success = result.Item1;
                ParamStockDetails tmpParamData = result.Item2;

                // Success also requires a non-null details object.
                if (success && tmpParamData != null)
                {
                    udtParam.Param1 = tmpParamData.Param1;
                    udtParam.Param2 = tmpParamData.Param2;
                    udtParam.Param3 = tmpParamData.Param3;
                    udtParam.Param4 = tmpParamData.Param4;
                    udtParam.Param5 = tmpParamData.Param5;
                    udtParam.MRP = (decimal)tmpParamData.MRP;
                    udtParam.SalesPrice = (decimal)tmpParamData.SalesPrice;
                    udtParam.Qty = (decimal)tmpParamData.MainQty;
                    udtParam.AltQty = (decimal)tmpParamData.AltQty;
                    udtParam.ListPrice = (decimal)tmpParamData.ListPriceMain;
                    udtParam.ListPriceAlt = (decimal)tmpParamData.ListPriceAlt;
                    udtParam.MainUnitPrice = (decimal)tmpParamData.MainUnitPrice;
                    udtParam.AltUnitPrice = (decimal)tmpParamData.AltUnitPrice;
                    // The discount and markup strings fall back to their numeric values as text,
                    // as in UpdateRowInGrid.
                    udtParam.DiscountStr = !string.IsNullOrEmpty(tmpParamData.DiscountStr) 
                        ? tmpParamData.DiscountStr 
                        : tmpParamData.Discount.ToString();
                    udtParam.MarkupStr = !string.IsNullOrEmpty(tmpParamData.MarkupStr) 
                        ? tmpParamData.MarkupStr 
                        : tmpParamData.Markup.ToString();
                    udtParam.Amount = (decimal)tmpParamData.Amount;
                    udtParam.TmpConFactor = tmpParamData.ConFactor;
                    // The row is tagged with the BCN that was looked up.
                    udtParam.BarcodeNo = bcn;
                    mrp = tmpParamData.MRP;

                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Calculate row amount based on qty/alt qty and price
        /// </summary>
        public void CalculateRowAmount(int row)
        {
            // An out-of-range row is ignored.
            if (row < 0 || row >= ParamRows.Count)
            {
                return;
            }

            ParamRowViewModel rowData = ParamRows[row];
            double amount;
            
            // ?? binds tighter than ?:, so a null input counts as false and Qty is used; with
            // alternate-unit pricing AltQty is used instead.
            double qty = _paramStockInput?.ApplyPriceOnAltUnit ?? false ? (double)rowData.AltQty : (double)rowData.Qty;
            double price = (double)rowData.Price;
            // Amount is quantity times price in double, converted back to decimal; for example, 3
            // units at 40 give 120.
            amount = qty * price;
            rowData.Amount = (decimal)amount;
        }

        /// <summary>
        /// Update discount value in grid - TDB method
        /// </summary>
        public void UpdateDiscountValInGrid(int row, int col = 0)
        {
            if (row < 0 || row >= ParamRows.Count)
            {
                return;
            }

            // Nothing is recalculated when param discount is disabled.
            if (!CompSettings.EnableParamDisc)
            {
                return;
            }

            ParamRowViewModel rowData = ParamRows[row];
            double amount = 0;
            int discBasis = 0;
            int basisAmtCol = 0;
            string tmpStrDisc = "";
            string tmpSP = "";
            string tmpStrAmt = "";

            // The basis and its amount column decide below which branch stores the amount; a null
            // structure passes an empty name.
            discBasis = GetValidDiscountBasis(_discountStructure?.Name ?? "", out basisAmtCol);

            // Only column 0 rereads the discount text; for other columns tmpStrDisc is sent as an
            // empty string.
            if (col == 0)
            {
                // Here a null structure counts as type 0, unlike the lifted comparisons in
                // UpdateRowInGrid, which treat null as non-zero.
                if ((_discountStructure?.DSType ?? 0) == 0)
                {
                    string prevText = rowData.DiscountStr ?? "";
                    if (prevText.Contains("+"))
                    {
                        // For a numeric structure only the first part of a "+"-joined string is
                        // used; "10+5" gives Disc 10. Negative values are stored as their absolute
                        // value.
                        string[] tmpArr = prevText.Split('+');
                        if (tmpArr.Length > 0)
                        {
                            tmpStrDisc = CommonFnc.FormatNum(Math.Abs(CommonFnc.Text2Dbl(tmpArr[0])), 
                                CONTROL_BCN_PURC, 3, true, false);
                            rowData.Disc = (decimal)Math.Abs(CommonFnc.Text2Dbl(tmpArr[0]));
                        }
                    }
                    else
                    {
                        tmpStrDisc = CommonFnc.FormatNum(Math.Abs(CommonFnc.Text2Dbl(prevText)), 
                            CONTROL_BCN_PURC, 3, true, false);
                        rowData.Disc = (decimal)Math.Abs(CommonFnc.Text2Dbl(prevText));
                    }
                }
                else
                {
                    string tmpTextDiscount = rowData.DiscountStr ?? "";
                    // For other structure types, a compound string of mixed nature is normalised,
                    // written back to the row and used as the display text.
                    if (CheckIfCompoundDiscDiffNature(tmpTextDiscount))
                    {
                        tmpTextDiscount = GetCompoundDiscStrWithoutNotation(tmpTextDiscount);
                        rowData.DiscountStr = tmpTextDiscount;
                    }
                    tmpStrDisc = tmpTextDiscount;
                }
            }

            // The row is snapshotted into a stock details object; the discount calculation fills
            // its nett price and discount-on-amount flag, which are read afterwards.
            ParamStockDetails pParamStock = rowData.ToParamStockDetails();
            
            // Calculate discount amount
            amount = UpdateDiscAmtColForDiscountMarkupForParam(1, pParamStock,
                _discountStructure, row, _paramStockInput?.ApplyPriceOnAltUnit ?? false);

            rowData.TmpNettPriceAfterDisc = (decimal)pParamStock.tmpNettPriceAfterDisc;

            // A negative nett price is clamped to zero, for example -3.5 becomes 0, before it
            // becomes the row price.
            if (rowData.TmpNettPriceAfterDisc < decimal.Zero)
            {
                rowData.TmpNettPriceAfterDisc = decimal.Zero;
            }

            // Update price
            rowData.Price = rowData.TmpNettPriceAfterDisc;
            tmpSP = CommonFnc.FormatNum((double)rowData.TmpNettPriceAfterDisc, CONTROL_AMOUNT, 
                CompSettings.CurDecimal, true, false);

            int dsType = _discountStructure?.DSType ?? 0;
            // All three branches store the returned amount and format it in the same way, so the
            // row amount always equals the calculated discount amount.
            if (dsType != (int)DSType.DiscountAsPercentOfLastDisc && discBasis == 1 && basisAmtCol == 5)
            {
                rowData.Amount = (decimal)amount;
                tmpStrAmt = CommonFnc.FormatNum(amount, CONTROL_AMOUNT, 
                    CompSettings.CurDecimal, true, false);
            }
            else if (dsType == (int)DSType.DiscountAsPercentOfLastDisc && pParamStock.tmpDiscOnAmtUsed)
            {
                rowData.Amount = (decimal)amount;
                tmpStrAmt = CommonFnc.FormatNum(amount, CONTROL_AMOUNT, 
                    CompSettings.CurDecimal, true, false);
            }
            else
            {
                rowData.Amount = (decimal)amount;
                tmpStrAmt = CommonFnc.FormatNum(amount, CONTROL_AMOUNT, 
                    CompSettings.CurDecimal, true, false);
            }
            // Subscribers receive the row, the column and the formatted discount, price and amount
            // strings for display.
            OnUpdateDiscountGridRequested?.Invoke(row, col, tmpStrDisc, tmpSP, tmpStrAmt);
        }
    }
}
