using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The stock, prices and last movements of a barcode (BCN) or parameter combination that the
/// parameter entry of a voucher line (MultiStockParamInput) reads, over the ItemParamDet rows laid
/// out in MasterServiceRepository.Params.cs. A barcode's rows are those whose BatchNo is the barcode;
/// an MRP of 0 means any MRP. Also an item's stock at one MRP, over its voucher lines.
/// </summary>
public partial class MasterServiceRepository
{
    private static bool sameMrp(ItemParamDetEntity r, double mrp) => mrp == 0 || Math.Abs((r.ParamValue3 ?? 0) - mrp) < 0.001;

    private List<ItemParamDetEntity> bcnRows(string bcn, long itemCode, long mcCode, long exclVchCode, DateTime date, double mrp)
        => string.IsNullOrWhiteSpace(bcn) ? new List<ItemParamDetEntity>()
            : paramRows(itemCode, mcCode, exclVchCode, date).Where(r => key(r.BatchNo) == key(bcn) && sameMrp(r, mrp)).ToList();

    private static IEnumerable<ItemParamDetEntity> latestFirst(IEnumerable<ItemParamDetEntity> rows)
        => rows.OrderByDescending(r => r.Date).ThenByDescending(r => r.VoucherCode).ThenByDescending(r => r.SerialNo);

    /// <summary>The rows' stock line (paramStock) with Amount = quantity x unit price, as the entry divides it back.</summary>
    private static ParamStockDetails stockWithAmount(IEnumerable<ItemParamDetEntity> rows)
    {
        var d = paramStock(rows);
        d.Amount = d.MainQty * d.MainUnitPrice;
        return d;
    }

    /// <summary>
    /// Whether the item has parameter rows, and the barcode they carry ("" when none has one): the
    /// item master then keeps its barcode setting as the rows were made.
    /// </summary>
    public (bool, string) checkIfParamDetExistsForAnItem(long itemCode)
    {
        int item = (int)itemCode;
        var barcodes = oDbcontext.ItemParamDetSet.Where(r => r.RecordType == RECORD_PARAM_STOCK && r.ItemCode == item).Select(r => r.BatchNo).ToList();
        return (barcodes.Count > 0, barcodes.FirstOrDefault(b => !string.IsNullOrWhiteSpace(b)) ?? "");
    }

    /// <summary>
    /// The date and unit price of the barcode's latest purchase on or before the date; MinValue and 0
    /// when it was never purchased.
    /// </summary>
    public (DateTime, double) getLastPurcDateOfBCN(string bcn, long itemCode, DateTime date, double mrp = 0d)
    {
        var last = latestFirst(bcnRows(bcn, itemCode, 0, 0, date, mrp).Where(r => r.VoucherType == VC.PURCHASE && (r.ParamValue1 ?? 0) > 0)).FirstOrDefault();
        return last == null ? (DateTime.MinValue, 0) : (last.Date, last.ParamValue5 ?? 0);
    }

    /// <summary>
    /// The price the parameter combination was last received at the material centre (with the MRP and
    /// sale price when given; its callers pass these two in the last places), per main and per
    /// alternate unit; false when it was never received.
    /// </summary>
    public (bool, double, double) getParamNewRefPrice(long itemCode, long mcCode, string param1, string param2, string param3, string param4, string param5, double mrp, double salesPrice)
    {
        var receipt = latestFirst(paramRows(itemCode, mcCode, 0, DateTime.MaxValue).Where(r => (r.ParamValue1 ?? 0) > 0 && sameMrp(r, mrp)
            && (salesPrice == 0 || Math.Abs((r.ParamValue4 ?? 0) - salesPrice) < 0.001) && sameParams(paramsOf(r), param1, param2, param3, param4, param5))).FirstOrDefault();
        if (receipt == null) return (false, 0, 0);
        double price = receipt.ParamValue5 ?? 0, qty = receipt.ParamValue1 ?? 0, altQty = Math.Abs(receipt.ParamValue2 ?? 0);
        return (true, price, altQty == 0 ? 0 : price * qty / altQty);
    }

