using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// Item serial numbers and batches over ItemSerialNo, as ItemRepository reads them: RecordType
/// RECORD_SERIAL or RECORD_BATCH, Quantity signed (inward positive, issue negative), the voucher,
/// item, material centre and party codes, Price the unit price and AutoSrNo the automatic number a
/// serial was generated with. An item's numbering (ItemSrNoType 2 = automatic, its structure,
/// starting number and frequency) is read from the ItemDTO the item master saved (ItemService keeps
/// it in the item's record, Config RECTYPE_ITEM_XML). Numbers restart per day (frequency 1) or per
/// month (2); yearly (3) or none run through the year, as each year is a database of its own.
/// </summary>
public partial class MasterServiceRepository
{
    private const int ITEM_SN_AUTOMATIC = 2;

    private List<(int Code, ItemDTO Dto)> itemDtos()
        => oDbcontext.ConfigSet.Where(c => c.RecType == ItemRepository.RECTYPE_ITEM_XML).ToList()
            .Select(c => (c.Code, itemDtoOf(c.Value))).Where(x => x.Item2 != null).ToList();

    internal static ItemDTO itemDtoOf(string xml)
    {
        if (string.IsNullOrWhiteSpace(xml)) return null;
        string json = XElement.Parse(xml).Element("Dto")?.Value;
        return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<ItemDTO>(json);
    }

    private List<ItemSerialNoEntity> serialRows(long itemCode, short recordType)
        => oDbcontext.ItemSerialNoSet.Where(r => r.RecordType == recordType && r.ItemCode == itemCode).ToList();

    private static IEnumerable<ItemSerialNoEntity> inDateOrder(IEnumerable<ItemSerialNoEntity> rows)
        => rows.OrderBy(r => r.Date).ThenBy(r => r.VoucherCode).ThenBy(r => r.ItemSrNo);

    internal static ItemSerialNoDetail serialDetail(ItemSerialNoEntity r) => new ItemSerialNoDetail
    {
        SerialNo = r.SerialNo, AutoSrNo = r.AutoSrNo ?? 0, Date = r.Date, ItemCode = r.ItemCode, MCCode = r.MaterialCentreCode,
        MainQty = Math.Abs(r.Quantity ?? 0), AltQty = Math.Abs(r.AltQuantity ?? 0), MRP = r.Mrp ?? 0, SalesPrice = r.Price ?? 0,
        MainUnitPrice = r.Price ?? 0, VchType = r.VoucherType, VchNo = r.VoucherNo, tmpVchCode = r.VoucherCode, VchItemSN = r.ItemSrNo,
        WarrantyMonth = short.TryParse(r.Warranty, out short w) ? w : (short)0, Remark = r.Remarks
    };

    private static DateTime numberingPeriod(DateTime date, int frequency)
        => frequency == 1 ? date.Date : frequency == 2 ? new DateTime(date.Year, date.Month, 1) : DateTime.MinValue;

    private string aliasOf(long code) => code > 0 ? byCode(code)?.Alias ?? "" : "";

