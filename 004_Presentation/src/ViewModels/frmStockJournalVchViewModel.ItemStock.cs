/*
 * Builds the current-stock status lines for the stock journal voucher and holds helper routines
 * over its two item grids. The generated side lives in ItemsGenerated and m_udtItemData, and the
 * consumed side in ItemsConsumed and m_udtRMData. updateItemCurBal reads closing balances, formats
 * them and routes the text through setItemCurStockText into bound properties that raise change
 * notifications. Static helpers scan a List<ItemDetail> above a given row to gather serial numbers
 * or batches, or sum parameterized quantities under composite keys. Warehouse-change routines ask
 * the user before clearing serial details and restamp warehouse codes on parameter rows, and
 * prepareSaveItemDetails copies the UI rows into the data lists by position.
 */
using Microsoft.Win32;
using Presentation.Services;
using Presentation.Views;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using System;
using System.Reflection.Emit;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Effects;

namespace Presentation.ViewModels
{
    public partial class frmStockJournalVchViewModel : INotifyPropertyChanged, IDataErrorInfo
    {

        #region Properties

        // Current stock line shown for the item on the generated side.
        public string ItemCurStockText
        {
            get { return _itemCurStockText; }
            set
            {
                _itemCurStockText = value;
                // The name passed must match the property name exactly, or bound controls will not
                // refresh when the text changes.
                this.raisePropertyChanged("ItemCurStockText");
            }
        }

        // Current stock line shown for the item on the consumed side.
        public string ItemCurStockTextRM
        {
            get { return _itemCurStockTextRM; }
            set
            {
                _itemCurStockTextRM = value;
                this.raisePropertyChanged("ItemCurStockTextRM");
            }
        }

        // Current stock line for the target warehouse.
        public string ItemCurStockText1
        {
            get { return _itemCurStockText1; }
            set
            {
                _itemCurStockText1 = value;
                this.raisePropertyChanged("ItemCurStockText1");
            }
        }
        #region setItemCurStockText

        // Routes the computed cur-stock string to the correct side's property based on
        // whether the caller is operating on the consumed (RM) side or the generated side.
        private void setItemCurStockText(bool p_IsRM, string p_Value)
        {
            if (p_IsRM)
                ItemCurStockTextRM = p_Value;
            else
                ItemCurStockText = p_Value;
        }

        #endregion

        #region updateItemCurBal

