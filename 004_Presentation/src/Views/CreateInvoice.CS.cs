/*
 * Handles per-row pricing on an invoice-entry page. It folds a row's parameter-wise stock
 * allocations (ParamStockEntries) back into its quantity, MRP, sales price, discount, markup, list
 * price and taxable amount, and it lets a row be priced per alternate unit.
 * ProcessMultiParamStockResult reads the entries and writes grid cells through setGridTextAndApply
 * or SetGridText. It then refreshes discount, markup and amount cells and asks the view model to
 * recalculate totals. ToggleAltUnitPricingForRow validates the row and flips PriceOnAltUnit,
 * SeedAltUnitPricingForRow sets that flag from the item's default price basis, and
 * ApplyAltUnitPricingForRow turns the alternate-unit price into a main-unit List Price while
 * _applyingAltUnitPrice is raised. getPriceFromSubDetails and updatePriceFromSubDetails convert a
 * price between units and push it into the price cell after a tax-inclusive split.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Microsoft.Win32;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class CreateInvoice : Page
    {
        #region Alternate unit pricing (Alt+W)

        /// <summary>
        /// Rebuilds a row after a parameter stock pick. oldMRP is compared at the end to decide
        /// whether totals need another recalculation. qtyIn suppresses repricing from MRP or sales
        /// price. qtyMismatch and altQtyMismatch make the rate come from quantities.
        /// paramWindowListAmount is divided instead of the taxable total when discounts and markups
        /// agree across entries. changed forces the param amount onto the row even when it already
        /// has one.
        /// </summary>
        private void ProcessMultiParamStockResult(int p_Row,
            CreateInvoiceViewModel.ItemViewModel item,
            double oldMRP,
            bool qtyIn,
            bool qtyMismatch = false,
            bool altQtyMismatch = false,
            double paramWindowListAmount = 0,
            bool changed = false)
        {
            // With no entries the method returns at once, so even a changed oldMRP does not
            // trigger a totals recalculation.
            List<ParamStockDetails> paramStockEntries = item.ParamStockEntries;
            if (paramStockEntries == null || paramStockEntries.Count == 0)
                return;

            // Free quantity is counted only when the company setting and the voucher-type check
            // both allow it; otherwise both free quantities stay zero and nothing is subtracted
            // below.
            bool freeQty = CompSettings.EnableFreeQty && VchHelper.checkToUseFreeQtyOrNot(_vchType);
            // The main free qty falls back from FreeQtyMainUnit to FreeQty to 0, and the alt free
            // qty falls back to the main one. Example: FreeQtyMainUnit null, FreeQty 2 and
            // FreeQtyAltUnit null give 2 for both.
            double freeQtyMain = freeQty ? (item.ItemDescInfo?.FreeQtyMainUnit ?? item.ItemDescInfo?.FreeQty ?? 0) : 0;
            double freeQtyAlt = freeQty ? (item.ItemDescInfo?.FreeQtyAltUnit ?? freeQtyMain) : 0;

            // Only recompute the qty cell from the param entries when the operator left it blank.
            if (Math.Abs(item.Qty) < 0.0001)
            {
                // These totals cover every entry and are local to the blank-qty case; the later
                // price block sums the entries again on its own.
                double totalMainQty = 0;
                double totalAltQty = 0;
                foreach (ParamStockDetails param in paramStockEntries)
                {
                    totalMainQty += param.MainQty;
                    totalAltQty += param.AltQty;
                }

                // The row counts as alt-unit only when the item requires an alt unit and the row's
                // unit matches the alt unit name case-insensitively; AltUnitName is preferred over
                // AltUnit.
                string altUnitForLookup = item.tmpItemMast?.AltUnitName ?? item.tmpItemMast?.AltUnit;
                bool rowInAltUnit = item.tmpItemMast != null
                                    && item.tmpItemMast.AltUnitReq
                                    && string.Equals(item.Unit, altUnitForLookup, StringComparison.OrdinalIgnoreCase);
                if (rowInAltUnit)
                {
                    // The absolute total is taken before free qty is removed. Example: alt entries
                    // 10 and 5 with 3 free write 12 into the qty cell. In this branch item.AltQty
                    // is not touched.
                    setGridTextAndApply(p_Row, 5, CommonFnc.FormatNum(Math.Abs(totalAltQty) - freeQtyAlt, CONTROL_COSTPRICE, CompSettings.QtyDecimal, true));
                }
                else
                {
                    // The main-unit row writes main qty less free qty into the cell and stores the
                    // alt total straight on the item rather than through a grid cell.
                    setGridTextAndApply(p_Row, 5, CommonFnc.FormatNum(Math.Abs(totalMainQty) - freeQtyMain, CONTROL_COSTPRICE, CompSettings.QtyDecimal, true));
                    item.AltQty = Math.Abs(totalAltQty) - freeQtyAlt;
                }
            }

            // Only the row-level MRP / SalesPrice / Qty overwrite what the operator saw in the cell; the
            // Taxable Amt + Price recompute always has to run because it's the only way the Price cell learns
            // the param pick rescaled the rate.
            if (paramStockEntries.Count > 0)
            {
                // The first entry is only used to gate the sales-price average on a non-zero
                // SalesPrice.
                ParamStockDetails firstItem = paramStockEntries[0];

                // MRP becomes a MainQty-weighted average. Example: MRP 100 on 2 units and 130 on 1
                // unit give 330 / 3 = 110. If the quantities sum to zero, the item keeps its MRP.
                if (CompSettings.MaintainMRPwithParam)
                {
                    double totalMRP = 0;
                    double totalMRPQty = 0;
                    foreach (ParamStockDetails ps in paramStockEntries)
                    {
                        totalMRP += ps.MRP * ps.MainQty;
                        totalMRPQty += ps.MainQty;
                    }

                    if (totalMRPQty != 0)
                        item.ItemMRP = totalMRP / totalMRPQty;
                }

                // Sales price uses the same weighting, but it is skipped when the first entry's
                // SalesPrice is zero, even if later entries carry a price.
                if (CompSettings.MaintainSalesPricewithParam)
                {
                    double totalSalesPrice = 0;
                    double totalSalesPriceQty = 0;
                    foreach (ParamStockDetails ps in paramStockEntries)
                    {
                        totalSalesPrice += ps.SalesPrice * ps.MainQty;
                        totalSalesPriceQty += ps.MainQty;
                    }

                    if (totalSalesPriceQty != 0 && firstItem.SalesPrice != 0)
                        item.SalesPrice = totalSalesPrice / totalSalesPriceQty;
                }

                // Both flags start true, so when param discount or markup handling is off they
                // count as uniform for the price choice below. ifUpdatedItemAmt records whether
                // the taxable amount was overwritten from the param total, and it is checked again
                // at the end.
                bool discPercAsStr = true;
                bool markupPercAsStr = true;
                bool ifUpdatedItemAmt = false;
                bool itemwiseDisc = viewModel?.VchConfig?.ItemwiseDiscount == true;
                bool itemwiseMarkup = viewModel?.VchConfig?.ItemwiseMarkup == true;
                // Discounts are copied from the entries only when param discounts are enabled and
                // the voucher uses itemwise discount.
                if (CompSettings.EnableParamDisc && viewModel?.VchConfig?.ItemwiseDiscount == true)
                {
                    DSMastDTO discStructMast = MasterHelper.GetDiscountStructDetails(item.DiscountStructure ?? "");
                    // In this method a basis of 0 is handled as an amount (entries summed, DiscAmt
                    // shown with currency decimals); any other basis is handled as a percent.
                    int discStructBasis = GetValidDiscountBasis(item.DiscountStructure ?? "", out int discStructBasisIdx);
                    bool isValidDiscStruct = (discStructMast != null && discStructMast.DSType != 0);
                    string prevDiscStr = null;
                    // Each entry's discount text is compared with the first. The DiscountStr is
                    // used when the structure is valid and the text is non-empty, otherwise
                    // Discount.ToString(). The first difference clears discPercAsStr and ends the
                    // loop. Example: "5", "5", "7.5" stops at the third entry.
                    for (int pe = 0; pe < paramStockEntries.Count; pe++)
                    {
                        string discForComp = (isValidDiscStruct && !string.IsNullOrEmpty(paramStockEntries[pe].DiscountStr)) ? paramStockEntries[pe].DiscountStr : paramStockEntries[pe].Discount.ToString();

                        if (pe == 0)
                            prevDiscStr = discForComp;

                        if (prevDiscStr != discForComp)
                        {
                            discPercAsStr = false;
                            break;
                        }
                    }

                    // For a simple structure with uniform entries, percent basis copies the first
                    // entry's discount into both DiscountPercent and Discount. Amount basis sums
                    // the entries, so two entries of 10 give 20. A zero result leaves the item
                    // unchanged.
                    if (discStructMast?.DSType == (int)DiscountStructType.Simple)
                    {
                        if (discPercAsStr)
                        {
                            if (discStructBasis != 0)
                            {
                                double discPerc = paramStockEntries[0].Discount;
                                if (!CommonFnc.IfZero(discPerc))
                                {
                                    item.DiscountPercent = discPerc;
                                    item.Discount = discPerc;
                                }
                            }
                            else
                            {
                                double discAmt = 0;
                                foreach (ParamStockDetails ps in paramStockEntries)
                                    discAmt += ps.Discount;

                                if (!CommonFnc.IfZero(discAmt))
                                {
                                    item.Discount = discAmt;
                                }
                            }
                        }
                    }
                    else if (discStructMast != null && discPercAsStr)
                    {
                        // Compound disc struct, every param row picked the same compound discount path.
                        // Copy the per-row DiscountStr verbatim onto the item, same as single-disc copies
                        // the per-row Discount value.
                        if (!CommonFnc.BlankCompDiscStr(prevDiscStr))
                            item.CompoundDiscount = prevDiscStr;
                    }
                }

                // Markup mirrors the discount block: same gate on settings, same uniformity test
                // using MarkupStr or Markup, and the same copy rules onto MarkupPercent, Markup or
                // CompoundMarkup.
                if (CompSettings.EnableParamMarkup && viewModel?.VchConfig?.ItemwiseMarkup == true)
                {
                    DSMastDTO markupStructMast = MasterHelper.GetMarkupStructDetails(item.MarkupStructure ?? "");
                    int markupStructBasis = GetValidMarkupBasis(item.MarkupStructure ?? "", out int markupStructBasisIdx);
                    bool isValidMarkupStruct = (markupStructMast != null && markupStructMast.DSType != 0);
                    string prevMarkupStr = null;
                    for (int pe = 0; pe < paramStockEntries.Count; pe++)
                    {
                        string markupForComp = (isValidMarkupStruct && !string.IsNullOrEmpty(paramStockEntries[pe].MarkupStr)) ? paramStockEntries[pe].MarkupStr : paramStockEntries[pe].Markup.ToString();

                        if (pe == 0)
                            prevMarkupStr = markupForComp;

                        if (prevMarkupStr != markupForComp)
                        {
                            markupPercAsStr = false;
                            break;
                        }
                    }

                    // For a simple markup structure with uniform entries, percent basis copies the
                    // first entry's markup and amount basis sums every entry's markup. A zero
                    // result is not written.
                    if (markupStructMast?.DSType == (int)DiscountStructType.Simple)
                    {
                        if (markupPercAsStr)
                        {
                            if (markupStructBasis != 0)
                            {
                                double markupPerc = paramStockEntries[0].Markup;
                                if (!CommonFnc.IfZero(markupPerc))
                                {
                                    item.MarkupPercent = markupPerc;
                                    item.Markup = markupPerc;
                                }
                            }
                            else
                            {
                                double markupAmt = 0;
                                foreach (ParamStockDetails ps in paramStockEntries)
                                    markupAmt += ps.Markup;

                                if (!CommonFnc.IfZero(markupAmt))
                                {
                                    item.Markup = markupAmt;
                                }
                            }
                        }
                    }
                    else if (markupStructMast != null && markupPercAsStr)
                    {
                        // Any other markup structure takes the shared compound text only when it
                        // is not blank, so a blank string never overwrites CompoundMarkup.
                        if (!CommonFnc.BlankCompDiscStr(prevMarkupStr))
                            item.CompoundMarkup = prevMarkupStr;
                    }
                }

                // Stays 0 unless per-parameter price input is on, which keeps the final taxable
                // re-check at the end inert in the other mode.
                double totalPTaxableAmt = 0;
                // In price-input mode the row amount is the sum of the entry amounts, and the
                // summed quantities become the divisors for the per-unit rate.
                if (CompSettings.InputPriceValueForParam)
                {
                    double totalMainQty = 0;
                    double totalAltQty = 0;
                    foreach (ParamStockDetails ps in paramStockEntries)
                    {
                        totalPTaxableAmt += ps.Amount;
                        totalMainQty += ps.MainQty;
                        totalAltQty += ps.AltQty;
                    }

                    // The free quantity carries no price, so leave it out before deriving the rate.
                    totalMainQty -= freeQtyMain;
                    // Example: 10 main units with 2 free leave 8 billed; a 400 total then gives a
                    // rate of 50 through CalcParamPriceFromQty.
                    totalAltQty -= freeQtyAlt;

                    // The param allocation total becomes the row amount only after an edit, or when the row has
                    // no amount yet.
                    bool userEditedQty = changed || CommonFnc.IfZero(item.Amount);
                    // The param total is skipped when the row already equals it or when the total
                    // is zero, so a zero allocation never wipes an existing amount.
                    if (userEditedQty
                        && !EqualNums(item.Amount, totalPTaxableAmt)
                        && !CommonFnc.IfZero(totalPTaxableAmt))
                    {
                        // The same formatted total goes into both the nett and taxable cells, and
                        // TaxableAmt is set on the item directly rather than through the apply
                        // path.
                        grdItem.SetGridText(p_Row, CONTROL_NETTAMT, totalPTaxableAmt.ToString($"F{CompSettings.CurDecimal}"));
                        item.TaxableAmt = totalPTaxableAmt;
                        grdItem.SetGridText(p_Row, CONTROL_TAXABLEAMT, totalPTaxableAmt.ToString($"F{CompSettings.CurDecimal}"));
                        ifUpdatedItemAmt = true;

                        double itemPrice = 0;

                        // On a quantity mismatch the rate is rebuilt from quantities. Without
                        // param discount or markup it is the taxable total over billed qty. With
                        // them, uniform entries on an itemwise voucher divide the list amount from
                        // the param window instead, so the result is a pre-discount list rate.
                        if (qtyMismatch || altQtyMismatch)
                        {
                            if ((!CompSettings.EnableParamDisc && !CompSettings.EnableParamMarkup))
                            {
                                itemPrice = CalcParamPriceFromQty(item, totalPTaxableAmt, totalMainQty, totalAltQty);
                            }
                            else
                            {
                                if (discPercAsStr && markupPercAsStr && (itemwiseDisc || itemwiseMarkup))
                                {
                                    itemPrice = CalcParamPriceFromQty(item, paramWindowListAmount, totalMainQty, totalAltQty);
                                }
                                else
                                {
                                    itemPrice = CalcParamPriceFromQty(item, totalPTaxableAmt, totalMainQty, totalAltQty);
                                }
                            }

                            // Itemwise discount or markup vouchers keep the rate as ListPrice,
                            // which is written to the price cell further down; other vouchers push
                            // it through the price cell's apply logic at once.
                            if (itemwiseDisc || itemwiseMarkup)
                                item.ListPrice = itemPrice;
                            else
                                setGridTextAndApply(p_Row, CONTROL_PRICE, itemPrice.ToString($"F{CompSettings.CurDecimal}"));
                        }
                        else
                        {
                            // Without a mismatch and without param discount or markup, the typed
                            // Price is copied to ListPrice unchanged.
                            if ((!CompSettings.EnableParamDisc && !CompSettings.EnableParamMarkup))
                            {
                                // Derived TaxableAmt left item.Price untouched, so bank the typed price as-is.
                                if (itemwiseDisc || itemwiseMarkup)
                                    item.ListPrice = item.Price;
                            }
                            else
                            {
                                // With param discount or markup on, uniform entries use the list
                                // amount and mixed entries use the taxable total. The rate is kept
                                // only as ListPrice on itemwise vouchers.
                                if (discPercAsStr && markupPercAsStr)
                                {
                                    itemPrice = CalcParamPriceFromQty(item, paramWindowListAmount, totalMainQty, totalAltQty);
                                }
                                else
                                {
                                    itemPrice = CalcParamPriceFromQty(item, totalPTaxableAmt, totalMainQty, totalAltQty);
                                }

                                if (itemwiseDisc || itemwiseMarkup)
                                    item.ListPrice = itemPrice;
                            }
                        }
                    }
                }

                // Repricing from MRP or sales price runs only when qtyIn is false, price-input
                // mode is off, at least one maintain setting is on, and the voucher is one of the
                // listed sales-side types.
                if (!qtyIn && !CompSettings.InputPriceValueForParam)
                {
                    if (CompSettings.MaintainMRPwithParam || CompSettings.MaintainSalesPricewithParam)
                    {
                        if ((_vchType == (short)VchType.Sales && viewModel.TranType == (int)SalesTranTypes.Invoice)
                            || (_vchType == (short)VchType.SalesOrder && viewModel.TranType == (int)SalesOrderTranTypes.Invoice)
                            || _vchType == (short)VchType.DebitNote
                            || _vchType == (short)VchType.SalesChallan)
                        {
                            // MRP is used only when MakeMRPAsSalePrice is set and sales price is
                            // not kept per param. The price is scaled by tmpMainUCFactor, read as
                            // 1 when zero. Example: 25 with factor 12 gives 300.
                            double priceSvr = (CompSettings.MakeMRPAsSalePrice && !CompSettings.MaintainSalesPricewithParam) ? item.ItemMRP : item.SalesPrice;
                            if (!CommonFnc.IfZero(priceSvr))
                            {
                                double ucFactor = item.tmpMainUCFactor != 0 ? item.tmpMainUCFactor : 1;
                                double priceFound = priceSvr * ucFactor;
                                item.Price = priceFound;
                                // SetGridText does not apply the value, so item.Price is assigned
                                // explicitly just above. Totals are recalculated right after.
                                grdItem.SetGridText(p_Row, CONTROL_PRICE, priceFound.ToString($"F{CompSettings.CurDecimal}"));

                                if (viewModel?.VchConfig?.ItemwiseDiscount == true || viewModel?.VchConfig?.ItemwiseMarkup == true)
                                    item.ListPrice = priceFound;
                                viewModel.calculateTotals(true);
                            }
                        }
                    }
                }

                // After the values settle, the discount and markup cells refresh first and the
                // amount afterwards. Price-input mode without itemwise discount or markup skips
                // UpdateAmtInGrid because the taxable amount already came from the param total.
                bool updAmt = viewModel?.VchConfig?.ItemwiseDiscount == true;
                bool updMarkup = viewModel?.VchConfig?.ItemwiseMarkup == true;

                if (updAmt)
                    UpdateDiscountValInGrid(p_Row, item);

                if (updMarkup)
                    UpdateMarkupValInGrid(p_Row, item);

                if (updAmt || updMarkup)
                    UpdateAmtAfterDiscMarkupChange(p_Row, item);
                else if (!CompSettings.InputPriceValueForParam)
                    UpdateAmtInGrid(p_Row, item);

                if (CompSettings.EnableParamDisc)
                {
                    // The DESC cell must reflect whatever disc struct the row ends up with.
                    // Rows with a valid compound master render the Compound prefix template
                    // from CompoundDiscount; rows without one render the value-based percent
                    // or amount from Discount/DiscAmt.
                    if (viewModel?.VchConfig?.ItemwiseDiscount == true)
                    {
                        DSMastDTO masterDisc = MasterHelper.GetDiscountStructDetails(item.DiscountStructure ?? "");
                        if (masterDisc != null && (masterDisc.DSType == (int)DiscountStructType.Compound
                                                || masterDisc.DSType == (int)DiscountStructType.Compulsory))
                        {
                            grdItem.SetGridText(p_Row, CONTROL_DISCOUNT, item.CompoundDiscount ?? "");
                        }
                        else
                        {
                            // Basis 0 shows the absolute DiscAmt with currency decimals; any other
                            // basis shows the absolute Discount with itemwise-discount decimals.
                            int discStructBasis = GetValidDiscountBasis(item.DiscountStructure ?? "", out int discStructBasisIdx);
                            string valueStr = discStructBasis == 0
                                ? CommonFnc.FormatNum(Math.Abs(item.DiscAmt), CONTROL_MARGIN, CompSettings.CurDecimal, true)
                                : CommonFnc.FormatNum(Math.Abs(item.Discount), CONTROL_MARGIN, CompSettings.ItemwiseDiscDecimal, true);
                            grdItem.SetGridText(p_Row, CONTROL_DISCOUNT, valueStr);
                        }
                    }
                }

                if (CompSettings.EnableParamMarkup)
                {
                    if (viewModel?.VchConfig?.ItemwiseMarkup == true)
                    {
                        // The markup cell follows the same rule: compound and compulsory
                        // structures show CompoundMarkup, others show MarkupAmt or Markup by
                        // basis.
                        DSMastDTO masterMarkup = MasterHelper.GetMarkupStructDetails(item.MarkupStructure ?? "");
                        if (masterMarkup != null && (masterMarkup.DSType == (int)DiscountStructType.Compound
                                                  || masterMarkup.DSType == (int)DiscountStructType.Compulsory))
                        {
                            grdItem.SetGridText(p_Row, CONTROL_MARKUP, item.CompoundMarkup ?? "");
                        }
                        else
                        {
                            int markupStructBasis = GetValidMarkupBasis(item.MarkupStructure ?? "", out int markupStructBasisIdx);
                            string valueStr = markupStructBasis == 0
                                ? CommonFnc.FormatNum(Math.Abs(item.MarkupAmt), CONTROL_MARGIN, CompSettings.CurDecimal, true)
                                : CommonFnc.FormatNum(Math.Abs(item.Markup), CONTROL_MARGIN, CompSettings.ItemwiseDiscDecimal, true);
                            grdItem.SetGridText(p_Row, CONTROL_MARKUP, valueStr);
                        }
                    }
                }

                if (viewModel?.VchConfig?.ItemwiseDiscount == true || viewModel?.VchConfig?.ItemwiseMarkup == true)
                {
                    // A zero or negative ListPrice leaves the price cell as it was.
                    if (item.ListPrice > 0)
                        grdItem.SetGridText(p_Row, CONTROL_PRICE, CommonFnc.FormatNum(item.ListPrice, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
                }

                // If the grid updates above left TaxableAmt different from the param total, the
                // total is written again to both cells and to the item.
                if (ifUpdatedItemAmt && !EqualNums(item.TaxableAmt, totalPTaxableAmt))
                {
                    grdItem.SetGridText(p_Row, CONTROL_NETTAMT, totalPTaxableAmt.ToString($"F{CompSettings.CurDecimal}"));
                    item.TaxableAmt = totalPTaxableAmt;
                    grdItem.SetGridText(p_Row, CONTROL_TAXABLEAMT, totalPTaxableAmt.ToString($"F{CompSettings.CurDecimal}"));
                }
            }

            // This can be a second recalculation after the one in the repricing block; it runs
            // whenever MRP moved by more than 0.0001 from oldMRP.
            if (Math.Abs(oldMRP - item.ItemMRP) > 0.0001)
            {
                viewModel.calculateTotals(true);
            }

            return;
        }

        /// <summary>
        /// Divides by alt qty for an alt-unit row and by main qty otherwise, and returns 0 on a
        /// zero divisor. Example: 600 over 4 alt units gives 150.
        /// </summary>
        private double CalcParamPriceFromQty(CreateInvoiceViewModel.ItemViewModel item, double amount, double mainQty, double altQty)
        {
            string altUnitForCheck = item.tmpItemMast?.AltUnitName ?? item.tmpItemMast?.AltUnit;
            if (item.tmpItemMast != null && item.tmpItemMast.AltUnitReq
                && string.Equals(item.Unit, altUnitForCheck, StringComparison.OrdinalIgnoreCase))
            {
                if (altQty == 0)
                    return 0;

                return amount / altQty;
            }

            if (mainQty == 0)
                return 0;

            return amount / mainQty;
        }

        /// <summary>
        /// True for the listed voucher constants, for DespatchAdvice unless tranType is 4, and for
        /// RepairIssue only with the RepairIssue tran type; every other voucher gives false.
        /// </summary>
        private bool IsQtyInVoucher(int vchType, int tranType)
        {
            if (vchType == VoucherConstants.OP_BAL || vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.PRODUCTION || vchType == VoucherConstants.UNASSEMBLE || vchType == VoucherConstants.PURCHASE_ORDER || vchType == VoucherConstants.PURCHASE_QUOTATION || vchType == VoucherConstants.PURCHASE_INDENT)
                return true;
            else if (vchType == (short)VchType.DespatchAdvice)
                return !(tranType == 4);
            else if (vchType == (short)VchType.RepairIssue)
                return tranType == (int)IssueReceiptTranTypes.RepairIssue;

            return false;
        }

        private void updateConfiguredPIRValuesStub(double value, bool taxInclPrice, bool blockTaxIncl)
        {
        }

        private void updateDiscountValInGridStub(int p_Row)
        {
        }

        private void updateMarkupValInGridStub(int p_Row)
        {
        }

        /// <summary>
        /// Alt+W handler. Each refusal writes a trace line and shows a warning: bad row index, no
        /// item or master, no usable alt unit (setting off, not required, blank, or equal to the
        /// main unit), or a row already in the alt unit.
        /// </summary>
        private void ToggleAltUnitPricingForRow(int p_Row)
        {
            if (viewModel == null || p_Row < 0 || p_Row >= viewModel.Items.Count)
            {
                MarginTraceLog.Write($"Alt+W REFUSED: bad row index {p_Row} " +
                                     $"(items={viewModel?.Items?.Count})");
                PopupService.Instance.ShowWarning("Alternate Unit Price", "Place the cursor on an item row first.");
                return;
            }

            CreateInvoiceViewModel.ItemViewModel itemVm = viewModel.Items[p_Row];
            Controller.DTOs.ItemDTO itemMast = itemVm?.tmpItemMast;

            if (itemVm == null || string.IsNullOrWhiteSpace(itemVm.ItemName) || itemMast == null)
            {
                MarginTraceLog.Write($"Alt+W REFUSED: no item on row {p_Row} " +
                                     $"(itemName='{itemVm?.ItemName}', itemMast=" +
                                     $"{(itemMast == null ? "null" : "ok")})");
                PopupService.Instance.ShowWarning("Alternate Unit Price", "Select an item on this row first.");
                return;
            }

            string altUnit = itemMast.AltUnitName ?? itemMast.AltUnit ?? "";
            string mainUnit = itemMast.MainUnitName ?? itemMast.MainUnit ?? "";
            if (!CompSettings.AlternateUnit || !itemMast.AltUnitReq
                || string.IsNullOrWhiteSpace(altUnit)
                || CommonFnc.CompareStr(altUnit, mainUnit) == 0)
            {
                MarginTraceLog.Write($"Alt+W REFUSED: no usable alternate unit - " +
                                     $"CompSettings.AlternateUnit={CompSettings.AlternateUnit} " +
                                     $"AltUnitReq={itemMast.AltUnitReq} " +
                                     $"altUnit='{altUnit}' mainUnit='{mainUnit}'");
                PopupService.Instance.ShowWarning("Alternate Unit Price", "Main and Alternate Unit are same");
                return;
            }

            // A row entered in the alt unit already prices per alt unit, so toggling would have no
            // meaning there.
            if (CommonFnc.CompareStr(itemVm.Unit, altUnit) == 0)
            {
                MarginTraceLog.Write($"Alt+W REFUSED: row already entered in the alt unit " +
                                     $"(rowUnit='{itemVm.Unit}' altUnit='{altUnit}')");
                PopupService.Instance.ShowWarning(
                    "Alternate Unit Price",
                    $"This row is already being entered in {altUnit}, so the price is per {altUnit} already.");
                return;
            }

            // A second Alt+W turns the flag off. Turning it off does not rewrite the price cell,
            // because ApplyAltUnitPricingForRow returns at once when the flag is false.
            itemVm.PriceOnAltUnit = !itemVm.PriceOnAltUnit;

            // Column 9 and the alt-unit column are highlighted while the flag is on and cleared
            // when it is off.
            grdItem.SetCellHighlight(p_Row, 9, itemVm.PriceOnAltUnit);
            grdItem.SetCellHighlight(p_Row, CONTROL_ALTUNIT, itemVm.PriceOnAltUnit);

            MarginTraceLog.Banner($"Alt+W pressed on row {p_Row}");
            MarginTraceLog.Write($"Alt+W item='{itemVm.ItemName}' PriceOnAltUnit is now {itemVm.PriceOnAltUnit} " +
                                 $"(unit={itemVm.Unit}, altUnit={altUnit}) " +
                                 $"Qty={itemVm.Qty} AltQty={itemVm.AltQty} ConFactor={itemVm.ConFactor} " +
                                 $"ListPrice={itemVm.ListPrice} PriceAltUnit={itemVm.PriceAltUnit}");

            // Only a log note; with a zero PriceAltUnit the apply step below leaves the row
            // unchanged.
            if (itemVm.PriceOnAltUnit && CommonFnc.IfZero(itemVm.PriceAltUnit))
            {
                MarginTraceLog.Write("Alt+W NOTE: PriceAltUnit is 0, so ApplyAltUnitPricingForRow will " +
                                     "return without changing anything. Type a price into the List Price " +
                                     "cell and it will be read as a per-alt-unit price.");
            }


            ApplyAltUnitPricingForRow(p_Row, itemVm);
        }

        /// <summary>
        /// Sets the initial flag without applying a price. It is true only when the alt-unit
        /// setting is on, the item requires an alt unit with a non-blank name, the row is not in
        /// that unit, and the default price basis is AltUnit. Unlike the toggle, it does not
        /// compare alt and main unit names.
        /// </summary>
        private void SeedAltUnitPricingForRow(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (itemVm == null)
                return;

            Controller.DTOs.ItemDTO itemMast = itemVm.tmpItemMast;
            string altUnit = itemMast?.AltUnitName ?? itemMast?.AltUnit ?? "";

            bool rateIsOnAltUnit = itemMast != null && CompSettings.AlternateUnit && itemMast.AltUnitReq
                                     && !string.IsNullOrWhiteSpace(altUnit)
                                     && CommonFnc.CompareStr(itemVm.Unit, altUnit) != 0;

            itemVm.PriceOnAltUnit = rateIsOnAltUnit
                                     && CommonFnc.GetDefaultPricesAppliedOn(itemMast, _vchType,
                                            viewModel?.TranType ?? 0) == (int)PriceAppliedOn.AltUnit;

            grdItem.SetCellHighlight(p_Row, 9, itemVm.PriceOnAltUnit);
            grdItem.SetCellHighlight(p_Row, CONTROL_ALTUNIT, itemVm.PriceOnAltUnit);
        }

        private void ApplyAltUnitPricingForRow(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (itemVm == null || !itemVm.PriceOnAltUnit)
                return;

            // The alternate-currency price is used when the transaction currency is an alternate
            // currency; a zero price leaves the row untouched.
            double altPrice = CommonFnc.alternateCurrency(viewModel?.TranCurSymbol)
                              ? itemVm.PriceAltUnitAltCur
                              : itemVm.PriceAltUnit;
            if (CommonFnc.IfZero(altPrice))
                return;

            // Factor = (billed alt-unit qty) / (billed main-unit qty) for this row, free qty excluded;
            // falls back to the conversion factor when either billed qty is zero.
            double billedMainQty = GetBilledQty(itemVm.Qty, itemVm.ItemDescInfo?.FreeQty ?? 0);
            double billedAltQty = GetBilledQty(itemVm.AltQty, itemVm.ItemDescInfo?.FreeQtyAltUnit ?? 0);
            // Example: Qty 10 and AltQty 120 with no free qty give factor 12, so an alt price of 5
            // becomes 60. If either billed qty is zero, the row ConFactor is used when positive,
            // else the master's, else 0, which ends the method.
            double factor = (CommonFnc.IfZero(billedMainQty) || CommonFnc.IfZero(billedAltQty))
                            ? (itemVm.ConFactor > 0 ? itemVm.ConFactor : (itemVm.tmpItemMast?.ConFactor ?? 0))
                            : CommonFnc.DivideNum(billedAltQty, billedMainQty);
            if (CommonFnc.IfZero(factor))
                return;

            // Rounded to currency decimals before formatting so the cell and the log show the same
            // value.
            double mainUnitPrice = Math.Round(altPrice * factor, CompSettings.CurDecimal);

            MarginTraceLog.Write($"AltUnitPrice item='{itemVm.ItemName}' altPrice={altPrice} x factor={factor} " +
                                 $"(billedMain={billedMainQty} billedAlt={billedAltQty}, " +
                                 $"{(CommonFnc.IfZero(billedMainQty) || CommonFnc.IfZero(billedAltQty) ? "master ConFactor" : "row's own AltQty/Qty ratio")}) " +
                                 $"=> mainUnitPrice={mainUnitPrice} written into the List Price cell");

            // The flag is raised only while the price cell is written, and the finally block
            // lowers it even if the write throws.
            _applyingAltUnitPrice = true;
            try
            {
                setGridTextAndApply(p_Row, CONTROL_PRICE, CommonFnc.FormatNum(mainUnitPrice, CONTROL_MARGIN, CompSettings.CurDecimal, true));
            }
            finally
            {
                _applyingAltUnitPrice = false;
            }
        }

        /// <summary>
        /// When the default price basis is AltUnit and the item requires an alt unit, salesPrice is
        /// per alt unit: it is rounded, then multiplied by conFactor, and that main price is not
        /// rounded again. Otherwise the rounded value is the main price and the alt price is
        /// DivideNum of it by conFactor. Example: 5.004 with 2 decimals and factor 12 gives 5.00
        /// and 60.
        /// </summary>
        private double getPriceFromSubDetails(Controller.DTOs.ItemDTO itemMast, double salesPrice, double conFactor, out double priceAltUnit)
        {
            bool rateIsOnAltUnit = itemMast != null && itemMast.AltUnitReq
                                     && CommonFnc.GetDefaultPricesAppliedOn(itemMast, _vchType,
                                            viewModel?.TranType ?? 0) == (int)PriceAppliedOn.AltUnit;

            double priceEntered;
            if (rateIsOnAltUnit)
            {
                priceAltUnit = Math.Round(salesPrice, CompSettings.CurDecimal);
                priceEntered = priceAltUnit * conFactor;
            }
            else
            {
                priceEntered = Math.Round(salesPrice, CompSettings.CurDecimal);
                priceAltUnit = CommonFnc.DivideNum(priceEntered, conFactor);
            }

            return priceEntered;
        }

        /// <summary>
        /// Stores the alt price in the alternate-currency or normal field only when the basis is
        /// AltUnit and the row unit differs from AltUnitName. It then splits the price for
        /// tax-inclusive pricing before writing the cell.
        /// </summary>
        private void updatePriceFromSubDetails(int p_Row, double p_Price, double p_PriceAltUnit, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            Controller.DTOs.ItemDTO itemMast = itemVm?.tmpItemMast;
            if (itemMast == null)
                return;

            bool isAlternateCurrency = CommonFnc.alternateCurrency(viewModel?.TranCurSymbol);
            if (CommonFnc.GetDefaultPricesAppliedOn(itemMast, _vchType, viewModel?.TranType ?? 0) == (int)PriceAppliedOn.AltUnit
                && CommonFnc.CompareStr(itemVm.Unit, itemMast.AltUnitName) != 0)
            {
                if (isAlternateCurrency)
                    itemVm.PriceAltUnitAltCur = p_PriceAltUnit;
                else
                    itemVm.PriceAltUnit = p_PriceAltUnit;
            }

            double p_SplitPrice = p_Price;
            bool updatedAsPerTaxIncl = false;
            // m_PriceUpdatedAsPerTaxIncl is only ever set true here, never cleared, if either
            // split reports an update.
            SplitPriceForItemTaxInclPrice(p_Row, itemVm, ref p_SplitPrice, ref updatedAsPerTaxIncl);
            if (updatedAsPerTaxIncl)
                m_PriceUpdatedAsPerTaxIncl = true;

            // A row entered in the alt unit replaces the main split price with the alt price and
            // splits that again.
            if (CompSettings.AlternateUnit && itemMast.AltUnitReq
                && CommonFnc.CompareStr(itemMast.AltUnitName, itemVm.Unit) == 0)
            {
                p_SplitPrice = p_PriceAltUnit;
                bool altUpdatedAsPerTaxIncl = false;
                SplitPriceForItemTaxInclPrice(p_Row, itemVm, ref p_SplitPrice, ref altUpdatedAsPerTaxIncl);
                if (altUpdatedAsPerTaxIncl)
                    m_PriceUpdatedAsPerTaxIncl = true;
            }
            else
            {
                // A main-unit row scales the split price by tmpMainUCFactor, read as 1 when not
                // positive. Example: 40 with factor 6 writes 240.
                double ucFactor = itemVm.tmpMainUCFactor > 0 ? itemVm.tmpMainUCFactor : 1;
                p_SplitPrice *= ucFactor;
            }

            setGridTextAndApply(p_Row, CONTROL_PRICE, CommonFnc.FormatNum(p_SplitPrice, CONTROL_MARGIN, CompSettings.CurDecimal, true));
        }

        private bool ifSkipPriceAmtDueToConsignmentStub()
            => false;

        private string getMaterialCenterName(int mcCode)
            => string.Empty;

        #endregion
    }
}