    /// <summary>
    /// The serial or batch number the structure gives: each component's text cut or padded to its
    /// width with its pad character (PAD_LEFT pads on the left; numbers keep their last digits).
    /// </summary>
    private string composeNumber(ItemSrAutoNumStructDTO structure, bool batch, long autoNo, DateTime date, long itemCode, long mcCode,
        long partyCode, long itemGroupCode, string vchNo, double qty, double price)
    {
        if (itemGroupCode <= 0) itemGroupCode = byCode(itemCode)?.ParentGroupCode ?? 0;
        var composed = new System.Text.StringBuilder();
        foreach (var c in structure?.ComponentEntries ?? new List<CompDetails>())
        {
            bool number = true;
            string part;
            switch (c.Component)
            {
                case MC.ITEM_SRNO_AUTO_NUM_COMPONENT_ITEM_ALIAS: part = aliasOf(itemCode); number = false; break;
                case MC.ITEM_SRNO_AUTO_NUM_COMPONENT_MC_ALIAS: part = aliasOf(mcCode); number = false; break;
                case MC.ITEM_SRNO_AUTO_NUM_COMPONENT_PARTY_ALIAS: part = aliasOf(partyCode); number = false; break;
                case MC.ITEM_SRNO_AUTO_NUM_COMPONENT_DAY: part = date.Day.ToString("00"); break;
                case MC.ITEM_SRNO_AUTO_NUM_COMPONENT_MONTH: part = date.Month.ToString("00"); break;
                case MC.ITEM_SRNO_AUTO_NUM_COMPONENT_YEAR: part = date.Year.ToString("0000"); break;
                default:
                    if (!batch && c.Component == MC.ITEM_SRNO_AUTO_NUM_COMPONENT_AUTO_NUM) part = autoNo.ToString(CultureInfo.InvariantCulture);
                    else if (!batch && c.Component == MC.ITEM_SRNO_AUTO_NUM_COMPONENT_CUSTOM || batch && c.Component == MC.ITEM_BATCH_AUTO_NUM_COMPONENT_CUSTOM) { part = c.CustomVal ?? ""; number = false; }
                    else if (!batch && c.Component == MC.ITEM_SRNO_AUTO_NUM_COMPONENT_IGRP_ALIAS || batch && c.Component == MC.ITEM_BATCH_AUTO_NUM_COMPONENT_IGRP_ALIAS) { part = aliasOf(itemGroupCode); number = false; }
                    else if (batch && c.Component == MC.ITEM_BATCH_AUTO_NUM_COMPONENT_PGRP_ALIAS) { part = aliasOf(partyCode > 0 ? byCode(partyCode)?.ParentGroupCode ?? 0 : 0); number = false; }
                    else if (batch && c.Component == MC.ITEM_BATCH_AUTO_NUM_COMPONENT_LIST_PRICE) part = price.ToString("0.##", CultureInfo.InvariantCulture);
                    else if (batch && c.Component == MC.ITEM_BATCH_AUTO_NUM_COMPONENT_QTY_MAIN_UNIT) part = Math.Abs(qty).ToString("0.##", CultureInfo.InvariantCulture);
                    else if (batch && c.Component == MC.ITEM_BATCH_AUTO_NUM_COMPONENT_VCH_NUM) { part = (vchNo ?? "").Trim(); number = false; }
                    else part = "";
                    break;
            }
            if (c.Width > 0 && part.Length > c.Width) part = number ? part.Substring(part.Length - c.Width) : part.Substring(0, c.Width);
            char pad = string.IsNullOrEmpty(c.PadChar) ? ' ' : c.PadChar[0];
            if (c.Width > 0) part = c.PadAling == MC.ITEM_SRNO_STRUCT_COMP_PAD_LEFT ? part.PadLeft(c.Width, pad) : part.PadRight(c.Width, pad);
            composed.Append(part);
        }
        return composed.ToString();
    }

    private long lastAutoSrNo(long itemCode, DateTime date, int frequency, long exclVchCode)
    {
        DateTime period = numberingPeriod(date, frequency);
        return serialRows(itemCode, ItemRepository.RECORD_SERIAL)
            .Where(r => r.VoucherCode != exclVchCode && (r.Quantity ?? 0) > 0 && numberingPeriod(r.Date, frequency) == period)
            .Select(r => r.AutoSrNo ?? 0).DefaultIfEmpty(0).Max();
    }

    /// <summary>
    /// The next |MainQty| serial numbers of the item by its structure: after the last automatic
    /// number of the serials given (the rows above in the grid), else after the item's last one in
    /// the numbering period, and not below the item's starting number; a number whose serial the item
    /// already has is skipped.
    /// </summary>
    public List<ItemSerialNoDetail> getAutoGeneratedItemSerialNumbers(ItemSerialNoInput input)
    {
        var result = new List<ItemSerialNoDetail>();
        var structure = input == null ? null : loadItemSrAutoNumConfig(input.AutoNumStructure);
        int count = input == null ? 0 : (int)Math.Round(Math.Abs(input.MainQty));
        if (structure == null || count == 0) return result;
        long last = (input.LastSerialNo ?? new List<ItemSerialNoDetail>()).Select(s => s.AutoSrNo).DefaultIfEmpty(0).Max();
        if (last == 0) last = lastAutoSrNo(input.tmpItemCode, input.VchDate, input.AutoNumFreq, input.tmpVchCode);
        long next = Math.Max(last + 1, Math.Max(1, input.AutoNumVal));
        var taken = new HashSet<string>(serialRows(input.tmpItemCode, ItemRepository.RECORD_SERIAL).Where(r => r.VoucherCode != input.tmpVchCode)
            .Select(r => key(r.SerialNo)));
        while (result.Count < count)
        {
            string serial = composeNumber(structure, false, next, input.VchDate, input.tmpItemCode, input.tmpMCCode, input.tmpPartyCode, input.tmpIGRPCode, input.VchNo, 1, 0);
            if (taken.Add(key(serial)))
                result.Add(new ItemSerialNoDetail
                {
                    SerialNo = serial, AutoSrNo = next, Date = input.VchDate, MainQty = 1, MRP = input.ItemMRP, SalesPrice = input.SalesPrice,
                    WarrantyMonth = (short)input.WarrantyMonths, ItemCode = input.tmpItemCode, MCCode = (int)input.tmpMCCode
                });
            else if (string.IsNullOrEmpty(serial)) break;
            next++;
        }
        return result;
    }

