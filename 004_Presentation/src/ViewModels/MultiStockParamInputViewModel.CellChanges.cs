/*
 * Handles edits to the cells of a grid of parameter-wise stock rows. Each handle… method parses
 * the typed text into a ParamRowViewModel and compares it with the previous value. Only on a real
 * change does it recompute dependent values such as amount, unit price, conversion factor or sales
 * price. Results go back to the view through OnSetGridTextRequested as a row, column index and
 * formatted text, while BCN and MRP choices go out through OnUpdateBCNInGridRequested and
 * RequestBCNMRPPicker. The shared _paramStockInput and CompSettings decide whether prices follow
 * the alternate or main unit, and row 0 alone has the free quantity deducted before an amount is
 * worked out. Several recalculations are skipped while _loadingDb is set, and closing-stock, BCN
 * MRP lookup, row price and totals helpers complete the calculations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;

namespace Presentation.ViewModels
{
    public partial class MultiStockParamInputViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Stores the parsed alternate quantity and refreshes totals. It may then ask the view to
        /// rebuild the BCN, and it recomputes the row's conversion factor and, when prices are
        /// input per alternate unit, its amount.
        /// </summary>
        private void handleAltQtyChange(int row, ParamRowViewModel paramRow, string value)
        {
            // Captured before the assignment so the change check below compares the old and new
            // quantity.
            decimal prevAltQty = paramRow.AltQty;
            paramRow.AltQty = (decimal)CommonFnc.Text2Dbl(value);
            UpdateTotalAltQty();

            // A BCN refresh is requested only for a real change made outside loading, when the
            // generation basis code is 1 and the row already has a barcode.
            if (!CommonFnc.EqualNums((double)prevAltQty, (double)paramRow.AltQty) && !_loadingDb &&
                CommonFnc.bcnGenerationBasisName2Code(CompSettings.BCNGenerationBasis) == 1 &&
                !string.IsNullOrEmpty(paramRow.BarcodeNo))
            {
                OnUpdateBCNInGridRequested?.Invoke(row, 1);
            }

            // The amount is recalculated here only when prices apply to the alternate unit and
            // price input is enabled for params; otherwise only the conversion factor is kept in
            // sync.
            if (_paramStockInput is { ApplyPriceOnAltUnit: true } && CompSettings.InputPriceValueForParam)
            {
                decimal altUnitPrice;
                // A zero row-level alternate price falls back to the item-level _altPrice.
                if (CommonFnc.IfZero((double)paramRow.AltUnitPrice))
                {
                    altUnitPrice = _altPrice;
                }
                else
                {
                    altUnitPrice = paramRow.AltUnitPrice;
                }

                // Alternate quantity per main quantity: AltQty 12 and Qty 4 give 3.
                // handlePriceChange and handleListPriceChange prefer this factor over the item's
                // ConFactor whenever it is non-zero.
                paramRow.TmpConFactor = CommonFnc.DivideNum((double)paramRow.AltQty, (double)paramRow.Qty);

                // Only the first row carries the free quantity, so only row 0 has AltFreeQty
                // deducted from its charged quantity.
                if (row == 0)
                {
                    // A quantity below the free quantity would give a negative amount, so the
                    // amount is forced to 0 instead. Opening balance vouchers are exempt and fall
                    // through to the deduction below.
                    if (paramRow.AltQty < (decimal)(_paramStockInput?.AltFreeQty ?? 0) && 
                        _paramStockInput?.VchType != VoucherConstants.OP_BAL)
                    {
                        paramRow.Amount = decimal.Zero;
                        OnSetGridTextRequested?.Invoke(row, CONTROL_AMOUNT,
                            CommonFnc.FormatNum(0, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                        return;
                    }

                    var afQty = (decimal)(_paramStockInput?.AltFreeQty ?? 0);
                    // Charged quantity times unit price: AltQty 10, AltFreeQty 2 and price 5 give
                    // (10 - 2) × 5 = 40.
                    paramRow.Amount = (paramRow.AltQty - afQty) * altUnitPrice;
                    OnSetGridTextRequested?.Invoke(row, CONTROL_AMOUNT,
                        CommonFnc.FormatNum((double)paramRow.Amount, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
                    return;
                }

                // Rows after the first are charged for their full alternate quantity.
                paramRow.Amount = paramRow.AltQty * altUnitPrice;
                OnSetGridTextRequested?.Invoke(row, CONTROL_AMOUNT,
                    CommonFnc.FormatNum((double)paramRow.Amount, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false));
            }
            else
            {
                // Keeps TmpConFactor current even when no amount is recalculated, so later price
                // edits convert with the row's own ratio.
                paramRow.TmpConFactor = CommonFnc.DivideNum((double)paramRow.AltQty, (double)paramRow.Qty);
            }
        }

        /// <summary>
        /// Stores a typed list price. When prices are per alternate unit with an alternate unit
        /// required, the value is the alternate list price and the main list price is derived from
        /// it; otherwise it is the main list price.
        /// </summary>
        private void handleListPriceChange(int row, ParamRowViewModel paramRow, string value)
        {
            var changeExists = false;
            double conFactor;
            
            // A zero row factor falls back to the item's ConFactor, and to 0 when there is no
            // stock input, which makes a derived main price 0.
            if (CommonFnc.IfZero(paramRow.TmpConFactor))
            {
                conFactor = _paramStockInput?.ConFactor ?? 0;
            }
            else
            {
                conFactor = paramRow.TmpConFactor;
            }

            if (_paramStockInput is { ApplyPriceOnAltUnit: true } && _paramStockInput?.AltCurUnitReq == true)
            {
                var currAltUnitPrice = (double)paramRow.ListPriceAlt;
                paramRow.ListPriceAlt = (decimal)CommonFnc.Text2Dbl(value);
                // Main list price is the alternate price times the factor: 5 × 3 gives 15.
                paramRow.ListPriceMain = (decimal)((double)paramRow.ListPriceAlt * conFactor);

                // In this branch a change made while _loadingDb is set does not count; the
                // main-unit branch below has no such check.
                if (!CommonFnc.EqualNums(currAltUnitPrice, (double)paramRow.ListPriceAlt) && !_loadingDb)
                {
                    changeExists = true;
                }
            }
            else
            {
                var currListPrice = (double)paramRow.ListPriceMain;
                paramRow.ListPriceMain = (decimal)CommonFnc.Text2Dbl(value);
                
                if (!CommonFnc.EqualNums(currListPrice, (double)paramRow.ListPriceMain))
                {
                    changeExists = true;
                }
            }

            // Zero is passed as the column in both calls below so they recompute from the stored
            // row values.
            if (changeExists)
            {
                UpdateDiscountValInGrid(row, 0);  // To avoid the reading of discount from contents
                UpdateMarkupValInGrid(row, 0);  // To avoid the reading of markup from contents
                UpdateTotalAltQty();
            }
        }

		/// <summary>
		/// Reads a typed discount. Only when it changed and rows are not being loaded does it
		/// refresh the discount and markup cells with their real column indices and then the
		/// totals.
		/// </summary>
		private void handleDiscChange(int row, ParamRowViewModel paramRow, string value)
        {
	        if (ReadDiscFromContents(value, row, paramRow))
	        {
		        if (!_loadingDb)
		        {
			        UpdateDiscountValInGrid(row, CONTROL_DISC); 
			        UpdateMarkupValInGrid(row, CONTROL_MARKUP); 
			        UpdateTotalAltQty();
		        }
	        }
        }

		/// <summary>
		/// Returns true only when the row's stored discount actually changed. Without a discount
		/// structure that has a name, nothing is stored and false is returned.
		/// </summary>
		private bool ReadDiscFromContents(string contents, int row, ParamRowViewModel paramRow)
		{
			var changeExists = false;

			if (_discountStructure is not null &&
			    !string.IsNullOrEmpty(_discountStructure.Name))
			{
				// Structure type 0 treats the discount as a number: it is parsed, compared
				// numerically, and stored both as text and as the decimal Disc.
				if (_discountStructure.DSType == 0)
				{
					var currDisc = CommonFnc.Text2Dbl(paramRow.DiscountStr ?? "");
					var newDisc = CommonFnc.Text2Dbl(contents);
					if (!CommonFnc.EqualNums(newDisc, currDisc))
					{
						paramRow.DiscountStr = newDisc.ToString();
						paramRow.Disc = (decimal)newDisc;
						// Empty input still stores the parsed value but leaves the cell
						// unformatted; otherwise the cell is rewritten with ItemwiseDiscDecimal
						// places.
						if (!string.IsNullOrEmpty(contents))
						{
							var discStr = CommonFnc.FormatNum(newDisc, CONTROL_AMOUNT,
								CompSettings.ItemwiseDiscDecimal, true, false);
							OnSetGridTextRequested?.Invoke(row, CONTROL_DISC, discStr);
						}

						changeExists = true;
					}
				}
				else
				{
					// Any other structure type keeps the text exactly as typed, null becoming
					// empty, and detects a change with a case-sensitive ordinal comparison, so
					// Disc is not updated here.
					var currStr = paramRow.DiscountStr ?? "";
					paramRow.DiscountStr = contents ?? "";
					if (string.Compare(paramRow.DiscountStr, currStr, System.StringComparison.Ordinal) != 0)
					{
						changeExists = true;
					}
				}
			}

			return changeExists;
		}

		/// <summary>
		/// Markup counterpart of handleDiscChange. After a real change outside loading it refreshes
		/// only the markup cell and the totals, not the discount.
		/// </summary>
		private void handleMarkupChange(int row, ParamRowViewModel paramRow, string value)
        {
	        if (ReadMarkupFromContents(value, row, paramRow))
	        {
		        if (!_loadingDb)
		        {
			        UpdateMarkupValInGrid(row, CONTROL_MARKUP);
			        UpdateTotalAltQty();
		        }
	        }
        }

		/// <summary>
		/// Same rules as ReadDiscFromContents, applied to the markup structure, MarkupStr and Mkp.
		/// The numeric form is formatted with CurDecimal rather than the discount decimal setting.
		/// </summary>
		private bool ReadMarkupFromContents(string contents, int row, ParamRowViewModel paramRow)
		{
			var changeExists = false;

			if (_markupStructure is not null &&
			    !string.IsNullOrEmpty(_markupStructure.Name))
			{
				if (_markupStructure.DSType == 0)
				{
					var currMarkup = CommonFnc.Text2Dbl(paramRow.MarkupStr ?? "");
					var newMarkup = CommonFnc.Text2Dbl(contents);
					if (!CommonFnc.EqualNums(newMarkup, currMarkup))
					{
						paramRow.MarkupStr = newMarkup.ToString();
						paramRow.Mkp = (decimal)newMarkup;
						if (!string.IsNullOrEmpty(contents))
						{
							var markupStr = CommonFnc.FormatNum(newMarkup, CONTROL_AMOUNT,
								CompSettings.CurDecimal, true, false);
							OnSetGridTextRequested?.Invoke(row, CONTROL_MARKUP, markupStr);
						}

						changeExists = true;
					}
				}
				else
				{
					var currStr = paramRow.MarkupStr ?? "";
					paramRow.MarkupStr = contents ?? "";
					if (string.Compare(paramRow.MarkupStr, currStr, System.StringComparison.Ordinal) != 0)
					{
						changeExists = true;
					}
				}
			}

			return changeExists;
		}

		/// <summary>
		/// Stores a typed unit price and recomputes the amount when it changed. With alternate-unit
		/// pricing the value is the alternate unit price, and the main Price is derived through the
		/// conversion factor.
		/// </summary>
		private void handlePriceChange(int row, ParamRowViewModel paramRow, string value)
        {
	        double conFactor;
            
	        // Same factor choice as handleListPriceChange: the row's TmpConFactor when non-zero,
	        // else the item ConFactor.
	        if (CommonFnc.IfZero(paramRow.TmpConFactor))
	        {
		        conFactor = _paramStockInput?.ConFactor ?? 0;
	        }
	        else
	        {
		        conFactor = paramRow.TmpConFactor;
	        }

	        if (_paramStockInput is { ApplyPriceOnAltUnit: true } && _paramStockInput?.AltCurUnitReq == true)
	        {
		        var currAltUnitPrice = (double)paramRow.AltUnitPrice;
		        paramRow.AltUnitPrice = (decimal)CommonFnc.Text2Dbl(value);
		        // AltUnitPrice 5 with factor 3 gives a main Price of 15.
		        paramRow.Price = (decimal)((double)paramRow.AltUnitPrice * conFactor);

		        if (!CommonFnc.EqualNums(currAltUnitPrice, (double)paramRow.AltUnitPrice) && !_loadingDb)
		        {
			        // The amount is worked out from the alternate price, because
			        // UpdateAmountInGrid multiplies it by AltQty in this mode.
			        UpdateAmountInGrid(row, paramRow, (double)paramRow.AltUnitPrice);
		        }
	        }
	        else
	        {
		        var currPrice = (double)paramRow.Price;
                paramRow.Price = (decimal)CommonFnc.Text2Dbl(value);
		        // The main-unit branch recalculates on any change, including changes made during
		        // loading.
		        if (!CommonFnc.EqualNums(currPrice, (double)paramRow.Price))
		        {
			        UpdateAmountInGrid(row, paramRow, (double)paramRow.Price);
		        }
	        }
        }

        /// <summary>
        /// Sets the row amount to charged quantity times the given price and writes it to the
        /// amount cell. For qualifying purchase entries it then derives and writes a sales price
        /// from the purchase price.
        /// </summary>
        private void UpdateAmountInGrid(int row, ParamRowViewModel paramRow, double price)
        {
            double amount;

            if (_paramStockInput is { ApplyPriceOnAltUnit: true } && _paramStockInput?.AltCurUnitReq == true)
            {
                if (row == 0)
                {
                    // Below code is to avoid AF calculation, when we have QtyField only
                    if ((double)paramRow.AltQty < (_paramStockInput?.AltFreeQty ?? 0))
                    {
                        //setting amt to 0 since we don't have any qty to show!
                        amount = 0;
                    }
                    else
                    {
                        // Alternate-unit example: AltQty 10, AltFreeQty 2 and price 5 give 40.
                        amount = ((double)paramRow.AltQty - (_paramStockInput?.AltFreeQty ?? 0)) * price;
                    }
                }
                else
                {
                    // Non-first rows carry no free quantity.
                    amount = (double)paramRow.AltQty * price;
                }
            }
            else
            {
                if (row == 0)
                {
                    // following code was added to make the amount section, to show '0'
                    // when we don't have any secondary main qty (secondary alt qty being zero!)
                    if ((double)paramRow.Qty < (_paramStockInput?.MainFreeQty ?? 0))
                    {
                        //setting amt to 0 since we don't have any qty to show!
                        amount = 0;
                    }
                    else
                    {
                        // Main-unit example: Qty 10, MainFreeQty 4 and price 2.5 give 15.
                        amount = ((double)paramRow.Qty - (_paramStockInput?.MainFreeQty ?? 0)) * price;
                    }
                }
                else
                {
                    amount = (double)paramRow.Qty * price;
                }
            }

            paramRow.Amount = (decimal)amount;

            var curDecimal = CompSettings.CurDecimal;
            var amountStr = CommonFnc.FormatNum((double)amount, CONTROL_BCN_PURC, curDecimal, true, false);
            OnSetGridTextRequested?.Invoke(row, CONTROL_AMOUNT, amountStr);

            // Sales price is derived from purchase price only when BCNs are not allocated
            // uniquely. The voucher must be a purchase or a material receipt with tran type 3, the
            // four company settings must be on, and the item must enable multi-param stock at
            // SPFromPPLevel 2.
            if (!_allocateUniqueBCN)
            {
                if (_vchType == VoucherConstants.PURCHASE ||
                    (_vchType == VoucherConstants.MATERIAL_RECEIPT && _paramStockInput?.TranType == 3))
                {
                    if (CompSettings.EnableItemSPFromPP && CompSettings.EnableMultiParamStock &&
                        CompSettings.MaintainSalesPricewithParam && CompSettings.InputPriceValueForParam)
                    {
                        if (_itemData?.tmpItemMast?.EnableMultiParamStock == true &&
                            _itemData?.tmpItemMast?.SPFromPPLevel == 2)
                        {
                            // Determines whether the value to be used in SP calculation is the alt unit price or main unit price!
                            var defaultPricesAppliedOn = CommonFnc.GetDefaultPricesAppliedOn(_itemData?.tmpItemMast,
                                9, _paramStockInput?.TranType ?? 0);
                            
                            double newSP;
                            // The basis is chosen by where default prices apply. For 0 or 2, an
                            // alternate price is divided by tmpMainUCFactor (1 if missing) while a
                            // main price is used as given. For any other value, an alternate price
                            // is used as given while the main Price is divided by ConFactor.
                            if (defaultPricesAppliedOn == 2 ||
                                defaultPricesAppliedOn == 0)
                            {
                                if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                                {
                                    var value = CommonFnc.DivideNum((double)paramRow.AltUnitPrice,
                                        _itemData?.tmpMainUCFactor ?? 1, CompSettings.CurDecimal);
                                    newSP = CommonFnc.CalculateSPFromPPValue(value,
                                        _itemData?.tmpItemMast?.SPFromPPMode ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPValue ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPRoundOffLimit ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPRoundOffNearestTo ?? 0);
                                }
                                else
                                {
                                    newSP = CommonFnc.CalculateSPFromPPValue((double)price,
                                        _itemData?.tmpItemMast?.SPFromPPMode ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPValue ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPRoundOffLimit ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPRoundOffNearestTo ?? 0);
                                }
                            }
                            else
                            {
                                if (_paramStockInput?.ApplyPriceOnAltUnit == true)
                                {
                                    newSP = CommonFnc.CalculateSPFromPPValue((double)price,
                                        _itemData?.tmpItemMast?.SPFromPPMode ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPValue ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPRoundOffLimit ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPRoundOffNearestTo ?? 0);
                                }
                                else
                                {
                                    var value = CommonFnc.DivideNum((double)paramRow.Price,
                                        _paramStockInput?.ConFactor ?? 1.0, CompSettings.CurDecimal);
                                    newSP = CommonFnc.CalculateSPFromPPValue(value,
                                        _itemData?.tmpItemMast?.SPFromPPMode ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPValue ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPRoundOffLimit ?? 0,
                                        _itemData?.tmpItemMast?.SPFromPPRoundOffNearestTo ?? 0);
                                }
                            }

                            // The derived sales price is stored and written to column 8, the
                            // column UpdateSalePriceIfZero also fills with the sales price.
                            paramRow.SalesPrice = (decimal)newSP;
                            var salesPriceStr = CommonFnc.FormatNum(newSP, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                            OnSetGridTextRequested?.Invoke(row, 8, salesPriceStr);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Reverse calculation: a typed amount yields a new unit price. For opening balance
		/// vouchers the amount is instead taken as the net amount, and only in the beginning
		/// financial year.
		/// </summary>
		private void handleAmountChange(int row, ParamRowViewModel paramRow, string value)
        {
			if (_vchType != VoucherConstants.OP_BAL)
			{
				var currAmount = (double)paramRow.Amount;
                paramRow.Amount = (decimal)CommonFnc.Text2Dbl(value);
                if (!CommonFnc.EqualNums((double)paramRow.Amount, currAmount) && !_loadingDb)
                {
                    // Set only while the derived price is computed and written to the grid, and
                    // cleared right after.
                    _amtBeingChanged = true;
                    
                    if (_paramStockInput is { ApplyPriceOnAltUnit: true } && _paramStockInput?.AltCurUnitReq == true)
                    {
                        if (row == 0)
                        {
                            var altFreeQty = _paramStockInput?.AltFreeQty ?? 0;
                            // Unit price is the amount over the charged alternate quantity: Amount
                            // 80, AltQty 10 and AltFreeQty 2 give 80 / 8 = 10.
                            var unitPrice = CommonFnc.DivideNum((double)paramRow.Amount, (double)paramRow.AltQty - altFreeQty);
                            paramRow.AltUnitPrice = (decimal)unitPrice;
                            var altPriceStr = CommonFnc.FormatNum(unitPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                            OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE, altPriceStr);
                        }
                        else
                        {
                            var unitPrice = CommonFnc.DivideNum((double)paramRow.Amount, (double)paramRow.AltQty);
                            paramRow.AltUnitPrice = (decimal)unitPrice;
                            var altPriceStr = CommonFnc.FormatNum(unitPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                            OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE, altPriceStr);
                        }
                    }
                    else
                    {
                        if (row == 0)
                        {
	                        var mainFreeQty = _paramStockInput?.MainFreeQty ?? 0;
	                        // Row 0 is back-calculated only when its quantity exceeds the main
	                        // free quantity; otherwise its price is left as it was.
	                        if ((double)paramRow.Qty > mainFreeQty)
	                        {
		                        // Example: Amount 100, Qty 12 and MainFreeQty 2 give a Price of
		                        // 100 / 10 = 10.
		                        var unitPrice = CommonFnc.DivideNum((double)paramRow.Amount, (double)paramRow.Qty - mainFreeQty);
		                        paramRow.Price = (decimal)unitPrice;
		                        var priceStr = CommonFnc.FormatNum(unitPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
		                        OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE, priceStr);
	                        }                            
                        }
                        else
                        {
                            var unitPrice = CommonFnc.DivideNum((double)paramRow.Amount, (double)paramRow.Qty);
                            paramRow.Price = (decimal)unitPrice;
                            var priceStr = CommonFnc.FormatNum(unitPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                            OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE, priceStr);
                        }
                    }

                    _amtBeingChanged = false;
                }
			}
			else
			{
				// Outside the beginning financial year an opening balance amount edit is not
				// stored at all.
				if (CompSettings.CurFY == CompSettings.BegFY)
				{
					//data entry for opening balance is allowed.
					paramRow.NettAmount = (decimal)CommonFnc.Text2Dbl(value);
                    paramRow.Amount = paramRow.NettAmount;
				}
			}

			// Runs on every path, including when nothing changed.
			UpdateTotalAltQty();
        }

        /// <summary>
        /// Runs after quantity input. It checks the parameter combination where needed, then fills
        /// a zero sales price, MRP or unit price from item-level values and keeps the amount cell
        /// in step. An out-of-range row is ignored.
        /// </summary>
        private void UpdateSalePriceIfZero(int row)
        {
            if (row < 0 || row >= ParamRows.Count)
                return;

            var paramRow = ParamRows[row];

            // The combination check runs for non-inward entries outside dropdown mode, and for
            // sale returns when CheckDropDownQtyIn is false.
            if (!IsQtyIn())
            {
                if (!_dropdownMode)
                {
                    CheckIfParamCombinationExists(row);
                }
            }
            else if (IsSaleReturn())
            {
                if (!CheckDropDownQtyIn())
                {
                    CheckIfParamCombinationExists(row);
                }
            }

            //Update the sale price with the rate from item level,
            //incase the param level sale price is showing zero!
            //must do this only after qty is input!
            if (CommonFnc.IfZero((double)paramRow.SalesPrice))
            {
                // First pass is called with both flags false, and only while the row's sales price
                // is still zero.
                this.ReplacePurcSaleMRP(paramRow, row, false, false);
            }

            if (!_manualMode && !CommonFnc.IfZero((double)paramRow.SalesPrice))
            {
                // Second pass with both flags true runs outside manual mode when a sales price
                // exists. It is skipped for purchase-type vouchers, material receipt with tran
                // type 3, material issue with tran type 4, and whenever param BCN generation is
                // enabled.
                if (!((_vchType == VoucherConstants.PURCHASE || _vchType == VoucherConstants.PURCHASE_ORDER ||
                       _vchType == VoucherConstants.PURCHASE_QUOTATION || _vchType == VoucherConstants.PURCHASE_RETURN) ||
                      (_vchType == VoucherConstants.MATERIAL_RECEIPT && _tranType == 3) ||
                      (_vchType == VoucherConstants.MATERIAL_ISSUE && _tranType == 4)) &&
                    !_enableParamBCNGeneration)
                {
                    this.ReplacePurcSaleMRP(paramRow, row, true, true);
                }
            }

            if (!_dropdownMode)
            {
                // In dropdown mode neither default below is applied; otherwise the item MRP goes
                // to column 7 and, for inward entries, the item sales price to column 8.
                if (paramRow.MRP == decimal.Zero && CompSettings.MaintainMRPwithParam)
                {
                    paramRow.MRP = _itemMRP;
                    var mrpStr = CommonFnc.FormatNum((double)_itemMRP, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                    OnSetGridTextRequested?.Invoke(row, 7, mrpStr);
                }

                if (IsQtyIn() && paramRow.SalesPrice == decimal.Zero && CompSettings.MaintainSalesPricewithParam)
                {
                    paramRow.SalesPrice = _salesPrice;
                    var spStr = CommonFnc.FormatNum((double)_salesPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                    OnSetGridTextRequested?.Invoke(row, 8, spStr);
                }
            }

            //Update the price with the rate from item level, if that is zero
            //and also if user is allowed to input the price value in param!
            if (CompSettings.InputPriceValueForParam)
            {
                if (_paramStockInput is { ApplyPriceOnAltUnit: true })
                {
                    // Update Alt Unit Price --------------------
                    if (paramRow.AltUnitPrice == decimal.Zero && _altPrice != decimal.Zero)
                    {
                        paramRow.AltUnitPrice = _altPrice;
                        var altPriceStr = CommonFnc.FormatNum((double)_altPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
                        OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE, altPriceStr);

                        UpdateAmountInGrid(row, paramRow, (double)paramRow.AltUnitPrice);
                    }
                }
                else
                {
	                //Update Price ------------------------
	                if (paramRow.Price == decimal.Zero && _mainPrice != decimal.Zero)
	                {
		                // Main-unit counterpart: a non-zero _mainPrice fills a zero Price and the
		                // amount is recomputed with it.
		                paramRow.Price = _mainPrice;
		                var priceStr = CommonFnc.FormatNum((double)_mainPrice, CONTROL_BCN_PURC, CompSettings.CurDecimal, true, false);
		                OnSetGridTextRequested?.Invoke(row, CONTROL_PRICE, priceStr);
		                UpdateAmountInGrid(row, paramRow, (double)paramRow.Price);
	                }
                }
            }
        }

        /// <summary>
        /// Sums quantity, alternate quantity and amount over all rows and assigns each total once
        /// after the loop. With no rows all three become zero.
        /// </summary>
        private void calculateTotals()
        {
            decimal totalQty = 0;
            decimal totalAltQty = 0;
            decimal totalAmount = 0;

            foreach (var paramRow in ParamRows)
            {
                totalQty += paramRow.Qty;
                totalAltQty += paramRow.AltQty;
                totalAmount += paramRow.Amount;
            }

            TotalQty = totalQty;
            TotalAltQty = totalAltQty;
            TotalAmount = totalAmount;
        }

        #region IDataErrorInfo Implementation

        /// <summary>
        /// Reports no error for the object or for any column, so bound validation never flags a
        /// cell.
        /// </summary>
        public string Error => null;

        public string this[string columnName] => null;

        #endregion

        #region Business Logic Methods

        /// <summary>
        /// Seeds MRP, sales price and conversion factor from the row, or zeros when the row is out
        /// of range. It passes them by ref to GetAvailableQtyInRow, builds CurrentStockText from
        /// the quantities returned, and then may fill the row's MRP and price or sales price from
        /// the looked-up values.
        /// </summary>
        public void UpdateClosingStock(int row, ref double availQty)
        {
            double col1 = 0, col2 = 0, cumulAltQty = 0;
            double prevMRP = 0, prevSP = 0, conFactor = 0;

            if (row >= 0 && row < ParamRows.Count)
            {
                var paramRow = ParamRows[row];
                col1 = (double)paramRow.MRP;
                col2 = (double)paramRow.SalesPrice;
                conFactor = (double)paramRow.ConFactor;
            }

            // Taken before the lookup so the comparisons below can tell which values
            // GetAvailableQtyInRow replaced.
            prevMRP = col1;
            prevSP = col2;
            
            // Calculate available qty
            availQty = GetAvailableQtyInRow(row, ref cumulAltQty, ref col1, ref col2, ref conFactor);

            // Update current stock text
            var currStockStr = "( Cur. Stock : " + 
                               CommonFnc.FormatNum(availQty, CONTROL_BCN_PURC, CompSettings.QtyDecimal, true, false) +
                               " " + _paramStockInput?.MainCurUnitName;
            // The alternate quantity is appended only when an alternate unit is required, giving
            // "( Cur. Stock : <main qty> <main unit> ; <alt qty> <alt unit> )"; otherwise the text
            // closes after the main unit.
            if (_paramStockInput?.AltCurUnitReq == true)
            {
                currStockStr += " ; " + 
                               CommonFnc.FormatNum(cumulAltQty, CONTROL_BCN_PURC, CompSettings.QtyDecimal, true, false) +
                               " " + _paramStockInput?.AltCurUnitName + " )";
            }
            else
            {
                currStockStr += " )";
            }
            CurrentStockText = currStockStr;

            // Update MRP and SP in grid
            if (row >= 0 && row < ParamRows.Count)
            {
                var paramRow = ParamRows[row];

                // The MRP is filled only when the row's MRP is zero, MRP is kept per param, and
                // the lookup returned a non-zero MRP.
                if (CommonFnc.IfZero((double)paramRow.MRP) && CompSettings.MaintainMRPwithParam && 
                    !CommonFnc.IfZero(col1))
                {
                    paramRow.MRP = (decimal)col1;
                }

                // Both the sales price and the MRP must differ from their values before the
                // lookup. The MRP check reads the row after the fill above, so a freshly filled
                // MRP counts as a difference.
                if (CompSettings.MaintainSalesPricewithParam && 
                    !CommonFnc.equalNums(prevSP, col2, -1) && !CommonFnc.equalNums(prevMRP, (double)paramRow.MRP, -1))
                {
                    // In a sale voucher with price input outside dropdown mode, the looked-up
                    // sales price becomes the row's unit Price; otherwise it only fills a zero
                    // sales price.
                    if (_vchType == VoucherConstants.SALE && CompSettings.InputPriceValueForParam &&
                        !CommonFnc.IfZero(col2) && !_dropdownMode && _vchType != VoucherConstants.OP_BAL)
                    {
                        paramRow.Price = (decimal)col2;
                    }
                    else if (CommonFnc.IfZero((double)paramRow.SalesPrice))
                    {
                        paramRow.SalesPrice = (decimal)col2;
                    }
                }
            }
        }

        /// <summary>
        /// Overload for callers that do not need the available quantity.
        /// </summary>
        public void UpdateClosingStock(int row)
        {
            double dummyAvailQty = 0;
            UpdateClosingStock(row, ref dummyAvailQty);
        }

        /// <summary>
        /// availQty is passed by value, so the quantity computed by the ref overload is not
        /// returned to this caller.
        /// </summary>
        public void UpdateClosingStock(int row, double availQty)
        {
            UpdateClosingStock(row, ref availQty);
        }

        /// <summary>
        /// Resolves the MRP for a barcode from pending stock. With one option it is adopted if its
        /// MRP differs; with several the user is asked to pick through RequestBCNMRPPicker; with
        /// none nothing changes. Returns whether paramData was overwritten.
        /// </summary>
        public bool ShowBCNMRPWise(int row, string bcn, ref ParamStockDetails paramData)
        {
            var hasChanged = false;

            // Get MRP options for this BCN
            var bcnMrpCol = GetAllMRPForBCNFromPending(bcn);

            if (bcnMrpCol.Count == 1)
            {
                // Only one MRP for this BCN, use it
                var bcnParamData = bcnMrpCol[0];
                // With a single option, an equal MRP means no change even when its sales price or
                // quantities differ.
                if (!CommonFnc.equalNums(paramData.MRP, bcnParamData.MRP, -1))
                {
                    hasChanged = true;
                    paramData.MRP = bcnParamData.MRP;
                    paramData.SalesPrice = bcnParamData.SalesPrice;
                    paramData.MainQty = bcnParamData.MainQty;
                    paramData.AltQty = bcnParamData.AltQty;
                }
            }
            else if (bcnMrpCol.Count > 1)
            {
                // Multiple MRPs for this BCN, need to pick one
                var selectedItem = GetItemFromBCN(bcn, bcnMrpCol, paramData);
                // A cancelled or empty pick leaves paramData and the row untouched.
                if (selectedItem is not null)
                {
                    hasChanged = true;
                    paramData.MRP = selectedItem.MRP;
                    paramData.SalesPrice = selectedItem.SalesPrice;
                    paramData.MainQty = selectedItem.MainQty;
                    paramData.AltQty = selectedItem.AltQty;
                }
            }

            // The grid row is refreshed only after a change and for a valid row index.
            if (hasChanged && row >= 0 && row < ParamRows.Count)
            {
                // Update the grid row with the new MRP
                UpdateRowInGridForManualMode(row, paramData.MRP);
            }

            return hasChanged;
        }

        // Event to request BCN MRP selection from UI
        public event EventHandler<BCNMRPPickerEventArgs> RequestBCNMRPPicker;

        /// <summary>
        /// Raises RequestBCNMRPPicker synchronously and reads the handler's answer from the same
        /// args object. Returns null when no handler is attached, entry was not completed, or
        /// nothing was selected.
        /// </summary>
        private ParamStockDetails GetItemFromBCN(string bcn, List<ParamStockDetails> bcnMrpCol,
            ParamStockDetails currentParamData)
        {
            var args = new BCNMRPPickerEventArgs
            {
                BCN = bcn,
                BCNMRPOptions = bcnMrpCol,
                CurrentParamData = currentParamData,
                ItemName = ItemName,
                MCName = WarehouseName
            };

            // Raise event to request UI to show BCN MRP picker
            RequestBCNMRPPicker?.Invoke(this, args);

            // Return the selected data if entry was done
            if (args.EntryDone && args.SelectedParamData != null)
            {
                return args.SelectedParamData;
            }

            return null;
        }

        /// <summary>
        /// Builds a ParamStockDetails from the row's barcode, MRP and sales price and runs the
        /// lookup on it, then copies MRP and sales price back to the row. A row without a barcode
        /// is skipped.
        /// </summary>
        public void ShowBCNMRPWise(int row)
        {
            if (row < 0 || row >= ParamRows.Count)
                return;

            var paramRow = ParamRows[row];
            var bcn = paramRow.BarcodeNo;

            if (string.IsNullOrEmpty(bcn))
                return;

            // Create ParamStockDetails from current row data
            var paramData = new ParamStockDetails
            {
                BCN = bcn,
                MRP = (double)paramRow.MRP,
                SalesPrice = (double)paramRow.SalesPrice,
                tmpItemName = ItemName
            };

            // Show MRP selection dialog if needed
            ShowBCNMRPWise(row, bcn, ref paramData);

            // Update row data if changed
            if (paramData != null)
            {
                // Values are copied back even when the lookup changed nothing, which rewrites the
                // row's existing values.
                paramRow.MRP = (decimal)paramData.MRP;
                paramRow.SalesPrice = (decimal)paramData.SalesPrice;
            }
        }

        /// <summary>
        /// Sets Price to list price minus discount plus markup, treating Disc and Mkp as absolute
        /// amounts: 100 - 10 + 5 gives 95. Rows with a list price of zero or below keep their
        /// price.
        /// </summary>
        public void CalculateRowPrice(int row)
        {
            if (row < 0 || row >= ParamRows.Count)
                return;

            var paramRow = ParamRows[row];
            var listPrice = (double)paramRow.ListPrice;
            var disc = (double)paramRow.Disc;
            var markup = (double)paramRow.Mkp;

            if (listPrice > 0)
            {
                var price = listPrice - disc + markup;
                paramRow.Price = (decimal)price;
            }
        }

        /// <summary>
        /// Fetches every pending MRP entry for a barcode, scoped by warehouse code, voucher date
        /// and voucher code. An empty barcode returns an empty list without a lookup.
        /// </summary>
        private List<ParamStockDetails> GetAllMRPForBCNFromPending(string bcn)
        {
            if (string.IsNullOrEmpty(bcn))
                return new List<ParamStockDetails>();

            // Input mode 2 marks the lookup as a rate-difference bill.
            var isRateDifBill = _inputMode == 2;

			try
			{
				// The repository is resolved from ServiceRegistry on every call.
				var masterServiceRepository = ServiceRegistry.Resolve<IMasterServiceRepository>();

				return masterServiceRepository.getAllMRPForBCN(bcn, _mcCode, _vchDate, _tmpVchCode, isRateDifBill);
			}
            catch (Exception)
            {
                // Any failure yields an empty list, which ShowBCNMRPWise treats as having no
                // options, so nothing changes.
                return new System.Collections.Generic.List<ParamStockDetails>();
			}

        }

		#endregion
    }
}