        /// <summary>
        /// Formats the stock line for one item. p_IsRM chooses which side's property receives it,
        /// and a nonzero p_TargetMCCode also fills ItemCurStockText1 from a second balance lookup.
        /// For example, with stock 23, unit Pcs, no packing or alt unit and no MRP, the text is the
        /// formatted quantity between "( Cur. Stock = " and "  Pcs )". When a target warehouse is
        /// given, the prefix becomes "( Cur. Stock (Source WH) = ".
        /// </summary>
        public void updateItemCurBal(ItemDTO p_ItemMast, long p_MCCode, DateTime p_Date, double p_ItemMrp,
            long p_VchCode, long p_TargetMCCode = 0, bool p_IsRM = false)
        {
            // Setting-gated
            if (!CompSettings.ShowItemCurBal)
                return;

            // With no item, an item code of zero or no source warehouse there is nothing to look
            // up, so this side's line is blanked.
            if (p_ItemMast == null || p_ItemMast.tmpCode == 0 || p_MCCode == 0)
            {
                setItemCurStockText(p_IsRM, string.Empty);
                // A blank source WH also clears the target-WH line when a target WH was given.
                if (p_TargetMCCode != 0)
                    this.ItemCurStockText1 = string.Empty;
                return;
            }

            var _DoNotMaintainStkBal = p_ItemMast.DoNotMaintainStkBal;

            // Source-WH line is suppressed (but target-WH line may still update below) when
            // the item is flagged "Do Not Maintain Stock Balance".
            var srcStr = string.Empty;
            if (!_DoNotMaintainStkBal)
            {
                double _ItemAltQty = 0;
                // Returns the main-unit closing quantity and fills the alternate-unit quantity
                // through the ref argument; the voucher code is passed along to the lookup.
                double _ItemCurStock = Controller.Helpers.CommonFnc.GetItemMCClosingBals(
                    p_ItemMast.tmpCode, p_MCCode, p_Date, ref _ItemAltQty, p_VchCode);

                // Each unit name falls back from the display name to the unit field and then to
                // empty, so the text never shows a null gap.
                string unitName = p_ItemMast.MainUnitName ?? p_ItemMast.MainUnit ?? string.Empty;
                string packingUnit = p_ItemMast.PackingUnitName ?? string.Empty;
                string altUnit = p_ItemMast.AltUnitName ?? p_ItemMast.AltUnit ?? string.Empty;

                // The packing string is computed every time but is appended only when both the
                // company packaging setting and the item's packing flag are on.
                var _packingUnitStr = (new OtherServices()).getPackagingUnitStr(
                    p_ItemMast.tmpCode, _ItemCurStock, unitName, packingUnit);

                // Build: ( Cur. Stock = 23.000  <unit> (<packing>),  AltUnit 0.000 )
                // When p_TargetMCCode != 0, prefix "Source" so it's distinguishable from the
                // target-WH line.
                string prefix = p_TargetMCCode == 0 ? "( Cur. Stock = " : "( Cur. Stock (Source WH) = ";
                var _ItemCurBalText = prefix + Controller.Helpers.CommonFnc.formatNum(
                    _ItemCurStock, 18, CompSettings.QtyDecimal) + "  " + unitName;

                if (CompSettings.PackagingUnit && p_ItemMast.PackingUnitReq)
                    _ItemCurBalText += " (" + _packingUnitStr + ")";

                // The alternate quantity needs both the item flag and the company setting; either
                // one off leaves it out.
                if (p_ItemMast.AltUnitReq && CompSettings.AlternateUnit)
                    _ItemCurBalText += ",  " + altUnit + " " + Controller.Helpers.CommonFnc.formatNum(
                        _ItemAltQty, 18, CompSettings.QtyDecimal);

                srcStr = _ItemCurBalText;
            }

            // Append MRP for MRP-wise stock items
            if (!Controller.Helpers.CommonFnc.IfZero(p_ItemMrp) && CompSettings.EnableMRPWiseStock)
                srcStr += " , MRP=" + Controller.Helpers.CommonFnc.formatNum(p_ItemMrp, 18, CompSettings.CurDecimal);

            // The closing parenthesis is added only when something was built. With
            // DoNotMaintainStkBal set and a nonzero MRP under MRP-wise stock, the line is only the
            // MRP fragment followed by " )". With no MRP as well, the string stays empty and the
            // side's line is cleared.
            if (!Controller.Helpers.CommonFnc.BlankStr(srcStr))
                srcStr += " )";

            // Always update the source-WH line (either to its newly computed value, or to empty
            // when the item suppresses the balance).
            setItemCurStockText(p_IsRM, srcStr);

            // Separate closing line computed against the target WH itself.
            if (p_TargetMCCode != 0)
            {
                // The target line repeats the source layout against p_TargetMCCode, but it ignores
                // DoNotMaintainStkBal and the MRP fragment.
                double _TargetItemAltQty = 0;
                double _TargetItemCurStock = Controller.Helpers.CommonFnc.GetItemMCClosingBals(
                    p_ItemMast.tmpCode, p_TargetMCCode, p_Date, ref _TargetItemAltQty, p_VchCode);

                string unitNameT = p_ItemMast.MainUnitName ?? p_ItemMast.MainUnit ?? string.Empty;
                string packingUnitT = p_ItemMast.PackingUnitName ?? string.Empty;
                string altUnitT = p_ItemMast.AltUnitName ?? p_ItemMast.AltUnit ?? string.Empty;

                var _packingUnitStrT = (new OtherServices()).getPackagingUnitStr(
                    p_ItemMast.tmpCode, _TargetItemCurStock, unitNameT, packingUnitT);

                var _TargetItemCurBalText = "( Cur. Stock (Target WH) = " + Controller.Helpers.CommonFnc.formatNum(
                    _TargetItemCurStock, 18, CompSettings.QtyDecimal) + "  " + unitNameT;

                if (CompSettings.PackagingUnit && p_ItemMast.PackingUnitReq)
                    _TargetItemCurBalText += " (" + _packingUnitStrT + ")";

                if (p_ItemMast.AltUnitReq && CompSettings.AlternateUnit)
                    _TargetItemCurBalText += ",  " + altUnitT + " " + Controller.Helpers.CommonFnc.formatNum(
                        _TargetItemAltQty, 18, CompSettings.QtyDecimal);

                // Unlike the source line, the target line is always closed and set, since it is
                // never empty here.
                _TargetItemCurBalText += " )";

                this.ItemCurStockText1 = _TargetItemCurBalText;
            }
        }

        #endregion
        #endregion

