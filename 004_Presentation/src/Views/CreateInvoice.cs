/*
 * These methods recompute the derived cells of one row in the invoice item grid and keep the row's
 * view model in step with them. UpdateAmtInGrid is the central path: it computes the taxable
 * amount from billed quantity, list price, discount and markup. It then either hands the row to
 * UpdateTaxAmtInGrid or writes the amount directly, and finally refreshes the net price, cost
 * price and margin cells. UpdateMarkupValInGrid, UpdateDiscountAmount and UpdateMarkupAmount turn
 * compound discount or markup values into simple ones through the service layer, and each works on
 * a detail built by BuildItemDetailForDiscMarkup, which adds in free quantity. All of them share
 * the row view model, viewModel and grdItem. The cost and margin cell writers also raise the
 * _refreshingDerivedCells flag while they write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Markup;

using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Controller.Interfaces;


using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Presentation.Helpers;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for CreateInvoice.xaml
    /// </summary>
    public partial class CreateInvoice : Page

    {
        /// <summary>
        /// Rewrites the markup cells of one row when itemwise markup is on. It refreshes Markup and
        /// MarkupAmt through UpdateMarkupAmount and shows the percentage, the amount or the
        /// compound string. It then lets the GST service recompute the per-step markup and stores
        /// their sum, the step list and the price after markup back on the row.
        /// </summary>
        private void UpdateMarkupValInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            // A null viewModel or configuration also returns here, leaving every markup field and
            // cell unchanged.
            if (viewModel?.VchConfig?.ItemwiseMarkup != true)
                return;

            // With zero quantity there is nothing to mark up, so the amount is cleared and shown
            // as a formatted zero without calling the service.
            if (CommonFnc.IfZero(itemVm.Qty))
            {
                itemVm.MarkupAmt = 0;
                grdItem.SetGridText(p_Row, CONTROL_MARKUPAMT,
                    CommonFnc.FormatNum(0, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
                return;
            }

            // Without itemwise discount there is no discounted price, so the list price becomes
            // the base that the markup is applied on.
            if (viewModel?.VchConfig?.ItemwiseDiscount != true)
                itemVm.tmpNettPriceAfterDiscount = itemVm.ListPrice;

            DSMastDTO markupStructDetails = MasterHelper.GetMarkupStructDetails(itemVm.MarkupStructure);
            int basisForView;
            // A non-zero valMarkupBasis makes the markup cell show a percentage, and zero makes it
            // show an amount. basisForView is used only at the end, to decide whether the taxable
            // amount cell is overwritten.
            int valMarkupBasis = GetValidMarkupBasis(itemVm.MarkupStructure, out basisForView);
            
            //PriceCalc for compound master;
            //the code which was existing forgot to take the free qty into account - Hence Creating seperate method
            UpdateMarkupAmount(p_Row, itemVm);

            // For DSType 0, a compound string is rebuilt from the simple percentage and amount, so
            // the row's compound form matches the values just refreshed.
            if (markupStructDetails?.DSType == 0)
            {
                itemVm.CompoundMarkup =
                    CommonFunctions.GetCompoundDiscFromSimpleDisc(markupStructDetails, itemVm.Markup, itemVm.MarkupAmt);
            }

            // A structure that cannot be found is treated like DSType 0 and shows the simple
            // value. Other structure types show the compound string, or a blank cell when it is
            // null.
            if (markupStructDetails == null || markupStructDetails.DSType == 0)
            {
                if (valMarkupBasis != 0)
                {
                    grdItem.SetGridText(p_Row, CONTROL_MARKUP,
                        CommonFnc.FormatNum(Math.Abs(itemVm.Markup), CONTROL_MARGIN,
                            CompSettings.ItemwiseDiscDecimal, true));
                }
                else
                {
                    grdItem.SetGridText(p_Row, CONTROL_MARKUP,
                        CommonFnc.FormatNum(Math.Abs(itemVm.MarkupAmt), CONTROL_MARGIN, CompSettings.CurDecimal, true));
                }
            }
            else
            {
                grdItem.SetGridText(p_Row, CONTROL_MARKUP, itemVm.CompoundMarkup ?? "");
            }

            // This detail carries the Markup and MarkupAmt values just refreshed by
            // UpdateMarkupAmount, with free quantity included when the company enables it.
            ItemDetail tmpItemDetail = BuildItemDetailForDiscMarkup(itemVm);
            
            double tmpDiscountMarkupAmt = 0;
            // Mode 2 selects markup. The call fills the detail's per-step markup list, its price
            // after markup and its markup-on-amount flag. It also returns an amount through
            // tmpDiscountMarkupAmt, which the taxable amount cell may show below.
            viewModel.GSTAdvanceService.updateDiscAmtColForDiscountMarkup(2,tmpItemDetail, markupStructDetails, 0, ref tmpDiscountMarkupAmt);

            // The total markup is the sum of the per-step amounts; for example, steps of 10 and 5
            // give 15. A null list leaves the total at 0.
            double totMkpAmt = 0;
            if (tmpItemDetail.tmpTotalMarkupAmtCol != null)
                foreach (double v in tmpItemDetail.tmpTotalMarkupAmtCol)
                    totMkpAmt += v;

            itemVm.MarkupAmt = totMkpAmt;
            // A new list is made, so later changes to the temporary detail's list do not reach the
            // row.
            itemVm.tmpTotalMarkupAmtCol = tmpItemDetail.tmpTotalMarkupAmtCol != null
                ? new List<double>(tmpItemDetail.tmpTotalMarkupAmtCol) : null;
            grdItem.SetGridText(p_Row, CONTROL_MARKUPAMT,
                CommonFnc.FormatNum(totMkpAmt, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
            itemVm.tmpNettPriceAfterMarkup = tmpItemDetail.tmpNettPriceAfterMarkup;
            
            itemVm.tmpMkpOnAmtUsed = tmpItemDetail.tmpMkpOnAmtUsed;

            // Price becomes the net price after markup, which UpdateAmtInGrid multiplies by billed
            // quantity in its fallback branches.
            itemVm.Price = itemVm.tmpNettPriceAfterMarkup;

            // The taxable amount cell is overwritten with the service amount only when all of
            // these hold: the structure is not amount-only (DSType 2), the basis is 1 viewed as 5,
            // and the total is non-zero.
            if (markupStructDetails?.DSType != 2 && valMarkupBasis == 1 && basisForView == 5 &&!CommonFnc.IfZero(totMkpAmt))
            {
                grdItem.SetGridText(p_Row, CONTROL_TAXABLEAMT,
                    CommonFnc.FormatNum(tmpDiscountMarkupAmt, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
            }
        }


        /// <summary>
        /// Recomputes the row's simple discount from its compound discount through the
        /// discount/markup service in mode 1. The detail comes from BuildItemDetailForDiscMarkup,
        /// so free quantity is counted in the result.
        /// </summary>
        private void UpdateDiscountAmount(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            DSMastDTO tmpDiscStruct = MasterHelper.GetDiscountStructDetails(itemVm.DiscountStructure ?? "");
            int basisForView;
            // A null structure name is replaced by an empty string, so both lookups get a non-null
            // key.
            int valDiscBasis = GetValidDiscountBasis(itemVm.DiscountStructure ?? "", out basisForView);

            bool compdiscBlank = false;
            // For a compound structure whose compound string is blank, the basis is forced to 2
            // and the service result is later treated as an amount, not a percentage.
            if (tmpDiscStruct != null && tmpDiscStruct.DSType != 0)
            {
                if (CommonFnc.BlankCompDiscStr(itemVm.CompoundDiscount ?? ""))
                {
                    valDiscBasis = 2;
                    compdiscBlank = true;
                }
            }

            //PriceCalc for compund master;
            //the code which was existing forgot to take the free qty into account. Hence Creating seperate method
            ItemDetail tmpItemDetail = BuildItemDetailForDiscMarkup(itemVm);

            double discAmt = 0.0;
            // The currency code passed to the service is 1 when the transaction uses an alternate
            // currency, and 0 otherwise.
            long cCode = CommonFnc.alternateCurrency(viewModel?.TranCurSymbol) ? 1 : 0;
            
            double discount = m_discMarkupServices.getSimpleDiscFromCompoundDiscount(1, tmpItemDetail, cCode, out discAmt);

            if (tmpDiscStruct != null && tmpDiscStruct.DSType != 0)
            {
                if (!compdiscBlank)
                {
                    // DSType 2, or DSType 1 with a non-zero basis, yields a percentage for the
                    // Discount field. Every other structure type treats the result as an amount.
                    if ((tmpDiscStruct.DSType == 1 && valDiscBasis != 0) || tmpDiscStruct.DSType == 2)
                        itemVm.Discount = discount;
                    else
                        itemVm.DiscAmt = discount;
                }
                else
                {
                    itemVm.DiscAmt = discount;
                }
            }
            itemVm.DiscAmt = discAmt;
        }
        
        /// <summary>
        /// Does the same conversion as UpdateDiscountAmount, but for markup (service mode 2).
        /// UpdateMarkupValInGrid calls it before reading Markup and MarkupAmt.
        /// </summary>
        private void UpdateMarkupAmount(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            DSMastDTO tmpMkpStruct = MasterHelper.GetMarkupStructDetails(itemVm.MarkupStructure ?? "");
            int basisForView;
            // The basis is looked up by the resolved structure's Name, so an unknown structure
            // passes an empty string.
            int valMkpBasis = GetValidMarkupBasis(tmpMkpStruct?.Name ?? "", out basisForView);

            //PriceCalc for compund master;
            //the code which was existing forgot to take the free qty into account. Hence Creating seperate method
            ItemDetail tmpItemDetail = BuildItemDetailForDiscMarkup(itemVm);

            double markupAmt = 0.0;
            long cCode = CommonFnc.alternateCurrency(viewModel?.TranCurSymbol) ? 1 : 0;
            double markup = m_discMarkupServices.getSimpleDiscFromCompoundDiscount(2, tmpItemDetail, cCode, out markupAmt);

            if (tmpMkpStruct != null && tmpMkpStruct.DSType != 0)
            {
                // Follows the same rule as for discounts: DSType 2, or DSType 1 with a non-zero
                // basis, stores the result as a percentage.
                if ((tmpMkpStruct.DSType == 1 && valMkpBasis != 0) || tmpMkpStruct.DSType == 2)
                    itemVm.Markup = markup;
                else
                    itemVm.MarkupAmt = markup;
            }
            itemVm.MarkupAmt = markupAmt;
        }
        
        /// <summary>
        /// Build the item detail in a separate method becasue done at three palces
        /// </summary>
        private ItemDetail BuildItemDetailForDiscMarkup(
            CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            // --- Pre-compute ---
            ItemDescInfoDTO tmpDescInfo = itemVm.ItemDescInfo ?? new ItemDescInfoDTO();

            // With free quantity disabled, an empty description info replaces the row's own, so
            // nothing is added to the quantities below.
            if (!CompSettings.EnableFreeQty)
                tmpDescInfo = new ItemDescInfoDTO();

            // When the amount field is zero, the percentage field is passed in its place; for
            // example, DiscAmt 0 and Discount 5 pass 5 as Discount.
            double discAmt = CommonFnc.IfZero(itemVm.DiscAmt) ? itemVm.Discount : itemVm.DiscAmt;
            double markupAmt = CommonFnc.IfZero(itemVm.MarkupAmt) ? itemVm.Markup : itemVm.MarkupAmt;

            // All three quantities include free quantity. For example, Qty 10 with FreeQty 2 gives
            // 12, so the service spreads discounts and markups over 12 units.
            double qtyTotal = itemVm.Qty + tmpDescInfo.FreeQty;
            double qtyMainTotal = itemVm.QtyMainUnit + tmpDescInfo.FreeQtyMainUnit;
            double qtyAltTotal = itemVm.AltQty + tmpDescInfo.FreeQtyAltUnit;

            // --- Build and return ---
            return new ItemDetail
            {
                Qty = qtyTotal,

                ListPrice = itemVm.ListPrice > 0
                    ? itemVm.ListPrice : itemVm.Price,
                Price = itemVm.Price,
                Amt = itemVm.Amount,
                ItemMRP = itemVm.MRP,

                DiscountPercent = itemVm.Discount,
                Discount = discAmt,
                MarkupPercent = itemVm.Markup,
                Markup = markupAmt,

                CompoundDiscount = itemVm.CompoundDiscount ?? "",
                CompoundMarkup = itemVm.CompoundMarkup ?? "",
                DiscountStructure = itemVm.DiscountStructure ?? "",
                MarkupStructure = itemVm.MarkupStructure ?? "",

                UnitName = itemVm.Unit ?? "",

                QtyMainUnit = qtyMainTotal,
                QtyAltUnit = qtyAltTotal,

                tmpNettPriceAfterDiscount = itemVm.tmpNettPriceAfterDiscount,
                tmpMainUCFactor = itemVm.tmpMainUCFactor,
                tmpItemMast = itemVm.tmpItemMast,

                ItemDescInfo = tmpDescInfo,
            };
        }
        
        /// <summary>
        /// Update the tax amount in the grid and also the other columns that depend on the tax amount
        /// </summary>
        /// <param name="p_Row"></param>
        /// <param name="itemVm"></param>
        private void UpdateTaxAmtInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            // Tax is computed only when sales tax reports are enabled. Otherwise the row's tax
            // fields and cells are left exactly as they were.
            if (!CompSettings.SalesTaxReports)
                return;
                
            // TaxAmt is reset before the tax-type check, so a voucher whose tax type is null or
            // has code 0 ends with zero tax on the row.
            itemVm.TaxAmt = 0;
            var tmpSTPTMast = viewModel?.STPTMast;
            if (tmpSTPTMast == null || tmpSTPTMast.Code == 0)
                return;

            // Items flagged to skip GST get every tax and surcharge field zeroed and blank tax
            // cells. Unless qty and unit price are skipped, their amount is set equal to the
            // taxable amount.
            if (itemVm.tmpItemMast?.SkipInGST == true)
            {
                itemVm.TaxPercent = 0;
                itemVm.TaxPercent1 = 0;
                itemVm.SchgPercent = 0;
                itemVm.SchgAmt = 0;
                itemVm.AddSchgPercent = 0;
                itemVm.AddSchgAmt = 0;
                grdItem.SetGridText(p_Row, CONTROL_TAXAMT, "");
                grdItem.SetGridText(p_Row, CONTROL_TAXPERCENT, "");
                if(viewModel?.VchConfig?.SkipItemQtyUnitPrice != true)
                {
                    itemVm.Amount = itemVm.TaxableAmt;
                    itemVm.NettAmount = itemVm.TaxableAmt;
                    grdItem.SetGridText(p_Row, CONTROL_NETTAMT,
                        CommonFnc.FormatNum(itemVm.TaxableAmt, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
                }
                return;
            }

            // --- Multi-tax path ---
            if (tmpSTPTMast.MultiTax)
            {
                // Populate the per-row tax % rates from the item master when they're still unset (0),
                // for both Local and Central routes. Without this, TaxAmt computes as 0 whenever the
                // user hasn't typed a tax % against the row.
                if (itemVm.TaxPercent == 0)
                {
                    var im = itemVm.tmpItemMast;
                    if (im != null)
                    {
                        // Type 1 takes only the central rate into TaxPercent. Every other type
                        // takes the local pair into TaxPercent and TaxPercent1.
                        if (tmpSTPTMast.Type == 1)
                        {
                            itemVm.TaxPercent = im.TaxRateCentral;
                        }
                        else
                        {
                            itemVm.TaxPercent = im.TaxRateLocal;
                            itemVm.TaxPercent1 = im.TaxRateLocal1;
                        }
                    }
                }

                double baseTaxAmt;

                // Tax is based on MRP when either the tax type or the item master asks for it. The
                // base is then MRP times quantity instead of the taxable amount.
                if (tmpSTPTMast.TaxOnMRP || itemVm.tmpItemMast?.TaxOnMRP == true)
                {
                    double absQty = Math.Abs(itemVm.Qty);
                    double freeQty = itemVm.ItemDescInfo?.FreeQty ?? 0;
                    // Free quantity joins the taxed quantity only when TaxOnFreeQty is set.
                    // Absolute values keep negative quantities from producing a negative MRP base.
                    double qty = CompSettings.TaxOnFreeQty ? absQty + Math.Abs(freeQty) : absQty;

                    // This product is rounded to CurDecimal.
                    double adjValue = Math.Round(itemVm.MRP * qty, CompSettings.CurDecimal);

                    // Unless either MRPOverNAbove flag is set, the MRP total is treated as tax
                    // inclusive and its tax part is removed. For example, 118 at 9+9 gives 118 ×
                    // 100 / 118 = 100.
                    if (!tmpSTPTMast.MRPOverNAbove && itemVm.tmpItemMast?.MRPOverNAbove != true)
                    {
                        var totalTaxPct = itemVm.TaxPercent + itemVm.TaxPercent1;
                        baseTaxAmt = totalTaxPct > 0
                            ? Math.Round(adjValue * 100 / (100 + totalTaxPct), CompSettings.CurDecimal)
                            : adjValue;
                    }
                    else
                    {
                        baseTaxAmt = adjValue;
                    }
                }
                else
                {
                    baseTaxAmt = itemVm.TaxableAmt;
                }

                double taxAmt;
                // With a second rate, each part is rounded on its own and then added. For example,
                // base 100.05 at 9+9 with two decimals gives 9.00 + 9.00 = 18.00, while one
                // rounding of 18.009 would give 18.01.
                if (itemVm.TaxPercent1 > 0)
                {
                    double amt1 = Math.Round(baseTaxAmt * itemVm.TaxPercent / 100, CompSettings.CurDecimal);
                    double amt2 = Math.Round(baseTaxAmt * itemVm.TaxPercent1 / 100, CompSettings.CurDecimal);
                    taxAmt = amt1 + amt2;
                }
                else
                {
                    // Here TaxPercent1 is not above zero, so the tax is the combined rate applied
                    // once and rounded once.
                    double totalTaxPct = itemVm.TaxPercent + itemVm.TaxPercent1;
                    taxAmt = Math.Round(baseTaxAmt * totalTaxPct / 100, CompSettings.CurDecimal);
                }

                itemVm.TaxAmt = taxAmt;

                double surchargeDecimal = 0.0;
                double addSurchargeDecimal = 0.0;

                // --- GST Surcharge (India only) ---
                var itemMast = itemVm.tmpItemMast;
                // Surcharges are computed only for India GST rows that have an item master. On any
                // other row both stay 0 in the total, and the row's surcharge fields are not
                // touched here.
                if (CompSettings.ApplicableGSTIndia && itemMast != null)
                {
                    var objGST = new GSTAdvanceService(null);
                    // Type 0 is treated as local; any other type uses the central surcharge rate.
                    bool isLocal = tmpSTPTMast.Type == 0;

                    bool surchargeApplicable = isLocal
                        ? !CommonFnc.IfZero(itemMast.SchgRateLocal)
                        : !CommonFnc.IfZero(itemMast.SchgRateCentral);

                    bool addSurchargeApplicable = !CommonFnc.IfZero(itemMast.AddCess);

                    // A surcharge needs both a tax type that the GST service accepts and a
                    // non-zero item rate for the route.
                    bool validConfig = objGST.surchargeApplicable(tmpSTPTMast, true, true);

                    // SurchargeApplicable
                    if (validConfig && surchargeApplicable)
                    {
                        double surchargeRate = isLocal
                            ? itemMast.SchgRateLocal
                            : itemMast.SchgRateCentral;

                        int cessBasis = itemMast.CessBasis;

                        // CessBasis picks how the rate is applied: 0 goes through the service on
                        // the tax, 2 is per quantity, 3 is per alternate quantity, and 1 is a
                        // fixed amount. Any other value leaves the surcharge at 0 while still
                        // storing the rate.
                        if (cessBasis == 0) // TaxBased
                        {
                            surchargeDecimal = objGST.calSurchargeAmt(
                                surchargeRate, taxAmt, tmpSTPTMast,
                                itemMast.TaxOnMRP,
                                itemVm.ItemMRP * itemVm.Qty,
                                baseTaxAmt,   // use adjusted base (post MRP exclusion)
                                itemMast.PercentOfAmount,
                                itemMast.MRPOverNAbove,
                                itemVm.TaxPercent, itemVm.TaxPercent1,
                                itemMast.AddCess, cessBasis, itemMast.AddCessBasis
                            );
                        }
                        else if (cessBasis == 2) // QtyWise
                        {
                            // For example, rate 1.5 with Qty 4 gives a surcharge of 6.00.
                            surchargeDecimal = Math.Round(surchargeRate * itemVm.Qty, CompSettings.CurDecimal);
                        }
                        else if (cessBasis == 3) // altQtyWise
                        {
                            surchargeDecimal = Math.Round(surchargeRate * itemVm.AltQty, CompSettings.CurDecimal);
                        }
                        else if (cessBasis == 1) // Fixed Amount
                        {
                            surchargeDecimal = surchargeRate;
                        }

                        itemVm.SchgPercent = surchargeRate;
                        itemVm.SchgAmt = surchargeDecimal;
                    }
                    else
                    {
                        itemVm.SchgPercent = 0;
                        itemVm.SchgAmt = 0;
                    }

                    // AdditionalSurchargeApplicable
                    if (validConfig && surchargeApplicable && addSurchargeApplicable && CompSettings.SurchargeEnableAddCess)
                    {
                        double addRate = itemMast.AddCess;
                        int addCessBasis = itemMast.AddCessBasis;

                        if (addCessBasis == 0) // TaxBased
                        {
                            // The route's basic surcharge rate and CessBasis are passed in, so the
                            // service can work out the additional amount together with the basic
                            // one.
                            addSurchargeDecimal = objGST.calAddSurchargeAmt(
                                addRate, taxAmt, tmpSTPTMast,
                                itemMast.TaxOnMRP,
                                itemVm.ItemMRP * itemVm.Qty,
                                baseTaxAmt,   // use adjusted base
                                itemMast.PercentOfAmount,
                                itemMast.MRPOverNAbove,
                                itemVm.TaxPercent, itemVm.TaxPercent1,
                                isLocal ? itemMast.SchgRateLocal : itemMast.SchgRateCentral,
                                itemMast.CessBasis, addCessBasis
                            );
                        }
                        else if (addCessBasis == 2) // QtyWise
                        {
                            addSurchargeDecimal = Math.Round(addRate * itemVm.Qty, CompSettings.CurDecimal);
                        }
                        else if (addCessBasis == 3) // altQtywise
                        {
                            addSurchargeDecimal = Math.Round(addRate * itemVm.AltQty, CompSettings.CurDecimal);
                        }
                        else if (addCessBasis == 1) // Amt
                        {
                            addSurchargeDecimal = addRate;
                        }

                        itemVm.AddSchgPercent = addRate;
                        itemVm.AddSchgAmt = addSurchargeDecimal;
                    }
                    else
                    {
                        itemVm.AddSchgPercent = 0;
                        itemVm.AddSchgAmt = 0;
                    }
                }

            
                // --- Totals ---
                double totalTaxAmt = taxAmt + surchargeDecimal + addSurchargeDecimal;
            
                // --- Grid updates ---
                itemVm.TaxAmt = taxAmt;
                // The tax cell shows only the base tax. Surcharges go into the amount below but
                // never into this cell.
                grdItem.SetGridText(p_Row, CONTROL_TAXAMT,
                    CommonFnc.FormatNum(taxAmt, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));

                // Tax perc is displayed as (9+9) for local GST
                string taxPercFormatted = (CompSettings.ApplicableGSTIndia && tmpSTPTMast.Type == 0)
                    ? CommonFnc.FormatNum(itemVm.TaxPercent, CONTROL_ALTUNIT, CompSettings.TaxRateDecimal, true) + "+" +
                      CommonFnc.FormatNum(itemVm.TaxPercent1, CONTROL_ALTUNIT, CompSettings.TaxRateDecimal, true)
                    : CommonFnc.FormatNum(itemVm.TaxPercent, CONTROL_MARGIN, CompSettings.CurDecimal, true);

                // Apart from India local GST, the percent cell shows only TaxPercent, using
                // currency decimals rather than tax-rate decimals.
                grdItem.SetGridText(p_Row, CONTROL_TAXPERCENT, taxPercFormatted);
                // When tax is inclusive, the amount cells are left alone here. Otherwise amount =
                // taxable + tax + surcharges; for example, 100 + 18 + 1 = 119.
                if (!tmpSTPTMast.TaxInclusive)
                {
                    if (viewModel?.VchConfig?.SkipItemQtyUnitPrice != true)
                    {
                        double amount = Math.Round(itemVm.TaxableAmt + totalTaxAmt, CompSettings.CurDecimal);
                        itemVm.Amount = amount;
                        itemVm.NettAmount = amount;
                        grdItem.SetGridText(p_Row, CONTROL_NETTAMT,
                            CommonFnc.FormatNum(amount, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
                    }
                }
            }
            // --- Non-multitax path ---
            else
            {
                // Without multi-tax, no tax is added and Amount equals the taxable amount.
                // NettAmount is not set on this path.
                if (viewModel?.VchConfig?.SkipItemQtyUnitPrice != true)
                {
                    itemVm.Amount = itemVm.TaxableAmt;
                    grdItem.SetGridText(p_Row, CONTROL_NETTAMT,
                        CommonFnc.FormatNum(itemVm.TaxableAmt, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
                }
            }
        }

        /// <summary>
        /// Computes the taxable amount of one row and then its amount, and refreshes every derived
        /// price cell. Edits to quantity, price, discount or markup end up here.
        /// </summary>
        private void UpdateAmtInGrid(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            double qty = itemVm.Qty;
            double freeQty = itemVm.ItemDescInfo?.FreeQty ?? 0;

         
            // Billed quantity, not Qty, drives every amount computed below.
            double billedQty = GetBilledQty(qty, freeQty);

            double amt = 0;

            bool enableItemWiseDisc = viewModel?.VchConfig?.ItemwiseDiscount == true;
            bool enableItemWiseMkp  = viewModel?.VchConfig?.ItemwiseMarkup == true;

            // ---------------- SIMPLE CASE ----------------
            if (!enableItemWiseDisc && !enableItemWiseMkp)
            {
                // Without itemwise discount or markup, the amount is billed quantity times the
                // list price in the transaction currency. The price is used when the list price is
                // not positive; for example, 3 × 50 = 150.
                double listPrice = CommonFnc.alternateCurrency(viewModel?.TranCurSymbol)
                    ? (itemVm.ListPriceAltCur > 0 ? itemVm.ListPriceAltCur : itemVm.PriceAltCur)
                    : (itemVm.ListPrice > 0 ? itemVm.ListPrice : itemVm.Price);

                amt = billedQty * listPrice;
            }
            else
            {
                double listPrice = itemVm.ListPrice;
                // discAmt stays 0 when itemwise discount is off, so the markup formulas below
                // subtract nothing.
                double discAmt = enableItemWiseDisc ? itemVm.DiscAmt : 0;

                // ---------------- DISCOUNT ----------------
                if (enableItemWiseDisc)
                {
                    DSMastDTO discountStruct = MasterHelper.GetDiscountStructDetails(itemVm.DiscountStructure);
                    int basisForView;
                    int valDiscBasis = GetValidDiscountBasis(itemVm.DiscountStructure, out basisForView);

                    if (discountStruct?.DSType != 2)
                    {
                        // Basis 0, or basis 1 viewed as 5, takes the discount as a stored amount:
                        // |billed| × list − |disc|. For example, 10 × 20 − 15 gives 185.
                        if (valDiscBasis == 0 || (valDiscBasis == 1 && basisForView == 5))
                        {
                            // per-qty discount
                            amt = Math.Abs(billedQty) * listPrice - Math.Abs(discAmt);

                            // For a quantity below 1e-9 (zero or negative), the result is passed
                            // through forceNegative, so returns do not produce a positive amount.
                            if (qty < 1e-9)
                                amt = CommonFnc.forceNegative(amt);
                        }
                        else
                        {
                            // fallback
                            if (listPrice > 0 && EqualNums(itemVm.Price, listPrice))
                            {
                                // When price still equals list price, the discount amount is
                                // subtracted from the gross. Otherwise the price already carries
                                // the discount and is simply multiplied by billed quantity.
                                amt = Math.Abs(billedQty) * listPrice - Math.Abs(discAmt);

                                if (qty < 1e-9)
                                    amt = CommonFnc.forceNegative(amt);
                            }
                            else
                            {
                                amt = billedQty * itemVm.Price;
                            }
                        }
                    }
                    else // entirely amount discount
                    {
                        // For amount-only structures, tmpDiscOnAmtUsed tells whether the discount
                        // was taken as an amount on the gross. When it is not set, the discounted
                        // price is used instead.
                        if (itemVm.tmpDiscOnAmtUsed)
                            amt = billedQty * listPrice - Math.Abs(discAmt);
                        else
                            amt = billedQty * itemVm.Price;
                    }
                }
                else
                {
                    amt = billedQty * itemVm.Price;
                }

                // ---------------- MARKUP ----------------
                if (enableItemWiseMkp && !CommonFnc.IfZero(itemVm.MarkupAmt))
                {
                    double tmpMkpAmt = itemVm.MarkupAmt;

                    DSMastDTO tmpMkpStruct = MasterHelper.GetMarkupStructDetails(itemVm.MarkupStructure);
                    int basisForView;
                    int valMkpBasis = GetValidMarkupBasis(itemVm.MarkupStructure, out basisForView);

                    if (tmpMkpStruct?.DSType != 2)
                    {
                        if (valMkpBasis == 0 || (valMkpBasis == 1 && basisForView == 5))
                        {
                            amt = Math.Abs(billedQty) * listPrice - Math.Abs(discAmt) + Math.Abs(tmpMkpAmt);

                            if (qty < 1e-9)
                                amt = CommonFnc.forceNegative(amt);
                        }
                        else
                        {
                            if (listPrice > 0 && EqualNums(itemVm.Price, listPrice))
                            {
                                amt = Math.Abs(billedQty) * listPrice - Math.Abs(discAmt) + Math.Abs(tmpMkpAmt);

                                if (qty < 1e-9)
                                    amt = CommonFnc.forceNegative(amt);
                            }
                            else
                            {
                                amt = billedQty * itemVm.Price;
                            }
                        }
                    }
                    else // entirely amount markup
                    {
                        // tmpMkpOnAmtUsed is the flag that UpdateMarkupValInGrid copies from the
                        // service's result.
                        if (itemVm.tmpMkpOnAmtUsed)
                            amt = billedQty * listPrice - Math.Abs(discAmt) + Math.Abs(tmpMkpAmt);
                        else
                            amt = billedQty * itemVm.Price;
                    }
                }
            }

            // ---------------- FINALIZE ----------------
            amt = Math.Round(amt, CompSettings.CurDecimal);

            // The taxable amount is stored only after it is rounded to currency decimals, and the
            // net price is derived from it afterwards.
            itemVm.TaxableAmt = amt;

            grdItem.SetGridText(
                p_Row,
                CONTROL_TAXABLEAMT,
                CommonFnc.FormatNum(amt, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));

            // The tax path runs only when all of these hold: multi-tax is on, tax is not applied
            // through BS, and tax is not inclusive. UpdateTaxAmtInGrid then sets Amount itself.
            if (CompSettings.SalesTaxReports &&
                viewModel?.STPTMast?.MultiTax == true &&
                viewModel?.STPTMast?.tmpTaxAppliedThroughBS == false &&
                viewModel?.STPTMast?.TaxInclusive == false)
            {
                UpdateTaxAmtInGrid(p_Row, itemVm);
            }
            else if (viewModel?.VchConfig?.SkipItemQtyUnitPrice != true)
            {
                // A zero taxable amount does not wipe out an existing non-zero amount; for
                // example, Amount 500 with amt 0 stays 500.
                if (!CommonFnc.IfZero(amt) || CommonFnc.IfZero(itemVm.Amount))
                {
                    itemVm.Amount = amt;
                    itemVm.NettAmount = amt;
                    grdItem.SetGridText(p_Row, CONTROL_NETTAMT,
                        CommonFnc.FormatNum(amt, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
                }
            }

            // For an alternate currency, the alternate-currency amount mirrors the Amount just
            // settled.
            if (CommonFnc.alternateCurrency(viewModel?.TranCurSymbol))
                itemVm.AmtAltCur = itemVm.Amount;

            // Then: NettPrice <- TaxableAmt / billedQty; CostPrice/Margin follow.
            RefreshNettPriceCell(p_Row, itemVm);
            // These cell writers read CostPrice and Margin as already held on the row and do not
            // recompute them. ApplyMarginToListPrice runs only after all three cells are written.
            RefreshCostPriceCell(p_Row, itemVm);
            RefreshMarginCell(p_Row, itemVm);
            ApplyMarginToListPrice(p_Row, itemVm);
        }

        /// <summary>
        /// The NettPrice column is derived: NettPrice = TaxableAmt / billedQty.
        /// With no billed quantity it falls back to ListPrice/Price.
        /// </summary>
        private void RefreshNettPriceCell(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (itemVm == null)
                return;

            double billedQty = GetBilledQty(itemVm.Qty, itemVm.ItemDescInfo?.FreeQty ?? 0);
            // For example, a taxable amount of 185 over a billed quantity of 10 gives a net price
            // of 18.5. When nothing is billed, the list price or price is used instead, which
            // avoids a division by zero.
            double nettPrice = CommonFnc.IfZero(billedQty)
                ? (itemVm.ListPrice > 0 ? itemVm.ListPrice : itemVm.Price)
                : CommonFnc.DivideNum(itemVm.TaxableAmt, billedQty, CompSettings.CurDecimal);

            itemVm.NettPrice = nettPrice;
            grdItem.SetGridText(p_Row, CONTROL_NETTPRICE,
                CommonFnc.FormatNum(nettPrice, CONTROL_COSTPRICE, CompSettings.CurDecimal, true));
        }

        /// <summary>
        /// Resolves the cost behind the Cost Price cell: the stock valuation price for the item in the
        /// given material centre, falling back to the item master purchase price.
        /// </summary>
        private void ComputeCostPriceForRow(CreateInvoiceViewModel.ItemViewModel itemVm, long mcCode)
        {
            // A cost price the user typed is kept, and nothing is looked up for it.
            if (itemVm == null || itemVm.CostPriceUserEdited)
                return;

            ItemDTO itemMast = itemVm.tmpItemMast;
            // Without an item master or a code, there is no stock to value, so the cost is
            // cleared.
            if (itemMast == null || itemMast.tmpCode == 0)
            {
                itemVm.CostPrice = 0;
                return;
            }

            try
            {
                // If no repository is registered, the method returns and CostPrice keeps its
                // earlier value.
                IDashboardRepository dashboardRepo = ServiceRegistry.Resolve<IDashboardRepository>();
                if (dashboardRepo == null)
                    return;

                // The valuation is taken as of the voucher date, or today when there is no view
                // model or date.
                DateTime asOfDate = viewModel?.Date ?? DateTime.Today;
                double costPrice = dashboardRepo.getItemMCPrice(itemMast.tmpCode, (int)mcCode, asOfDate,
                    itemMast.StockValMethod, itemMast.StockValPrice, itemVm.QtyMainUnit, 0);
                double fromValuation = costPrice;
                // The item master purchase price is used only when the stock valuation gives zero.
                if (CommonFnc.IfZero(costPrice))
                    costPrice = dashboardRepo.getItemMasterPurcPrice(itemMast.tmpCode);

                itemVm.CostPrice = CommonFnc.IfZero(costPrice) ? 0 : costPrice;

                // The log records the valuation figure, and the purchase price only when the
                // purchase price was the source.
                MarginTraceLog.Write(
                    string.Format("CostPrice  item='{0}' SVM={1} ", itemVm.ItemName, itemMast.StockValMethod) +
                    string.Format("fromValuation={0} ", fromValuation) +
                    string.Format("fromItemMasterPurcPrice={0} ", CommonFnc.IfZero(fromValuation) ? costPrice : 0.0) +
                    string.Format("-> CostPrice={0}   ", itemVm.CostPrice) +
                    "(source=" + (CommonFnc.IfZero(fromValuation) ? "item master purchase price" : "stock valuation") + ")");
            }
            catch (Exception)
            {
                // Any exception in the lookup or the log leaves the cost at 0 rather than stopping
                // the grid refresh.
                itemVm.CostPrice = 0;
            }
        }

        private void RefreshCostPriceCell(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (itemVm == null)
                return;

            // A zero cost shows as a blank cell, unless the user entered it, in which case the
            // typed zero stays visible.
            string costText = CommonFnc.IfZero(itemVm.CostPrice) && !itemVm.CostPriceUserEdited
                ? ""
                : CommonFnc.FormatNum(itemVm.CostPrice, CONTROL_COSTPRICE, CompSettings.CurDecimal, true);

            // The flag is true only while the cell is written. It is reset in finally, so an
            // exception in SetGridText cannot leave it set.
            _refreshingDerivedCells = true;
            try
            {
                grdItem.SetGridText(p_Row, CONTROL_COSTPRICE, costText);
            }
            finally
            {
                _refreshingDerivedCells = false;
            }
        }

        /// <summary>
        /// Chooses the starting margin for a row: it comes from the item master when selling price
        /// from purchase price is enabled, and 0 when it is not. A margin the user entered is kept.
        /// </summary>
        private void SeedMarginForRow(CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (itemVm == null)
                return;

            // The applied cost and margin trackers are cleared even when a user-entered margin is
            // kept.
            itemVm.MarginAppliedCostPrice = 0;
            itemVm.MarginAppliedMargin = 0;

            if (itemVm.MarginUserEdited)
                return;

            if (!CompSettings.EnableItemSPFromPP)
            {
                itemVm.Margin = 0;
                return;
            }

            ItemDTO itemMast = itemVm.tmpItemMast;
            // A null item master gives a margin of 0.
            itemVm.Margin = itemMast?.SPFromPPValue ?? 0;

            MarginTraceLog.Write(
                string.Format("SeedMargin item='{0}' SPFromPPValue={1} ", itemVm.ItemName, itemMast?.SPFromPPValue ?? 0) +
                string.Format("SPFromPPMode={0} ({1}) ", itemMast?.SPFromPPMode, DescribeSPFromPPMode(itemMast?.SPFromPPMode ?? -1)) +
                string.Format("-> Margin={0}", itemVm.Margin));
        }

        /// <summary>
        /// Maps the mode number to log text only; the -1 passed for a missing item master reads as
        /// "unknown".
        /// </summary>
        private static string DescribeSPFromPPMode(int mode)
        {
            switch (mode)
            {
                case 0:
                    return "ABSOLUTE - margin is an AMOUNT added to cost";
                case 1:
                    return "PERCENTAGE - margin is a % of cost, added to cost";
                case 2:
                    return "PERCENTAGE_INCLUSIVE - margin is a % of the resulting price";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// Writes the margin with itemwise-discount decimals, under the same derived-cell flag as
        /// the cost price cell.
        /// </summary>
        private void RefreshMarginCell(int p_Row, CreateInvoiceViewModel.ItemViewModel itemVm)
        {
            if (itemVm == null)
                return;

            _refreshingDerivedCells = true;
            try
            {
                grdItem.SetGridText(p_Row, CONTROL_MARGIN,
                    CommonFnc.FormatNum(itemVm.Margin, CONTROL_ALTUNIT, CompSettings.ItemwiseDiscDecimal, true));
            }
            finally
            {
                _refreshingDerivedCells = false;
            }
        }
    }
}
