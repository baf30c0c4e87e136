/*
 * Drives the parameter-entry grid of a multi-parameter stock dialog. SetInputControls resets the
 * dialog's state and rebuilds it from the configured parameter columns (_stockParamCol), the
 * voucher kind and company settings, then calls UpdateParamList to fill dropdown lists and raise
 * OnDropdownModeChanged, and UpdateHeaderText to compose the header strings. The per-row methods
 * fill a ParamRows entry's quantity, alternate quantity, conversion factor and prices. They read
 * closing stock and utility prices through the IMasterServiceRepository resolved from
 * ServiceRegistry, and send formatted text back to the grid through OnSetGridTextRequested, keyed
 * by row and column index. Remainders are worked out from the shared _mainQty, _totalQty and
 * _altQty, and CheckNegativeParamStock decides whether they may go below zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Input controls and binding
    /// </summary>
    public partial class MultiStockParamInputViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Methods - Input Controls

        /// <summary>
        /// Set image and header text
        /// </summary>
        private void SetInputControls()
        {
            // Initialize
            _paramConfigOpen = false;
            // Each call starts from a clean state: the flags, the five value lists and all box
            // types are reset, so calling it again after the column set changes does not keep
            // stale dropdown entries. UpdateParamList at the end relies on the box types set here
            // to decide which lists to rebuild and which dropdown events to raise.
            _paramConfigRestricted = false;
            _param1Values.Clear();
            _param2Values.Clear();
            _param3Values.Clear();
            _param4Values.Clear();
            _param5Values.Clear();
            // A box type of 0 leaves a slot as a plain text box. Only a column found Restricted
            // while barcode picking is off moves it to 4, the combo value the rest of this code
            // tests for.
            _boxType1 = 0;
            _boxType2 = 0;
            _boxType3 = 0;
            _boxType4 = 0;
            _boxType5 = 0;
            _boxTypeBCN = 0;

            // Initialize param enabled states
            _param1Enabled = true;
            // The backing fields are set directly to true, while the disabling below goes through
            // the Param2Enabled to Param5Enabled properties. With no column collection, all five
            // inputs stay enabled.
            _param2Enabled = true;
            _param3Enabled = true;
            _param4Enabled = true;
            _param5Enabled = true;

            if (_stockParamCol != null)
            {
                for (int i = 0; i < _stockParamCol.Count; i++)
                {
                    // Column i drives slot i+1. Only the first five columns map to a slot; any
                    // further column still sets the open/restricted flags below but gets no value
                    // list.
                    var paramDetail = _stockParamCol[i];

                    // Set Config Open or Restricted based on ParamType
                    if (paramDetail.ParamType == StockParamType.Open)
                    {
                        // The two flags are not exclusive: a mix of Open and Restricted columns
                        // sets both. CheckIfParamValAsCF only looks up per-value conversion
                        // factors when the restricted flag is set.
                        _paramConfigOpen = true;
                    }
                    else
                    {
                        _paramConfigRestricted = true;
                    }

                    // Populate param value lists based on index
                    switch (i + 1)
                    {
                        case 1:
                            // A restricted column becomes a combo only when values are not picked
                            // from a barcode; with _pickFromBarCode set, the slot stays a text box
                            // even though its values are limited. Example: column 1 Restricted
                            // with values A and B gives _boxType1 = 4 and _param1Values {A, B},
                            // which UpdateParamList later rebuilds with aliases added.
                            if (paramDetail.ParamType == StockParamType.Restricted && !_pickFromBarCode)
                            {
                                _boxType1 = 4; // Use as ComboBox
                                if (paramDetail.ParamValues != null)
                                {
                                    _param1Values.AddRange(paramDetail.ParamValues.Select(p => p.Value));
                                }
                            }
                            break;

                        case 2:
                            if (paramDetail.ParamType == StockParamType.Restricted &&
                                !_pickFromBarCode)
                            {
                                _boxType2 = 4;
                                if (paramDetail.ParamValues != null)
                                {
                                    _param2Values.AddRange(paramDetail.ParamValues.Select(p => p.Value));
                                }
                            }
                            break;

                        case 3:
                            if (paramDetail.ParamType == StockParamType.Restricted &&
                                !_pickFromBarCode)
                            {
                                _boxType3 = 4;
                                if (paramDetail.ParamValues != null)
                                {
                                    _param3Values.AddRange(paramDetail.ParamValues.Select(p => p.Value));
                                }
                            }
                            break;

                        case 4:
                            if (paramDetail.ParamType == StockParamType.Restricted &&
                                !_pickFromBarCode)
                            {
                                _boxType4 = 4;
                                if (paramDetail.ParamValues != null)
                                {
                                    _param4Values.AddRange(paramDetail.ParamValues.Select(p => p.Value));
                                }
                            }
                            break;

                        case 5:
                            if (paramDetail.ParamType == StockParamType.Restricted && !_pickFromBarCode)
                            {
                                _boxType5 = 4;
                                if (paramDetail.ParamValues != null)
                                {
                                    _param5Values.AddRange(paramDetail.ParamValues.Select(p => p.Value));
                                }
                            }
                            break;
                    }
                }

                // Set param input control states based on total params
                int totalParams = _stockParamCol.Count;
                // Trailing slots without a column are disabled, and Param1 is never disabled here.
                // Example: two columns leave Param1 and Param2 enabled and Param3 to Param5
                // disabled.
                if (totalParams < 2) Param2Enabled = false;
                if (totalParams < 3) Param3Enabled = false;
                if (totalParams < 4) Param4Enabled = false;
                if (totalParams < 5) Param5Enabled = false;
            }

            // Set negative stock flags
            _qtyAllowNegative = CheckNegativeParamStock();
            _altQtyAllowNegative = CheckNegativeParamStock();

            // Set discount/markup box types
            if (_discountStructure?.DSType == 0)
                _discBoxType = 1; // %
            else
                _discBoxType = 0; // Flat

            // As with the discount box above, DSType 0 selects a percentage box (type 1) and any
            // other value a flat box (type 0). A null structure makes the lifted comparison false,
            // so a missing discount or markup structure also gives a flat box.
            if (_markupStructure?.DSType == 0)
                _markupBoxType = 1; // %
            else
                _markupBoxType = 0; // Flat

            _amountAllowNegative = CheckNegativeParamStock();

            // Set BCN input control states
            _boxTypeBCN = 0; // Empty text box
            // The BCN starts as a non-editable text box with a fixed message. Because _boxTypeBCN
            // is 0 at this point, the UpdateParamList call below reports the BCN control as
            // non-dropdown whenever it raises that event.
            _bcnPurcCanBeChanged = false;
            _bcnPurcCantChangeMsg = "This is an automatic generated BarCode No. and cannot be changed.";

            // Tab stops follow the direction of stock. With BCN generation on, and outside sale
            // orders, purchase orders and consumed goods, an inward voucher makes the purchase BCN
            // field reachable and an outward one the sale BCN field; in every other case neither
            // field is a tab stop.
            if (_enableParamBCNGeneration && !IsSaleOrder() &&
                !IsPurcOrder() && !_ifConsumedGoods)
            {
                if (IsQtyIn())
                {
                    _bcnSaleTabStop = false;
                    _bcnPurcTabStop = true;  // Enable editing in QtyIn mode
                }
                else
                {
                    _bcnSaleTabStop = true;
                    _bcnPurcTabStop = false;
                }
            }
            else
            {
                _bcnSaleTabStop = false;
                _bcnPurcTabStop = false;
            }

            // Set BCN Image visibility
            if (CompSettings.MaintainBCNImage && _enableParamBCNGeneration)
            {
                // Image and label are shown together, and only when the company keeps BCN images
                // and BCN generation is on.
                BCNImageVisible = true;
                BCNLabelVisible = true;
            }
            else
            {
                BCNImageVisible = false;
                BCNLabelVisible = false;
            }

            // Update param lists from columns
            UpdateParamList();

            // Set header text
            UpdateHeaderText();
        }

        /// <summary>
        /// Update parameter list from stock param columns
        /// </summary>
        public void UpdateParamList()
        {
            // Only slots marked as combos (4) are rebuilt, and only if a column exists at that
            // index, so a text-box slot keeps whatever its list held. The rebuild adds aliases as
            // well as values, so after this runs a combo offers both.
            if (_boxType1 == 4 && _stockParamCol != null && _stockParamCol.Count > 0)
            {
                _param1Values.Clear();
                UpdateListBoxFromCol(_param1Values, _stockParamCol[0].ParamValues);
            }

            if (_boxType2 == 4 && _stockParamCol != null && _stockParamCol.Count > 1)
            {
                _param2Values.Clear();
                UpdateListBoxFromCol(_param2Values, _stockParamCol[1].ParamValues);
            }

            if (_boxType3 == 4 && _stockParamCol != null && _stockParamCol.Count > 2)
            {
                _param3Values.Clear();
                UpdateListBoxFromCol(_param3Values, _stockParamCol[2].ParamValues);
            }

            if (_boxType4 == 4 && _stockParamCol != null && _stockParamCol.Count > 3)
            {
                _param4Values.Clear();
                UpdateListBoxFromCol(_param4Values, _stockParamCol[3].ParamValues);
            }

            if (_boxType5 == 4 && _stockParamCol != null && _stockParamCol.Count > 4)
            {
                _param5Values.Clear();
                UpdateListBoxFromCol(_param5Values, _stockParamCol[4].ParamValues);
            }

            // Notify binding of collection updates
            onPropertyChanged(nameof(Param1Values));
            onPropertyChanged(nameof(Param2Values));
            onPropertyChanged(nameof(Param3Values));
            onPropertyChanged(nameof(Param4Values));
            onPropertyChanged(nameof(Param5Values));

            // Dropdown events are held back while _loadingDb is set, so the lists and
            // notifications above still update during a load but the view is not told to switch
            // modes. The first integer argument picks the input: 1 for the BCN and 2 to 6 for
            // parameters 1 to 5.
            if (!_loadingDb)
            {
                // The BCN event is raised only when BCN generation is on and neither dropdown mode
                // flag is set. The pending param display list is passed only when the BCN box is a
                // combo.
                if (_enableParamBCNGeneration && !_dropdownMode && !_dropdownModeQtyIn)
                {
                    if (_boxTypeBCN == 4)
                        OnDropdownModeChanged?.Invoke(1, true, false, _pendingParamDisplayList);
                    else
                        OnDropdownModeChanged?.Invoke(1, false, false, null);
                }

                // Whenever events are raised, parameter 1 gets one, switching its dropdown off
                // when it is not a combo. Parameters 2 to 5 only raise an event to switch the
                // dropdown on, so this method never tells them to switch it off.
                if (_boxType1 == 4)
                    OnDropdownModeChanged?.Invoke(2, true, false, _param1Values);
                else
                    OnDropdownModeChanged?.Invoke(2, false, false, null);

                if (_boxType2 == 4)
                    OnDropdownModeChanged?.Invoke(3, true, false, _param2Values);

                if (_boxType3 == 4)
                    OnDropdownModeChanged?.Invoke(4, true, false, _param3Values);

                if (_boxType4 == 4)
                    OnDropdownModeChanged?.Invoke(5, true, false, _param4Values);

                if (_boxType5 == 4)
                    OnDropdownModeChanged?.Invoke(6, true, false, _param5Values);
            }
        }

        /// <summary>
        /// Update list box from parameter value column
        /// </summary>
        private void UpdateListBoxFromCol(List<string> listBox, List<StockParamValue> paramValCol)
        {
            // A null source leaves the target untouched; the caller clears it first. Each entry
            // adds up to two strings, its value then its alias, skipping empty ones. Example:
            // entries (X, alias x1) and (Y, no alias) give [X, x1, Y]. Duplicates are not
            // filtered.
            if (paramValCol == null) return;

            foreach (var item in paramValCol)
            {
                // Add value
                if (!string.IsNullOrEmpty(item.Value))
                    listBox.Add(item.Value);

                // Add alias
                if (!string.IsNullOrEmpty(item.Alias))
                    listBox.Add(item.Alias);
            }
        }

        /// <summary>
        /// Get updated sales price collection
        /// </summary>
        public List<double> UpdatedSalePriceCol => _updatedSalePriceCol;

        /// <summary>
        /// Get updated sale price column from param stock
        /// </summary>
        public void GetUpdatedSalePriceCol()
        {
            // UpdatedSalePriceCol returns this same list instance, so it is cleared and refilled
            // in place and anyone holding it sees the new content. Exactly one price is added per
            // pending stock entry, in the same order, so index i matches the i-th pending entry.
            // With no pending stock the list stays empty.
            _updatedSalePriceCol.Clear();

            // Get sales price from param stock
            bool restrictValueChgForUtility = true;
            // Transfers, stock journals, production, unassemble, and material receipt or issue
            // with transaction type 0 or 2 keep each entry's own SalesPrice. The utility lookups
            // below run only for other vouchers, and only when a BCN or param utility
            // configuration exists.
            if (_vchType == VoucherConstants.STOCK_TRANSFER || _vchType == VoucherConstants.STOCK_JOURNAL || _vchType == VoucherConstants.PRODUCTION || _vchType == VoucherConstants.UNASSEMBLE ||
                (_vchType == VoucherConstants.MATERIAL_RECEIPT && _tranType == 0) ||
                (_vchType == VoucherConstants.MATERIAL_ISSUE && _tranType == 0) ||
                (_vchType == VoucherConstants.MATERIAL_RECEIPT && _tranType == 2) || (_vchType == VoucherConstants.MATERIAL_ISSUE && _tranType == 2))
            {
                restrictValueChgForUtility = false;
            }

            if (_pendingParamStock != null)
            {
                foreach (var item in _pendingParamStock)
                {
                    if (restrictValueChgForUtility && (_bcnUtilityConfigExists || _paramUtilityConfigExists))
                    {
                        IMasterServiceRepository queryService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                        if (queryService != null)
                        {
                            // A missing stock input falls back to item code 0 and
                            // DateTime.MinValue for the lookups.
                            long tmpItemCode = _paramStockInput?.tmpItemCode ?? 0;
                            DateTime vchDate = _paramStockInput?.VchDate ?? DateTime.MinValue;
                            // Item1 of the returned tuple is taken as the BCN's last purchase
                            // date.
                            DateTime lastPurcDate = queryService.getLastPurcDateOfBCN(item.BCN ?? "", tmpItemCode, vchDate, 0).Item1;

                            ParamStockDetails savedBCNDetails = new ParamStockDetails();
                            // Passing false asks for prices as well as identity. When the BCN is
                            // found in the utility, savedBCNDetails.SalesPrice is filled, falling
                            // back to the alternate sale price when it is zero.
                            bool obtained = GetParamDetailsFromBCNUtility(item.BCN ?? "", tmpItemCode, vchDate, (int)_vchType, ref savedBCNDetails, false);
                            DateTime bcnDate = savedBCNDetails.Date;
                            bool setFromUtility = IfParamDetPickedFromParamUtility(item);

                            // Precedence: a utility BCN record wins if the BCN was last purchased
                            // on or before its effective date. Otherwise a saved utility entry for
                            // this parameter combination supplies the price from
                            // getItemParamPrice. Otherwise, or when that lookup returns null, the
                            // entry's own SalesPrice is kept. Example: a last purchase on day 5
                            // and a found record effective from day 8 give the utility price; a
                            // last purchase on day 10 falls through to the combination check.
                            if (lastPurcDate <= bcnDate && obtained && savedBCNDetails != null)
                            {
                                _updatedSalePriceCol.Add(savedBCNDetails.SalesPrice);
                            }
                            else if (setFromUtility)
                            {
                                ItemParamPriceDTO paramPriceDTO = queryService.getItemParamPrice(tmpItemCode, vchDate, item.Param1 ?? "", item.Param2 ?? "", item.Param3 ?? "", item.Param4 ?? "", item.Param5 ?? "");
                                if (paramPriceDTO != null)
                                {
                                    _updatedSalePriceCol.Add(paramPriceDTO.SalePrice);
                                }
                                else
                                {
                                    _updatedSalePriceCol.Add(item.SalesPrice);
                                }
                            }
                            else
                            {
                                _updatedSalePriceCol.Add(item.SalesPrice);
                            }
                        }
                        else
                        {
                            // If the repository cannot be resolved, the entry's own price is used.
                            _updatedSalePriceCol.Add(item.SalesPrice);
                        }
                    }
                    else
                    {
                        _updatedSalePriceCol.Add(item.SalesPrice);
                    }
                }
            }
        }

        /// <summary>
        /// Check if param details are picked from param utility
        /// </summary>
        private bool IfParamDetPickedFromParamUtility(ParamStockDetails paramData)
        {
            // Without a resolved repository the answer is false. Otherwise the repository is asked
            // whether info is saved for this item and its five parameter values, passing 9 as the
            // purchase type, an empty final argument, and empty strings for null parameters.
            IMasterServiceRepository queryService = ServiceRegistry.Resolve<IMasterServiceRepository>();
            if (queryService == null) return false;

            long tmpItemCode = _paramStockInput?.tmpItemCode ?? 0;
            DateTime vchDate = _paramStockInput?.VchDate ?? DateTime.MinValue;

            return queryService.infoSavedOrNotForParticularParams(tmpItemCode, 9, // Utility purchase type
                                vchDate, paramData.Param1 ?? "", paramData.Param2 ?? "",
                                paramData.Param3 ?? "", paramData.Param4 ?? "",
                                paramData.Param5 ?? "", "");
        }

        /// <summary>
        /// Reset state for udtMultiParamStockData
        /// </summary>
        private ParamStockDetails InitUdtMultiParamStockData()
        {
            // Returns a new default instance rather than clearing an existing one.
            return new ParamStockDetails();
        }

        /// <summary>
        /// Reset state for udtMultiParamStockData (method version)
        /// </summary>
        private void InitUdtMultiParamStockData(ref ParamStockDetails udt)
        {
            // This overload replaces the caller's reference with a new instance; the object it
            // pointed to before is not changed.
            udt = new ParamStockDetails();
        }

        /// <summary>
        /// Initialize parameter row
        /// </summary>
        private void InitParamRow(ParamRowViewModel row)
        {
            // A null row is ignored. Every parameter, price, quantity, discount, markup, barcode
            // and conversion-factor field is set back to empty or zero, so a reused row carries
            // nothing from its previous combination.
            if (row == null) return;

            row.Param1 = "";
            row.Param2 = "";
            row.Param3 = "";
            row.Param4 = "";
            row.Param5 = "";
            row.MRP = 0;
            row.SalesPrice = 0;
            row.Qty = 0;
            row.AltQty = 0;
            row.ListPrice = 0;
            row.ListPriceAlt = 0;
            row.MainUnitPrice = 0;
            row.AltUnitPrice = 0;
            row.Price = 0;
            row.Amount = 0;
            row.NettAmount = 0;
            row.Disc = 0;
            row.Mkp = 0;
            row.DiscountStr = "";
            row.MarkupStr = "";
            row.SaleDisc = "";
            row.PurcDisc = "";
            row.SaleMarkup = "";
            row.PurcMarkup = "";
            row.BarcodeNo = "";
            row.BCN = "";
            row.AutoBCN = 0;
            row.TmpConFactor = 0;
            row.ConFactor = 0;
        }

        /// <summary>
        /// Get parameter details from BCN Utility
        /// </summary>
        public bool GetParamDetailsFromBCNUtility(string bcn, long itemCode, DateTime date, int vchType,
                                                   ref ParamStockDetails paramData, bool onlyCredentials = true)
        {
            IMasterServiceRepository queryService = ServiceRegistry.Resolve<IMasterServiceRepository>();
            // Without a repository the result is false and paramData is left untouched.
            if (queryService == null) return false;

            ItemParamPriceDTO paramPriceDTO = queryService.getItemBCNPriceFromUtility(itemCode, bcn, date);
            // Success requires a DTO with a non-empty BCN. On failure paramData keeps whatever it
            // held, so callers must check the result before using it.
            if (paramPriceDTO != null && !string.IsNullOrEmpty(paramPriceDTO.BCN))
            {
                // Identity fields and MRP are always copied on success. The effective date goes
                // into Date, which GetUpdatedSalePriceCol compares with the last purchase date.
                paramData.Date = paramPriceDTO.WithEffectFrom;
                paramData.BCN = bcn;
                paramData.tmpItemCode = paramPriceDTO.ItemCode;
                paramData.Param1 = paramPriceDTO.Param1;
                paramData.Param2 = paramPriceDTO.Param2;
                paramData.Param3 = paramPriceDTO.Param3;
                paramData.Param4 = paramPriceDTO.Param4;
                paramData.Param5 = paramPriceDTO.Param5;
                paramData.MRP = paramPriceDTO.MRP;

                // With onlyCredentials false, purchase, alternate purchase and sale prices plus
                // the discount and markup strings are copied as well.
                if (!onlyCredentials)
                {
                    paramData.MainUnitPrice = paramPriceDTO.PurchasePrice;
                    paramData.AltUnitPrice = paramPriceDTO.AltPurchasePrice;
                    paramData.MRP = paramPriceDTO.MRP;
                    paramData.SalesPrice = paramPriceDTO.SalePrice;

                    // A sale price within 1e-09 of zero is treated as unset and replaced by the
                    // alternate sale price. Example: SalePrice 0 and AltSalePrice 45 store 45.
                    if (Math.Abs(paramData.SalesPrice) < 1e-09)
                        paramData.SalesPrice = paramPriceDTO.AltSalePrice;

                    paramData.SaleDisc = paramPriceDTO.SaleDisc;
                    paramData.PurcDisc = paramPriceDTO.PurcDisc;
                    paramData.SaleMarkup = paramPriceDTO.SaleMarkup;
                    paramData.PurcMarkup = paramPriceDTO.PurcMarkup;
                }

                // tmpConFactor is set to -1 on every successful lookup, whichever mode was asked
                // for.
                paramData.tmpConFactor = -1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Initialize confactor for parameter row
        /// </summary>
        public void InitConFactor(int row)
        {
            // The reset to 0 happens only when the row's values count as a conversion factor and
            // the index is valid. A zero TmpConFactor makes UpdateAltQtyInRow fall back to the
            // conversion factor from the stock input.
            if (CheckIfParamValAsCF(row) && row >= 0 && row < ParamRows.Count)
            {
                ParamRows[row].TmpConFactor = 0;
            }
        }

        /// <summary>
        /// Check if param value is treated as conversion factor
        /// </summary>
        private bool CheckIfParamValAsCF(int row)
        {
            bool valAsCF = false;

            if (_stockParamCol != null)
            {
                foreach (var col in _stockParamCol)
                {
                    // Any column flagged TreatPValueAsCF makes the answer true for every row,
                    // without looking at the row's values.
                    if (col.TreatPValueAsCF)
                    {
                        valAsCF = true;
                        break;
                    }
                }
            }

            // Otherwise, and only when some column is restricted, each column's value in this row
            // is matched against that column's allowed values.
            if (!valAsCF && _paramConfigRestricted && _stockParamCol != null)
            {
                for (int i = 0; i < _stockParamCol.Count; i++)
                {
                    var paramCol = _stockParamCol[i];
                    string val = "";

                    // An out-of-range row, or a column beyond the fifth, leaves val as an empty
                    // string.
                    if (row >= 0 && row < ParamRows.Count)
                    {
                        switch (i + 1)
                        {
                            case 1:
                                val = ParamRows[row].Param1;
                                break;
                            case 2:
                                val = ParamRows[row].Param2;
                                break;
                            case 3:
                                val = ParamRows[row].Param3;
                                break;
                            case 4:
                                val = ParamRows[row].Param4;
                                break;
                            case 5:
                                val = ParamRows[row].Param5;
                                break;
                        }
                    }

                    if (paramCol.ParamValues != null)
                    {
                        foreach (var paramVal in paramCol.ParamValues)
                        {
                            // Matching ignores case, and a matched value counts only if its
                            // ConFactor differs from zero by more than 1e-09. Example: a row
                            // Param2 of "box" matching an allowed value "BOX" with ConFactor 12
                            // returns true.
                            if (string.Equals(val, paramVal.Value, StringComparison.OrdinalIgnoreCase))
                            {
                                if (Math.Abs(paramVal.ConFactor) > 1e-09)
                                {
                                    valAsCF = true;
                                    break;
                                }
                            }
                        }
                    }

                    // The first hit in any column ends the search.
                    if (valAsCF) break;
                }
            }

            return valAsCF;
        }

        /// <summary>
        /// Check if parameter combination exists in pending stock
        /// </summary>
        public bool CheckIfParamCombinationExists(int row)
        {
            // No pending stock or an out-of-range row gives false with nothing written to the
            // grid.
            if (_pendingParamStock == null || row < 0 || row >= ParamRows.Count)
                return false;

            // The row total is taken once, before the loop, and used to work out the remaining
            // main quantity.
            double totQty = GetTotQty(row);

            foreach (var item in _pendingParamStock)
            {
                bool paramValexists = false;

                // An entry matches only when all five parameters compare equal under
                // CommonFnc.CompareStr. The first matching entry is handled and returns true;
                // later entries are not examined.
                if (CommonFnc.CompareStr(item.Param1, ParamRows[row].Param1, false) == 0 &&
                    CommonFnc.CompareStr(item.Param2, ParamRows[row].Param2, false) == 0 &&
                    CommonFnc.CompareStr(item.Param3, ParamRows[row].Param3, false) == 0 &&
                    CommonFnc.CompareStr(item.Param4, ParamRows[row].Param4, false) == 0 &&
                    CommonFnc.CompareStr(item.Param5, ParamRows[row].Param5, false) == 0)
                {
                    paramValexists = true;
                }

                if (paramValexists)
                {
                    double item1Qty = 0, item2Qty = 0, conFactor = 0, availQty = 0;

                    // Balances count only when greater than 1e-09; a zero or negative balance is
                    // used as 0.
                    if (item.tmpBalance1 > 1e-09)
                        item1Qty = item.tmpBalance1;

                    if (item.tmpBalance2 > 1e-09)
                        item2Qty = item.tmpBalance2;

                    // The entry's conversion factor is its alternate balance divided by its main
                    // balance. Example: balances 10 and 30 give 3.
                    conFactor = CommonFnc.DivideNum(item2Qty, item1Qty);

                    // With a header main quantity, availability is what remains of it after
                    // totQty; without one it is the entry's main balance. Example: _mainQty -10
                    // and totQty 4 give 6.
                    if (!CommonFnc.IfZero(_mainQty))
                    {
                        availQty = Math.Abs(_mainQty) - totQty;
                    }
                    else
                    {
                        availQty = item1Qty;
                    }

                    // A changed factor is stored and the alternate quantity cleared, so it is
                    // recomputed from the new factor.
                    if (!CommonFnc.EqualNums(conFactor, ParamRows[row].TmpConFactor))
                    {
                        ParamRows[row].TmpConFactor = conFactor;
                        ParamRows[row].AltQty = 0;
                    }

                    // Quantity is filled only into an empty row, and only when something is
                    // available. Outside sale returns it is capped at the entry's balance:
                    // availability 6 with balance 5 gives 5, while a sale return takes the full 6.
                    // Column 9 is the quantity cell.
                    if (CommonFnc.IfZero((double)ParamRows[row].Qty) && availQty > 0)
                    {
                        double selectQty = (IsSaleReturn() || availQty <= item1Qty) ? availQty : item1Qty;
                        ParamRows[row].Qty = (decimal)selectQty;
                        OnSetGridTextRequested?.Invoke(row, 9,
                            CommonFnc.FormatNum(selectQty, 12, CompSettings.QtyDecimal, true, false));
                    }

                    // MRP (column 7) and sales price (column 8 below) are pushed only when the
                    // matching company setting is on, the entry's value is non-zero and it differs
                    // from the row's.
                    if (CompSettings.MaintainMRPwithParam && !CommonFnc.IfZero(item.MRP) &&
                        (double)ParamRows[row].MRP != item.MRP)
                    {
                        OnSetGridTextRequested?.Invoke(row, 7,
                            CommonFnc.FormatNum(item.MRP, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                    }

                    if (CompSettings.MaintainSalesPricewithParam && !CommonFnc.IfZero(item.SalesPrice) &&
                        (double)ParamRows[row].SalesPrice != item.SalesPrice)
                    {
                        OnSetGridTextRequested?.Invoke(row, 8,
                            CommonFnc.FormatNum(item.SalesPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                    }

                    // For stock transfers, and material issues with transaction type 0 or 2, a
                    // non-zero reference rate from GetParamNewRefPrice is written. It goes to the
                    // list price column if parameter discount or markup is enabled, otherwise to
                    // the price column.
                    if (_vchType == VoucherConstants.STOCK_TRANSFER || (_vchType == VoucherConstants.MATERIAL_ISSUE && (_tranType == 0 || _tranType == 2)))
                    {
                        if (GetParamNewRefPrice(ParamRows[row].Param1, ParamRows[row].Param2,
                            ParamRows[row].Param3, ParamRows[row].Param4, ParamRows[row].Param5,
                            (double)ParamRows[row].MRP, (double)ParamRows[row].SalesPrice, out double refRate, out double refAmount))
                        {
                            if (!CommonFnc.IfZero(refRate))
                            {
                                if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                                {
                                    OnSetGridTextRequested?.Invoke(row, CONTROL_LIST_PRICE,
                                        CommonFnc.FormatNum(refRate, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                }
                                else
                                {
                                    OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE,
                                        CommonFnc.FormatNum(refRate, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                                }
                            }
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Update alt qty in grid row
        /// </summary>
        public void UpdateAltQtyInRow(int row, bool paramChanged)
        {
            // Nothing happens unless the alternate unit is required; a null stock input counts as
            // not required.
            if (!(_paramStockInput?.AltCurUnitReq ?? false))
                return;

            if (row < 0 || row >= ParamRows.Count)
                return;

            var paramRow = ParamRows[row];
            // Recalculation runs only when parameters changed or the row has no alternate quantity
            // yet. A value already in the row therefore survives later calls while parameters stay
            // the same.
            if (paramChanged || Math.Abs((double)paramRow.AltQty) < 1e-09)
            {
                double remQty = 0;
                if (Math.Abs(_mainQty) > 1e-09)
                {
                    // remQty is the main quantity still unallocated: the rounded absolute header
                    // quantity minus _totalQty. It stays 0 when there is no header main quantity.
                    remQty = Math.Abs(Math.Round(_mainQty, CompSettings.QtyDecimal)) - (double)_totalQty;
                }

                // The factor-based calculation is used in all but one case. That case is an inward
                // voucher outside QtyIn dropdown and manual mode, with the main quantity fully
                // allocated, a non-zero header alternate quantity and no per-value conversion
                // factor; it instead gives the row the leftover alternate quantity.
                if (!IsQtyIn() || (IsQtyIn() && _dropdownModeQtyIn) ||
                    (IsQtyIn() && _manualMode) ||
                    Math.Abs(remQty) > 1e-09 || Math.Abs(_altQty) < 1e-09 ||
                    CheckIfParamValAsCF(row))
                {
                    double qty = (double)paramRow.Qty;
                    double conFactor = paramRow.TmpConFactor;
                    double conFactorFromDetails = _paramStockInput?.ConFactor ?? 0;
                    double altQty;

                    // A zero row factor falls back to the stock input's ConFactor and always
                    // writes the result. Example: qty 5 and ConFactor 2 give 10.
                    if (CommonFnc.IfZero(conFactor))
                    {
                        altQty = qty * conFactorFromDetails;
                        paramRow.AltQty = (decimal)altQty;

                        string gridText = CommonFnc.FormatNum(altQty, CONTROL_BCN_PURC, CompSettings.QtyDecimal, true, false);
                        OnSetGridTextRequested?.Invoke(row, CONTROL_ALT_QTY, gridText);
                    }
                    else if (!CommonFnc.EqualNums((double)paramRow.AltQty, qty * conFactor))
                    {
                        // With a row factor, the row and cell are rewritten only when the stored
                        // value differs. Example: qty 4 and factor 2.5 give 10.
                        altQty = qty * conFactor;
                        paramRow.AltQty = (decimal)altQty;

                        string gridText = CommonFnc.FormatNum(altQty, CONTROL_BCN_PURC, CompSettings.QtyDecimal, true, false);
                        OnSetGridTextRequested?.Invoke(row, CONTROL_ALT_QTY, gridText);
                    }
                }
                else
                {
                    // Calculate remaining alt qty
                    double remAltQty = 0;
                    foreach (var p in ParamRows)
                    {
                        // The sum leaves out this row's own current alternate quantity.
                        if (!ReferenceEquals(p, paramRow))
                            remAltQty += (double)p.AltQty;
                    }

                    // The leftover is the header alternate quantity minus all other rows. Example:
                    // _altQty 20 and other rows totalling 12 give 8. Without negative allowance
                    // anything below 1e-09 becomes 0, so an over-allocated total gives this row 0
                    // rather than a negative amount.
                    remAltQty = Math.Abs(_altQty) - remAltQty;
                    if (!CheckNegativeParamStock() && remAltQty < 1e-09)
                    {
                        remAltQty = 0;
                    }

                    paramRow.AltQty = (decimal)remAltQty;
                    string gridText = CommonFnc.FormatNum(remAltQty, CONTROL_BCN_PURC, CompSettings.QtyDecimal, true, false);
                    OnSetGridTextRequested?.Invoke(row, CONTROL_ALT_QTY, gridText);
                }

                // The factor is rederived from the final quantities on every path, e.g. 10 over 5
                // gives 2. It is what the factor branch above reads on the next call.
                paramRow.TmpConFactor = CommonFnc.DivideNum((double)paramRow.AltQty, (double)paramRow.Qty);
            }
        }

        /// <summary>
        /// Check if negative param stock is allowed
        /// </summary>
        private bool CheckNegativeParamStock()
        {
            // Negative quantities are allowed only for opening-balance vouchers without BCN
            // generation; every other combination returns false.
            if (!_enableParamBCNGeneration && _vchType == VoucherConstants.OP_BAL)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Update main qty in grid row
        /// </summary>
        public void UpdateMainQtyInRow(int row)
        {
            if (row < 0 || row >= ParamRows.Count)
                return;

            var paramRow = ParamRows[row];

            // Update qty if zero
            if (Math.Abs((double)paramRow.Qty) < 1e-09)
            {
                // Only an empty row gets a quantity. With a header main quantity, the remainder is
                // that quantity minus _totalQty: absolute when negatives are not allowed, signed
                // otherwise. Example: _mainQty 10 and _totalQty 7 give 3; with negatives allowed,
                // _mainQty -10 and _totalQty 2 give -12.
                double remQty = 0;
                if (Math.Abs(_mainQty) > 1e-09)
                {
                    if (!CheckNegativeParamStock())
                    {
                        remQty = Math.Abs(_mainQty) - (double)_totalQty;
                    }
                    else
                    {
                        remQty = _mainQty - (double)_totalQty;
                    }
                }
                else if (!IsQtyIn())
                {
                    // Without a header quantity, an outward voucher uses the row's available
                    // closing stock, while on an inward voucher remQty stays 0.
                    double altQty = 0, mrp = 0, salesPrice = 0, confactor = 0;
                    remQty = GetAvailableQtyInRow(row, ref altQty, ref mrp, ref salesPrice, ref confactor);
                }

                if (!CheckNegativeParamStock())
                {
                    // Without negative allowance, a zero or positive remainder is written (so 0 is
                    // written as 0) and a negative one leaves the cell alone. With negatives
                    // allowed, any non-zero remainder is written, including a negative one.
                    if (remQty >= 0)
                    {
                        paramRow.Qty = (decimal)Math.Abs(remQty);
                        OnSetGridTextRequested?.Invoke(row, 9,
                            CommonFnc.FormatNum(Math.Abs(remQty), 12, CompSettings.QtyDecimal, true, false));
                    }
                }
                else
                {
                    if (Math.Abs(remQty) > 1e-09)
                    {
                        paramRow.Qty = (decimal)remQty;
                        OnSetGridTextRequested?.Invoke(row, 9,
                            CommonFnc.FormatNum(remQty, 12, CompSettings.QtyDecimal, true, false));
                    }
                }
            }

            // Update amount if zero
            if (CompSettings.InputPriceValueForParam)
            {
                // The amount is refreshed only when prices are entered per parameter. The rate is
                // the alternate unit price when price applies to the alternate unit and that unit
                // is required, else the row price; a zero rate skips the update.
                double rate = (_paramStockInput?.ApplyPriceOnAltUnit ?? false) && (_paramStockInput?.AltCurUnitReq ?? false)
                    ? (double)paramRow.AltUnitPrice : (double)paramRow.Price;

                if (!CommonFnc.IfZero(rate))
                {
                    UpdateAmountInGrid(row, paramRow, rate);
                }
            }
        }

        /// <summary>
        /// Get available qty in grid row considering param combination
        /// </summary>
        private double GetAvailableQtyInRow(int row, ref double altQty, ref double mrp, ref double salesPrice, ref double conFactor)
        {
            double actualClosingStock = 0;
            // altQty is cleared first. mrp, salesPrice and conFactor arrive as the caller's values
            // and go to the queries as inputs before being overwritten on a successful lookup.
            altQty = 0;

            if (row < 0 || row >= ParamRows.Count)
                return 0;

            var paramRow = ParamRows[row];
            bool isManualMode = _paramStockInput?.InputMode == 2;
            double configMRP = (double)paramRow.MRP;
            double configSalesPrice = (double)paramRow.SalesPrice;
            double configConFactor = (double)paramRow.ConFactor;
            int noOfStockParam = _stockParamCol?.Count ?? 0;

            // For Sale Order, Purchase Order, and Consumed Goods, skip GetBCNClosingStockFromPending
            if (_enableParamBCNGeneration && !IsSaleOrder() && !IsPurcOrder() && !_ifConsumedGoods)
            {
                // With BCN generation on, and outside orders and consumed goods, an inward voucher
                // in non-manual mode reads stock by parameter combination and every other case
                // reads it by the row's barcode. Without BCN generation, or in those excluded
                // cases, stock is read by parameter combination.
                if (IsQtyIn() && !_manualMode)
                {
                    actualClosingStock = GetParamClosingStockFromPending(row, ref altQty, ref mrp,
                        ref salesPrice, ref conFactor);
                }
                else
                {
                    actualClosingStock = GetBCNClosingStockFromPending(row, ref altQty, ref mrp, ref salesPrice);
                }
            }
            else
            {
                actualClosingStock = GetParamClosingStockFromPending(row, ref altQty, ref mrp, ref salesPrice, ref conFactor);
            }

            // With MakeMRPAsSalePrice set, the returned sales price is replaced by the MRP.
            if (CompSettings.MakeMRPAsSalePrice)
            {
                salesPrice = mrp;
            }

            return actualClosingStock;
        }

        /// <summary>
        /// Get param closing stock from pending
        /// </summary>
        private double GetParamClosingStockFromPending(int row, ref double altQty, ref double mrp,
            ref double salesPrice, ref double conFactor)
        {
            if (row < 0 || row >= ParamRows.Count)
                return 0;

            var paramRow = ParamRows[row];
            // Manual mode here means input mode 2.
            bool isManualMode = _inputMode == 2;
            // The parameter count comes from the column collection, else from the company setting,
            // and is raised to at least 1.
            int noOfStockParam = _stockParamCol?.Count ?? CompSettings.NoOfStockParam;
            if (noOfStockParam <= 0) noOfStockParam = 1;

            try
            {
                var repository = ServiceRegistry.Resolve<IMasterServiceRepository>();
                // The returned tuple is unpacked in order: Item1 is returned as the stock, and
                // Item2 to Item5 overwrite alternate quantity, MRP, sales price and conversion
                // factor.
                var result = repository.getParamClosingStock(
                    _tmpItemCode, _mcCode, _vchDate,
                    paramRow.Param1 ?? "", paramRow.Param2 ?? "", paramRow.Param3 ?? "",
                    paramRow.Param4 ?? "", paramRow.Param5 ?? "",
                    mrp, salesPrice, _tmpVchCode, isManualMode, conFactor, noOfStockParam);

                altQty = result.Item2;
                mrp = result.Item3;
                salesPrice = result.Item4;
                conFactor = result.Item5;
                return result.Item1;
            }
            catch (Exception)
            {
                // Any exception gives 0 and leaves the ref values as they came in, so a failed
                // lookup reads as no stock.
                return 0;
            }
        }

        /// <summary>
        /// Get BCN closing stock
        /// </summary>
        private double GetBCNClosingStock(string bcn, int row)
        {
            // An empty barcode gives 0 without a query. MRP and sales price go in as 0, only Item1
            // is used, and exceptions give 0.
            if (string.IsNullOrEmpty(bcn))
                return 0;

            try
            {
                IMasterServiceRepository queryService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                bool isManualMode = _inputMode == 2;
                var result = queryService.getBCNClosingStock(bcn, _mcCode, _vchDate,
                    0, 0, _tmpVchCode, isManualMode);
                return result.Item1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Get BCN closing stock from pending
        /// </summary>
        private double GetBCNClosingStockFromPending(int row, ref double altQty, ref double mrp, ref double salesPrice)
        {
            if (row < 0 || row >= ParamRows.Count)
                return 0;

            // Stock is keyed by the row's BarcodeNo; an empty one returns 0 and leaves the ref
            // values unchanged.
            string bcn = ParamRows[row].BarcodeNo;
            if (string.IsNullOrEmpty(bcn))
                return 0;

            bool isManualMode = _inputMode == 2;
            try
            {
                var queryService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                var result = queryService.getBCNClosingStock(bcn, _mcCode, _vchDate,
                                mrp, salesPrice, _tmpVchCode, isManualMode);
                // On success, alternate quantity, MRP and sales price are overwritten from the
                // result; conversion factor is not part of this lookup.
                altQty = result.Item2;
                mrp = result.Item3;
                salesPrice = result.Item4;
                return result.Item1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Update header text
        /// </summary>
        private void UpdateHeaderText()
        {
            string headerItemText = "Item: " + ItemName;
            // The warehouse is appended only with multi-godown on, not for consumed goods or
            // job-work opening, and not for stock transfers.
            if (!_ifConsumedGoods && !_ifJobWorkOpening &&
                CompSettings.MultiGodown && _vchType != VoucherConstants.STOCK_TRANSFER)
            {
                headerItemText += " ; Warehouse: " + WarehouseName;
            }
            ItemWarehouseText = headerItemText;

            string txtQtyIn;
            // Consumed goods, or job-work opening outside sale orders, read "Qty. to be Consumed".
            // Outward vouchers read "Qty. Out" except opening balance, which reads "Qty. In";
            // inward vouchers read "Qty. In".
            if (_ifConsumedGoods || (_ifJobWorkOpening && _vchType != VoucherConstants.SALE_ORDER))
                txtQtyIn = "Qty. to be Consumed";
            else if (!IsQtyIn())
                txtQtyIn = _vchType == VoucherConstants.OP_BAL ? "Qty. In" : "Qty. Out";
            else
                txtQtyIn = "Qty. In";

            // A null or empty unit name becomes an empty string, so the text never shows a null.
            string mainUnit = !string.IsNullOrEmpty(MainUnitName) ? MainUnitName : "";
            string altUnit = !string.IsNullOrEmpty(AltUnitName) ? AltUnitName : "";

            // The quantity is shown unsigned with QtyDecimal places. Example: Qty -12.5 with 2
            // decimals and unit Kg gives "Qty. Out: 12.50 Kg" on an outward voucher.
            string qtyTextStr = txtQtyIn + ": " + Math.Abs((double)Qty).ToString($"F{CompSettings.QtyDecimal}") + " " + mainUnit;

            // Packing unit
            if (_paramStockInput?.PackingUnitReq ?? false)
            {
                // The packing text is appended in parentheses only when packing is required, a
                // packing unit is named, and the helper returns non-empty text.
                if (!string.IsNullOrEmpty(_paramStockInput?.PackingUnitName))
                {
                    string packingQtyStr = GetPackagingUnitStr(_paramStockInput.tmpItemCode,
                        Math.Abs((double)Qty), mainUnit, _paramStockInput.PackingUnitName);
                    if (!string.IsNullOrEmpty(packingQtyStr))
                    {
                        qtyTextStr += " ( " + packingQtyStr + " )";
                    }
                }
            }

            // Alt unit
            if ((_paramStockInput?.AltCurUnitReq ?? false) && _altQty != 0)
            {
                // The alternate unit is appended only when it is required and _altQty is non-zero,
                // also shown unsigned.
                qtyTextStr += " , ( " + Math.Abs(_altQty).ToString($"F{CompSettings.QtyDecimal}") + " " + altUnit + " )";
            }

            QtyText = qtyTextStr;
        }

        #endregion
    }
}
