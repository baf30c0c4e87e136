/*
 * Recalculates prices in a parameter-stock grid. The markup text on a row is normalised first. A
 * shared discount/markup engine then applies each '+'-separated part in turn to a per-unit working
 * price and a line total, and the results go back to the row and out through
 * OnUpdateMarkupGridRequested. The same class also finds barcode image files under a configured
 * folder, sums quantities and amounts over all rows, adds a blank row after a filled last row, and
 * runs the follow-up work for whichever column has just been edited, ending with calculateTotals.
 * When the param discount setting is off, UpdateMarkupValInGrid sets the row's post-discount price
 * itself; otherwise it uses the value the row already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Controller.DTOs;
using Controller.Constants;
using Controller.Helpers;
using Controller;
using Domain;

namespace Presentation.ViewModels
{
    public partial class MultiStockParamInputViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Returns without doing anything if the row is out of range or param markup is turned off.
        /// Only col 0 re-parses the row's markup text; any other col leaves newText empty, so the
        /// view gets an empty markup text.
        /// </summary>
        public void UpdateMarkupValInGrid(int row, int col = 0)
        {
            if (row < 0 || row >= ParamRows.Count)
                return;

            if (!CompSettings.EnableParamMarkup)
                return;

            var rowData = ParamRows[row];
            double tmpNettPriceAfterDisc1 = 0, finalAmount = 0;
            int mkpBasis = 0, mkpPercentBasis = 0;
            string newText = "", finalPriceStr = "", amtStr = "";

            // Update tmpNettPriceAfterDisc
            if (!CompSettings.EnableParamDisc)
            {
                // The alternate-unit list price is used only when both flags are set. A null
                // _paramStockInput falls back to the main list price.
                if ((_paramStockInput?.ApplyPriceOnAltUnit ?? false) && (_paramStockInput?.AltCurUnitReq ?? false))
                    tmpNettPriceAfterDisc1 = Math.Abs((double)rowData.ListPriceAlt);
                else
                    tmpNettPriceAfterDisc1 = Math.Abs((double)rowData.ListPrice);
                // With the discount stage turned off, the undiscounted list price is stored as the
                // post-discount price, so the row carries a base price before it is turned into
                // ParamStockDetails below.
                rowData.TmpNettPriceAfterDisc = (decimal)tmpNettPriceAfterDisc1;
            }

            // Validate markup basis
            mkpBasis = GetValidMarkupBasis(_markupStructure?.Name ?? "", out mkpPercentBasis);

            // Process markup text
            if (col == 0)
            {
                // Structure type 0 keeps only one markup number. For "5+2" only 5 is kept and
                // formatted with 3 decimals. A plain "-5" becomes 5 because of Math.Abs and uses
                // ItemwiseDiscDecimal decimals.
                if ((_markupStructure?.DSType ?? 0) == 0)
                {
                    string ownMkpText = rowData.MarkupStr ?? "";
                    if (ownMkpText.Contains("+"))
                    {
                        var parts = ownMkpText.Split('+');
                        if (parts.Length > 1)
                        {
                            // Split on a string that contains '+' always gives at least two parts,
                            // so the first part is the one kept.
                            newText = CommonFnc.FormatNum(Math.Abs(CommonFnc.Text2Dbl(parts[0])), CONTROL_BCN_PURC, 3, true);
                            rowData.Mkp = (decimal)Math.Abs(CommonFnc.Text2Dbl(parts[0]));
                        }
                    }
                    else
                    {
                        newText = CommonFnc.FormatNum(Math.Abs(CommonFnc.Text2Dbl(ownMkpText)), CONTROL_BCN_PURC, CompSettings.ItemwiseDiscDecimal, true);
                        rowData.Mkp = (decimal)Math.Abs(CommonFnc.Text2Dbl(ownMkpText));
                    }
                }
                else
                {
                    // Other structure types keep the compound text. If it carries nature suffixes,
                    // they are stripped and the bare form is written back to MarkupStr, so the
                    // grid shows only numbers.
                    string discText1 = rowData.MarkupStr ?? "";
                    if (CheckIfCompoundDiscDiffNature(discText1))
                    {
                        discText1 = GetCompoundDiscStrWithoutNotation(discText1);
                        rowData.MarkupStr = discText1;
                    }
                    newText = discText1;
                }
            }

            // Update discount column for markup
            var paramData = rowData.ToParamStockDetails();
            // recType 2 selects the markup path of the engine, and the markup structure is passed
            // as its structure. The return value is the rounded line total.
            finalAmount = UpdateDiscAmtColForDiscountMarkupForParam(2, paramData, _markupStructure, row,
                (_paramStockInput?.ApplyPriceOnAltUnit ?? false));
            // The engine writes the per-unit price after markup onto paramData, not onto the row,
            // so it has to be copied back here.
            rowData.TmpNettPriceAfterMarkup = (decimal)paramData.tmpNettPriceAfterMarkup;

            // A negative amount-basis markup can push the price below zero, so it is clamped to 0
            // before it becomes the row price.
            if (rowData.TmpNettPriceAfterMarkup < 0)
                rowData.TmpNettPriceAfterMarkup = 0;

            // The grid price is the per-unit price after markup. It is formatted with CurDecimal
            // decimals for the view.
            rowData.Price = rowData.TmpNettPriceAfterMarkup;
            finalPriceStr = CommonFnc.FormatNum((double)rowData.TmpNettPriceAfterMarkup, CONTROL_AMOUNT, CompSettings.CurDecimal, true);

            // Whichever branch runs, Amount gets finalAmount and amtStr gets it formatted with
            // CurDecimal decimals; the conditions only tell the cases apart.
            if (_markupStructure?.DSType != 2 && mkpBasis == 1 && mkpPercentBasis == 5)
            {
                // mkpBasis = PA (1) and mkpPercentBasis = PU (5)
                rowData.Amount = (decimal)finalAmount;
                amtStr = CommonFnc.FormatNum(finalAmount, CONTROL_AMOUNT, CompSettings.CurDecimal, true);
            }
            else if (_markupStructure?.DSType == 2 && paramData.tmpMkpOnAmtUsed)
            {
                // DSType is MK and calculateDiscOnAmt is true
                rowData.Amount = (decimal)finalAmount;
                amtStr = CommonFnc.FormatNum(finalAmount, CONTROL_AMOUNT, CompSettings.CurDecimal, true);
            }
            else
            {
                rowData.Amount = (decimal)finalAmount;
                amtStr = CommonFnc.FormatNum(finalAmount, CONTROL_AMOUNT, CompSettings.CurDecimal, true);
            }

            // Notify view to update grid if needed
            OnUpdateMarkupGridRequested?.Invoke(row, col, newText, finalPriceStr, amtStr);
        }

        // Get DSMast DSType for discount structure
        public int GetDSMastDSType()
        {
            // Returns 0 when no discount structure is loaded.
            return _discountStructure?.DSType ?? 0; // DSMast::DSType::DS
        }

        // Get DSMast DSType for markup structure
        public int GetMSMastDSType()
        {
            // Returns 0 when no markup structure is loaded.
            return _markupStructure?.DSType ?? 0; // DSMast::DSType::DS
        }

        /// <summary>
        /// Shared engine. recType 1 discounts and any other value marks up. It keeps a per-unit
        /// working price (tmpTotAmtAftrdisc) and a line total (tmpTotAmt = per-unit × |MainQty|),
        /// and changes them part by part. It writes the net price and the amount-mode flag into the
        /// discount or markup fields of paramData, and returns the line total rounded to
        /// CurDecimal.
        /// </summary>
        private double UpdateDiscAmtColForDiscountMarkupForParam(int recType, Controller.DTOs.ParamStockDetails paramData, DSMastDTO discStructure, int row, bool applyPriceOnAlt)
        {
            double amt = 0, ownDisc = 0, tmpTotAmtAftrdisc = 0, tmpTotAmt = 0, discPercent = 0, basicDiscAmt = 0;
            double markUpOnPrice = 0, perQtyMarkup = 0;
            string ownDiscStr = "";
            int discBasis = 1, discPercentBasis = 2;
            int qtyDecimal = CompSettings.CurDecimal;
            bool discOnAmtUsed = false;

            // Get initial values
            if (applyPriceOnAlt)
                amt = Math.Abs(paramData.ListPriceAlt);
            else
                amt = Math.Abs(paramData.ListPriceMain);

            // MRP is the base for the per-MRP (PM) percentage parts below.
            ownDisc = Math.Abs(paramData.MRP);

            // Calculate tmpTotAmtAftrdisc
            if (recType == 1) // Discount
            {
                // A discount starts from the list price; a markup starts from the already
                // discounted price, so the two stages chain.
                tmpTotAmtAftrdisc = Math.Abs(amt);
                qtyDecimal = CompSettings.CurDecimal;
            }
            else // Markup
            {
                tmpTotAmtAftrdisc = Math.Abs(paramData.tmpNettPriceAfterDisc);
                qtyDecimal = CompSettings.CurDecimal;
            }

            // The absolute main quantity is the divisor that turns line-level changes back into
            // per-unit values.
            perQtyMarkup = Math.Abs(paramData.MainQty);
            // For example, a price of 100 and a quantity of 3 give a starting line total of 300.
            tmpTotAmt = tmpTotAmtAftrdisc * perQtyMarkup;
            discOnAmtUsed = false;

            // Algorithm DSType
            int algoDStype = discStructure?.DSType ?? 0; // DSMast::DSType::DS
            // Type 0 reads only the numeric Discount or Markup and ignores the string forms. The
            // basis comes from the first nature of the named structure and is used for every part.
            if (algoDStype == 0) // Algorithm
            {
                if (recType == 1)
                {
                    discBasis = GetValidDiscountBasis(discStructure?.Name ?? "", out discPercentBasis);
                    ownDiscStr = paramData.Discount.ToString();
                }
                else
                {
                    discBasis = GetValidMarkupBasis(discStructure?.Name ?? "", out discPercentBasis);
                    ownDiscStr = paramData.Markup.ToString();
                }

                // PA with PU turns on amount mode, which skips rounding of the intermediate
                // values.
                if (discBasis == 1 && discPercentBasis == 5) // PA + PU
                    discOnAmtUsed = true;
            }
            else if (algoDStype == 1) // Normal
            {
                if (recType == 1)
                {
                    discBasis = GetValidDiscountBasis(discStructure?.Name ?? "", out discPercentBasis);
                    // The normal type prefers the string form, so compound entries like "10+5"
                    // survive; the number is used only when the string is empty.
                    ownDiscStr = !string.IsNullOrEmpty(paramData.DiscountStr) ? paramData.DiscountStr : paramData.Discount.ToString();
                }
                else
                {
                    discBasis = GetValidMarkupBasis(discStructure?.Name ?? "", out discPercentBasis);
                    ownDiscStr = !string.IsNullOrEmpty(paramData.MarkupStr) ? paramData.MarkupStr : paramData.Markup.ToString();
                }

                if (discBasis == 1 && discPercentBasis == 5) // PA + PU
                    discOnAmtUsed = true;
            }
            else if (algoDStype == 2) // Compound
            {
                // Compound entries get no structure-level basis here. Each part carries its own
                // two-letter suffix, and discBasis keeps its defaults (percentage, per quantity)
                // until a suffix is parsed.
                if (recType == 1)
                    ownDiscStr = !string.IsNullOrEmpty(paramData.DiscountStr) ? paramData.DiscountStr : paramData.Discount.ToString();
                else
                    ownDiscStr = !string.IsNullOrEmpty(paramData.MarkupStr) ? paramData.MarkupStr : paramData.Markup.ToString();

                // Text without suffixes gets them from the structure's natures. For example,
                // "10+5" with natures percentage/per-qty and amount becomes "10PP+5AB".
                if (!CheckIfCompoundDiscDiffNature(ownDiscStr))
                    ownDiscStr = GetCompoundDiscStrWithNotation(ownDiscStr, discStructure);

                // In compound mode the structure's CalculateDiscOnAmt flag alone decides whether
                // rounding is skipped.
                discOnAmtUsed = discStructure?.CalculateDiscOnAmt ?? false;
            }

            // Process discount/markup logic
            string[] discParts = (ownDiscStr ?? "").Split('+');
            // Parts are applied in order to the running price, so percentages cascade. A discount
            // of "10+5" per quantity on 100 gives 100−10=90, then 90−4.5=85.5.
            for (int discNo = 0; discNo < discParts.Length; discNo++)
            {
                string discPart = discParts[discNo];
                // Empty parts, such as those left by a trailing '+', are skipped.
                if (!string.IsNullOrWhiteSpace(discPart))
                {
                    bool normalCase = true;
                    double tmpDisc = 0;

                    // Extract discount value and basis
                    if (algoDStype == 2) // Compound
                    {
                        // The last two characters are the suffix. "12.5PA" gives 12.5 with
                        // percentage basis and percent basis 5. A part of two characters or fewer
                        // is read whole and keeps the basis left by the previous part.
                        if (discPart.Length > 2)
                        {
                            string discPerPart = discPart.Substring(0, discPart.Length - 2);
                            string discTypePart = discPart.Substring(discPart.Length - 2);
                            tmpDisc = CommonFnc.Text2Dbl(discPerPart);
                            // discBasis and discPercentBasis are not reset between parts, so a
                            // later part with no suffix reuses them.
                            discBasis = GetValidDiscBasisFromStr(discTypePart, out discPercentBasis);
                        }
                        else
                        {
                            tmpDisc = CommonFnc.Text2Dbl(discPart);
                        }
                    }
                    else
                    {
                        tmpDisc = CommonFnc.Text2Dbl(discPart);
                    }

                    // Apply discount/markup based on basis
                    switch (discBasis)
                    {
                        case 1: // Percentage
                            switch (discPercentBasis)
                            {
                                // A percentage of the current per-unit price; the result is
                                // applied per unit in the common step after the switch.
                                case 2: // P (Per Quantity)
                                    if (discOnAmtUsed)
                                        discPercent = (tmpTotAmtAftrdisc * tmpDisc) / 100;
                                    else
                                        discPercent = Math.Round((tmpTotAmtAftrdisc * tmpDisc) / 100, qtyDecimal);
                                    break;

                                // A percentage of the line total. The total is adjusted, then
                                // divided back to per unit. For a per-unit price of 100 and
                                // quantity 4, the total is 400; a 10% markup adds 40, giving a
                                // total of 440 and a per-unit price of 110. normalCase is cleared
                                // because the per-unit price is already updated.
                                case 5: // PU (Per Unit)
                                    normalCase = false;
                                    if (discOnAmtUsed)
                                        basicDiscAmt = (tmpTotAmt * tmpDisc) / 100;
                                    else
                                        basicDiscAmt = Math.Round((tmpTotAmt * tmpDisc) / 100, qtyDecimal);

                                    if (recType == 1)
                                        tmpTotAmt -= basicDiscAmt;
                                    else
                                        tmpTotAmt += basicDiscAmt;

                                    if (discOnAmtUsed)
                                    {
                                        discPercent = CommonFnc.DivideNum(basicDiscAmt, perQtyMarkup);
                                        tmpTotAmtAftrdisc = CommonFnc.DivideNum(tmpTotAmt, perQtyMarkup);
                                    }
                                    else
                                    {
                                        discPercent = CommonFnc.DivideNum(basicDiscAmt, perQtyMarkup, qtyDecimal);
                                        tmpTotAmtAftrdisc = CommonFnc.DivideNum(tmpTotAmt, perQtyMarkup, qtyDecimal);
                                    }
                                    break;

                                // Always a percentage of the original list price, even in the
                                // markup stage and after earlier parts.
                                case 7: // PL (Per List Price)
                                    if (discOnAmtUsed)
                                        discPercent = (amt * tmpDisc) / 100;
                                    else
                                        discPercent = Math.Round((amt * tmpDisc) / 100, qtyDecimal);
                                    break;

                                // For the normal structure, the first part takes MRP as its base.
                                // Each later part moves the base by the previous part's amount. A
                                // markup of "10+5" on MRP 200 gives 20, then 5% of 220, which is
                                // 11. This path always rounds. Other structure types apply every
                                // part to the plain MRP.
                                case 1: // PM (Per MRP)
                                    if (algoDStype == 1) // Normal structure
                                    {
                                        if (discNo == 0)
                                            markUpOnPrice = ownDisc;
                                        else
                                        {
                                            if (recType == 1)
                                                markUpOnPrice -= discPercent;
                                            else
                                                markUpOnPrice += discPercent;
                                        }
                                        discPercent = Math.Round((markUpOnPrice * tmpDisc) / 100, qtyDecimal);
                                    }
                                    else
                                    {
                                        if (discOnAmtUsed)
                                            discPercent = (ownDisc * tmpDisc) / 100;
                                        else
                                            discPercent = Math.Round((ownDisc * tmpDisc) / 100, qtyDecimal);
                                    }
                                    break;
                            }
                            break;

                        // The entered value is an amount for the whole line. With a total of 400
                        // and quantity 4, a markup of 20 gives 420, which is 105 per unit and a
                        // change of 5 per unit.
                        case 0: // Amount
                            normalCase = false;
                            basicDiscAmt = tmpDisc;
                            if (recType == 1)
                                tmpTotAmt -= basicDiscAmt;
                            else
                                tmpTotAmt += basicDiscAmt;

                            if (discOnAmtUsed)
                            {
                                discPercent = CommonFnc.DivideNum(basicDiscAmt, perQtyMarkup);
                                tmpTotAmtAftrdisc = CommonFnc.DivideNum(tmpTotAmt, perQtyMarkup);
                            }
                            else
                            {
                                discPercent = CommonFnc.DivideNum(basicDiscAmt, perQtyMarkup, qtyDecimal);
                                tmpTotAmtAftrdisc = CommonFnc.DivideNum(tmpTotAmt, perQtyMarkup, qtyDecimal);
                            }
                            break;

                        // The numerator uses |MainQty| and the divisor is also |MainQty|, and the
                        // result is rounded to the currency decimals. It is then applied per unit
                        // in the common step.
                        case 2: // MU (Markup)
                            discPercent = Math.Round(CommonFnc.DivideNum(tmpDisc * Math.Abs(paramData.MainQty), perQtyMarkup, -1), qtyDecimal);
                            basicDiscAmt = Math.Round(discPercent * perQtyMarkup, qtyDecimal);
                            break;

                        // The value is scaled by AltQty over MainQty. For example, 2 per alternate
                        // unit with AltQty 6 and MainQty 3 changes the price by 4 per unit.
                        case 3: // AU (Actual Units)
                            discPercent = Math.Round(CommonFnc.DivideNum(tmpDisc * Math.Abs(paramData.AltQty), perQtyMarkup, -1), qtyDecimal);
                            basicDiscAmt = Math.Round(discPercent * perQtyMarkup, qtyDecimal);
                            break;

                        // Bases 4 and 5 compute nothing in this switch.
                        case 4:
                            break;

                        case 5: // PU (Per Unit)
                            break;
                    }

                    // Apply the calculated discount to the working amount
                    if (normalCase)
                    {
                        // The per-unit change is subtracted for a discount and added for a markup.
                        // The line total is then rebuilt from the new per-unit price.
                        if (recType == 1)
                            tmpTotAmtAftrdisc -= discPercent;
                        else
                            tmpTotAmtAftrdisc += discPercent;
                        tmpTotAmt = tmpTotAmtAftrdisc * perQtyMarkup;
                    }
                }
            }

            // Update the appropriate field
            if (recType == 1) // Discount
            {
                // The stored price is rounded to CurDecimal unless amount mode is on.
                if (discOnAmtUsed)
                    paramData.tmpNettPriceAfterDisc = tmpTotAmtAftrdisc;
                else
                    paramData.tmpNettPriceAfterDisc = Math.Round(tmpTotAmtAftrdisc, CompSettings.CurDecimal);
                paramData.tmpDiscOnAmtUsed = discOnAmtUsed;
            }
            else // Markup
            {
                if (discOnAmtUsed)
                    paramData.tmpNettPriceAfterMarkup = tmpTotAmtAftrdisc;
                else
                    paramData.tmpNettPriceAfterMarkup = Math.Round(tmpTotAmtAftrdisc, CompSettings.CurDecimal);
                paramData.tmpMkpOnAmtUsed = discOnAmtUsed;
            }

            // The returned total is always rounded, whatever the amount-mode flag says.
            return Math.Round(tmpTotAmt, CompSettings.CurDecimal);
        }

        // Helper methods
        private int GetValidDiscBasisFromStr(string basisStr, out int discPercentBasis)
        {
            // Empty input and unknown suffixes both fall back to percentage per quantity. The
            // match ignores case. For MU, AU, AB and PU the out value stays 2, because those bases
            // do not read it.
            discPercentBasis = 2; // Default P
            if (string.IsNullOrEmpty(basisStr))
                return 1; // Default Percentage

            switch (basisStr.ToUpper())
            {
                case "PP": discPercentBasis = 2; return 1; // P + Percentage
                case "PM": discPercentBasis = 1; return 1; // M + Percentage
                case "PA": discPercentBasis = 5; return 1; // A + Percentage
                case "PL": discPercentBasis = 7; return 1; // L + Percentage
                case "MU": return 2; // Markup
                case "AU": return 3; // Actual Units
                case "AB": return 0; // Amount
                case "PU": return 5; // Per Unit
                default: return 1;
            }
        }

        /// <summary>
        /// Reads basis and percent basis from the first nature of the named markup structure. If
        /// the structure is not found or has no natures, the result is 0/0, and in the engine basis
        /// 0 means the amount basis.
        /// </summary>
        private int GetValidMarkupBasis(string structureName, out int markupPercentBasis)
        {
            int basis = 0;
            markupPercentBasis = 0;

            var mkStructure = MasterHelper.GetMarkupStructDetails(structureName);
            if (mkStructure != null && mkStructure.DSNatures != null && mkStructure.DSNatures.Count > 0)
            {
                var nature = mkStructure.DSNatures[0];
                basis = nature.DiscountBasis;
                markupPercentBasis = nature.DiscountPerBasis;
            }

            return basis;
        }

        /// <summary>
        /// Same lookup as the markup version, but against discount structures; it also yields 0/0
        /// when nothing is found.
        /// </summary>
        private int GetValidDiscountBasis(string structureName, out int discountPercentBasis)
        {
            int basis = 0;
            discountPercentBasis = 0;

            var discStructure = MasterHelper.GetDiscountStructDetails(structureName);
            if (discStructure != null && discStructure.DSNatures != null && discStructure.DSNatures.Count > 0)
            {
                var nature = discStructure.DSNatures[0];
                basis = nature.DiscountBasis;
                discountPercentBasis = nature.DiscountPerBasis;
            }

            return basis;
        }

        private bool CheckIfCompoundDiscDiffNature(string compoundDisc)
        {
            // Thin wrapper so the compound checks read the same as the other helpers in this
            // class.
            return CommonFnc.CheckIfCompoundDiscDiffNature(compoundDisc);
        }

        private string GetCompoundDiscStrWithoutNotation(string compoundDisc)
        {
            // Null or empty text is returned unchanged, without calling the shared helper.
            if (string.IsNullOrEmpty(compoundDisc))
                return compoundDisc;
            return CommonFnc.GetCompoundDiscStrWithoutNotation(compoundDisc);
        }

        /// <summary>
        /// Adds one suffix per part from the matching nature. Parts beyond the structure's nature
        /// count are dropped, a null structure gives "", and a basis with no case here, such as 4,
        /// gets no suffix.
        /// </summary>
        private string GetCompoundDiscStrWithNotation(string compoundDisc, DSMastDTO discStructure)
        {
            string result = "";
            var dsStructure = discStructure;

            // Split compound discount/markup string by '+'
            string[] parts = (compoundDisc ?? "").Split('+');

            for (int partNo = 0; partNo < parts.Length; partNo++)
            {
                // Check if we have enough natures in the structure
                if (dsStructure?.DSNatures == null || partNo + 1 > dsStructure.DSNatures.Count)
                    break;

                // A '+' goes only between parts that are written out, so the result has no leading
                // separator.
                if (!string.IsNullOrEmpty(result))
                    result += "+";

                result += parts[partNo];

                // Get the nature for this part
                var nature = dsStructure.DSNatures[partNo];
                int discountBasis = nature.DiscountBasis;

                // Add the appropriate notation based on basis
                switch (discountBasis)
                {
                    // DSMast::DiscBasis::DISC_BASIS_PERCENTAGE
                    case 1: // Percentage
                        switch (nature.DiscountPerBasis)
                        {
                            // DSMast::DiscPercentBasis::DISC_PERCENT_BASIS_AMT_UNITS
                            case 5: // Amount/Units
                                result += "PA";
                                break;

                            // DSMast::DiscPercentBasis::DISC_PERCENT_BASIS_MRP
                            case 1: // MRP
                                result += "PM";
                                break;

                            // DSMast::DiscPercentBasis::DISC_PERCENT_BASIS_LISTPRICE
                            case 7: // List Price
                                result += "PL";
                                break;

                            default: // Default and DISC_PERCENT_BASIS_PERQTY
                                result += "PP";
                                break;
                        }
                        break;

                    // DSMast::DiscBasis::DISC_BASIS_AMOUNT
                    case 0: // Amount
                        result += "AB";
                        break;

                    // DSMast::DiscBasis::DISC_BASIS_MARKUP
                    case 2: // Markup
                        result += "MU";
                        break;

                    // DSMast::DiscBasis::DISC_BASIS_ACTUALUNIT
                    case 3: // Actual Unit
                        result += "AU";
                        break;

                    // DSMast::DiscBasis::DISC_BASIS_PERUNIT
                    case 5: // Per Unit
                        result += "PU";
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Fills paramData with a generated barcode only when the row has none yet and the
        /// transaction allows generation. An existing barcode is left untouched.
        /// </summary>
        private void UpdateBCNInGrid(int row, ref ParamStockDetails paramData)
        {
            if (row < 0 || row >= ParamRows.Count)
                return;

            // Generation is skipped for sale and purchase orders, consumed goods, manual mode and
            // anything other than Qty In.
            if (_enableParamBCNGeneration && !IsSaleOrder() && !IsPurcOrder() && !_ifConsumedGoods && IsQtyIn() && !_manualMode)
            {
                // Generate BCN for the specified row
                if (string.IsNullOrEmpty(ParamRows[row].BarcodeNo))
                {
                    GenerateBCNForRow(row);
                    paramData.BCN = ParamRows[row].BarcodeNo;
                    paramData.AutoBCN = ParamRows[row].AutoBCN;
                }
            }
        }

        /// <summary>
        /// An out-of-range row, or a row with no barcode, clears both the image path and the label,
        /// so nothing stale stays on screen. A found barcode gets a label like "( ABC1 )".
        /// </summary>
        public void UpdateBCNImagePath(int row)
        {
            if (row < 0 || row >= ParamRows.Count)
            {
                BCNImagePath = string.Empty;
                BCNLabelText = string.Empty;
                return;
            }

            // Use current row BCN
            string bcn = ParamRows[row].BarcodeNo;

            if (!string.IsNullOrEmpty(bcn))
            {
                BCNImagePath = GetBCNImagePath(ItemName, ItemAlias, bcn);
                BCNLabelText = $"( {bcn} )";
            }
            else
            {
                BCNImagePath = string.Empty;
                BCNLabelText = string.Empty;
            }
        }

        /// <summary>
        /// Looks in the item-name subfolder, then the alias subfolder, then the base folder itself.
        /// Each is checked for the barcode file with the listed extensions in order, and the first
        /// existing file wins. Returns empty when nothing matches or no folder is configured.
        /// </summary>
        private string GetBCNImagePath(string itemName, string itemAlias, string bcn)
        {
            if (string.IsNullOrEmpty(bcn))
                return string.Empty;

            string basePath = CompSettings.ItemMastImageFolderPath;
            if (string.IsNullOrEmpty(basePath))
                return string.Empty;

            // Try item name first, then alias
            string[] searchNames = { itemName, itemAlias, string.Empty };

            string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".pdf" };

            foreach (string name in searchNames)
            {
                // This skips only null names. An empty item name or alias equals string.Empty, so
                // it leads to an early search of the base folder.
                if (string.IsNullOrEmpty(name) && name != string.Empty)
                    continue;

                foreach (string ext in imageExtensions)
                {
                    string imagePath = System.IO.Path.Combine(basePath, name == string.Empty ? bcn + ext : System.IO.Path.Combine(name, bcn + ext));
                    if (System.IO.File.Exists(imagePath))
                        return imagePath;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Recomputes all the totals from scratch on every call. Quantities are rounded to
        /// QtyDecimal; amounts are not rounded.
        /// </summary>
        public void UpdateTotalAltQty()
        {
            decimal tempAltQty = 0;
            decimal tempMainQty = 0;
            decimal tempAmount = 0;
            decimal tempListAmount = 0;

            foreach (var row in ParamRows)
            {
                // When negative stock is allowed, quantities keep their sign; otherwise their
                // absolute values are summed.
                if (CheckNegativeParamStock())
                {
                    tempAltQty += row.AltQty;
                    tempMainQty += row.Qty;
                    // Purchase vouchers (type 1) sum NettAmount, and other types sum Amount.
                    if (_vchType == 1) // Purchase
                        tempAmount += row.NettAmount; // Use NettAmount for purchase
                    else
                        tempAmount += row.Amount; // Use Amount for other transaction types
                }
                else
                {
                    tempAltQty += Math.Abs(row.AltQty);
                    tempMainQty += Math.Abs(row.Qty);
                    if (_vchType == 1) // Purchase
                        tempAmount += row.NettAmount; // Use NettAmount for purchase
                    else
                    {
                        tempAmount += row.Amount; // Use Amount for other transaction types

                        // The list amount is only built up for non-purchase types when negative
                        // stock is not allowed; otherwise TotalListAmount ends at 0.
                        tempListAmount += row.ListPriceMain * Math.Abs(row.Qty);
                    }
                }
            }

            tempAltQty = Math.Round(tempAltQty, CompSettings.QtyDecimal);
            tempMainQty = Math.Round(tempMainQty, CompSettings.QtyDecimal);

            TotalAltQty = tempAltQty;
            TotalQty = tempMainQty;
            TotalAmount = tempAmount;
            TotalListAmount = tempListAmount;
        }

        public double GetTotQty(int row)
        {
            // Calculate total quantity up to specified row
            double totQty = 0;
            // Sums |Qty| from row 0 up to and including the given row, stopping at the list end. A
            // negative row gives 0.
            for (int i = 0; i <= row && i < ParamRows.Count; i++)
            {
                totQty += Math.Abs((double)ParamRows[i].Qty);
            }
            return Math.Round(totQty, CompSettings.QtyDecimal);
        }

        /// <summary>
        /// With an empty list, row −1 counts as the last row.
        /// </summary>
        public bool CheckLastEntry(int row)
        {
            // Return true if this is the last row
            if (row == ParamRows.Count - 1)
                return true;

            return false;
        }

        public void LastEntry(int row)
        {
            // Only the last row can add a new one, and only if it has a Param1, a barcode or a
            // positive quantity. That keeps blank rows from piling up.
            if (row >= ParamRows.Count - 1 && row >= 0 && row < ParamRows.Count)
            {
                if (!string.IsNullOrEmpty(ParamRows[row].Param1) ||
                    !string.IsNullOrEmpty(ParamRows[row].BarcodeNo) ||
                    ParamRows[row].Qty > 0)
                {
                    // Add new row
                    ParamRows.Add(new ParamRowViewModel { SN = ParamRows.Count + 1 });
                }
            }
        }

        /// <summary>
        /// Runs the follow-up work for an edited cell. calculateTotals runs at the end for every
        /// column, including ones with no case here.
        /// </summary>
        public void OnColEntryDone(int row, int col)
        {
            if (row < 0 || row >= ParamRows.Count)
                return;

            var paramData = ParamRows[row];
            double closingStock = 0;

            // Handle different column events
            switch (col)
            {
                case 1: // BCN Purc column
                    if (_enableParamBCNGeneration && !string.IsNullOrEmpty(paramData.BarcodeNo))
                    {
                        // Closing stock is refreshed before the MRP-wise barcode display and the
                        // image lookup.
                        UpdateClosingStock(row, ref closingStock);

                        // Show BCN MRP-wise if enabled
                        if (CompSettings.MaintainMultipleMRPwithBCN)
                        {
                            var bcnDetails = new ParamStockDetails
                            {
                                BCN = paramData.BarcodeNo,
                                MRP = (double)paramData.MRP,
                                SalesPrice = (double)paramData.SalesPrice,
                                tmpItemName = ItemName
                            };
                            ShowBCNMRPWise(row, paramData.BarcodeNo, ref bcnDetails);
                        }

                        // Update BCN image path
                        UpdateBCNImagePath(row);
                    }
                    break;

                // Changing any parameter first resets the conversion factor. It then checks the
                // combination, which may clear the barcode, refreshes closing stock, and finally
                // tries barcode generation.
                case 2: // Param1
                case 3: // Param2
                case 4: // Param3
                case 5: // Param4
                case 6: // Param5
                    // Initialize conversion factor
                    InitConFactor(row);
                    // Check if param combination exists - if not, set BCN to empty
                    CheckIfParamCombinationExists(row);
                    // Update closing stock
                    UpdateClosingStock(row, ref closingStock);

                    // Update BCN in grid only when in Qty In mode
                    if (IsQtyIn())
                    {
                        // A temporary object carries only the parameters. Only the BCN it comes
                        // back with is copied to the row.
                        var paramNData = new ParamStockDetails
                        {
                            Param1 = paramData.Param1,
                            Param2 = paramData.Param2,
                            Param3 = paramData.Param3,
                            Param4 = paramData.Param4,
                            Param5 = paramData.Param5
                        };
                        UpdateBCNInGrid(row, ref paramNData);

                        // Update the BarcodeNo property with auto-generated BCN
                        if (!string.IsNullOrEmpty(paramNData.BCN))
                        {
                            paramData.BarcodeNo = paramNData.BCN;
                        }
                    }
                    break;

                case 7: // Qty
                    UpdateClosingStock(row, ref closingStock);
                    UpdateTotalAltQty();
                    break;

                case 8: // AltQty
                    UpdateClosingStock(row, ref closingStock);
                    UpdateTotalAltQty();
                    break;

                // Recomputes the alternate quantity. When price input is enabled, it sets amount
                // to qty × price, refreshes totals, and may add a new row.
                case 9: // AltUnit column
                    // Update alt qty in row
                    UpdateAltQtyInRow(row, false);

                    if (CompSettings.InputPriceValueForParam)
                    {
                        double qty = (double)paramData.Qty;
                        double price = (double)paramData.Price;
                        double amount = qty * price;
                        paramData.Amount = (decimal)amount;
                    }

                    UpdateTotalAltQty();
                    LastEntry(row);
                    break;

                case 10: // Variance
                    UpdateTotalAltQty();
                    break;

                case CONTROL_LIST_PRICE: // 11
                case CONTROL_DISC: // 12 
                case CONTROL_MARKUP: // 13
                case 14: // UnitsFactor
                    // Updated price/amount calculation when InputPriceValueForParam is enabled
                    if (CompSettings.InputPriceValueForParam)
                    {
                        double qty = (double)paramData.Qty;
                        double listPrice = (double)paramData.ListPrice;
                        double disc = (double)paramData.Disc;
                        double mkp = (double)paramData.Mkp;
                        double price = (double)paramData.Price;

                        // If ListPrice, Disc or Markup changes, auto-calculate Price
                        if (col == CONTROL_LIST_PRICE || col == CONTROL_DISC || col == CONTROL_MARKUP)
                        {
                            // Here Disc and Mkp are per-unit amounts, not percentages. List price
                            // 100, discount 10 and markup 5 give 95; with quantity 2 the amount is
                            // 190. A list price of zero leaves the price as entered.
                            if (listPrice > 0)
                            {
                                // Price = ListPrice - Discount + Markup
                                price = listPrice - disc + mkp;
                                paramData.Price = (decimal)price;
                            }
                        }

                        // Column 14 skips the price formula and only recomputes the amount from
                        // the current price.
                        double amount = qty * price;
                        paramData.Amount = (decimal)amount;
                    }

                    UpdateTotalAltQty();
                    break;

                case CONTROL_AMOUNT: // 15
                    // Amount totals updates
                    UpdateTotalAltQty();
                    break;

                // For this column, only the barcode image is refreshed; closing stock is not
                // updated here.
                case CONTROL_BCN_PURC: // 16
                    if (_enableParamBCNGeneration && !string.IsNullOrEmpty(paramData.BarcodeNo))
                    {
                        UpdateBCNImagePath(row);
                    }
                    break;
            }

            // Recalculate totals for all columns
            calculateTotals();
        }
    }
}
