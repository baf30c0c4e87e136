/*
 * Splits multi-quantity parameter rows into single-unit rows so that each unit can carry its own
 * barcode number (BCN). It also generates and checks BCNs, and classifies the current voucher as
 * inward or outward stock, a return or an order. It loads saved parameter stock into the row view
 * models, decides which grid cells are editable, collects rows back into ParamStockDetails, and
 * routes cell edits from the view to per-column handlers. Shared state links these parts: _vchType
 * and _mainQty drive IsQtyIn, which decides BCN columns, editability and generation, while
 * _autoBCNCounter carries the last auto number across GenerateBCN calls. _loadingDb switches
 * updateGridCell to raw assignment while rows are initialised, and the view is asked to mirror
 * grid changes through the OnInitGridRowRequested, OnUpdateBCNInGridRequested and
 * OnSetGridTextRequested events.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Core;
using Presentation.Services;

#endregion

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for MultiStockParamInput dialog.
    /// </summary>
    public partial class MultiStockParamInputViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Returns false when the user is asked about splitting, whether they answer Yes and the
        /// rows are redistributed or they answer No. Returns true in every other case, including
        /// when no split check applies or only missing BCNs were requested.
        /// </summary>
        private bool AllocateBCNForEachQty()
        {
            // Nothing happens unless CheckForBCNSplitQty approves. The split path and the
            // fill-missing-BCN path below are chosen by CanSplitQty.
            if (CheckForBCNSplitQty())
            {
                if (CanSplitQty())
                {
                    // The dialog result 1 is taken as the "Yes" button; any other result falls to
                    // the return false below without touching the rows.
                    if (PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Information,
                        "Allocate BCN ?",
                        "Allocate unique BCN for each Qty. ?",
                        "Yes",
                        "No") == 1)
                    {
                        // The WinForms wait cursor is shown for the whole redistribution and reset
                        // to Default just before returning false.
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        // Raised only while rows are copied, re-initialised and refilled, and
                        // lowered again once the last source row is placed.
                        _allocateUniqueBCN = true;
                        
                        // Save current rows for re-allocation
                        var tempRows = new List<ParamRowViewModel>();
                        decimal totalQty = 0;
                        // Takes a snapshot of the filled rows because the same ParamRows objects
                        // are re-initialised and overwritten below. Copying stops at the first
                        // blank row, so filled rows after a gap are not carried over.
                        foreach (var row in ParamRows)
                        {
                            if (IsBlankEntry(row))
                                break;
                            // Copy row data
                            var copiedRow = new ParamRowViewModel
                            {
                                SN = row.SN,
                                Param1 = row.Param1,
                                Param2 = row.Param2,
                                Param3 = row.Param3,
                                Param4 = row.Param4,
                                Param5 = row.Param5,
                                MRP = row.MRP,
                                SalesPrice = row.SalesPrice,
                                Qty = row.Qty,
                                AltQty = row.AltQty,
                                ListPrice = row.ListPrice,
                                ListPriceAlt = row.ListPriceAlt,
                                Price = row.Price,
                                Amount = row.Amount,
                                NettAmount = row.NettAmount,
                                Disc = row.Disc,
                                Mkp = row.Mkp,
                                DiscountStr = row.DiscountStr,
                                MarkupStr = row.MarkupStr,
                                BarcodeNo = row.BarcodeNo,
                                BCN = row.BCN,
                                AutoBCN = row.AutoBCN,
                                ConFactor = row.ConFactor,
                                TmpConFactor = row.TmpConFactor
                            };
                            // Each snapshot row is a new ParamRowViewModel, so later writes to
                            // ParamRows do not alter tempRows.
                            tempRows.Add(copiedRow);
                            totalQty += row.Qty;
                        }

                        // Expand grid rows: one per whole unit of each split row, and one per row of Qty <= 1
                        int requiredRows = tempRows.Sum(t => t.Qty > 1 ? (int)Math.Floor((double)t.Qty) : 1);
                        // The grid is only grown, never shrunk. For example, source rows of Qty 3,
                        // 1 and 0.5 need 3 + 1 + 1 = 5 rows, so a grid already holding 5 or more
                        // rows keeps its size.
                        if (requiredRows > ParamRows.Count)
                        {
                            int additionalRows = requiredRows - ParamRows.Count;
                            for (int i = 0; i < additionalRows; i++)
                            {
                                // New rows are numbered one past the current count, keeping SN
                                // consecutive after the existing rows.
                                ParamRows.Add(new ParamRowViewModel { SN = ParamRows.Count + 1 });
                            }
                        }

                        // Init all grid rows
                        _loadingDb = true;
                        // Every row is reset while _loadingDb is true. In that mode updateGridCell
                        // stores raw cell values instead of running the edit handlers, so the
                        // view's row initialisation cannot trigger recalculation or BCN logic.
                        for (int rowIdx = 0; rowIdx < ParamRows.Count; rowIdx++)
                        {
                            InitGridRow(rowIdx);
                            InitParamRow(ParamRows[rowIdx]);
                            // Trigger view-level row initialization
                            OnInitGridRowRequested?.Invoke(rowIdx);
                        }
                        // Edit handling is switched back on before redistribution, so the writes
                        // below go through the normal grid update path.
                        _loadingDb = false;

                        // Redistribute: each original row with Qty qty gets split into Qty rows of 1 qty each
                        int rowIndex = 0;
                        // rowIndex is the next free grid row and advances once per placed row, so
                        // split units and unsplit rows fill the grid in their original order from
                        // row 0.
                        foreach (var srcRow in tempRows)
                        {
                            if (IsBlankEntry(srcRow)) break;

                            // Only a Qty strictly above 1 is split. A Qty of exactly 1 or any
                            // fraction takes the else branch and is copied whole.
                            if (srcRow.Qty > 1)
                            {
                                int bcnCounter = 1;
                                // The split count is the whole part of Qty, so a Qty of 3.7 gives
                                // 3 unit rows.
                                int splitCount = (int)Math.Floor((double)srcRow.Qty);
                                // The per-unit alternate quantity ratio. For example, AltQty 6
                                // over Qty 3 gives a factor of 2, so each unit row gets AltQty 2.
                                decimal conFactor = (decimal)CommonFnc.DivideNum((double)srcRow.AltQty, (double)srcRow.Qty);
                                decimal amountPerUnit;
                                // Outside opening balance the per-unit value comes from Amount,
                                // and for opening balance it comes from NettAmount. Either way it
                                // is made positive. For example, Amount 300 over Qty 3 gives 100
                                // per unit.
                                if (_vchType != VoucherConstants.OP_BAL)
                                {
                                    amountPerUnit = (decimal)Math.Abs(CommonFnc.DivideNum((double)srcRow.Amount, (double)srcRow.Qty));
                                }
                                else
                                {
                                    amountPerUnit = (decimal)Math.Abs(CommonFnc.DivideNum((double)srcRow.NettAmount, (double)srcRow.Qty));
                                }

                                // Parse disc/markup strings once
                                string discStr = "";
                                string markupStr = "";
                                // The discount text is divided by Qty only when the structure's
                                // DSType is 0 and the basis code is 0. For example, "30" on a Qty
                                // 3 row becomes "10" per unit. Every other case copies the text
                                // unchanged, and with parameter discount off the units get an
                                // empty string.
                                if (CompSettings.EnableParamDisc)
                                {
                                    int discSign;
                                    int discBasis = GetValidDiscountBasis(_discountStructure?.Name ?? "", out discSign);
                                    // A null _discountStructure makes DSType compare as null
                                    // rather than 0, so the text is copied as-is.
                                    if (_discountStructure?.DSType == 0)
                                    {
                                        if (discBasis == 0)
                                        {
                                            decimal perUnitDisc = (decimal)CommonFnc.DivideNum(CommonFnc.text2Dbl(srcRow.DiscountStr), (double)srcRow.Qty);
                                            discStr = perUnitDisc.ToString();
                                        }
                                        else
                                        {
                                            discStr = srcRow.DiscountStr;
                                        }
                                    }
                                    else
                                    {
                                        discStr = srcRow.DiscountStr;
                                    }
                                }
                                // Mirrors the discount rule: markup text is divided by Qty only
                                // for DSType 0 with basis 0, copied otherwise, and empty when
                                // parameter markup is off.
                                if (CompSettings.EnableParamMarkup)
                                {
                                    int markupSign;
                                    int markupBasis = GetValidMarkupBasis(_markupStructure?.Name ?? "", out markupSign);
                                    if (_markupStructure?.DSType == 0)
                                    {
                                        if (markupBasis == 0)
                                        {
                                            decimal perUnitMkp = (decimal)CommonFnc.DivideNum(CommonFnc.text2Dbl(srcRow.MarkupStr), (double)srcRow.Qty);
                                            markupStr = perUnitMkp.ToString();
                                        }
                                        else
                                        {
                                            markupStr = srcRow.MarkupStr;
                                        }
                                    }
                                    else
                                    {
                                        markupStr = srcRow.MarkupStr;
                                    }
                                }

                                for (int s = 0; s < splitCount; s++)
                                {
                                    // Guards against running past the grid. The rows were grown to
                                    // fit every placed row earlier, so normally every unit has a row
                                    // to go into.
                                    if (rowIndex < ParamRows.Count)
                                    {
                                        var target = ParamRows[rowIndex];
                                        // Both the double and the decimal forms of the factor are
                                        // set, so every unit row carries the ratio computed above
                                        // rather than the source row's stored factor.
                                        target.TmpConFactor = (double)conFactor;
                                        target.ConFactor = conFactor;
                                        // Each unit row is fixed at Qty 1, with AltQty equal to
                                        // the factor.
                                        target.Qty = 1.0m;
                                        target.AltQty = 1.0m * conFactor;
                                        target.Param1 = srcRow.Param1;
                                        target.Param2 = srcRow.Param2;
                                        target.Param3 = srcRow.Param3;
                                        target.Param4 = srcRow.Param4;
                                        target.Param5 = srcRow.Param5;
                                        target.MRP = srcRow.MRP;
                                        target.SalesPrice = srcRow.SalesPrice;
                                        target.ListPrice = srcRow.ListPrice;
                                        target.Price = srcRow.Price;
                                        // Both branches write the per-unit Amount. The opening
                                        // balance branch also writes NettAmount, since that was
                                        // the figure the per-unit value was taken from.
                                        if (_vchType != VoucherConstants.OP_BAL)
                                        {
                                            target.Amount = amountPerUnit;
                                        }
                                        else
                                        {
                                            target.Amount = amountPerUnit;
                                            target.NettAmount = amountPerUnit;
                                        }
                                        target.DiscountStr = discStr;
                                        target.MarkupStr = markupStr;

                                        // Update grid cells for this row
                                        UpdateAllGridCellsForRow(rowIndex, target);

                                        // With no source BCN, every unit row asks the view for a
                                        // new BCN. With a source BCN, only the first unit keeps
                                        // it, and later units ask for new ones. The BCN column
                                        // used is CONTROL_BCN_PURC for inward stock and column 1
                                        // otherwise.
                                        if (CommonFnc.BlankStr(srcRow.BCN))
                                        {
                                            OnUpdateBCNInGridRequested?.Invoke(rowIndex, IsQtyIn() ? CONTROL_BCN_PURC : 1);
                                        }
                                        else if (bcnCounter == 1)
                                        {
                                            // First row retains the original BCN
                                            target.BCN = srcRow.BCN;
                                            target.AutoBCN = srcRow.AutoBCN;
                                            OnSetGridTextRequested?.Invoke(rowIndex, IsQtyIn() ? CONTROL_BCN_PURC : 1, srcRow.BCN);
                                        }
                                        else
                                        {
                                            OnUpdateBCNInGridRequested?.Invoke(rowIndex, IsQtyIn() ? CONTROL_BCN_PURC : 1);
                                        }

                                        rowIndex++;
                                        bcnCounter++;
                                    }
                                }
                            }
                            else
                            {
                                // qty <= 1.0: just place as-is
                                if (rowIndex < ParamRows.Count)
                                {
                                    // Unsplit rows keep all their own values, including Qty,
                                    // amounts, factors and discount or markup text.
                                    var target = ParamRows[rowIndex];
                                    target.Param1 = srcRow.Param1;
                                    target.Param2 = srcRow.Param2;
                                    target.Param3 = srcRow.Param3;
                                    target.Param4 = srcRow.Param4;
                                    target.Param5 = srcRow.Param5;
                                    target.MRP = srcRow.MRP;
                                    target.SalesPrice = srcRow.SalesPrice;
                                    target.Qty = srcRow.Qty;
                                    target.AltQty = srcRow.AltQty;
                                    target.ListPrice = srcRow.ListPrice;
                                    target.Price = srcRow.Price;
                                    target.Amount = srcRow.Amount;
                                    target.NettAmount = srcRow.NettAmount;
                                    target.DiscountStr = srcRow.DiscountStr;
                                    target.MarkupStr = srcRow.MarkupStr;
                                    target.ConFactor = srcRow.ConFactor;
                                    target.TmpConFactor = srcRow.TmpConFactor;

                                    // Update grid cells for this row
                                    UpdateAllGridCellsForRow(rowIndex, target);

                                    // Same BCN rule as a split row's first unit: keep an existing
                                    // BCN, otherwise ask the view to supply one.
                                    if (CommonFnc.BlankStr(srcRow.BCN))
                                    {
                                        OnUpdateBCNInGridRequested?.Invoke(rowIndex, IsQtyIn() ? CONTROL_BCN_PURC : 1);
                                    }
                                    else
                                    {
                                        target.BCN = srcRow.BCN;
                                        target.AutoBCN = srcRow.AutoBCN;
                                        OnSetGridTextRequested?.Invoke(rowIndex, IsQtyIn() ? CONTROL_BCN_PURC : 1, srcRow.BCN);
                                    }

                                    rowIndex++;
                                }
                            }
                        }
                        // Totals and cell displays are refreshed only after the flag is lowered,
                        // so the refresh sees the final row contents.
                        _allocateUniqueBCN = false;

                        // Final totals and display refresh for all rows
                        UpdateTotalAltQty();
                        // Blank rows left at the end of the grid are skipped, so only filled rows
                        // are redrawn.
                        for (int r = 0; r < ParamRows.Count; r++)
                        {
                            if (!IsBlankEntry(ParamRows[r]))
                            {
                                UpdateAllGridCellsForRow(r, ParamRows[r]);
                            }
                        }
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                        return false;
                    }
                    else
                    {
                        // Declining the split returns the same false as a completed split, so a
                        // caller cannot tell the two apart from the result.
                        return false;
                    }
                }
                else
                {
                    // When splitting is not possible and BCNs are not yet allocated, filled rows
                    // up to the first blank row are scanned for missing BCNs.
                    if (!IsBCNAllocated())
                    {
                        for (int r = 0; r < ParamRows.Count; r++)
                        {
                            var row = ParamRows[r];

                            if (IsBlankEntry(row))
                                break;

                            // A BCN is requested only for rows that have no barcode and whose
                            // AutoBCN is 0, so rows with an existing or auto-assigned BCN keep
                            // theirs.
                            if (CommonFnc.BlankStr(row.BarcodeNo) && row.AutoBCN == 0)
                            {
                                OnUpdateBCNInGridRequested?.Invoke(r, IsQtyIn() ? CONTROL_BCN_PURC : 1);
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the BCN as trimmed prefix, then the date string, then the auto number suffix.
        /// Returns an empty string when parameter BCN generation is off.
        /// </summary>
        public string GenerateBCNFromAutoNo(long autoNo)
        {

            if (!CompSettings.EnableParamBCNGeneration)
                return string.Empty;

            // Raises the shared counter to any larger number passed in, so a later GenerateBCN
            // continues after the highest number seen instead of reusing it.
            if (autoNo > _autoBCNCounter)
                _autoBCNCounter = autoNo;

            var sb = new System.Text.StringBuilder();
            // A null prefix setting becomes empty, so the BCN then starts with the date string.
            string prefix = (CompSettings.BCNPrefix ?? "").Trim();
            sb.Append(prefix);
            sb.Append(ConvertDate2BCNStr());
            string suffix;
            // Format 1 writes the number in plain decimal digits. Any other format value uses the
            // alphanumeric conversion.
            if (CompSettings.BCNFormat == 1) // NUMBER
            {
                suffix = autoNo.ToString();
            }
            else // ALPHA_NUMERIC
            {
                suffix = ConvertBCNNum2Str(autoNo);
            }
            // A BCNAutoNoChar of zero or less falls back to 6. The suffix is padded to one
            // character fewer than that length.
            int charLenOfAutoNo = CompSettings.BCNAutoNoChar > 0 ? CompSettings.BCNAutoNoChar : 6;
            // Padding only lengthens the suffix. For example, autoNo 42 in number format with the
            // default length becomes "00042". A suffix already 5 or more characters long is kept
            // in full, never truncated.
            if ((charLenOfAutoNo - 1) > suffix.Length)
            {
                suffix = suffix.PadLeft(charLenOfAutoNo - 1, '0');
            }
            sb.Append(suffix);
            string bcn = sb.ToString();

            return bcn;
        }

        /// <summary>
        /// Loads the last stored auto number only while the counter is still 0, then takes the next
        /// number. The counter advances even when generation is off and an empty string is
        /// returned.
        /// </summary>
        public string GenerateBCN()
        {
            if (_autoBCNCounter == 0)
                GetLastParamAutoBCN();
            _autoBCNCounter++;
            string result = GenerateBCNFromAutoNo(_autoBCNCounter);
            return result;
        }

        /// <summary>
        /// Forwards to the shared helper so the date part matches BCNs made elsewhere.
        /// </summary>
        private string ConvertDate2BCNStr()
        {
            return CommonFnc.ConvertDate2BCNStr();
        }

        /// <summary>
        /// Forwards to the shared helper used for the alphanumeric suffix format.
        /// </summary>
        private string ConvertBCNNum2Str(long num)
        {
            return CommonFnc.ConvertBCNNum2Str(num);
        }

        /// <summary>
        /// Returns true only when duplicates are disallowed and another row already holds the same
        /// BarcodeNo, compared case-insensitively.
        /// </summary>
        public bool CheckBCNDuplicate(string bcn, int excludeRowIndex = -1)
        {
            // A null or empty BCN never counts as a duplicate.
            if (string.IsNullOrEmpty(bcn))
                return false;

            // If BCNDuplication setting is false, no duplicates allowed
            // If BCNDuplication setting is true, duplicates are allowed
            if (CompSettings.BCNDuplication)
                return false;

            // Check existing rows for duplicate BCN
            for (int i = 0; i < ParamRows.Count; i++)
            {
                // excludeRowIndex skips the row being edited so it does not match itself. The
                // default of -1 matches no row, so every row is checked.
                if (i != excludeRowIndex && 
                    !string.IsNullOrEmpty(ParamRows[i].BarcodeNo) &&
                    ParamRows[i].BarcodeNo.Equals(bcn, StringComparison.OrdinalIgnoreCase))
                {
                    return true; // Duplicate found
                }
            }

            return false;
        }

        /// <summary>
        /// Shows a warning and returns false for a duplicate. Returns true for any non-duplicate,
        /// including an empty BCN.
        /// </summary>
        public bool ValidateBCN(string bcn, int rowIndex)
        {
            if (CheckBCNDuplicate(bcn, rowIndex))
            {
                PopupService.Instance.ShowWarning(
                    "Duplicate BCN!",
                    "This Barcode No. already exists. Please enter a unique Barcode No.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills in a BCN only for inward stock with generation enabled, and never for sale order
        /// or purchase order voucher types. It never overwrites an existing BarcodeNo, and an
        /// out-of-range index does nothing.
        /// </summary>
        public void AutoAssignBCN(int rowIndex)
        {
            if (!CompSettings.EnableParamBCNGeneration)
                return;

            if (!IsQtyIn())
                return;

            if (_vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.PURCHASE_ORDER)
                return;

            // An index outside the grid is ignored silently.
            if (rowIndex >= 0 && rowIndex < ParamRows.Count)
            {
                var row = ParamRows[rowIndex];
                if (string.IsNullOrEmpty(row.BarcodeNo))
                {
                    // Each assignment takes a new number from the shared counter, so repeated
                    // calls give increasing BCNs.
                    row.BarcodeNo = GenerateBCN();
                }
            }
        }

        /// <summary>
        /// Tolerant lookup for a pending parameter value. Looks for exact match first,
        /// then for a pending item that starts with (or equals) the committed text after
        /// collapsing whitespace and ignoring case. Returns the pending index, or -1.
        /// </summary>
        private int findPendingParamIndexTolerant(string committedValue)
        {
            // Returns -1 for a missing or empty pending list, and for committed text that is empty
            // after trimming.
            if (_pendingParamDisplayList == null || _pendingParamDisplayList.Count == 0)
                return -1;

            // A null committed value is treated as empty.
            string committed = (committedValue ?? string.Empty).Trim();
            if (committed.Length == 0)
                return -1;

            // 1. Exact, trim-only, case-insensitive match — fastest path.
            int idx = _pendingParamDisplayList.FindIndex(s =>
                string.Equals((s ?? string.Empty).Trim(), committed, StringComparison.OrdinalIgnoreCase));
            // Within each step FindIndex returns the first match in list order, so earlier pending
            // items win ties.
            if (idx >= 0) return idx;

            // 2. Prefix match: pending item starts with the committed text.
            //    Handles cases where the editor committed a partial value.
            idx = _pendingParamDisplayList.FindIndex(s =>
                (s ?? string.Empty).Trim().StartsWith(committed, StringComparison.OrdinalIgnoreCase));
            // For example, committed "Red" matches a pending "Reddish" here if no exact "Red"
            // exists. The first item starting with the text is returned even if later items also
            // match.
            if (idx >= 0) return idx;

            // 3. Collapse runs of whitespace to one space and repeat exact-match step,
            //    in case the underlying values contain odd internal spacing.
            string collapsedCommitted = System.Text.RegularExpressions.Regex.Replace(committed, @"\s+", " ");
            idx = _pendingParamDisplayList.FindIndex(s =>
                string.Equals(
                    System.Text.RegularExpressions.Regex.Replace((s ?? string.Empty).Trim(), @"\s+", " "),
                    collapsedCommitted,
                    StringComparison.OrdinalIgnoreCase));
            // For example, committed "Dark  Blue" with two spaces matches a pending "dark blue"
            // here.
            if (idx >= 0) return idx;

            // 4. Collapsed prefix match as final fallback.
            idx = _pendingParamDisplayList.FindIndex(s =>
                System.Text.RegularExpressions.Regex.Replace((s ?? string.Empty).Trim(), @"\s+", " ")
                    .StartsWith(collapsedCommitted, StringComparison.OrdinalIgnoreCase));

            // FindIndex gives -1 when this last step also fails, so -1 reaches the caller
            // unchanged.
            return idx;
        }

        #region Transaction Logic Methods

        /// <summary>
        /// Decides whether stock is coming in. The sign of _mainQty takes precedence, and a
        /// voucher-type list is used only when _mainQty is effectively zero.
        /// </summary>
        public bool IsQtyIn()
        {
            // Opening balance counts as inward whenever parameter BCN generation is off, whatever
            // the quantity's sign.
            if (CompSettings.EnableParamBCNGeneration == false && _vchType == (short)(int)VchType.OPENING)
                return true;
            // A tolerance of 1e-09 keeps rounding noise from deciding direction. For example, a
            // _mainQty of 5 is inward, -5 is outward, and 0 falls through to the voucher type
            // list.
            if (_mainQty > 1e-09)
                return true;
            else if (_mainQty < -1e-09)
                return false;
            else
            {
                // With zero quantity, purchase, broken purchase, sale return and purchase order
                // types are inward. The three customer purchase return types are inward only when
                // _qtyIn is set.
                if (_vchType == (short)(int)VchType.PURCHASE || 
                    _vchType == (short)(int)VchType.BRK_PURC ||
                    _vchType == (short)(int)VchType.SALE_RETURN ||
                    _vchType == VoucherConstants.PURCHASE_ORDER ||
                    _vchType == (short)(int)VchType.PURC_ORDER ||
                    _vchType == (short)(int)VchType.PURC_ORDER_RECEIPT)
                    return true;
                else if ((_vchType == (short)(int)VchType.CST_PURC_RETURN || _vchType == (short)(int)VchType.CST_PURC_RETURN_BILL || _vchType == (short)(int)VchType.CST_PURC_RETURN_CM) && _qtyIn)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// A sale return is found either by the shared voucher and transaction type helper or by a
        /// sale voucher whose input marks the quantity as returned.
        /// </summary>
        public bool IsSaleReturn()
        {
            // The casts pass the stored types as ints to the shared helper.
            if (CommonFnc.IfSaleReturn((int)_vchType, (int)_tranType))
                return true;
            // The null-conditional makes a missing _paramStockInput count as not a return.
            if (_paramStockInput?.IsReturnQty == true && _vchType == (short)(int)VchType.SALE)
                return true;
            return false;
        }

        /// <summary>
        /// Checks are tried in order and the first true one returns. Customer purchase returns and
        /// CMEMO count as purchase returns whatever their transaction type.
        /// </summary>
        public bool IsPurcReturn()
        {
            if (CommonFnc.IfPurcReturn((int)_vchType, (int)_tranType))
                return true;
            if (_paramStockInput?.IsReturnQty == true && _vchType == (short)(int)VchType.PURCHASE)
                return true;
            if (_vchType == (short)(int)VchType.CST_PURC_RETURN || 
                _vchType == (short)(int)VchType.CST_PURC_RETURN_BILL || 
                _vchType == (short)(int)VchType.CST_PURC_RETURN_CM)
                return true;
            // Material issue counts here only for transaction types 0, 2 and 5.
            if (_vchType == VoucherConstants.MATERIAL_ISSUE && (_tranType == 0 || _tranType == 2 || _tranType == 5)) // challan return
                return true;
            if (_vchType == (short)(int)VchType.CMEMO)
                return true;
            return false;
        }

        /// <summary>
        /// Both the sale order constant and the sale order issue type count as sale orders.
        /// </summary>
        public bool IsSaleOrder()
        {
            return _vchType == VoucherConstants.SALE_ORDER || _vchType == (short)(int)VchType.SO_ISSUE;
        }

        /// <summary>
        /// Covers the purchase order constant and both purchase order voucher types, including
        /// order receipts.
        /// </summary>
        public bool IsPurcOrder()
        {
            return _vchType == VoucherConstants.PURCHASE_ORDER || 
                   _vchType == (short)(int)VchType.PURC_ORDER ||
                   _vchType == (short)(int)VchType.PURC_ORDER_RECEIPT;
        }

        /// <summary>
        /// Values are hidden only for users who are not super users, when HideValueOfItems is set,
        /// and only for the listed voucher types.
        /// </summary>
        private bool IfHideValOfItems()
        {
            // A null profile is treated as not a super user, so the hiding rule still applies.
            if ((UserSession.userContext.profile != null && UserSession.userContext.profile.isSuperUser) == false && CompSettings.HideValueOfItems)
            {
                if (_vchType == (short)(int)VchType.OPENING || 
                    _vchType == (short)(int)VchType.CMEMO ||
                    _vchType == (short)(int)VchType.CST_PURC_RETURN_CM ||
                    _vchType == (short)(int)VchType.CST_PURC_RETURN ||
                    _vchType == (short)(int)VchType.CST_PURC_RETURN_BILL ||
                    _vchType == VoucherConstants.MATERIAL_ISSUE ||
                    _vchType == (short)(int)(VchType.BRK_PURC))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches only the plain purchase type; broken purchase and purchase orders do not count.
        /// </summary>
        public bool IsPurchase()
        {
            return _vchType == (short)(int)VchType.PURCHASE;
        }

        /// <summary>
        /// A sale challan is a material issue with transaction type 3.
        /// </summary>
        public bool IsSaleChallan()
        {
            return _vchType == VoucherConstants.MATERIAL_ISSUE && _tranType == 3;
        }

        #endregion

        #region Grid Cell Management Methods

        /// <summary>
        /// Determines whether a grid column can be edited based on transaction logic
        /// </summary>
        /// <param name="rowNo">Row number in the grid (0-based)</param>
        /// <param name="colNo">Column number in the grid (grid index, 0-based)</param>
        /// <returns>Tuple: (IsEditable, ErrorMessage) - IsEditable=true if cell should be enabled for editing</returns>
        public (bool IsEditable, string ErrorMessage) CanEditColumn(int rowNo, int colNo)
        {
            // Editability starts true and each check below can only set it to false, so any one
            // failing rule locks the cell.
            bool isEditable = true;
            string errorMsg = "";

            // Check if opening balance editing is allowed
            if (_vchType == (short)(int)VchType.OPENING)
            {
                string errMsg;
                // The error message is filled only for opening balance vouchers that may no longer
                // be changed; every other rule returns an empty message.
                if (CommonFnc.CanChangeOpBal((int)Controller.Constants.TableNames.STOCK, out errMsg) == false)
                {
                    isEditable = false;
                    errorMsg = errMsg;
                }
            }

            // BCN control should be readonly if QtyIN transaction
            if (colNo == CONTROL_BCN_PURC && IsQtyIn())
            {
                // For inward stock the BCN column is locked whatever else is true, since BCNs
                // there come from generation.
                isEditable = false;
            }

            // Additional readonly conditions for BCN generation mode
            if (_enableParamBCNGeneration)
            {
                // Get current BCN and check row state
                string currentBCN = "";
                // An out-of-range row is treated as having no BCN, so the generation-mode locks
                // below do not apply to it.
                if (rowNo >= 0 && rowNo < ParamRows.Count)
                {
                    currentBCN = ParamRows[rowNo].BarcodeNo ?? "";
                }

                // Control indices 2-6 are the parameter columns
                bool isMrpSalePriceOrParamCell = (colNo == 2 || colNo == 3 || colNo == 4 || colNo == 5 || colNo == 6);
                // Despite the name, this is true exactly when the row has a non-empty BarcodeNo.
                bool isAltUnitAndIdleRow = !string.IsNullOrEmpty(currentBCN); // row has BCN

                // The locks apply to outward stock, or to a sale return in manual mode.
                bool qtyInOrManualEdit = !IsQtyIn() || (_manualMode && IsSaleReturn());

                // With multiple MRPs kept per BCN, only parameter columns 2 to 6 lock. Otherwise
                // the MRP column 7 locks as well. For example, an outward row with a BCN cannot
                // edit column 7 unless that setting is on.
                if (CompSettings.MaintainMultipleMRPwithBCN)
                {
                    // Parameter cells of a row with BCN are readonly
                    if (isMrpSalePriceOrParamCell && qtyInOrManualEdit && isAltUnitAndIdleRow)
                    {
                        isEditable = false;
                    }
                }
                else
                {
                    // Parameter and MRP cells of a row with BCN are readonly
                    if ((isMrpSalePriceOrParamCell || colNo == 7) && qtyInOrManualEdit && isAltUnitAndIdleRow)
                    {
                        isEditable = false;
                    }
                }
            }

            // Callers should check IsEditable first; ErrorMessage can be empty even when
            // IsEditable is false.
            return (isEditable, errorMsg);
        }

        #endregion

        #region Total Calculation Methods

        /// <summary>
        /// Gets the old total qty (from existing data)
        /// </summary>
        public double OldTotalQty => _oldTotalQty;

        /// <summary>
        /// Gets the old total alt qty (from existing data)
        /// </summary>
        public double OldTotalAltQty => _oldTotalAltQty;

        /// <summary>
        /// Gets the old total amount (from existing data)
        /// </summary>
        public double OldTotAmt => _oldTotAmt;

        #endregion

        #region Data Loading and Collection Methods

        /// <summary>
        /// Loads existing data from paramStockArr into the grid row view models
        /// </summary>
        private void LoadExistingDataToGrid()
        {
            // Clears all rows and zeroes the old totals first, so a reload never adds to earlier
            // values.
            ParamRows.Clear();
            _oldTotalQty = 0;
            _oldTotalAltQty = 0;
            _oldTotAmt = 0;

            if (_existingParamStockArr != null && _existingParamStockArr.Count > 0)
            {
                int rowNo = 1;
                foreach (var item in _existingParamStockArr)
                {
                    var viewModel = new ParamRowViewModel();
                    viewModel.SN = rowNo;

                    // _manualMode is rewritten for every qualifying item, so the value left after
                    // the loop comes from the last item with a manual BCN and AutoBCN 0. It also
                    // decides BarcodeNo for each item as it is read.
                    if (_enableParamBCNGeneration)
                    {
                        if (IsQtyIn() || IsSaleReturn())
                        {
                            if (string.IsNullOrEmpty(item.BCN) == false && item.AutoBCN == 0)
                            {
                                // Only generation mode 0 with a basis code of 1 is treated as
                                // automatic. Any other combination counts as manual.
                                if (CompSettings.BCNGenerationMode == 0 && CommonFnc.bcnGenerationBasisName2Code(CompSettings.BCNGenerationBasis) == 1)
                                {
                                    _manualMode = false;
                                }
                                else
                                {
                                    _manualMode = true;
                                }
                            }
                        }
                    }

                    // Orders and consumed goods never get a BarcodeNo here. Outward rows always
                    // keep the stored BCN, and inward rows keep it only in manual mode.
                    if (_enableParamBCNGeneration && IsSaleOrder() == false && IsPurcOrder() == false && _ifConsumedGoods == false)
                    {
                        if (IsQtyIn() == false)
                        {
                            viewModel.BarcodeNo = item.BCN;
                        }
                        else if (IsQtyIn() && _manualMode)
                        {
                            viewModel.BarcodeNo = item.BCN;
                        }
                    }

                    viewModel.Param1 = item.Param1;
                    viewModel.Param2 = item.Param2;
                    viewModel.Param3 = item.Param3;
                    viewModel.Param4 = item.Param4;
                    viewModel.Param5 = item.Param5;

                    UpdateConFactorInRow(rowNo - 1, 4);

                    if (CompSettings.MaintainMRPwithParam)
                    {
                        viewModel.MRP = (decimal)item.MRP;
                    }
                    if (CompSettings.MaintainSalesPricewithParam)
                    {
                        viewModel.SalesPrice = (decimal)item.SalesPrice;
                    }

                    // Qty handling
                    if (_vchType == (short)(int)VchType.OPENING)
                    {
                        // Opening balance keeps the stored sign of the quantity, while every other
                        // voucher type shows its absolute value.
                        viewModel.Qty = (decimal)item.MainQty;
                    }
                    else
                    {
                        viewModel.Qty = (decimal)Math.Abs(item.MainQty);
                    }

                    // AltQty is loaded only when an alternate unit is required. Otherwise it keeps
                    // the new row's default.
                    if (_paramStockInput?.AltCurUnitReq == true)
                    {
                        if (_vchType == (short)(int)VchType.OPENING)
                        {
                            viewModel.AltQty = (decimal)item.AltQty;
                        }
                        else
                        {
                            viewModel.AltQty = (decimal)Math.Abs(item.AltQty);
                        }
                    }

                    // Price data is loaded only when parameter price input is on. Opening balance
                    // then gets just the amount, taken from NettAmount with its sign kept.
                    if (CompSettings.InputPriceValueForParam)
                    {
                        if (_vchType != (short)(int)VchType.OPENING)
                        {
                            if (CompSettings.EnableParamDisc || CompSettings.EnableParamMarkup)
                            {
                                // The alternate unit price and list price are used only when the
                                // price applies to the alternate unit and that unit is required.
                                // Otherwise the main unit values are used.
                                if (_paramStockInput?.ApplyPriceOnAltUnit == true && 
                                    _paramStockInput?.AltCurUnitReq == true)
                                {
                                    viewModel.ListPrice = (decimal)item.ListPriceAlt;
                                }
                                else
                                {
                                    viewModel.ListPrice = (decimal)item.ListPriceMain;
                                }
                            }

                            if (CompSettings.EnableParamDisc)
                            {
                                viewModel.Disc = (decimal)item.Discount;
                                viewModel.DiscountStr = item.DiscountStr ?? "";
                            }
                            if (CompSettings.EnableParamMarkup)
                            {
                                viewModel.Mkp = (decimal)item.Markup;
                                viewModel.MarkupStr = item.MarkupStr ?? "";
                            }

                            if (_paramStockInput?.ApplyPriceOnAltUnit == true && 
                                _paramStockInput?.AltCurUnitReq == true)
                            {
                                viewModel.Price = (decimal)item.AltUnitPrice;
                            }
                            else
                            {
                                viewModel.Price = (decimal)item.MainUnitPrice;
                            }
                        }

                        if (_vchType == (short)(int)VchType.OPENING)
                        {
                            viewModel.Amount = (decimal)item.NettAmount;
                        }
                        else
                        {
                            viewModel.Amount = (decimal)Math.Abs(item.Amount);
                        }
                    }

                    // The automatic-mode case, inward and not a purchase order, also copies the
                    // stored BCN. Together with the earlier block, manual and automatic inward
                    // rows both show their BCN.
                    if (_enableParamBCNGeneration)
                    {
                        if (IsQtyIn() && _manualMode == false && IsPurcOrder() == false)
                        {
                            viewModel.BarcodeNo = item.BCN;
                        }
                    }

                    viewModel.AutoBCN = item.AutoBCN;

                    // The old totals always add absolute values, so opening balance rows with
                    // negative quantity still increase these totals.
                    _oldTotalQty += Math.Abs(item.MainQty);
                    _oldTotalAltQty += Math.Abs(item.AltQty);
                    _oldTotAmt += Math.Abs(item.Amount);

                    // Rows are numbered from 1 in the order of the stored items.
                    ParamRows.Add(viewModel);
                    rowNo++;
                }
            }

            // Ensure minimum grid rows
            while (ParamRows.Count < 5)
            {
                // The grid is padded with empty rows until it has at least 5.
                var newViewModel = new ParamRowViewModel();
                newViewModel.SN = ParamRows.Count + 1;
                ParamRows.Add(newViewModel);
            }

            // Set BCN column visibility
            if (_enableParamBCNGeneration && IsQtyIn() && IsSaleOrder() == false && IsPurcOrder() == false && _ifConsumedGoods == false && _vchType != (short)(int)VchType.PURC_ORDER_RECEIPT)
            {
                // For generated inward BCNs outside orders, consumed goods and order receipts,
                // manual mode shows the sale BCN column and automatic mode shows the purchase BCN
                // column. The view is notified of both.
                _colVisibleBCNSale = _manualMode;
                _colVisibleBCNPurc = !_manualMode;
                onPropertyChanged(nameof(ColVisibleBCNSale));
                onPropertyChanged(nameof(ColVisibleBCNPurc));
            }

            // Calculate totals
            calculateTotals();
        }

        /// <summary>
        /// Collects data from grid view models and creates ParamStockDetails
        /// </summary>
        private List<ParamStockDetails> CollectGridData()
        {
            // Returns only filled rows, numbered consecutively from 1.
            var result = new List<ParamStockDetails>();

            int rowNo = 1;
            foreach (var row in ParamRows)
            {
                // Skip empty rows
                if (row.Qty == 0 && string.IsNullOrEmpty(row.Param1) && 
                    string.IsNullOrEmpty(row.Param2) && string.IsNullOrEmpty(row.Param3))
                    continue;

                // A row counts as empty when Qty is 0 and Param1 to Param3 are all empty. Values
                // in Param4 or Param5 alone do not keep a zero-quantity row.
                var item = row.ToParamStockDetails();
                // SrNo is renumbered here, so skipped rows leave no gaps and the grid's own SN is
                // not used.
                item.SrNo = rowNo;
                item.VchType = _vchType;
                item.MCCode = _mcCode;
                // Item code is always written as 0 on every collected row.
                item.ItemCode = 0;
                result.Add(item);
                rowNo++;
            }

            return result;
        }

        #endregion

        #region Grid Cell Update Method (for view to call)

        /// <summary>
        /// Called by the view when a cell value changes (after DataGridColumn bindings update)
        /// </summary>
        public void updateGridCell(int row, int col, string value)
        {
            // An out-of-range row index is ignored, and in that case totals are not recalculated.
            if (row < 0 || row >= ParamRows.Count) return;
            var r = ParamRows[row];
            switch (col)
            {
                case 0: r.SN = CommonFnc.Text2Int(value); break;
                // Column 1 is the sale BCN. While loading it does nothing, so a BCN is set only by
                // user edits through the handler.
                case 1: if (!_loadingDb) handleBCNSaleChange(row, r, value?.Trim() ?? ""); break;
                // Outside loading, columns 2 to 6 pass parameters 1 to 5 to one handler with the
                // parameter number. While loading, the untrimmed text is stored directly.
                case 2: if (!_loadingDb) handleParamChange(row, r, 1, value?.Trim() ?? ""); else r.Param1 = value ?? ""; break;
                case 3: if (!_loadingDb) handleParamChange(row, r, 2, value?.Trim() ?? ""); else r.Param2 = value ?? ""; break;
                case 4: if (!_loadingDb) handleParamChange(row, r, 3, value?.Trim() ?? ""); else r.Param3 = value ?? ""; break;
                case 5: if (!_loadingDb) handleParamChange(row, r, 4, value?.Trim() ?? ""); else r.Param4 = value ?? ""; break;
                case 6: if (!_loadingDb) handleParamChange(row, r, 5, value?.Trim() ?? ""); else r.Param5 = value ?? ""; break;
                case 7:
                    // For numeric columns while loading, text that does not parse as a decimal
                    // leaves the current value unchanged instead of setting zero.
                    if (!_loadingDb) handleMRPChange(row, r, value?.Trim() ?? "");
                    else { decimal tmp; if (decimal.TryParse(value, out tmp)) r.MRP = tmp; } break;
                case 8:
                    if (!_loadingDb) handleSalePriceChange(row, r, value?.Trim() ?? "");
                    else { decimal tmp; if (decimal.TryParse(value, out tmp)) r.SalesPrice = tmp; } break;
                case 9:
                    if (!_loadingDb) handleMainQtyChange(row, r, value?.Trim() ?? "");
                    else { decimal tmp; if (decimal.TryParse(value, out tmp)) r.Qty = tmp; } break;
                case 10:
                    if (!_loadingDb) handleAltQtyChange(row, r, value?.Trim() ?? "");
                    else { decimal tmp; if (decimal.TryParse(value, out tmp)) r.AltQty = tmp; } break;
                case 11:
                    if (!_loadingDb) handleListPriceChange(row, r, value?.Trim() ?? "");
                    else { decimal tmp; if (decimal.TryParse(value, out tmp)) r.ListPrice = tmp; } break;
                case 12:
                    if (!_loadingDb) handleDiscChange(row, r, value?.Trim() ?? "");
                    else { r.DiscountStr = value ?? ""; decimal tmp; if (decimal.TryParse(value, out tmp)) r.Disc = tmp; } break;
                case 13:
                    if (!_loadingDb) handleMarkupChange(row, r, value?.Trim() ?? "");
                    else { r.MarkupStr = value ?? ""; decimal tmp; if (decimal.TryParse(value, out tmp)) r.Mkp = tmp; } break;
                case 14:
                    if (!_loadingDb) handlePriceChange(row, r, value?.Trim() ?? "");
                    else { decimal tmp; if (decimal.TryParse(value, out tmp)) r.Price = tmp; } break;
                case 15:
                    if (!_loadingDb) handleAmountChange(row, r, value?.Trim() ?? "");
                    else { decimal tmp; if (decimal.TryParse(value, out tmp)) r.Amount = tmp; } break;
                case 16:
                    // The purchase BCN column is stored raw even during loading, but only when
                    // generation is on and stock is inward. Otherwise edits to it are dropped.
                    if (_enableParamBCNGeneration && IsQtyIn()) r.BarcodeNo = value ?? ""; break;
            }
            // Totals are recalculated after every call, including raw assignments made while
            // loading.
            calculateTotals();
        }

        #endregion
    }
}