        #region fun.getItemParamQtyOutSum
        /// <summary>
        /// Sums qty-out per unique parameterized stock slot in a grid's item list.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, double> getItemParamQtyOutSum(
            System.Collections.Generic.List<Controller.DTOs.ItemDetail> p_ItemCol)
        {
            // The ordinal comparer makes keys case-sensitive, so parameter values that differ only
            // by letter case are summed as separate slots.
            var _ret = new System.Collections.Generic.Dictionary<string, double>(System.StringComparer.Ordinal);

            // A null parameter column list gives zero, which falls to the default branch below, so
            // every entry is skipped and the result is empty.
            int _paramCols = Controller.Constants.CompSettings.StockParamCol?.Count ?? 0;

            for (int i = 0; i < p_ItemCol.Count; i++)
            {
                var itemData = p_ItemCol[i];

                if (itemData.MultiParamStockDet == null) continue;

                for (int d = 0; d < itemData.MultiParamStockDet.Count; d++)
                {
                    // Entries that are not ParamStockDetails, or that have a blank Param1,
                    // contribute nothing.
                    if (!(itemData.MultiParamStockDet[d] is Controller.DTOs.ParamStockDetails _paramData)) continue;
                    if (Controller.Helpers.CommonFnc.BlankStr(_paramData.Param1)) continue;

                    string _key;
                    // Unused parameter positions are padded with "ÿ " so every key carries five
                    // parameter slots. For example, with two columns, Param1 "Red" and Param2 "L",
                    // the key starts "RedÿLÿ ÿ ÿ ". Column counts above five are skipped.
                    switch (_paramCols)
                    {
                        case 1: _key = _paramData.Param1 + "ÿ ÿ ÿ ÿ "; break;
                        case 2: _key = _paramData.Param1 + "ÿ" + _paramData.Param2 + "ÿ ÿ ÿ "; break;
                        case 3: _key = _paramData.Param1 + "ÿ" + _paramData.Param2 + "ÿ" + _paramData.Param3 + "ÿ ÿ "; break;
                        case 4: _key = _paramData.Param1 + "ÿ" + _paramData.Param2 + "ÿ" + _paramData.Param3 + "ÿ" + _paramData.Param4 + "ÿ "; break;
                        case 5: _key = _paramData.Param1 + "ÿ" + _paramData.Param2 + "ÿ" + _paramData.Param3 + "ÿ" + _paramData.Param4 + "ÿ" + _paramData.Param5; break;
                        default: continue;
                    }

                    // Item code and warehouse code always follow. MRP, sales price and conversion
                    // factor are added only when their settings are on, with a blank placeholder
                    // otherwise, so with MaintainMRPwithParam off, entries that differ only by MRP
                    // share a key.
                    int _tmpCode = itemData.tmpItemMast?.tmpCode ?? 0;
                    _key += "ÿ" + _tmpCode;
                    _key += "ÿ" + _paramData.tmpMCCode;
                    if (Controller.Constants.CompSettings.MaintainMRPwithParam)
                        _key += "ÿ" + _paramData.MRP;
                    else _key += "ÿ ";
                    if (Controller.Constants.CompSettings.MaintainSalesPricewithParam)
                        _key += "ÿ" + _paramData.SalesPrice;
                    else _key += "ÿ ";
                    if (Controller.Constants.CompSettings.MaintainAltQtyWithParam)
                        _key += "ÿ" + _paramData.tmpConFactor;
                    else _key += "ÿ ";

                    // Quantities are added as absolute values, so entries with MainQty -3 and 2
                    // under one key sum to 5.
                    if (!_ret.TryGetValue(_key, out double _existing))
                        _ret.Add(_key, System.Math.Abs(_paramData.MainQty));
                    else
                        _ret[_key] = _existing + System.Math.Abs(_paramData.MainQty);
                }
            }

            return _ret;
        }
        #endregion