    /// <summary>
    /// The item's latest serial: of the inward rows when inward is true (the serial-number entry and
    /// auto generation pass true), of the issues when false (the issue entry); null when none.
    /// </summary>
    public ItemSerialNoDetail getLastItemSerialNumberDet(int itemCode, bool inward)
    {
        var last = inDateOrder(serialRows(itemCode, ItemRepository.RECORD_SERIAL).Where(r => inward ? (r.Quantity ?? 0) > 0 : (r.Quantity ?? 0) < 0)).LastOrDefault();
        return last == null ? null : serialDetail(last);
    }

    /// <summary>
    /// The item's serials in stock on the date at the material centre (every one when mcCode is 0),
    /// over the vouchers other than vchCode: the serials whose rows there add up above 0, with the
    /// details of their latest receipt.
    /// </summary>
    public List<ItemSerialNoDetail> getPendingItemSerialNumbers(int itemCode, int mcCode, int vchCode, DateTime date)
    {
        var rows = serialRows(itemCode, ItemRepository.RECORD_SERIAL)
            .Where(r => (vchCode == 0 || r.VoucherCode != vchCode) && r.Date.Date <= date.Date && (mcCode <= 0 || r.MaterialCentreCode == mcCode));
        var result = new List<ItemSerialNoDetail>();
        foreach (var g in rows.GroupBy(r => (key(r.SerialNo), r.MaterialCentreCode)))
        {
            double balance = g.Sum(r => r.Quantity ?? 0);
            var receipt = inDateOrder(g.Where(r => (r.Quantity ?? 0) > 0)).LastOrDefault();
            if (balance <= 0 || receipt == null) continue;
            var d = serialDetail(receipt);
            d.MainQty = balance;
            result.Add(d);
        }
        return result.OrderBy(d => d.Date).ThenBy(d => d.SerialNo, StringComparer.OrdinalIgnoreCase).ToList();
    }

    /// <summary>
    /// Whether one of the serials (batch numbers with isBatch) clashes with the item's rows in the
    /// other vouchers (at material centre mcCode when given): on receipt, when the item has it already
    /// (with checkPending only when it is still in stock); on issue, when it is not in stock.
    /// errorMsg names the first one.
    /// </summary>
    public bool isItemSerialNumberExists(int itemCode, int vchCode, List<ItemSerialNoDetail> serialNos, int mcCode, bool isBatch, bool isIssue, bool checkPending, out string errorMsg)
    {
        errorMsg = "";
        var rows = serialRows(itemCode, isBatch ? ItemRepository.RECORD_BATCH : ItemRepository.RECORD_SERIAL)
            .Where(r => (vchCode == 0 || r.VoucherCode != vchCode) && (mcCode <= 0 || r.MaterialCentreCode == mcCode)).ToList();
        foreach (var s in serialNos ?? new List<ItemSerialNoDetail>())
        {
            if (string.IsNullOrWhiteSpace(s?.SerialNo)) continue;
            var same = rows.Where(r => key(isBatch ? r.BatchNo : r.SerialNo) == key(s.SerialNo)).ToList();
            double balance = same.Sum(r => r.Quantity ?? 0);
            bool clash = isIssue ? balance <= 0 : checkPending ? balance > 0 : same.Count > 0;
            if (!clash) continue;
            string what = isBatch ? "Batch No." : "Item - Serial No.";
            errorMsg = isIssue ? what + " '" + s.SerialNo.Trim() + "' is not in stock." : what + " '" + s.SerialNo.Trim() + "' already exists.";
            return true;
        }
        return false;
    }

    public bool isStructureExistInItemMaster(string structName)
        => itemDtos().Any(x => !string.IsNullOrWhiteSpace(x.Dto.ItemSrNoStructure) && key(x.Dto.ItemSrNoStructure) == key(structName));

