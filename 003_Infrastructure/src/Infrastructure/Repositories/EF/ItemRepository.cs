using Controller;
using Controller.Interfaces;
using Domain.Constants;
using Domain.Entities;
using Domain.ViewModels;
using System.Data.Entity;
using Domain;
using Domain.Enums;
using Domain.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Controller.DTOs;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;
using Domain.DTO;

namespace Infrastructure.Repositories.EF
{
    public class ItemRepository : IItemRepository
    {
        /// <summary>
        /// Untyped transaction and local master objects, shared by every method of the instance.
        /// </summary>
        private object oTrans = null;
        private object oLocalClsMast = null;

        private readonly IMasterDbContext oDbcontext;

        public ItemRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private static short itemType => Controller.Constants.MasterConstants.ITEM_MAST;

        /// <summary>
        /// Config record types: the item's full record as given (its XML, Code = item code) and the item
        /// quantity-discount sets (JSON, Code = set number).
        /// </summary>
        public const short RECTYPE_ITEM_XML = 126;
        public const short RECTYPE_IQD = 127;

        /// <summary>
        /// Config record type of the item parameter-wise critical levels: one row per item (Code = item
        /// code), its rows per material centre code as JSON.
        /// </summary>
        public const short RECTYPE_ITEM_PARAM_CRITICAL = 300;

        /// <summary>
        /// ItemSerialNo rows: RecordType 1 = a serial number, 2 = a batch. Quantity is positive for an
        /// inward row and negative for an outward one; MfgDate and ExpiryDate are yyyy-MM-dd text.
        /// </summary>
        public const short RECORD_SERIAL = 1;
        public const short RECORD_BATCH = 2;

        #region Item masters

