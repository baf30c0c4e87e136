using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// Item parameters (the stock-parameter entry of a voucher line, MultiStockParamInput) over
/// ItemParamDet: one row (RecordType RECORD_PARAM_STOCK) per parameter row of a voucher line, with
/// the voucher (VoucherCode, VoucherType, Date, AccountCode = party), the item, the material centre,
/// the line (ItemSrNo) and the row within the voucher (SerialNo); ParamText1..5 the five parameters, BatchNo the barcode
/// (BCN), ParamValue1 the quantity (inward positive, outward negative), ParamValue2 the quantity in
/// the alternate unit, ParamValue3 the MRP, ParamValue4 the sale price, ParamValue5 the unit price and
/// ParamValue6 the automatic barcode number. A parameter combination (or barcode) is in stock while
/// its rows add up above 0.
/// Also kept as Config rows: the parameters of an item group (RECTYPE_STOCK_PARAM_CONFIG, Code = the
/// group, 0 the company's) and the prices of the price utility (RECTYPE_ITEM_PARAM_PRICE, Code = the
/// item, a list of ItemParamPriceDTO: a barcode's prices when BCN is given, else a parameter
/// combination's, each from WithEffectFrom).
/// </summary>
public partial class MasterServiceRepository
{
    public const short RECORD_PARAM_STOCK = 1;
    public const short RECTYPE_STOCK_PARAM_CONFIG = 231;
    public const short RECTYPE_ITEM_PARAM_PRICE = 232;
    private const int PRICE_TYPE_BCN_UTILITY = 31;

    private static string[] paramsOf(ItemParamDetEntity r) => new[] { key(r.ParamText1), key(r.ParamText2), key(r.ParamText3), key(r.ParamText4), key(r.ParamText5) };

    private static bool sameParams(string[] a, params string[] b) => a.Zip(b.Select(key), (x, y) => x == y).All(eq => eq);

    private List<ItemParamDetEntity> paramRows(long itemCode, long mcCode, long exclVchCode, DateTime date)
    {
        int item = (int)itemCode, mc = (int)mcCode, excl = (int)exclVchCode;
        return oDbcontext.ItemParamDetSet.Where(r => r.RecordType == RECORD_PARAM_STOCK && (item == 0 || r.ItemCode == item) && r.VoucherCode != excl
            && (mc <= 0 || r.MaterialCentreCode == mc)).ToList().Where(r => r.Date.Date <= date.Date).ToList();
    }

    /// <summary>
    /// One stock line per group of rows: the details of its latest receipt (else its latest row) and
    /// its balance (tmpBalance1, tmpBalance2 in the alternate unit).
    /// </summary>
    internal static ParamStockDetails paramStock(IEnumerable<ItemParamDetEntity> rows)
    {
        var list = rows.OrderBy(r => r.Date).ThenBy(r => r.VoucherCode).ThenBy(r => r.ItemSrNo).ThenBy(r => r.SerialNo).ToList();
        var r = list.LastOrDefault(x => (x.ParamValue1 ?? 0) > 0) ?? list.Last();
        double balance = list.Sum(x => x.ParamValue1 ?? 0), altBalance = list.Sum(x => x.ParamValue2 ?? 0);
        return new ParamStockDetails
        {
            Param1 = r.ParamText1 ?? "", Param2 = r.ParamText2 ?? "", Param3 = r.ParamText3 ?? "", Param4 = r.ParamText4 ?? "", Param5 = r.ParamText5 ?? "",
            BCN = r.BatchNo ?? "", BarcodeNo = r.BatchNo ?? "", MRP = r.ParamValue3 ?? 0, SalesPrice = r.ParamValue4 ?? 0,
            MainUnitPrice = r.ParamValue5 ?? 0, Price = (decimal)(r.ParamValue5 ?? 0), AutoBCN = (long)(r.ParamValue6 ?? 0),
            Date = r.Date, VchCode = r.VoucherCode, VchType = r.VoucherType ?? 0, SrNo = r.SerialNo, ItemCode = r.ItemCode, tmpItemCode = r.ItemCode,
            MCCode = r.MaterialCentreCode ?? 0, tmpMCCode = r.MaterialCentreCode ?? 0,
            tmpBalance1 = balance, tmpBalance2 = altBalance, Qty = balance, MainQty = balance, AltQty = altBalance
        };
    }

    private static IEnumerable<IGrouping<string, ItemParamDetEntity>> byCombination(IEnumerable<ItemParamDetEntity> rows)
        => rows.GroupBy(r => string.Join("\u0001", paramsOf(r)) + "\u0001" + key(r.BatchNo) + "\u0001" + (r.ParamValue3 ?? 0).ToString("R"));

    /// <summary>
    /// The item's parameter combinations (with barcode and MRP) at the material centre on the date,
    /// over the vouchers other than vchCode: those in stock, or with onlyPending false those whose
    /// balance is not 0 (all with includeZero). The stock is the item's at the material centre
    /// whatever the voucher type, series or stock type.
    /// </summary>
    public List<ParamStockDetails> getPendingItemParamStockForVch(long itemCode, long mcCode, long vchCode, DateTime date, int vchType, int seriesCode, int stockType, bool onlyPending = true, bool includeZero = false)
        => byCombination(paramRows(itemCode, mcCode, vchCode, date)).Select(paramStock)
            .Where(s => onlyPending ? s.tmpBalance1 > 0 : includeZero || s.tmpBalance1 != 0).OrderBy(s => s.Date).ToList();