    public bool isStructureExistInItemMasterForBatch(string structName)
        => itemDtos().Any(x => !string.IsNullOrWhiteSpace(x.Dto.ItemBatchNoStructure) && key(x.Dto.ItemBatchNoStructure) == key(structName));

    /// <summary>
    /// Renumbers the serials of every item numbered automatically by the structure (only itemCode's
    /// when given), each from its own starting number and frequency.
    /// </summary>
    public bool renumberAllItemSerialNumbers(string structName, int itemCode, ref string errorMsg)
    {
        var structure = loadItemSrAutoNumConfig(structName);
        if (structure == null)
        {
            errorMsg = "Structure '" + (structName ?? "").Trim() + "' does not exist.";
            return false;
        }
        foreach (var (code, dto) in itemDtos().Where(x => x.Dto.ItemSrNoType == ITEM_SN_AUTOMATIC && key(x.Dto.ItemSrNoStructure) == key(structName)
                     && (itemCode == 0 || x.Code == itemCode)))
            renumber(code, dto.ItemAutoSrNum, structure, dto.ItemSrNoFrequency, false);
        oDbcontext.SaveChanges();
        return true;
    }

    /// <summary>
    /// The item's serials stay as they are, no longer counted as automatic numbers.
    /// </summary>
    public void renumberAutomatic2Manual(int itemCode)
    {
        foreach (var r in serialRows(itemCode, ItemRepository.RECORD_SERIAL)) r.AutoSrNo = null;
        oDbcontext.SaveChanges();
    }

    /// <summary>
    /// Renumbers the item's serial numbers (batch numbers when structName is a batch structure only)
    /// by the structure, from startNo in each period of the frequency (the screens pass the frequency
    /// in the fourth place). The item-numbering screen passes the fifth and sixth arguments the same
    /// way for serials and batches, so the structure tells which numbers it is.
    /// </summary>
    public bool renumberManual2Automatic(int itemCode, int startNo, string structName, int frequency = 0, bool isBatch = false, bool renumberAll = false)
    {
        bool batch = !isItemSrAutoNumStructureExists(structName) && isItemBatchAutoNumStructureExists(structName);
        var structure = batch ? loadItemBatchAutoNumConfig(structName) : loadItemSrAutoNumConfig(structName);
        if (structure == null || itemCode <= 0) return false;
        renumber(itemCode, startNo, structure, frequency, batch);
        oDbcontext.SaveChanges();
        return true;
    }

    /// <summary>
    /// Gives each serial (batch) of the item, in the order of its first receipt, the number the
    /// structure makes of that receipt, on every row of it. The number is part of the row's key, so
    /// a renamed row is replaced by a copy.
    /// </summary>
    private void renumber(int itemCode, int startNo, ItemSrAutoNumStructDTO structure, int frequency, bool batch)
    {
        var rows = serialRows(itemCode, batch ? ItemRepository.RECORD_BATCH : ItemRepository.RECORD_SERIAL);
        Func<ItemSerialNoEntity, string> number = r => key(batch ? r.BatchNo : r.SerialNo);
        var counters = new Dictionary<DateTime, long>();
        foreach (var receipt in inDateOrder(rows.Where(r => (r.Quantity ?? 0) > 0)).GroupBy(number).Select(g => g.First()).ToList())
        {
            DateTime period = numberingPeriod(receipt.Date, frequency);
            long autoNo = counters.TryGetValue(period, out long n) ? n : Math.Max(1, startNo);
            counters[period] = autoNo + 1;
            string renamed = composeNumber(structure, batch, autoNo, receipt.Date, itemCode, receipt.MaterialCentreCode, receipt.AccountCode, 0,
                receipt.VoucherNo, receipt.Quantity ?? 0, receipt.Price ?? 0);
            string old = number(receipt);
            foreach (var r in rows.Where(r => number(r) == old).ToList())
            {
                var copy = JsonConvert.DeserializeObject<ItemSerialNoEntity>(JsonConvert.SerializeObject(r));
                if (batch) copy.BatchNo = renamed;
                else
                {
                    copy.SerialNo = renamed;
                    copy.AutoSrNo = autoNo;
                }
                oDbcontext.ItemSerialNoSet.Remove(r);
                oDbcontext.ItemSerialNoSet.Add(copy);
            }
        }
    }
}