        private static string xmlName(string xmlData)
        {
            if (string.IsNullOrWhiteSpace(xmlData)) return null;
            return XElement.Parse(xmlData).Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "Name", StringComparison.OrdinalIgnoreCase))?.Value;
        }

        private void saveXml(int code, string xmlData)
        {
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_ITEM_XML && c.Code == code);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_ITEM_XML, Code = code, Value = xmlData });
            else row.Value = xmlData;
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// The item's opening serials and batches (the ItemSerialNoEntries and PendingBatches of its record's opening
        /// stock per material centre) kept as ItemSerialNo rows of voucher code 0 dated the books' start, as an
        /// account's opening bills are its opening references, so the vouchers' pickers and checks find them;
        /// rewritten with the item.
        /// </summary>
        private void writeOpeningSerials(int code, string xmlData)
        {
            foreach (var r in oDbcontext.ItemSerialNoSet.Where(r => r.ItemCode == code && r.VoucherCode == 0).ToList()) oDbcontext.ItemSerialNoSet.Remove(r);
            string json = XElement.Parse(xmlData).Element("Dto")?.Value;
            var details = (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<ItemDTO>(json))?.OPStockDetails ?? new List<OPMCStockDetail>();
            for (int i = 0; i < details.Count; i++)
            {
                var d = details[i];
                int mc = d.tmpMCCode > 0 ? (int)d.tmpMCCode : ShortMasterStore.FindByName(oDbcontext, Controller.Constants.MasterConstants.MC_MAST, d.MCName)?.Code ?? 0;
                ItemSerialNoEntity row(short type, string no) => new ItemSerialNoEntity { RecordType = type, SerialNo = no.Trim(), Date = Controller.Constants.CompSettings.BooksStart, ItemCode = code, MaterialCentreCode = mc, ItemSrNo = (short)(i + 1) };
                foreach (var s in (d.ItemSerialNoEntries ?? new List<ItemSerialNoDetail>()).Where(s => !string.IsNullOrWhiteSpace(s?.SerialNo)))
                {
                    var r = row(RECORD_SERIAL, s.SerialNo);
                    r.Quantity = s.MainQty == 0 ? 1 : Math.Abs(s.MainQty); r.AltQuantity = Math.Abs(s.AltQty); r.Mrp = s.MRP; r.Price = s.MainUnitPrice; r.Remarks = s.Remark;
                    oDbcontext.ItemSerialNoSet.Add(r);
                }
                foreach (var b in (d.PendingBatches ?? new List<BatchReference>()).Where(b => !string.IsNullOrWhiteSpace(b?.BatchNo)))
                {
                    var r = row(RECORD_BATCH, b.BatchNo);
                    r.BatchNo = r.SerialNo; r.Quantity = Math.Abs(b.Qty); r.AltQuantity = Math.Abs(b.QtyAltUnit); r.Mrp = b.ItemMRP; r.Price = b.MainUnitPrice; r.Narration1 = b.BatchNarration;
                    r.MfgDate = b.MfgDate == DateTime.MinValue ? null : b.MfgDate.ToString("yyyy-MM-dd");
                    r.ExpiryDate = b.ExpiryDate == DateTime.MinValue ? null : b.ExpiryDate.ToString("yyyy-MM-dd");
                    oDbcontext.ItemSerialNoSet.Add(r);
                }
            }
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// The item group named in the record's ParentGroup element becomes the item's parent group (the
        /// listing's group column; a group with items cannot be deleted); a record naming none leaves it.
        /// </summary>
        private void applyGroup(Master1Entity item, string xmlData)
        {
            string group = XElement.Parse(xmlData).Elements().FirstOrDefault(e => e.Name.LocalName == "ParentGroup")?.Value;
            var grp = string.IsNullOrWhiteSpace(group) ? null : ShortMasterStore.FindByName(oDbcontext, Controller.Constants.MasterConstants.IGRP_MAST, group);
            if (grp != null) item.ParentGroupCode = grp.Code;
        }

        /// <summary>
        /// xmlData is the item's record (&lt;Item&gt;&lt;Name&gt;..&lt;/Name&gt;..&lt;/Item&gt;); elements named as
        /// Master1 columns fill the master, and the whole record is kept with it. The ref value carries
        /// the error message back.
        /// </summary>
        public Boolean createItem(string xmlData, ref string barcodeQRValue)
        {
            var item = ShortMasterStore.Create(oDbcontext, itemType, xmlName(xmlData), ref barcodeQRValue, m =>
            {
                ShortMasterStore.FillFromXml(m, xmlData);
                applyGroup(m, xmlData);
            });
            if (item == null) return false;
            saveXml(item.Code, xmlData);
            writeOpeningSerials(item.Code, xmlData);
            return true;
        }

        /// <summary>
        /// p1 is the item's name before the change.
        /// </summary>
        public Boolean modifyItem(string p1, string xmlData, ref string barcodeQRValue)
        {
            var item = ShortMasterStore.FindByName(oDbcontext, itemType, p1);
            if (item == null)
            {
                barcodeQRValue = "Item '" + p1 + "' not found.";
                return false;
            }
            string newName = xmlName(xmlData);
            if (!string.IsNullOrWhiteSpace(newName))
            {
                var clash = ShortMasterStore.FindByName(oDbcontext, itemType, newName);
                if (clash != null && clash.Code != item.Code)
                {
                    barcodeQRValue = "'" + newName.Trim() + "' already exists.";
                    return false;
                }
            }
            ShortMasterStore.FillFromXml(item, xmlData);
            applyGroup(item, xmlData);
            item.ModifiedOn = DateTime.Now;
            Help1Store.Keep(oDbcontext, item);
            new MasterServiceRepository(oDbcontext).setApprovalOnSave(item);
            saveXml(item.Code, xmlData);
            writeOpeningSerials(item.Code, xmlData);
            return true;
        }

        public bool createItem(Master1Entity item)
        {
            string msg = null;
            return item != null && ShortMasterStore.Create(oDbcontext, itemType, item.Name, ref msg,
                m => ShortMasterStore.ApplyJson(m, JsonConvert.SerializeObject(item))) != null;
        }

        public string getItemByName(string name) => ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, itemType, name));

        public bool updateItemAlias(long itemCode, string alias, out string errorMsg)
        {
            errorMsg = "";
            var item = ShortMasterStore.FindByCode(oDbcontext, itemType, itemCode);
            if (item == null)
            {
                errorMsg = "Item not found.";
                return false;
            }
            string key = (alias ?? "").Trim();
            if (key.Length > 0)
            {
                string upper = key.ToUpperInvariant();
                var other = oDbcontext.Master1Set.Where(m => m.Code != item.Code && m.Alias != null).ToList()
                    .FirstOrDefault(m => m.Alias.Trim().ToUpperInvariant() == upper);
                if (other != null)
                {
                    errorMsg = "Alias '" + key + "' already exists for '" + other.Name + "'.";
                    return false;
                }
            }
            item.Alias = key.Length == 0 ? null : key;
            oDbcontext.SaveChanges();
            return true;
        }

        public string getItemXmlByName(string name)
        {
            var item = ShortMasterStore.FindByName(oDbcontext, itemType, name);
            if (item == null) return null;
            return oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_ITEM_XML && c.Code == item.Code).Select(c => c.Value).FirstOrDefault();
        }

        public string getItemByCode(long code) => ShortMasterStore.ToJson(ShortMasterStore.FindByCode(oDbcontext, itemType, code));

        /// <summary>
        /// The item's HSN in force on the date: of its date-wise HSN list (DateWiseHSNInfo entries with
        /// HSN and wef) the latest starting on or before it, else its HSNCode. itemCode is the item's code
        /// or name. "" when the item or its record is missing.
        /// </summary>
        public string getItemHSNAsOfDate(string itemCode, DateTime asOfDate)
        {
            var item = long.TryParse(itemCode, out long code) ? ShortMasterStore.FindByCode(oDbcontext, itemType, code) : null;
            item = item ?? ShortMasterStore.FindByName(oDbcontext, itemType, itemCode);
            if (item == null) return "";
            string xml = oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_ITEM_XML && c.Code == item.Code).Select(c => c.Value).FirstOrDefault();
            if (string.IsNullOrWhiteSpace(xml)) return "";
            XElement root = XElement.Parse(xml);
            string dated = root.Descendants().Where(e => e.Name.LocalName == "DateWiseHSN")
                .Select(e => new { hsn = e.Element("HSN")?.Value, wef = parseDate(e.Element("wef")?.Value) })
                .Where(x => !string.IsNullOrWhiteSpace(x.hsn) && x.wef != null && x.wef.Value.Date <= asOfDate.Date)
                .OrderByDescending(x => x.wef).Select(x => x.hsn).FirstOrDefault();
            return dated ?? root.Elements().FirstOrDefault(e => e.Name.LocalName == "HSNCode")?.Value ?? "";
        }

        private static DateTime? parseDate(string text)
            => DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : (DateTime?)null;

        #endregion

        #region Batches and serial numbers

        internal static BatchReference toBatchRef(ItemSerialNoEntity r, double qty) => new BatchReference
        {
            ItemCode = r.ItemCode,
            MCCode = r.MaterialCentreCode,
            BatchNo = r.BatchNo,
            VchCode = r.VoucherCode,
            VchType = r.VoucherType,
            Date = r.Date,
            Qty = qty,
            ItemMRP = r.Mrp ?? 0,
            MainUnitPrice = r.Price ?? 0,
            ItemSrNo = r.ItemSrNo,
            BatchNarration = r.Narration1,
            MfgDate = parseDate(r.MfgDate) ?? DateTime.MinValue,
            ExpiryDate = parseDate(r.ExpiryDate) ?? DateTime.MinValue
        };

        /// <summary>
        /// The batches of an item at a material centre with stock left, as 004 asks for them
        /// (item code, material centre, the voucher being edited, mode, till date, voucher date, leave out
        /// expired): the balance of each batch over the other vouchers (dated up to fromDate when it is
        /// set); with onlyLR, batches expired before toDate are left out. Each comes with the details of
        /// its first inward row.
        /// </summary>
        public List<BatchReference> GetItemBatchesPendingRefs(long vchNo, long plBkgNo, long irBkgNo, int vchType, DateTime fromDate, DateTime toDate, bool onlyLR = false, bool onlyPL = false)
        {
            var rows = oDbcontext.ItemSerialNoSet.Where(r => r.RecordType == RECORD_BATCH && r.ItemCode == vchNo && r.MaterialCentreCode == plBkgNo && (irBkgNo == 0 || r.VoucherCode != irBkgNo)).ToList();
            if (fromDate != DateTime.MinValue) rows = rows.Where(r => r.Date.Date <= fromDate.Date).ToList();
            var result = new List<BatchReference>();
            foreach (var g in rows.GroupBy(r => (r.BatchNo ?? "").Trim(), StringComparer.OrdinalIgnoreCase))
            {
                double balance = g.Sum(r => r.Quantity ?? 0);
                if (balance <= 0) continue;
                var first = g.Where(r => (r.Quantity ?? 0) > 0).OrderBy(r => r.Date).First();
                var br = toBatchRef(first, balance);
                if (onlyLR && br.ExpiryDate != DateTime.MinValue && br.ExpiryDate.Date < toDate.Date) continue;
                result.Add(br);
            }
            return result.OrderBy(b => b.Date).ThenBy(b => b.BatchNo).ToList();
        }

        /// <summary>
        /// The 1-based position in batchNo of the first batch the item already has in another voucher than
        /// irNo; 0 when none does.
        /// </summary>
        public int CheckIfBatchExist(long itemCode, List<string> batchNo, long irNo)
        {
            var existing = new HashSet<string>(oDbcontext.ItemSerialNoSet
                .Where(r => r.RecordType == RECORD_BATCH && r.ItemCode == itemCode && (irNo == 0 || r.VoucherCode != irNo))
                .Select(r => r.BatchNo).ToList().Where(b => b != null).Select(b => b.Trim()), StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < batchNo.Count; i++)
                if (batchNo[i] != null && existing.Contains(batchNo[i].Trim())) return i + 1;
            return 0;
        }

        /// <summary>
        /// The first inward row of the batch of the item at material centre irNo, leaving out voucher
        /// t1_Index (-1: none left out); null when the batch is not there.
        /// </summary>
        public BatchReference GetBatchRefDetailsIfExist(long itemCode, long irNo, string batchNo, long t1_Index = -1)
        {
            string key = (batchNo ?? "").Trim().ToUpperInvariant();
            var first = oDbcontext.ItemSerialNoSet
                .Where(r => r.RecordType == RECORD_BATCH && r.ItemCode == itemCode && r.MaterialCentreCode == irNo && r.VoucherCode != t1_Index && (r.Quantity ?? 0) > 0)
                .ToList().Where(r => (r.BatchNo ?? "").Trim().ToUpperInvariant() == key).OrderBy(r => r.Date).FirstOrDefault();
            return first == null ? null : toBatchRef(first, first.Quantity ?? 0);
        }

        /// <summary>
        /// The rows of a serial number (of one item, or of any item when itemCode is 0).
        /// </summary>
        public List<ItemSerialNoDataDTO> GetAllItemsForSrNo(string srNo, long itemCode)
        {
            string key = (srNo ?? "").Trim().ToUpperInvariant();
            return oDbcontext.ItemSerialNoSet.Where(r => r.RecordType == RECORD_SERIAL && (itemCode == 0 || r.ItemCode == itemCode)).ToList()
                .Where(r => (r.SerialNo ?? "").Trim().ToUpperInvariant() == key).OrderBy(r => r.Date)
                .Select(r => new ItemSerialNoDataDTO
                {
                    SerialNo = r.SerialNo, ItemCode = r.ItemCode, MCCode = r.MaterialCentreCode, VchType = r.VoucherType, VchNo = r.VoucherNo,
                    Date = r.Date, MRP = r.Mrp ?? 0, SalesPrice = r.Price ?? 0, tmpVchCode = r.VoucherCode, VchItemSN = r.ItemSrNo,
                    MainQty = (int)(r.Quantity ?? 0)
                }).ToList();
        }

        public List<BatchReference> GetAllItemsForBatchNo(string batchNo, long itemCode)
        {
            string key = (batchNo ?? "").Trim().ToUpperInvariant();
            return oDbcontext.ItemSerialNoSet.Where(r => r.RecordType == RECORD_BATCH && (itemCode == 0 || r.ItemCode == itemCode)).ToList()
                .Where(r => (r.BatchNo ?? "").Trim().ToUpperInvariant() == key).OrderBy(r => r.Date)
                .Select(r => toBatchRef(r, r.Quantity ?? 0)).ToList();
        }

        #endregion

        #region Item quantity discounts

        /// <summary>
        /// One saved set of quantity discounts of a party (account) at a hierarchy level, in force from
        /// EffectiveDate.
        /// </summary>
        private sealed class IqdSet
        {
            public long AccNo;
            public int HierarchyCount;
            public int ItemNoHierarchy;
            public DateTime EffectiveDate;
            public List<IQDData> Rows = new List<IQDData>();
        }

        private List<(ConfigEntity row, IqdSet set)> iqdSets(long accNo, int hierarchyCount)
            => oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_IQD).ToList()
                .Select(c => (c, JsonConvert.DeserializeObject<IqdSet>(c.Value)))
                .Where(x => x.Item2.AccNo == accNo && x.Item2.HierarchyCount == hierarchyCount).ToList();

        /// <summary>
        /// The rows of the voucher type in the party's latest set holding rows of it dated on or before
        /// fromDt (any date when none is given), each with the set's date as its IQDWEF.
        /// </summary>
        public List<IQDData> loadIQD(int vchType, long AccNo, int hierarchyCount, DateTime? fromDt = null)
        {
            var set = iqdSets(AccNo, hierarchyCount).Select(x => x.set)
                .Where(s => s.Rows.Any(r => r.VchType == vchType) && (fromDt == null || s.EffectiveDate.Date <= fromDt.Value.Date))
                .OrderByDescending(s => s.EffectiveDate).FirstOrDefault();
            return set == null ? new List<IQDData>() : set.Rows.Where(r => r.VchType == vchType).Select(r => { r.IQDWEF = set.EffectiveDate; return r; }).ToList();
        }

        /// <summary>
        /// Saves the party's set for the date, replacing a set saved for the same date.
        /// </summary>
        public void saveIQD(List<IQDData> iqdData, long accNo, int hierarchyCount, int itemNoHierarchy, DateTime effectiveDate)
        {
            var same = iqdSets(accNo, hierarchyCount).FirstOrDefault(x => x.set.EffectiveDate.Date == effectiveDate.Date);
            var set = new IqdSet { AccNo = accNo, HierarchyCount = hierarchyCount, ItemNoHierarchy = itemNoHierarchy, EffectiveDate = effectiveDate.Date, Rows = iqdData ?? new List<IQDData>() };
            if (same.row != null)
                same.row.Value = JsonConvert.SerializeObject(set);
            else
            {
                int code = (oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_IQD).Select(c => (int?)c.Code).Max() ?? 0) + 1;
                oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_IQD, Code = code, Value = JsonConvert.SerializeObject(set) });
            }
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// The latest date from which the party has a set with rows of the voucher type, leaving out the
        /// set numbered oldDetailCode (the one being edited); null when there is none.
        /// </summary>
        public DateTime? GetLastDateForIQDAndPIR(int vchType, long accNo, int hierarchyCount, long oldDetailCode = 0)
            => iqdSets(accNo, hierarchyCount).Where(x => x.row.Code != oldDetailCode && x.set.Rows.Any(r => r.VchType == vchType))
                .Select(x => (DateTime?)x.set.EffectiveDate).Max();

        #endregion

        private Dictionary<long, List<ItemParamCriticalLevelDTO>> paramCriticalLevels(int code, out ConfigEntity row)
        {
            row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_ITEM_PARAM_CRITICAL && c.Code == code);
            return (row == null ? null : JsonConvert.DeserializeObject<Dictionary<long, List<ItemParamCriticalLevelDTO>>>(row.Value ?? "{}"))
                ?? new Dictionary<long, List<ItemParamCriticalLevelDTO>>();
        }

        public List<ItemParamCriticalLevelDTO> loadItemParamCriticalLevels(long itemCode, long mcCode)
            => paramCriticalLevels((int)itemCode, out _).TryGetValue(mcCode, out var rows) ? rows : new List<ItemParamCriticalLevelDTO>();

        public void saveItemParamCriticalLevels(long itemCode, long mcCode, List<ItemParamCriticalLevelDTO> rows)
        {
            var all = paramCriticalLevels((int)itemCode, out ConfigEntity row);
            all[mcCode] = rows ?? new List<ItemParamCriticalLevelDTO>();
            string json = JsonConvert.SerializeObject(all);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_ITEM_PARAM_CRITICAL, Code = (int)itemCode, Value = json });
            else row.Value = json;
            oDbcontext.SaveChanges();
        }
    }
}