    /// <summary>
    /// The stock of the parameter combination (with the MRP when given) at the material centre on the
    /// date, leaving out voucher vchCode: quantity, alternate quantity, and the MRP, sale price and
    /// conversion factor (alternate per main unit) of its latest receipt. Its caller passes the sale
    /// price, conversion factor and number of parameters after the MRP and gets them back unchanged
    /// when nothing was received; includeAll is taken for it (parameter rows have no approval state).
    /// </summary>
    public (double, double, double, double, double) getParamClosingStock(long itemCode, long mcCode, DateTime date, string param1, string param2, string param3, string param4, string param5, double mrp, double salesPrice, long vchCode, bool includeAll, double conFactor = 0d, int noOfParams = 0)
    {
        var rows = paramRows(itemCode, mcCode, vchCode, date).Where(r => sameMrp(r, mrp) && sameParams(paramsOf(r), param1, param2, param3, param4, param5)).ToList();
        var receipt = latestFirst(rows.Where(r => (r.ParamValue1 ?? 0) > 0)).FirstOrDefault();
        double qty = rows.Sum(r => r.ParamValue1 ?? 0), altQty = rows.Sum(r => r.ParamValue2 ?? 0);
        if (receipt == null) return (qty, altQty, mrp, salesPrice, conFactor);
        double receiptAlt = Math.Abs(receipt.ParamValue2 ?? 0);
        return (qty, altQty, receipt.ParamValue3 ?? 0, receipt.ParamValue4 ?? 0, receiptAlt == 0 ? conFactor : receiptAlt / (receipt.ParamValue1 ?? 1));
    }

    /// <summary>
    /// The stock of the barcode (with the MRP when given) at the material centre on the date, leaving
    /// out voucher vchCode: quantity, alternate quantity, and the MRP and sale price of its latest
    /// receipt (those given when it has none). Its caller, the parameter entry, passes the material
    /// centre second and the sale price fifth (a barcode names its item); includeAll is taken for it.
    /// </summary>
    public (double, double, double, double) getBCNClosingStock(string bcn, long mcCode, DateTime date, double mrp, double salesPrice, long vchCode, bool includeAll)
    {
        var rows = bcnRows(bcn, 0, mcCode, vchCode, date, mrp);
        var receipt = latestFirst(rows.Where(r => (r.ParamValue1 ?? 0) > 0)).FirstOrDefault();
        return (rows.Sum(r => r.ParamValue1 ?? 0), rows.Sum(r => r.ParamValue2 ?? 0), receipt?.ParamValue3 ?? mrp, receipt?.ParamValue4 ?? salesPrice);
    }

    /// <summary>
    /// The barcode's parameters, prices and stock at the material centre (on the date when given),
    /// from its latest receipt; false when the barcode has no rows.
    /// </summary>
    public (bool, ParamStockDetails) getParamDetailsFromBCN(string bcn, long itemCode, long mcCode, double mrp = 0d, DateTime? date = null)
    {
        var rows = bcnRows(bcn, itemCode, mcCode, 0, date ?? DateTime.MaxValue, mrp);
        return rows.Count == 0 ? (false, null) : (true, stockWithAmount(rows));
    }

    /// <summary>
    /// The barcode's latest issue on or before the date (a sale return takes its prices): its
    /// parameters, prices and quantity; false when it was never issued.
    /// </summary>
    public (bool, ParamStockDetails) getBCNLastQtyOutDet(string bcn, long itemCode, DateTime date, double mrp = 0d)
    {
        var issue = latestFirst(bcnRows(bcn, itemCode, 0, 0, date, mrp).Where(r => (r.ParamValue1 ?? 0) < 0)).FirstOrDefault();
        if (issue == null) return (false, null);
        var d = paramStock(new[] { issue });
        d.MainQty = d.Qty = Math.Abs(d.MainQty);
        d.AltQty = Math.Abs(d.AltQty);
        d.Amount = d.MainQty * d.MainUnitPrice;
        return (true, d);
    }

    /// <summary>
    /// The item's stock at the MRP in the material centre (every one when 0) on the date, leaving out voucher vchCode:
    /// the main and alternate quantity of the item lines that carry the MRP, summed as the item's stock is
    /// (InfrastructureInitializer's ItemMCStock). The quantity the caller is about to take (qty) and includeAll
    /// (lines keep no approval state here) leave the sum as it is.
    /// </summary>
    public (double, double) getMRPClosingStock(long itemCode, long mcCode, DateTime date, double mrp, double qty, bool includeAll, long vchCode)
    {
        DateTime dayAfter = date.Date.AddDays(1);
        int item = (int)itemCode, mc = (int)mcCode, leftOut = (int)vchCode;
        double low = mrp - 0.001, high = mrp + 0.001;
        var lines = oDbcontext.Tran2Set.Where(t => t.RecType == VC.T2_ITEM_DATA && t.Date < dayAfter && t.MasterCode1 == item
                && (mc == 0 || t.MasterCode2 == mc) && t.VchCode != leftOut && t.MRP > low && t.MRP < high).Select(t => new { t.Value1, t.AltQty }).ToList();
        return (Math.Round(lines.Sum(l => l.Value1), 3), Math.Round(lines.Sum(l => Math.Sign(l.Value1) * Math.Abs(l.AltQty)), 3));
    }
}