    /// <summary>
    /// The barcodes in stock of the item's parameter combination (and MRP, when given).
    /// </summary>
    public List<ParamStockDetails> getPendingItemParamBCNStock(long itemCode, long mcCode, string param1, string param2, string param3, string param4, string param5, long vchCode, DateTime date, int vchType, double mrp = 0d)
        => byCombination(paramRows(itemCode, mcCode, vchCode, date).Where(r => sameParams(paramsOf(r), param1, param2, param3, param4, param5)
                && (mrp == 0 || Math.Abs((r.ParamValue3 ?? 0) - mrp) < 0.001)))
            .Select(paramStock).Where(s => s.tmpBalance1 > 0).OrderBy(s => s.Date).ToList();

    /// <summary>
    /// The MRPs of the barcode at the material centre on the date, over the vouchers other than
    /// vchCode (its caller, the parameter entry, passes these in this order): those in stock, every one
    /// with includeAll (a rate difference bill).
    /// </summary>
    public List<ParamStockDetails> getAllMRPForBCN(string bcn, long mcCode, DateTime date, long vchCode, bool includeAll)
        => paramRows(0, mcCode, vchCode, date).Where(r => !string.IsNullOrWhiteSpace(bcn) && key(r.BatchNo) == key(bcn))
            .GroupBy(r => r.ParamValue3 ?? 0).Select(paramStock).Where(s => includeAll || s.tmpBalance1 > 0).OrderBy(s => s.MRP).ToList();

    public long getLastParamAutoBCN()
        => (long)(oDbcontext.ItemParamDetSet.Where(r => r.RecordType == RECORD_PARAM_STOCK).Select(r => r.ParamValue6).ToList().Max() ?? 0);

    /// <summary>The conversion factor of the item's packing unit; 0 when it has none.</summary>
    public double getItemConversionFactor(long itemCode) => savedItem(itemCode)?.ConFactorPU ?? 0;

    public bool saveStockParamConfig(int groupCode, List<StockParamDetail> details)
    {
        setSetting(RECTYPE_STOCK_PARAM_CONFIG, groupCode, JsonConvert.SerializeObject(details ?? new List<StockParamDetail>()));
        return true;
    }

    /// <summary>The group's parameters (the first noOfParam when given); empty when none are saved.</summary>
    public List<StockParamDetail> loadStockParamConfig(int groupCode, int noOfParam)
    {
        string json = setting(RECTYPE_STOCK_PARAM_CONFIG, groupCode);
        var list = (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<StockParamDetail>>(json)) ?? new List<StockParamDetail>();
        return noOfParam > 0 ? list.Take(noOfParam).ToList() : list;
    }

    private List<ItemParamPriceDTO> utilityPrices(long itemCode)
    {
        string json = setting(RECTYPE_ITEM_PARAM_PRICE, (int)itemCode);
        return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<ItemParamPriceDTO>>(json)) ?? new List<ItemParamPriceDTO>();
    }

    private static ItemParamPriceDTO inForce(IEnumerable<ItemParamPriceDTO> prices, DateTime date)
        => prices.Where(p => p.WithEffectFrom.Date <= date.Date).OrderBy(p => p.WithEffectFrom).LastOrDefault();

    private ItemParamPriceDTO bcnPrice(long itemCode, string bcn, DateTime date)
        => string.IsNullOrWhiteSpace(bcn) ? null : inForce(utilityPrices(itemCode).Where(p => key(p.BCN) == key(bcn)), date);

    private ItemParamPriceDTO paramPrice(long itemCode, DateTime date, params string[] values)
        => inForce(utilityPrices(itemCode).Where(p => string.IsNullOrWhiteSpace(p.BCN)
            && sameParams(new[] { key(p.Param1), key(p.Param2), key(p.Param3), key(p.Param4), key(p.Param5) }, values)), date);

    /// <summary>The prices of the barcode in force on the date; null when none are saved.</summary>
    public ItemParamPriceDTO getItemBCNPriceFromUtility(long itemCode, string bcn, DateTime date) => bcnPrice(itemCode, bcn, date);

    /// <summary>The prices of the parameter combination in force on the date; null when none are saved.</summary>
    public ItemParamPriceDTO getItemParamPrice(long itemCode, DateTime date, string param1, string param2, string param3, string param4 = "", string param5 = "")
        => paramPrice(itemCode, date, param1, param2, param3, param4, param5);

    /// <summary>
    /// Whether the price utility holds prices in force on the date: of the barcode for price type 31,
    /// else of the parameter combination. Every caller passes the five parameters before the barcode.
    /// </summary>
    public bool infoSavedOrNotForParticularParams(long itemCode, int priceType, DateTime date, string param1, string param2, string param3 = "", string param4 = "", string param5 = "", string bcn = "")
        => (priceType == PRICE_TYPE_BCN_UTILITY ? bcnPrice(itemCode, bcn, date) : paramPrice(itemCode, date, param1, param2, param3, param4, param5)) != null;
}
