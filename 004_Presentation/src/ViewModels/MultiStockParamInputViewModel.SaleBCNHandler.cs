/*
 * Fills a parameter-stock grid row from a barcode (BCN) entered in it, taking the row's
 * parameters, quantities, MRP, prices, discount and markup from the pending stock list, the
 * inventory record or the barcode utility record. handleBCNSaleChange drives the flow: when
 * IsQtyIn is false it first resolves the typed text against the pending list, and when it is true
 * it acts only in manual mode after ValidateBCN accepts the barcode. A utility record dated on or
 * after the last purchase wins, with ties going to the utility. UpdateParamDetFromBCNUtility then
 * writes utility values into the row and into grid cells through OnSetGridTextRequested.
 */
using System;
using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Controller.Interfaces;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class MultiStockParamInputViewModel
    {
        //Working Images(#BCNSALE)-Start
        private void handleBCNSaleChange(int row, ParamRowViewModel paramRow, string value)
        {
            // Work splits on IsQtyIn. When it is false, the pending-list, dropdown and barcode
            // lookups run and the method returns early; when it is true, only manual mode does
            // anything. The dates start at DateTime.MinValue so a failed lookup compares as
            // oldest. With no purchase date and no utility record, both stay MinValue, MinValue <=
            // MinValue holds, and the utility-priority branch is taken.
            bool isQtyIn = this.IsQtyIn();
            bool IfInventoryBCNInfo = false;
            // Declare DateTimes and Bool to track utility record results
            DateTime utilityLastPurcDateTime = DateTime.MinValue;
            DateTime utilityDateTime = DateTime.MinValue;
            bool IfUtilityBCNInfo = false;
            bool IfParamRecord_PickedFromParam_Utility = false;
            if (!isQtyIn)
            {
                // Save current values before updating
                string currentValue = value;
                // -1 means no pending match, in which case the typed value itself becomes the
                // barcode.
                int currentIndex = -1;
                // Look up full BCN from pending list
                if (_pendingParamDisplayList != null && _pendingParamDisplayList.Count > 0)
                {
                    // The match ignores trailing spaces and case, and a null on either side is
                    // treated as empty. If display entries repeat, FindIndex returns the first
                    // one.
                    currentIndex = _pendingParamDisplayList.FindIndex((string s) => string.Equals((s ?? string.Empty).TrimEnd(), (value ?? string.Empty).TrimEnd(), StringComparison.OrdinalIgnoreCase));
                    // The display list and _pendingParamStock are read by the same index. The
                    // bound check skips the copy when the stock list is missing or shorter,
                    // leaving the typed text as the barcode.
                    if (currentIndex >= 0 && this._pendingParamStock != null && currentIndex < this._pendingParamStock.Count)
                    {
                        ParamStockDetails pendingItem = this._pendingParamStock[currentIndex];
                        // The pending item's stored BCN replaces the typed display text, and a
                        // null BCN becomes an empty barcode.
                        currentValue = pendingItem.BCN ?? "";
                        SetSelectedPendingParamIndex(currentIndex); // Persist selection
                        // Update params for this specific row immediately
                        paramRow.Param1 = pendingItem.Param1 ?? "";
                        paramRow.Param2 = pendingItem.Param2 ?? "";
                        paramRow.Param3 = pendingItem.Param3 ?? "";
                        paramRow.Param4 = pendingItem.Param4 ?? "";
                        paramRow.Param5 = pendingItem.Param5 ?? "";
                        paramRow.MRP = (decimal)pendingItem.MRP;
                        paramRow.SalesPrice = (decimal)pendingItem.SalesPrice;
                    }
                }
                paramRow.BarcodeNo = currentValue;
                // This is checked after the pending lookup, so a matched item whose BCN is blank
                // counts as an empty barcode.
                bool IfBCNNotEmpty = !Controller.Helpers.CommonFnc.BlankStr(paramRow.BarcodeNo);
                // Dropdown mode needs a non-empty pending list and does not test the barcode for
                // blank. The other branch needs a non-blank barcode.
                if (this._dropdownMode)
                {
                    if (this._pendingParamStock != null && this._pendingParamStock.Count > 0)
                    {
                        // Asks the view to refresh this grid row before the utility lookups adjust
                        // it.
                        this.OnUpdateRowInGridRequested?.Invoke(row);
                        utilityLastPurcDateTime = GetLastPurcDateOfBCN(paramRow.BarcodeNo);
                        // In dropdown mode pu is not copied into the row. Parameters come from the
                        // pending item, and the utility affects only prices, discount and markup
                        // through UpdateParamDetFromBCNUtility.
                        IfUtilityBCNInfo = GetParamDetailsFromBCNUtility(paramRow.BarcodeNo, row, out var pu, out utilityDateTime);
                        // Tests the parameter values already taken from the pending item.
                        IfParamRecord_PickedFromParam_Utility = IfParamDetPickedFromParamUtility(paramRow);
                        // When the utility record is as new as or newer than the last purchase,
                        // MRP and prices are fully replaced (forceReplace true). Discount and
                        // markup are then recomputed, each only if its setting is enabled.
                        if (utilityLastPurcDateTime <= utilityDateTime)
                        {
                            this.UpdateParamDetFromBCNUtility(row, true, false);
                            if (Controller.Constants.CompSettings.EnableParamDisc)
                            {
                                this.UpdateDiscountValInGrid(row, 0);
                            }
                            if (Controller.Constants.CompSettings.EnableParamMarkup)
                            {
                                this.UpdateMarkupValInGrid(row, 0);
                            }
                        }
                        else if (IfUtilityBCNInfo)
                        {
                            // When the last purchase is newer than the utility record, only
                            // discount and markup come from the utility (pickDiscOnly true). Both
                            // are then recomputed regardless of the settings.
                            this.UpdateParamDetFromBCNUtility(row, true, true);
                            this.UpdateDiscountValInGrid(row, 0);
                            this.UpdateMarkupValInGrid(row, 0);
                        }
                        else if (IfParamRecord_PickedFromParam_Utility)
                        {
                            // With no utility barcode record but the row's parameter combination
                            // saved, purchase, sale and MRP values are replaced through
                            // ReplacePurcSaleMRP.
                            this.ReplacePurcSaleMRP(paramRow, row, true, false);
                        }
                    }
                }
                else if ((this._pickFromBarCode || !this._dropdownMode) && IfBCNNotEmpty)
                {
                    // Since _dropdownMode is false in this branch, the first part of the condition
                    // always holds, so only a non-blank barcode gates it. The inventory record is
                    // looked up first.
                    IfInventoryBCNInfo = GetParamDetailsFromBCN(paramRow.BarcodeNo, row, out var pa, out var pdd);
                    utilityLastPurcDateTime = GetLastPurcDateOfBCN(paramRow.BarcodeNo);
                    IfUtilityBCNInfo = GetParamDetailsFromBCNUtility(paramRow.BarcodeNo, row, out var pu, out utilityDateTime);
                    if (IfInventoryBCNInfo || IfUtilityBCNInfo)
                    {
                        // Inventory data is preferred for the first copy, and utility data is
                        // copied only when no inventory record exists. The copy also overwrites
                        // BarcodeNo and AutoBCN with the source's values.
                        if (IfInventoryBCNInfo)
                        {
                            this.CopyParamDataToRow(pa, paramRow);
                            // Inventory discount and markup text is cleared when param discount or
                            // markup is enabled and the voucher is not a purchase, purchase
                            // quotation, purchase order or purchase return, nor a material receipt
                            // with TranType 3 or 5.
                            if ((Controller.Constants.CompSettings.EnableParamDisc == true || Controller.Constants.CompSettings.EnableParamMarkup == true) && this._vchType != VoucherConstants.PURCHASE && this._vchType != VoucherConstants.PURCHASE_QUOTATION && this._vchType != VoucherConstants.PURCHASE_ORDER && !((this._vchType == VoucherConstants.MATERIAL_RECEIPT) && (this._paramStockInput?.TranType == 3 || this._paramStockInput?.TranType == 5)) && this._vchType != VoucherConstants.PURCHASE_RETURN)
                            {
                                paramRow.DiscountStr = "";
                                paramRow.MarkupStr = "";
                            }
                        }
                        else
                        {
                            this.CopyParamDataToRow(pu, paramRow);
                        }
                        // Pushes the copied values to the grid before any quantity or price
                        // adjustment.
                        this.UpdateRowInGridForManualMode(row);
                        // Runs after the copy, so it tests the parameters that were just copied
                        // in.
                        IfParamRecord_PickedFromParam_Utility = this.IfParamDetPickedFromParamUtility(paramRow);
                        // No updating actions in grid if utility record isn't available
                        if (IfUtilityBCNInfo)
                        {
                            // Quantities are refreshed only when a utility record exists. Main
                            // quantity is set first, then the conversion factor is initialised and
                            // applied, and the alternate quantity is updated last.
                            this.UpdateMainQtyInRow(row);
                            this.InitConFactor(row);
                            this.UpdateConFactorInRow(row, 1);
                            this.UpdateAltQtyInRow(row, true);
                        }
                        // When only inventory was found, utilityDateTime is still MinValue, so
                        // this holds only if GetLastPurcDateOfBCN also returned MinValue.
                        if (utilityLastPurcDateTime <= utilityDateTime)
                        {
                            // Utility latest or equal to inventory utility...Priority to Utility...Set MRP...Process Disc/Markup
                            this.UpdateParamDetFromBCNUtility(row, true, false);
                            if (Controller.Constants.CompSettings.EnableParamDisc)
                            {
                                this.UpdateDiscountValInGrid(row, 0);
                            }
                            if (Controller.Constants.CompSettings.EnableParamMarkup)
                            {
                                this.UpdateMarkupValInGrid(row, 0);
                            }
                        }
                        else if (IfUtilityBCNInfo)
                        {
                            // Inventory latest...Priority to Inventory...Set MRP as on date utility is available..
                            this.UpdateParamDetFromBCNUtility(row, true, true);
                            this.UpdateDiscountValInGrid(row, 0);
                            this.UpdateMarkupValInGrid(row, 0);
                        }
                        else if (IfParamRecord_PickedFromParam_Utility)
                        {
                            // Not available in param utility...Transferred from param..so update from param
                            this.ReplacePurcSaleMRP(paramRow, row, true, false);
                        }
                    }
                }
                // Every outward path ends here, so the inward handling below never runs for it.
                this.UpdateTotalAltQty();
                return;
            }
            // Inward quantities are handled only in manual mode; otherwise just the total is
            // refreshed.
            if (this._manualMode)
            {
                // A rejected barcode clears the cell and returns without calling
                // UpdateTotalAltQty.
                if (!this.ValidateBCN(value, row))
                {
                    paramRow.BarcodeNo = "";
                    return;
                }
                paramRow.BarcodeNo = value;
                paramRow.AutoBCN = 0;
                bool IfBCNNotEmpty = !Controller.Helpers.CommonFnc.BlankStr(paramRow.BarcodeNo);
                if (IfBCNNotEmpty)
                {
                    IfUtilityBCNInfo = GetParamDetailsFromBCNUtility(paramRow.BarcodeNo, row, out var pu, out utilityDateTime);
                    IfInventoryBCNInfo = GetParamDetailsFromBCN(paramRow.BarcodeNo, row, out var pa, out var pdd);
                    utilityLastPurcDateTime = GetLastPurcDateOfBCN(paramRow.BarcodeNo);
                    if (IfInventoryBCNInfo || IfUtilityBCNInfo)
                    {
                        // Records whether the utility record supplied the row. Only then are
                        // quantities and full prices applied from it.
                        bool setPricesToGrid = false;
                        if (IfInventoryBCNInfo && IfUtilityBCNInfo)
                        {
                            // INVENTORY and UTILITY BOTH...USE LATEST DATA AMONG THEM BY DATES...
                            if (utilityLastPurcDateTime <= utilityDateTime)
                            {
                                // Ties go to the utility: with equal dates, pu is copied.
                                this.CopyParamDataToRow(pu, paramRow);
                                setPricesToGrid = true;
                            }
                            else
                            {
                                this.CopyParamDataToRow(pa, paramRow);
                            }
                        }
                        else if (IfInventoryBCNInfo)
                        {
                            // INVENTORY ONLLY
                            this.CopyParamDataToRow(pa, paramRow);
                            // When param discount or markup is enabled, inventory discount and
                            // markup text is cleared unless the voucher is a purchase, purchase
                            // quotation or purchase order, or a material receipt with TranType 3
                            // or 5.
                            if (((Controller.Constants.CompSettings.EnableParamDisc == true || Controller.Constants.CompSettings.EnableParamMarkup == true) && this._vchType != VoucherConstants.PURCHASE && this._vchType != VoucherConstants.PURCHASE_QUOTATION && this._vchType != VoucherConstants.PURCHASE_ORDER && !((this._vchType == VoucherConstants.MATERIAL_RECEIPT) && (this._paramStockInput?.TranType == 3 || this._paramStockInput?.TranType == 5))))
                            {
                                paramRow.DiscountStr = "";
                                paramRow.MarkupStr = "";
                            }
                        }
                        else
                        {
                            // UTILITY ONLY
                            this.CopyParamDataToRow(pu, paramRow);
                            setPricesToGrid = true;
                        }

                        // Pushes the chosen record's values to the grid before the quantity and
                        // price steps.
                        this.UpdateRowInGridForManualMode(row);
                        IfParamRecord_PickedFromParam_Utility = this.IfParamDetPickedFromParamUtility(paramRow);

                        // No updating actions in grid if utility record isn't available
                        if (IfUtilityBCNInfo && setPricesToGrid)
                        {
                            // The utility record was chosen, so quantities and the conversion
                            // factor are refreshed. A full forced price replace follows, since
                            // pickDiscOnly defaults to false.
                            this.UpdateMainQtyInRow(row);
                            this.InitConFactor(row);
                            this.UpdateConFactorInRow(row, 1);
                            this.UpdateAltQtyInRow(row, true);
                            this.UpdateParamDetFromBCNUtility(row, true);
                        }
                        else
                        {
                            // Inventory won or stood alone, so the utility supplies only discount
                            // and markup.
                            this.UpdateParamDetFromBCNUtility(row, true, true);
                        }
                        // Runs whichever source won, after the utility update.
                        if (IfParamRecord_PickedFromParam_Utility)
                        {
                            this.ReplacePurcSaleMRP(paramRow, row, true, false);
                        }
                        // Discount and markup are recomputed only when their settings are enabled,
                        // for both sources.
                        if (Controller.Constants.CompSettings.EnableParamDisc)
                        {
                            this.UpdateDiscountValInGrid(row, 0);
                        }
                        if (Controller.Constants.CompSettings.EnableParamMarkup)
                        {
                            this.UpdateMarkupValInGrid(row, 0);
                        }
                    }
                }
            }
            // Reached by inward rows outside manual mode and after manual handling, but not after
            // a ValidateBCN rejection.
            this.UpdateTotalAltQty();
        }

        /// <summary>
        /// Finds the index of the pending param with the given BCN
        /// </summary>
        private int FindPendingParamIndexByBCN(string bcn)
        {
            // Linear scan of _pendingParamStock for an exact, case-insensitive BCN match, with no
            // trimming. Returns -1 for a null list, a blank barcode or no match. With duplicate
            // BCNs, the first index wins.
            if (this._pendingParamStock == null || CommonFnc.BlankStr(bcn))
                return -1;

            for (int i = 0; i < this._pendingParamStock.Count; i++)
            {
                if (string.Equals(this._pendingParamStock[i].BCN, bcn, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Copies parameter data from one ParamRowViewModel to another
        /// </summary>
        private void CopyParamDataToRow(ParamRowViewModel source, ParamRowViewModel dest)
        {
            // Copies every listed field, barcode and AutoBCN included, so the destination takes
            // the source's barcode. A source built by GetParamDetailsFromBCNUtility fills only
            // parameters, MRP, prices, barcode and TmpConFactor. Fields such as Qty, Disc and
            // Amount on the destination are therefore overwritten with that new object's values.
            // Neither argument is checked for null.
            dest.Param1 = source.Param1;
            dest.Param2 = source.Param2;
            dest.Param3 = source.Param3;
            dest.Param4 = source.Param4;
            dest.Param5 = source.Param5;
            dest.MRP = source.MRP;
            dest.SalesPrice = source.SalesPrice;
            dest.Qty = source.Qty;
            dest.AltQty = source.AltQty;
            dest.ListPrice = source.ListPrice;
            dest.ListPriceAlt = source.ListPriceAlt;
            dest.MainUnitPrice = source.MainUnitPrice;
            dest.AltUnitPrice = source.AltUnitPrice;
            dest.Disc = source.Disc;
            dest.Mkp = source.Mkp;
            dest.DiscountStr = source.DiscountStr;
            dest.MarkupStr = source.MarkupStr;
            dest.Amount = source.Amount;
            dest.TmpConFactor = source.TmpConFactor;
            dest.BarcodeNo = source.BarcodeNo;
            dest.AutoBCN = source.AutoBCN;
        }

        //Working Images(BCNPurc)
        private DateTime GetLastPurcDateOfBCN(string bcn)
        {
            // Returns MinValue for a blank barcode, a missing service or any exception. The
            // callers' date comparisons read MinValue as no purchase, so the utility record wins.
            if (CommonFnc.BlankStr(bcn))
                return DateTime.MinValue;

            try
            {
                var masterSvc = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (masterSvc == null) return DateTime.MinValue;

                // Missing input falls back to item code 0 and the current time.
                long tmpItemMastCode = this._paramStockInput?.tmpItemCode ?? 0;
                DateTime vchDate = this._paramStockInput?.VchDate ?? DateTime.Now;

                var result = masterSvc.getLastPurcDateOfBCN(bcn, tmpItemMastCode, vchDate, 0d);
                // Only the date element of the returned tuple is used.
                return result.Item1;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// 'GET Param details from BCN Utility
        /// </summary>
        private bool GetParamDetailsFromBCNUtility(string bcn, int row, out ParamRowViewModel paramData, out DateTime utilityDate)
        {
            // Both outputs are set before the blank check, so callers always get a non-null object
            // and a MinValue date on failure. The lookup itself is delegated to the overload that
            // takes item code, voucher date and voucher type.
            paramData = new ParamRowViewModel();
            utilityDate = DateTime.MinValue;
            if (CommonFnc.BlankStr(bcn))
                return false;
            long tmpItemMastCode = this._paramStockInput?.tmpItemCode ?? 0;
            DateTime vchDate = this._paramStockInput?.VchDate ?? DateTime.Now;
            int vchType = this._vchType;
            ParamStockDetails details = new ParamStockDetails();
            bool result = GetParamDetailsFromBCNUtility(bcn, tmpItemMastCode, vchDate, vchType, ref details, true);
            if (result)
            {
                // This date is what callers compare against the last purchase date.
                utilityDate = details.Date;
                paramData.Param1 = details.Param1;
                paramData.Param2 = details.Param2;
                paramData.Param3 = details.Param3;
                paramData.Param4 = details.Param4;
                paramData.Param5 = details.Param5;
                // Numeric values are cast to decimal for the row model.
                paramData.MRP = (decimal)details.MRP;
                paramData.SalesPrice = (decimal)details.SalesPrice;
                paramData.MainUnitPrice = (decimal)details.MainUnitPrice;
                paramData.AltUnitPrice = (decimal)details.AltUnitPrice;
                paramData.BarcodeNo = details.BCN;
                paramData.TmpConFactor = details.tmpConFactor;
            }
            return result;
        }

        /// <summary>
        /// IS Param Record is saved or not 
        /// </summary>
        private bool IfParamDetPickedFromParamUtility(ParamRowViewModel paramRow)
        {
            // Asks whether the row's five parameters are saved for this item on the voucher date,
            // using query code 9 and an empty barcode. Null parameters are sent as empty strings,
            // and the result is false when the service is not registered. Here the voucher date
            // falls back to MinValue, not the current time.
            var masterSvc = ServiceRegistry.Resolve<IMasterServiceRepository>();
            if (masterSvc == null) return false;
            long tmpItemMastCode = this._paramStockInput?.tmpItemCode ?? 0;
            DateTime vchDate = this._paramStockInput?.VchDate ?? DateTime.MinValue;
            return masterSvc.infoSavedOrNotForParticularParams(
                tmpItemMastCode,
                9,
                vchDate,
                paramRow.Param1 ?? "",
                paramRow.Param2 ?? "",
                paramRow.Param3 ?? "",
                paramRow.Param4 ?? "",
                paramRow.Param5 ?? "", "");
        }

        /// <summary>
        /// Update Param Details from BCN, MRP and Sales Price
        /// </summary>
        private void UpdateParamDetFromBCNUtility(int row, bool forceReplace = false, bool pickDiscOnly = false)
        {
            // Out-of-range row indexes are ignored, so any index can be passed.
            if (row < 0 || row >= this.ParamRows.Count) return;
            
            var pRow = this.ParamRows[row];
            
            // Condition checks for VchType and TranType
            int vchType = this._paramStockInput?.VchType ?? 0;
            // Voucher and transaction type come from _paramStockInput, not _vchType, and both
            // default to 0 when the input is missing.
            int tranType = this._paramStockInput?.TranType ?? 0;
            
            // cond1 admits purchase, purchase quotation, purchase order, material receipt and
            // purchase return. cond2 then drops material receipts and purchase returns with
            // TranType 0 or 2. Any other voucher returns with the row untouched.
            bool cond1 = (vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.PURCHASE_QUOTATION || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.MATERIAL_RECEIPT || vchType == VoucherConstants.PURCHASE_RETURN);
            bool cond2 = !((vchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 0) || (vchType == VoucherConstants.PURCHASE_RETURN && tranType == 0) || (vchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 2) || (vchType == VoucherConstants.PURCHASE_RETURN && tranType == 2));
            
            if (!(cond1 && cond2)) return;

            var masterSvc = ServiceRegistry.Resolve<IMasterServiceRepository>();
            if (masterSvc == null) return;

            long tmpItemMastCode = this._paramStockInput?.tmpItemCode ?? 0;
            DateTime vchDate = this._paramStockInput?.VchDate ?? DateTime.MinValue;
            string bcn = pRow.BarcodeNo ?? "";

            // Requires a saved record for this barcode under query code 31, with the parameter
            // slots left empty.
            if (!masterSvc.infoSavedOrNotForParticularParams(tmpItemMastCode, 31, vchDate, "", "", "", "", "", bcn))
                return;

            var priceData = masterSvc.getItemBCNPriceFromUtility(tmpItemMastCode, bcn, vchDate);
            if (priceData == null) return;

            // && binds tighter than ||, so this is a material receipt with TranType 3 or a
            // purchase return with TranType 4. There, purchase discount and markup replace the
            // text only when non-zero, so a zero keeps the row's value. In every other case the
            // sale values overwrite the text, zero included.
            if (vchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 3 || vchType == VoucherConstants.PURCHASE_RETURN && tranType == 4)
            {
                if (CommonFnc.IfNotZero(priceData.PurcDisc))
                    pRow.DiscountStr = priceData.PurcDisc.ToString();
                if (CommonFnc.IfNotZero(priceData.PurcMarkup))
                    pRow.MarkupStr = priceData.PurcMarkup.ToString();
            }
            else
            {
                pRow.DiscountStr = priceData.SaleDisc.ToString();
                pRow.MarkupStr = priceData.SaleMarkup.ToString();
            }
            // All four raw values are stored whichever branch ran, so the pickDiscOnly path leaves
            // them on the row too.
            pRow.SaleDisc = priceData.SaleDisc.ToString();
            pRow.PurcDisc = priceData.PurcDisc.ToString();
            pRow.SaleMarkup = priceData.SaleMarkup.ToString();
            pRow.PurcMarkup = priceData.PurcMarkup.ToString();

            // pickDiscOnly stops here, before MRP and prices.
            if (pickDiscOnly)
                return;
            // The price column is 11 when param discount or markup is enabled, else 14. Columns 7
            // and 8 receive MRP and sales price.
            int controlPrice = (Controller.Constants.CompSettings.EnableParamDisc || Controller.Constants.CompSettings.EnableParamMarkup) ? 11 : 14;

            double utilityMRP = priceData.MRP;
            double utilitySalesPriceMain = priceData.SalePrice;
            double tmpSalesPriceAlt = priceData.AltSalePrice;
            double utilityPrice = priceData.PurchasePrice;
            double tmpPriceAlt = priceData.AltPurchasePrice;
            // Without item data the conversion factor is 1.0, which makes alternate and main
            // conversions leave values unchanged.
            double tmpConFactor = this._itemData?.tmpItemMast?.ConFactor ?? 1.0;
            bool applyPriceOnAltUnit = this._paramStockInput?.ApplyPriceOnAltUnit ?? false;

            // Uses the MRP as the main sales price. Because it requires
            // MaintainSalesPricewithParam to be off, it affects only the else branch below.
            if (Controller.Constants.CompSettings.MaintainMRPwithParam && !CommonFnc.IfZero(utilityMRP) && !Controller.Constants.CompSettings.MaintainSalesPricewithParam && Controller.Constants.CompSettings.MakeMRPAsSalePrice && !this.IsPurcReturn())
                utilitySalesPriceMain = utilityMRP;

            // In this branch MRP, sales price and purchase price are each filled only when the row
            // value is zero or forceReplace is set. MRP is filled only when MaintainMRPwithParam
            // is on.
            if (Controller.Constants.CompSettings.MaintainSalesPricewithParam)
            {
                if ((CommonFnc.IfZero((double)pRow.MRP) || forceReplace) && Controller.Constants.CompSettings.MaintainMRPwithParam)
                {
                    pRow.MRP = (decimal)utilityMRP;
                    this.OnSetGridTextRequested?.Invoke(row, 7, CommonFnc.FormatNum(utilityMRP));
                }
                if (applyPriceOnAltUnit)
                {
                    // Alternate-unit pricing prefers the alternate sales price. On the main-price
                    // fallback, the row keeps the main value while column 8 shows it divided by
                    // the factor: 120 with ConFactor 12 shows 10.
                    if (CommonFnc.IfZero((double)pRow.SalesPrice) || forceReplace)
                    {
                        if (tmpSalesPriceAlt != 0)
                        {
                            pRow.SalesPrice = (decimal)tmpSalesPriceAlt;
                            this.OnSetGridTextRequested?.Invoke(row, 8, CommonFnc.FormatNum(tmpSalesPriceAlt));
                        }
                        else if (utilitySalesPriceMain != 0)
                        {
                            pRow.SalesPrice = (decimal)utilitySalesPriceMain;
                            this.OnSetGridTextRequested?.Invoke(row, 8, CommonFnc.FormatNum(CommonFnc.DivideNum(utilitySalesPriceMain, tmpConFactor)));
                        }
                    }
                }
                else
                {
                    // Main-unit pricing prefers the main price. On the alternate fallback, the row
                    // keeps the alternate value while column 8 shows it multiplied: 10 with
                    // ConFactor 12 shows 120.
                    if (CommonFnc.IfZero((double)pRow.SalesPrice) || forceReplace)
                    {
                        if (utilitySalesPriceMain != 0)
                        {
                            pRow.SalesPrice = (decimal)utilitySalesPriceMain;
                            this.OnSetGridTextRequested?.Invoke(row, 8, CommonFnc.FormatNum(utilitySalesPriceMain));
                        }
                        else if (tmpSalesPriceAlt != 0)
                        {
                            pRow.SalesPrice = (decimal)tmpSalesPriceAlt;
                            this.OnSetGridTextRequested?.Invoke(row, 8, CommonFnc.FormatNum(tmpSalesPriceAlt * tmpConFactor));
                        }
                    }
                }
                // The purchase price is written only to the price column, never to pRow, and
                // whether to write it depends on MainUnitPrice. It follows the same divide and
                // multiply rule as the sales price.
                if (applyPriceOnAltUnit)
                {
                    if (CommonFnc.IfZero((double)pRow.MainUnitPrice) || forceReplace)
                    {
                        if (tmpPriceAlt != 0)
                            this.OnSetGridTextRequested?.Invoke(row, controlPrice, CommonFnc.FormatNum(tmpPriceAlt));
                        else if (utilityPrice != 0)
                            this.OnSetGridTextRequested?.Invoke(row, controlPrice, CommonFnc.FormatNum(CommonFnc.DivideNum(utilityPrice, tmpConFactor)));
                    }
                }
                else
                {
                    if (CommonFnc.IfZero((double)pRow.MainUnitPrice) || forceReplace)
                    {
                        if (utilityPrice != 0)
                            this.OnSetGridTextRequested?.Invoke(row, controlPrice, CommonFnc.FormatNum(utilityPrice));
                        else if (tmpPriceAlt != 0)
                            this.OnSetGridTextRequested?.Invoke(row, controlPrice, CommonFnc.FormatNum(tmpPriceAlt * tmpConFactor));
                    }
                }
            }
            else
            {
                // When the row has no MRP or replacement is forced, the MRP fills both MRP and
                // SalesPrice and is written to column 7 and the price column. The method then
                // returns and skips the steps below. With a non-zero MRP and no force it falls
                // through, and the sales price below is already the MRP.
                if (Controller.Constants.CompSettings.MaintainMRPwithParam && !CommonFnc.IfZero(utilityMRP) && !Controller.Constants.CompSettings.MaintainSalesPricewithParam && Controller.Constants.CompSettings.MakeMRPAsSalePrice && !this.IsPurcReturn())
                {
                    if ((CommonFnc.IfZero((double)pRow.MRP) || forceReplace) && Controller.Constants.CompSettings.MaintainMRPwithParam)
                    {
                        pRow.MRP = (decimal)utilityMRP;
                        pRow.SalesPrice = (decimal)utilityMRP;
                        this.OnSetGridTextRequested?.Invoke(row, 7, CommonFnc.FormatNum(utilityMRP));
                        this.OnSetGridTextRequested?.Invoke(row, controlPrice, CommonFnc.FormatNum(utilityMRP));
                        return;
                    }
                }

                // In this branch the sales price goes to the price column rather than column 8,
                // and no purchase price is written.
                if ((CommonFnc.IfZero((double)pRow.MRP) || forceReplace) && Controller.Constants.CompSettings.MaintainMRPwithParam)
                {
                    pRow.MRP = (decimal)utilityMRP;
                    this.OnSetGridTextRequested?.Invoke(row, 7, CommonFnc.FormatNum(utilityMRP));
                }

                // Same preference and conversion rules as the branch above, only the target column
                // differs.
                if (applyPriceOnAltUnit)
                {
                    if (CommonFnc.IfZero((double)pRow.SalesPrice) || forceReplace)
                    {
                        if (tmpSalesPriceAlt != 0)
                        {
                            pRow.SalesPrice = (decimal)tmpSalesPriceAlt;
                            this.OnSetGridTextRequested?.Invoke(row, controlPrice, CommonFnc.FormatNum(tmpSalesPriceAlt));
                        }
                        else if (utilitySalesPriceMain != 0)
                        {
                            pRow.SalesPrice = (decimal)utilitySalesPriceMain;
                            this.OnSetGridTextRequested?.Invoke(row, controlPrice, CommonFnc.FormatNum(CommonFnc.DivideNum(utilitySalesPriceMain, tmpConFactor)));
                        }
                    }
                }
                else
                {
                    if (CommonFnc.IfZero((double)pRow.SalesPrice) || forceReplace)
                    {
                        if (utilitySalesPriceMain != 0)
                        {
                            pRow.SalesPrice = (decimal)utilitySalesPriceMain;
                            this.OnSetGridTextRequested?.Invoke(row, controlPrice, CommonFnc.FormatNum(utilitySalesPriceMain));
                        }
                        else if (tmpSalesPriceAlt != 0)
                        {
                            pRow.SalesPrice = (decimal)tmpSalesPriceAlt;
                            this.OnSetGridTextRequested?.Invoke(row, controlPrice, CommonFnc.FormatNum(tmpSalesPriceAlt * tmpConFactor));
                        }
                    }
                }
            }
        }
    }
    //Working Images(#BCNSALE)-End
}