        #region fun.disAllowZeroQtyAmtChecks
        /// <summary>
        /// Returns true when the zero-value checks are not configured. Otherwise it walks the rows
        /// and, at the first failing check, shows a popup and returns false. Checks run in the
        /// order qty, alt qty, price, alt price, amount, and the consumed side reads the flags
        /// ending in 1.
        /// </summary>
        public bool disAllowZeroQtyAmtChecks(IList<CreateInvoiceViewModel.ItemViewModel> p_ItemCol, bool isConsumed, VchConfigDTO p_vchConfig)
        {
            if (p_vchConfig == null) return true;
            if (!p_vchConfig.DisAllowZeroQtyAmt) return true;
            var cfg = p_vchConfig.DisAllowZeroQtyAmtConfig;
            if (cfg == null) return true;

            var labelType = isConsumed ? "Item Consumed" : "Item Generated";

            // Which config flags apply on this side
            bool chkQty = isConsumed ? cfg.ZeroItemQty1 : cfg.ZeroItemQty;
            bool chkAltQty = isConsumed ? cfg.ZeroItemAltQty1 : cfg.ZeroItemAltQty;
            bool chkPrice = isConsumed ? cfg.ZeroItemPrice1 : cfg.ZeroItemPrice;
            bool chkAltPrice = isConsumed ? cfg.ZeroItemAltPrice1 : cfg.ZeroItemAltPrice;
            bool chkAmount = isConsumed ? cfg.ZeroItemAmount1 : cfg.ZeroItemAmount;

            for (int i = 0; i < p_ItemCol.Count; i++)
            {
                var row = p_ItemCol[i];
                if (CommonFnc.BlankStr(row.ItemName)) continue;
                // Row numbers count from the list position, blank rows included, so a failure in
                // the third row reads "Row No. - 3" even if the second row is blank.
                var sno = (i + 1).ToString();

                if (chkQty && CommonFnc.IfZero(row.Qty))
                {
                    PopupService.Instance.FieldInvalidMsg("Qty Should Not Be Zero (At Row No. - " + sno + " ) In " + labelType + ".", "Invalid Data !!");
                    return false;
                }
                if (chkAltQty && CompSettings.AlternateUnit)
                {
                    string _altunitname = row.tmpItemMast?.AltUnitName ?? row.tmpItemMast?.AltUnit ?? "";
                    string _mainunitname = row.tmpItemMast?.MainUnitName ?? row.tmpItemMast?.MainUnit ?? "";

                    // Alt qty is required only when the item has an alternate unit that differs
                    // from its main unit and the row is not entered in that alternate unit. For
                    // example, main Box, alt Pcs, row unit Box and QtyAltUnit 0 fails.
                    if (!CommonFnc.BlankStr(_altunitname) && CommonFnc.CompareStr(_altunitname,_mainunitname) != 0 && CommonFnc.CompareStr(row.MainUnit, _altunitname) != 0 && CommonFnc.IfZero(row.QtyAltUnit))
                    {
                        PopupService.Instance.FieldInvalidMsg("Alt. Qty Should Not Be Zero (At Row No. - " + sno + " ) In " + labelType + ".", "Invalid Data !!");
                        return false;
                    }
                }
                if (chkPrice && CommonFnc.IfZero(row.Price))
                {
                    PopupService.Instance.FieldInvalidMsg("Price Should Not Be Zero (At Row No. - " + sno + " ) In " + labelType + ".", "Invalid Data !!");
                    return false;
                }
                if (chkAltPrice && CompSettings.AlternateUnit)
                {
                    string _altunitname = row.tmpItemMast?.AltUnitName ?? row.tmpItemMast?.AltUnit ?? "";
                    string _mainunitname = row.tmpItemMast?.MainUnitName ?? row.tmpItemMast?.MainUnit ?? "";

                    // Uses the same alternate-unit conditions as the alt qty check, applied to
                    // PriceAltUnit.
                    if (!CommonFnc.BlankStr(_altunitname) && CommonFnc.CompareStr(_altunitname, _mainunitname) != 0 && CommonFnc.CompareStr(row.MainUnit, _altunitname) != 0 && CommonFnc.IfZero(row.PriceAltUnit))
                    {
                        PopupService.Instance.FieldInvalidMsg("Alt. Price Should Not Be Zero (At Row No. - " + sno + " ) In " + labelType + ".", "Invalid Data !!");
                        return false;
                    }
                }
                if (chkAmount && CommonFnc.IfZero(row.Amount))
                {
                    PopupService.Instance.FieldInvalidMsg("Amount Should Not Be Zero (At Row No. - " + sno + " ) In " + labelType + ".", "Invalid Data !!");
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region fun.getLastItemSerialNumber
        /// <summary>
        /// Returns at most one serial detail, taken from the nearest row above with the same item
        /// name. Here p_Row is a zero-based index into p_Data, so row 0, an out-of-range row or a
        /// blank item name gives an empty list.
        /// </summary>
        public static System.Collections.Generic.List<ItemSerialNoDataDTO> getLastItemSerialNumber(List<ItemDetail> p_Data, int p_Row)
        {
            var Ret_Val = new System.Collections.Generic.List<Controller.DTOs.ItemSerialNoDataDTO>();

            if (p_Data == null || p_Row <= 0)
                return Ret_Val;

            string _ChkItemName = p_Row < p_Data.Count ? p_Data[p_Row]?.ItemName : null;

            if (Controller.Helpers.CommonFnc.BlankStr(_ChkItemName))
                return Ret_Val;

            // Walk backwards from the previous row to find the most recent row with the same
            // item name that has serial detail
            for (int i = p_Row - 1; i >= 0; i--)
            {
                var _ItemData = p_Data[i];

                if (_ItemData == null) continue;

                if (Controller.Helpers.CommonFnc.CompareStr(_ChkItemName, _ItemData.ItemName) != 0)
                    continue;

                if (_ItemData.ItemSerialNoDet == null || _ItemData.ItemSerialNoDet.Count == 0)
                    continue;

                // Return only the last serial detail of that row
                var _lastSrArr = _ItemData.ItemSerialNoDet[_ItemData.ItemSerialNoDet.Count - 1];

                // A null last entry ends the search instead of moving further up the list.
                if (_lastSrArr == null) break;

                Ret_Val.Add(_lastSrArr);
                break;
            }

            return Ret_Val;
        }
        #endregion

        #region fun.getAdjustedItemSerialNoInPrevEntry
        // Returns all serials from same-item rows above p_Row (deduplicated, not last-only).
        public static System.Collections.Generic.List<ItemSerialNoDataDTO> getAdjustedItemSerialNoInPrevEntry(List<ItemDetail> p_Data, int p_Row)
        {
            // Rows are scanned from the top, so the first occurrence of each serial is the one
            // kept.
            var Ret_Val = new System.Collections.Generic.List<ItemSerialNoDataDTO>();

            if (p_Data == null || p_Row <= 0)
                return Ret_Val;

            string _ChkItemName = p_Row < p_Data.Count ? p_Data[p_Row]?.ItemName : null;
            if (Controller.Helpers.CommonFnc.BlankStr(_ChkItemName))
                return Ret_Val;

            // Keys are trimmed and compared without case, so " sn1" and "SN1" count once. A null
            // SerialNo becomes an empty key, so only the first blank serial survives.
            var _seenSrNos = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

            for (int i = 0; i < p_Row && i < p_Data.Count; i++)
            {
                var _ItemData = p_Data[i];
                if (_ItemData == null) continue;
                if (Controller.Helpers.CommonFnc.CompareStr(_ChkItemName, _ItemData.ItemName) != 0) continue;
                if (_ItemData.ItemSerialNoDet == null) continue;

                foreach (var _srDet in _ItemData.ItemSerialNoDet)
                {
                    if (_srDet == null) continue;
                    string _srNoKey = (_srDet.SerialNo ?? string.Empty).Trim();
                    if (!_seenSrNos.Add(_srNoKey)) continue;
                    Ret_Val.Add(_srDet);
                }
            }

            return Ret_Val;
        }
        #endregion

        #region initializeSerialNumberDet
        public void initializeSerialNumberDet()
        {
            // Only the serial and batch lists are emptied; rows stay in place with their
            // quantities and prices. This is done for both sides.
            foreach (var _ItemData in m_udtItemData)
            {
                _ItemData?.ItemSerialNoDet?.Clear();
        
                if (_ItemData == null) continue;
        
                _ItemData.tmpItemBatchesDet?.Clear();
            }
        
            foreach (var _ItemData in m_udtRMData)
            {
                _ItemData?.ItemSerialNoDet?.Clear();
        
                if (_ItemData == null) continue;
        
                _ItemData.tmpItemBatchesDet?.Clear();
            }
        }
        #endregion

        #region fun.getPreviousItemBatches
        // Collect all batches from rows above p_Row for the same item.
        public static List<BatchReference> getPreviousItemBatches(List<ItemDetail> p_Data, int p_Row)
        {
            // Follows the same row convention as getAdjustedItemSerialNoInPrevEntry, but collects
            // batches, keyed by trimmed BatchNo compared without case, with the first occurrence
            // kept.
            var Ret_Val = new List<BatchReference>();

            if (p_Data == null || p_Row <= 0)
                return Ret_Val;

            string _ChkItemName = p_Row < p_Data.Count ? p_Data[p_Row]?.ItemName : null;
            if (CommonFnc.BlankStr(_ChkItemName))
                return Ret_Val;

            var _SeenKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            for (int i = 0; i < p_Row && i < p_Data.Count; i++)
            {
                var _ItemData = p_Data[i];

                if (_ItemData == null) continue;
                if (CommonFnc.CompareStr(_ChkItemName, _ItemData.ItemName) != 0) continue;
                if (_ItemData.tmpItemBatchesDet == null) continue;

                foreach (var _Batch in _ItemData.tmpItemBatchesDet)
                {
                    if (_Batch == null) continue;

                    string _BatchKey = (_Batch.BatchNo ?? string.Empty).Trim();

                    if (!_SeenKeys.Add(_BatchKey)) continue;

                    Ret_Val.Add(_Batch);
                }
            }

            return Ret_Val;
        }
        #endregion

        #region changeParamQty
        /// <summary>
        /// Pushes the row's Qty into its only parameter entry and keeps the existing sign and
        /// alt-to-main ratio. For example, an entry with MainQty -4, AltQty -48 and Qty 5 gives
        /// factor 12, MainQty -5, AltQty -60 and tmpConFactor 12.
        /// </summary>
        public static void changeParamQty(ItemDetail itemData)
        {
            if (itemData?.tmpItemMast == null) return;

            // Only sync when exactly one param row exists
            if (itemData.MultiParamStockDet == null || itemData.MultiParamStockDet.Count != 1) return;

            // Nothing to sync if qty hasn't been entered yet
            if (Controller.Helpers.CommonFnc.IfZero(itemData.Qty)) return;

            var paramData = itemData.MultiParamStockDet[0] as Controller.DTOs.ParamStockDetails;
            if (paramData == null) return;

            // The factor must be read before either quantity is overwritten, because it comes from
            // the entry's current values.
            double factor = Controller.Helpers.CommonFnc.DivideNum(paramData.AltQty, paramData.MainQty);
            double qty = itemData.Qty;

            if (Controller.Constants.CompSettings.AlternateUnit && itemData.tmpItemMast.AltUnitReq)
            {
                // When the row unit is not the alternate unit, Qty is treated as a main-unit
                // quantity.
                if (Controller.Helpers.CommonFnc.CompareStr(itemData.tmpItemMast.AltUnitName ?? string.Empty, itemData.UnitName ?? string.Empty) != 0)
                {
                    paramData.MainQty = paramData.MainQty < 0 ? -System.Math.Abs(qty) : qty;
                    if (!Controller.Helpers.CommonFnc.IfZero(factor))
                    {
                        paramData.AltQty = paramData.MainQty * factor;
                        itemData.tmpConFactor = factor;
                    }
                    else
                        paramData.AltQty = itemData.QtyAltUnit;
                }
                else
                {
                    // In this branch the row is in the alternate unit, so Qty sets AltQty and
                    // MainQty is derived from it. For example, factor 12 and Qty 24 give MainQty
                    // 2.
                    paramData.AltQty = paramData.AltQty < 0 ? -System.Math.Abs(qty) : qty;
                    paramData.MainQty = !Controller.Helpers.CommonFnc.IfZero(factor)
                                        ? Controller.Helpers.CommonFnc.DivideNum(paramData.AltQty, factor)
                                        : itemData.QtyMainUnit;
                }
            }
            else
            {
                // Without alternate units both quantities are the same, with the sign taken from
                // the old MainQty.
                paramData.MainQty = paramData.MainQty < 0 ? -System.Math.Abs(qty) : qty;
                paramData.AltQty = paramData.MainQty;
            }

            // The amount is rounded to currency decimals; for example, 3 × 1.237 with CurDecimal 2
            // gives 3.71.
            paramData.Amount = System.Math.Round(paramData.MainQty * paramData.MainUnitPrice,
                Controller.Constants.CompSettings.CurDecimal);

            itemData.MultiParamStockDet[0] = paramData;
        }
        #endregion

        #region updateItemsPricesFromMC
        // For voucher types 6 and 7: fetch the warehouse-based price for each item row
        // with a quantity. generatedSide=true → items rows; false → RM rows.
        public void updateItemsPricesFromMC(bool generatedSide, DateTime vchDate)
        {
            // Only production and unassemble vouchers refresh prices here; other types return at
            // once.
            if (_vchType != VoucherConstants.PRODUCTION && _vchType != VoucherConstants.UNASSEMBLE) return;

            var _ItemDetails = generatedSide ? m_udtItemData : m_udtRMData;
            if (_ItemDetails == null) return;

            long _VchMCCode = generatedSide ? m_GenMCCode : m_ConMCCode;

            var _TranService = new TranServices();

            for (int i = 0; i < _ItemDetails.Count; i++)
            {
                var _ItemData = _ItemDetails[i];

                if (_ItemData == null || _ItemData.tmpItemMast == null ||
                    Controller.Helpers.CommonFnc.BlankStr(_ItemData.ItemName) ||
                    _ItemData.tmpItemMast.tmpCode == 0)
                    continue;

                long _ItemSVM = Controller.Helpers.CommonFnc.getSVMForItem(_ItemData.tmpItemMast.StockValMethod);
                // Only items whose getSVMForItem result is 6 or 7 are repriced, and rows with zero
                // main quantity are skipped. Every other row keeps its current price.
                if (_ItemSVM != 6 && _ItemSVM != 7) continue;

                if (Controller.Helpers.CommonFnc.IfZero(_ItemData.QtyMainUnit)) continue;

                // A row-level warehouse is used when warehouses are kept per item and the row has
                // one; otherwise the side's voucher warehouse applies.
                long _MCCode = m_MCAtItemLevel && _ItemData.tmpMCCode != 0 ? _ItemData.tmpMCCode : _VchMCCode;

                double _ItemPrice;
                try
                {
                    _ItemPrice = _TranService.getItemMCPriceForQty(
                        _ItemData.tmpItemMast.tmpCode, _MCCode, vchDate,
                        _ItemData.tmpItemMast.StockValMethod, 0, _ItemData.QtyMainUnit, VchCode);
                }
                catch { continue; }

                bool _IsUnitBased = _ItemData.tmpItemMast.AltUnitReq && Controller.Helpers.CommonFnc.CompareStr(_ItemData.UnitName, _ItemData.tmpItemMast.AltUnitName) == 0;
                bool _IsPkgBased = _ItemData.tmpItemMast.PackingUnitReq && Controller.Helpers.CommonFnc.CompareStr(_ItemData.UnitName, _ItemData.tmpItemMast.PackingUnitName) == 0;

                // When the row is entered in the alternate or packing unit, the price is scaled by
                // tmpMainUCFactor, with zero treated as 1. For example, a price of 10 with factor
                // 12 becomes 120.
                if (_IsUnitBased || _IsPkgBased)
                {
                    double _FactorQty = _ItemData.tmpMainUCFactor != 0 ? _ItemData.tmpMainUCFactor : 1;
                    _ItemPrice *= _FactorQty;
                }

                _ItemData.Price = System.Math.Round(_ItemPrice, Controller.Constants.CompSettings.CurDecimal);
            }
        }
        #endregion

        #region fun.allowMCChange
        // p_Row <= 0 = whole voucher, p_Row > 0 = single row
        public bool allowMCChange(long p_MCCode, int p_Row, bool p_RM)
        {
            string _FlushType = string.Empty;

            if (!CompSettings.EnableSerialNoTracking)
                return true;

            if (p_Row <= 0)
            {
                // Whole voucher: check all rows on both sides for SNo
                bool _HasSNo = scanForSrNoFlush(m_udtItemData, p_MCCode) || scanForSrNoFlush(m_udtRMData, p_MCCode);
                if (_HasSNo)
                    _FlushType = "Item Serial Number";
            }
            else
            {
                // Single row on the given side
                var details = p_RM ? m_udtRMData : m_udtItemData;
                int idx = p_Row - 1;
                if (idx >= 0 && idx < details.Count)
                {
                    var itemData = details[idx];
                    // Rows with warehouse code 0, or rows already at p_MCCode, never trigger the
                    // prompt.
                    if (itemData?.tmpItemMast != null &&
                        itemData.tmpItemMast.MaintainItemSrNoTracking &&
                        itemData.ItemSerialNoDet != null && itemData.ItemSerialNoDet.Count > 0 &&
                        itemData.tmpMCCode != 0 && itemData.tmpMCCode != p_MCCode)
                    {
                        _FlushType = "Item Serial Number";
                    }
                }
            }

            if (Controller.Helpers.CommonFnc.BlankStr(_FlushType))
                return true;

            string msg = p_Row <= 0
                ? "Since the Warehouse has changed, previously created/adjusted " + _FlushType + " Details will be deleted. Do you want to continue?"
                : "Since the Warehouse for the item has changed, previously created/adjusted " + _FlushType + " Details will be deleted. Do you want to continue?";

            // Answering No returns false and leaves every serial detail in place.
            if (!PopupService.Instance.AskYesNo(msg, "Change Warehouse ?"))
                return false;

            // Flush
            if (p_Row <= 0)
            {
                // The whole-voucher flush clears serials on every row of both sides, not only the
                // rows found at another warehouse.
                foreach (var itemData in m_udtItemData) itemData?.ItemSerialNoDet?.Clear();
                foreach (var itemData in m_udtRMData) itemData?.ItemSerialNoDet?.Clear();
            }
            else
            {
                var details = p_RM ? m_udtRMData : m_udtItemData;
                int idx = p_Row - 1;
                if (idx >= 0 && idx < details.Count)
                    details[idx]?.ItemSerialNoDet?.Clear();
            }

            return true;
        }
        #endregion

        #region fun.updateMCCodeInParamDet
        /// <summary>
        /// Uses the same row convention as allowMCChange: p_Row of zero or less restamps both
        /// sides, and a positive p_Row is one-based on the side chosen by p_RM.
        /// </summary>
        public void updateMCCodeInParamDet(long p_MCCode, int p_Row, bool p_RM)
        {
            if (p_Row <= 0)
            {
                updateMCCodeBatch(m_udtItemData, p_MCCode);
                updateMCCodeBatch(m_udtRMData, p_MCCode);
                return;
            }

            var details = p_RM ? m_udtRMData : m_udtItemData;
            int _idx = p_Row - 1;

            if (_idx < 0 || _idx >= details.Count) return;

            var paramList = details[_idx]?.MultiParamStockDet;

            if (paramList == null) return;

            foreach (var t in paramList)
            {
                if (!(t is Controller.DTOs.ParamStockDetails d)) continue;
                d.tmpMCCode = p_MCCode;
            }
        }

        /// <summary>
        /// Processing ends at the first null or blank-named row, so rows after it keep their old
        /// warehouse code.
        /// </summary>
        private static void updateMCCodeBatch(System.Collections.Generic.List<Controller.DTOs.ItemDetail> data, long p_MCCode)
        {
            if (data == null) return;

            foreach (var _ItemData in data)
            {
                if (_ItemData == null || System.String.IsNullOrWhiteSpace(_ItemData.ItemName))
                    return;

                if (_ItemData.MultiParamStockDet == null) continue;

                foreach (var t in _ItemData.MultiParamStockDet)
                {
                    if (!(t is Controller.DTOs.ParamStockDetails d)) continue;
                    d.tmpMCCode = p_MCCode;
                }
            }
        }
        #endregion

        #region updateTotalItemAmt
        internal void updateTotalItemAmt()
        {
            // Kept as a separate entry point that just recomputes the totals.
            updateTotals();
        }
        #endregion

        #region showMCNotSpecifiedMsg
        // Item Sr. No. / Parameterized / Batch
        public static void showMCNotSpecifiedMsg(ItemDetail p_ItemData)
        {
            // Lists every applicable detail type, slash-joined in the order Batch, Item Serial
            // Number, Parameterized Stock; for example, batch and parameter settings together give
            // "Batch/Parameterized Stock". Each type needs both its company setting and its item
            // flag, and with none applicable no warning is shown.
            if (p_ItemData?.tmpItemMast == null) return;

            var msg = System.String.Empty;
            bool showMsg = false;

            if (CompSettings.BatchByBatch && p_ItemData.tmpItemMast.BatchByBatchDetails)
            {
                msg = "Batch";
                showMsg = true;
            }
            if (CompSettings.EnableSerialNoTracking && p_ItemData.tmpItemMast.MaintainItemSrNoTracking)
            {
                msg = Controller.Helpers.CommonFnc.BlankStr(msg) ? "Item Serial Number" : msg + "/Item Serial Number";
                showMsg = true;
            }
            if (CompSettings.EnableMultiParamStock && p_ItemData.tmpItemMast.EnableMultiParamStock)
            {
                msg = Controller.Helpers.CommonFnc.BlankStr(msg) ? "Parameterized Stock" : msg + "/Parameterized Stock";
                showMsg = true;
            }

            if (!showMsg) return;

            PopupService.Instance.ShowWarning(
                "Invalid Warehouse !",
                " Since the Warehouse has not been specified, therefore " + msg + " Details will not be created/adjusted.");
        }

        // Returns true as soon as a single row has SNo stock at a different MC
        private static bool scanForSrNoFlush(System.Collections.Generic.List<Controller.DTOs.ItemDetail> data, long p_MCCode)
        {
            if (data == null) return false;

            foreach (var itemData in data)
            {
                if (itemData?.tmpItemMast == null) continue;
                if (!itemData.tmpItemMast.MaintainItemSrNoTracking) continue;
                if (itemData.ItemSerialNoDet == null || itemData.ItemSerialNoDet.Count == 0) continue;

                // A warehouse code of 0 on a row is not treated as a different warehouse.
                if (itemData.tmpMCCode != 0 && itemData.tmpMCCode != p_MCCode)
                    return true;
            }
            return false;
        }
        #endregion

        #region ensureVchConfigLoaded
        /// <summary>
        /// Filled on first use by ensureVchConfigLoaded and read by other voucher logic; it can be
        /// null if loading failed.
        /// </summary>
        public VchConfigDTO m_udtVchConfig { get; set; }

        private void ensureVchConfigLoaded()
        {
            // A series code of zero or less loads nothing.
            if (_vchSeriesCode <= 0) return;

            // Lazy-load VchConfigDTO
            if (m_udtVchConfig == null)
            {
                try
                {
                    var _VchConfigService = new VchConfigService();
                    // A failed load leaves the value null, so the next call tries again.
                    m_udtVchConfig = _VchConfigService.Load(_vchSeriesCode);
                }
                catch { m_udtVchConfig = null; }
            }

            // Vch Num Master
            if (m_udtVchNum == null)
            {
                try
                {
                    // checkVchNoAndLabel runs only after numbering loads. An exception from either
                    // call resets m_udtVchNum to null, so the next call reloads both.
                    m_udtVchNum = (new VoucherNumberingService()).load(_vchSeriesCode);
                    checkVchNoAndLabel();
                }
                catch { m_udtVchNum = null; }
            }
        }
        #endregion

        #region m_ItemNameChanging

        public bool m_ItemNameChanging { get; set; }

        #endregion

        #region m_Unitchanged

        public bool m_Unitchanged { get; set; }

        #endregion

        #region RateCalculator

        // Delegate run before a save is committed; returns false to abort the save.
        public System.Func<bool> ProcessAtVchSavingHandler { get; set; }

        #endregion

        #region prepareSaveItemDetails

        /// <summary>
        /// Merges each grid into its data list by position, generated rows first and then consumed
        /// rows.
        /// </summary>
        public void prepareSaveItemDetails()
        {
            mergeIntoItemDetails(ItemsGenerated, m_udtItemData);
            mergeIntoItemDetails(ItemsConsumed, m_udtRMData);
        }

        private void mergeIntoItemDetails(
            System.Collections.ObjectModel.ObservableCollection<CreateInvoiceViewModel.ItemViewModel> uiRows,
            System.Collections.Generic.List<Controller.DTOs.ItemDetail> dataRows)
        {
            // srNo goes up for every UI row, so it always equals the position plus one.
            int srNo = 1;
            for (int i = 0; i < uiRows.Count; i++)
            {
                var row = uiRows[i];
                var detail = i < dataRows.Count ? dataRows[i] : null;
                if (detail == null)
                {
                    // A missing or null data row is rebuilt from the UI row with toItemDetail
                    // instead of being updated field by field.
                    if (i < dataRows.Count) dataRows[i] = toItemDetail(row, srNo);
                    else dataRows.Add(toItemDetail(row, srNo));
                    srNo++;
                    continue;
                }
                detail.SrNo = srNo;
                detail.ItemName = row.ItemName ?? string.Empty;
                detail.UnitName = row.MainUnit ?? string.Empty;
                detail.AltUnitName = row.AltUnit ?? string.Empty;
                detail.ConFactor = row.ConFactor;
                // Qty holds the paid and free quantity together, so Qty 10 with FreeQty 2 stores
                // 12, while QtyMainUnit is copied as it is.
                detail.Qty = row.Qty + row.FreeQty;
                detail.QtyMainUnit = row.QtyMainUnit;
                detail.QtyAltUnit = row.AltQty;
                detail.Price = row.Price;
                detail.PriceAltUnit = row.PriceAltUnit;
                // List price, warehouse, warehouse name, MRP and sales price are overwritten only
                // when the UI value is nonzero or nonempty, so a zero in the grid does not wipe a
                // stored value.
                if (row.ListPrice != 0) detail.ListPrice = row.ListPrice;
                detail.Amt = row.Amount;
                detail.NettAmount = row.Amount;
                detail.DiscountPercent = row.Discount;
                detail.Discount = row.DiscAmt;
                if (row.tmpMCCode != 0) detail.tmpMCCode = row.tmpMCCode;
                if (!string.IsNullOrEmpty(row.ItemMCName)) detail.ItemMCName = row.ItemMCName;
                if (row.ItemMRP != 0) detail.ItemMRP = row.ItemMRP;
                if (row.SalesPrice != 0) detail.SalesPrice = row.SalesPrice;
                // The description holder is created on demand so the free-quantity fields can
                // always be written.
                if (detail.ItemDescInfo == null) detail.ItemDescInfo = new Controller.DTOs.ItemDescInfoDTO();
                detail.ItemDescInfo.FreeQty = row.FreeQty;
                detail.ItemDescInfo.FreeQtyMainUnit = row.FreeQty;
                detail.ItemDescInfo.FreeQtyAltUnit = row.FreeQtyAlt;
                detail.ItemDescInfo.tmpSrNo = srNo;
                srNo++;
            }
            // Trailing data rows with no UI row are dropped so both lists end at the same count.
            while (dataRows.Count > uiRows.Count)
                dataRows.RemoveAt(dataRows.Count - 1);
        }
        #endregion

        #region showVchNotesPopup
        /// <summary>
        /// Returns true when notes are off or the popup has no FrmNotesViewModel. Otherwise it
        /// returns whether a save happened by the time OpenPopupModal returns.
        /// </summary>
        public bool showVchNotesPopup()
        {
            if (!CompSettings.EnableNotesInInvVch)
                return true;
            var popup = new FrmNotes();
            var vm = popup.DataContext as FrmNotesViewModel;
            if (vm == null) return true;
            var hasNote = _vchOtherInfo?.VchNotes ?? string.Empty;
            vm.SetData(hasNote);
            bool saved = false;
            // A save creates _vchOtherInfo if needed, stores the notes with null as empty, marks
            // saved and closes the popup. Closing without saving leaves the notes unchanged.
            vm.SaveRequested += (sender, data) =>
            {
                if (_vchOtherInfo == null)
                    _vchOtherInfo = new VchOtherInfoDTO();
                _vchOtherInfo.VchNotes = data?.Notes ?? string.Empty;
                saved = true;
                ClosePopup();
            };
            vm.CloseRequested += (sender, ex) =>
            {
                ClosePopup();
            };
            OpenPopupModal(popup, () => {

                return saved;
            });

            return saved;
        }
        #endregion
    }
}
