/*
 * Supplies barcode label printing with item data, saved label layouts and encoding settings. Label
 * data comes from the item's Master1 row (print name, alias as the barcode, parent group as
 * category) and its latest sale row in ItemSerialNo (MRP, price, batch, serial). Layouts are
 * BarcodePrintFormat rows matched by trimmed, case-insensitive name, and the table is ensured
 * before layouts are read or saved. Barcode structures and number-encoding codes are JSON in
 * Config rows, and the stock list sums Tran2 item rows up to a date.
 */
using ADODB;
using Controller;
using Controller.Interfaces;
using Controller.Printing.Barcode_Printing.Interfaces;
using Domain;
using Domain.Helpers;
using Domain.ViewModels;
using System.Data.Entity;
using Domain.Entities;
using Domain.Extensions;
using Domain.Constants;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;
using Domain.DTO;
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Printing.DTOs;
using Infrastructure.Repositories.EF.Helpers;

namespace Infrastructure.Repositories.EF
{
    public class BarCodeRepository : IBarCodeRepository
    {
        /// <summary>
        /// Every property starts as an empty string rather than null.
        /// </summary>
        private class DBItems
        {
            public string ItemCode { get; set; } = "";
            public string VchNo { get; set; } = "";
            public string ItemName { get; set; } = "";
            public string Dept { get; set; } = "";
            public string MeasureUnit { get; set; } = "";
            public string Group { get; set; } = "";
            public string Category { get; set; } = "";
            public string CommonItemName { get; set; } = "";
            public string Unit { get; set; } = "";
            public string Design { get; set; } = "";
            public string Dimension { get; set; } = "";
            public string Color { get; set; } = "";
            public string Digit { get; set; } = "";
            public string Size { get; set; } = "";
            public string ChallanNo { get; set; } = "";
            public string BatchNo { get; set; } = "";
            public string CustomDetails1 { get; set; } = "";
            public string CustomDetails2 { get; set; } = "";
            public string CustomDetails3 { get; set; } = "";
            public string CustomDetails4 { get; set; } = "";
        }

        private readonly IMasterDbContext oDbcontext;

        public BarCodeRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private static short itemType => Controller.Constants.MasterConstants.ITEM_MAST;

        /// <summary>
        /// Any master by code, whatever its type; it serves names, aliases, notes and categories.
        /// </summary>
        private Master1Entity masterOf(int code) => oDbcontext.Master1Set.FirstOrDefault(m => m.Code == code);

        #region Bulding Barcode Data

        /// <summary>
        /// The item's label data: its names, category and unit from the masters, and its MRP and
        /// price from its latest sale row (ItemSerialNo).
        /// </summary>
        public BCDataDTO getBCData(int ItemId)
        {
            // The code must belong to an item master; otherwise null and no sale lookup.
            var item = ShortMasterStore.FindByCode(oDbcontext, itemType, ItemId);
            if (item == null) return null;
            // null when the item was never sold; prices then come out 0 and the batch null.
            var lastSale = latestSaleRow(ItemId);
            // The print name is preferred over the name, and MRP and Mrp_r both take the sale's
            // MRP.
            return new BCDataDTO
            {
                ItemId = item.Code,
                ItemName = item.PrintName ?? item.Name,
                CategoryId = item.ParentGroupCode ?? 0,
                CategoryName = getItemCategoryName(item.ParentGroupCode ?? 0),
                MRP = lastSale?.Mrp ?? 0,
                Mrp_r = lastSale?.Mrp ?? 0,
                P1_Rate = lastSale?.Price ?? 0,
                BarCode = item.Alias,
                BatchName = lastSale?.BatchNo,
                SrlNo = lastSale?.ItemSrNo ?? 0
            };
        }

        private ItemSerialNoEntity latestSaleRow(int itemId)
        {
            short sale = (short)Controller.Constants.VoucherConstants.SALE;
            // Latest by date; among sales on the same date, the higher voucher code wins.
            return oDbcontext.ItemSerialNoSet.Where(r => r.ItemCode == itemId && r.VoucherType == sale)
                .OrderByDescending(r => r.Date).ThenByDescending(r => r.VoucherCode).FirstOrDefault();
        }

        #endregion

        #region Layout Management Section

        /// <summary>
        /// Saves the layout under its name: a layout of the same name is replaced, a new one gets
        /// the next guid.
        /// </summary>
        public void saveFormat(BarcodePrintFormatEntity printFormat)
        {
            // Creates the layout table when missing, before it is read.
            oDbcontext.ensureBarcodePrintFormatTableExists();
            // The name match ignores case and outer spaces, so "Label " replaces a stored "label".
            var existing = findFormat(printFormat.Formatname);
            if (existing == null)
            {
                // Guid is one above the highest stored, 1 for the first layout.
                printFormat.Guid = (oDbcontext.BarcodePrintFormatSet.Select(f => (int?)f.Guid).Max() ?? 0) + 1;
                printFormat.Createdon = DateTime.Now;
                printFormat.Updatedon = DateTime.Now;
                oDbcontext.BarcodePrintFormatSet.Add(printFormat);
            }
            else
            {
                // On replace, the stored name and creation time stay; only format string, master
                // id, system flag and update time change.
                existing.Formatstring = printFormat.Formatstring;
                existing.Masteridno = printFormat.Masteridno;
                existing.Issystemdefined = printFormat.Issystemdefined;
                existing.Updatedon = DateTime.Now;
            }
            oDbcontext.SaveChanges();
        }

        private BarcodePrintFormatEntity findFormat(string name)
        {
            string key = (name ?? string.Empty).Trim().ToUpperInvariant();
            // Loads every layout and compares names in memory; the first match wins.
            return oDbcontext.BarcodePrintFormatSet.ToList().FirstOrDefault(f => (f.Formatname ?? string.Empty).Trim().ToUpperInvariant() == key);
        }

        public BarcodePrintFormatEntity loadFormat(string LayoutName)
        {
            oDbcontext.ensureBarcodePrintFormatTableExists();
            return findFormat(LayoutName);
        }

        public bool formatExists(string formatName) => loadFormat(formatName) != null;

        public void renameFormat(string OldName, string NewName)
        {
            var format = loadFormat(OldName);
            // An unknown old name does nothing.
            if (format == null) return;
            format.Formatname = NewName;
            format.Updatedon = DateTime.Now;
            oDbcontext.SaveChanges();
        }

        public void deleteFormat(string layoutName)
        {
            var format = loadFormat(layoutName);
            if (format == null) return;
            oDbcontext.BarcodePrintFormatSet.Remove(format);
            oDbcontext.SaveChanges();
        }

        public List<string> getAllFormatNames()
        {
            oDbcontext.ensureBarcodePrintFormatTableExists();
            // Names are sorted in memory with the default string comparer.
            return oDbcontext.BarcodePrintFormatSet.Select(f => f.Formatname).ToList().OrderBy(n => n).ToList();
        }

        #endregion

        #region Barcode Printing

        public BCDataDTO getBCDataForCode(int codeType, string code)
        {
            string key = (code ?? "").Trim();
            // A blank code gives null.
            if (key.Length == 0) return null;
            if (codeType == BCConstants.BC_TYPE_BCN)
            {
                // A BCN code is an item's alias, matched exactly; the lowest-coded item with that
                // alias wins.
                var item = oDbcontext.Master1Set.Where(m => m.MasterType == itemType && m.Alias == key).OrderBy(m => m.Code).FirstOrDefault();
                return item == null ? null : getBCData(item.Code);
            }
            bool batch = codeType == BCConstants.BC_TYPE_BATCH;
            // Otherwise the code is a batch or serial number matched exactly in the database, and
            // the latest row by date and voucher code decides the item.
            var row = oDbcontext.ItemSerialNoSet.Where(r => batch ? r.BatchNo == key : r.SerialNo == key)
                .OrderByDescending(r => r.Date).ThenByDescending(r => r.VoucherCode).FirstOrDefault();
            var data = row == null ? null : getBCData(row.ItemCode);
            if (data == null) return null;
            // The scanned code replaces the alias as the barcode. A batch sets the batch name, and
            // a serial sets SrlNo when numeric ("00123" gives 123) or 0 otherwise.
            data.BarCode = key;
            if (batch) data.BatchName = key;
            else data.SrlNo = int.TryParse(key, out int no) ? no : 0;
            // The matched row's MRP overrides the latest sale's MRP when present.
            if (row.Mrp.HasValue) data.MRP = data.Mrp_r = row.Mrp.Value;
            return data;
        }

        /// <summary>Barcode structures: one Config row each (RECTYPE_BARCODE_STRUCTURE), {"Name", "Values"} as JSON.</summary>
        public const short RECTYPE_BARCODE_STRUCTURE = 188;

        private sealed class StructureRow
        {
            public string Name { get; set; }
            public string Values { get; set; }
        }

        private (ConfigEntity row, StructureRow data) findStructure(string name)
        {
            string key = (name ?? "").Trim().ToUpperInvariant();
            // Parses every structure row and matches its trimmed, upper-cased name; with no match
            // both parts of the result are null.
            return oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BARCODE_STRUCTURE).ToList()
                .Select(c => (c, Newtonsoft.Json.JsonConvert.DeserializeObject<StructureRow>(c.Value ?? "{}")))
                .FirstOrDefault(x => (x.Item2?.Name ?? "").Trim().ToUpperInvariant() == key);
        }

        /// <summary>
        /// null when no structure has the name.
        /// </summary>
        public string loadBarcodeStructure(string name) => findStructure(name).data?.Values;

        public void saveBarcodeStructure(string name, string json)
        {
            // The name is stored trimmed; an existing row keeps its Code.
            string value = Newtonsoft.Json.JsonConvert.SerializeObject(new StructureRow { Name = (name ?? "").Trim(), Values = json });
            var found = findStructure(name);
            if (found.row != null) found.row.Value = value;
            else
            {
                // A new structure is numbered one above the highest structure code.
                int code = (oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BARCODE_STRUCTURE).Select(c => (int?)c.Code).Max() ?? 0) + 1;
                oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BARCODE_STRUCTURE, Code = code, Value = value });
            }
            oDbcontext.SaveChanges();
        }

        /// <summary>The number-encoding codes (digits 0-9, then the decimal point): one Config row (RECTYPE_BC_ENCODE_NUM), Code 0, as JSON.</summary>
        public const short RECTYPE_BC_ENCODE_NUM = 189;

        /// <summary>
        /// A single row with Code 0; null until it is first saved.
        /// </summary>
        public string loadEncodingCodes()
            => oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_BC_ENCODE_NUM && c.Code == 0).Select(c => c.Value).FirstOrDefault();

        public void saveEncodingCodes(string json)
        {
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BC_ENCODE_NUM && c.Code == 0);
            if (row != null) row.Value = json;
            else oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BC_ENCODE_NUM, Code = 0, Value = json });
            oDbcontext.SaveChanges();
        }

        public List<BCItemDetDTO> getItemList()
        {
            var items = oDbcontext.Master1Set.Where(m => m.MasterType == itemType).OrderBy(m => m.Name).ToList();
            // All items by name, the alias reported both as Alias and as BarCode; the category
            // lookup runs once per item.
            return items.Select(m => new BCItemDetDTO
            {
                Item_ID = m.Code,
                Item_Name = m.Name,
                Alias = m.Alias,
                Print_Name = m.PrintName,
                BarCode = m.Alias,
                Category_Name = getItemCategoryName(m.ParentGroupCode ?? 0)
            }).ToList();
        }

        public bool isAnyItemExists() => oDbcontext.Master1Set.Any(m => m.MasterType == itemType);

        public List<BCItemDetDTO> getItemStockList(int mcCode, int itemCode, DateTime date)
        {
            // Rows dated before the next day, so the whole given date counts whatever its time
            // part.
            DateTime dayAfter = date.Date.AddDays(1);
            // mcCode or itemCode 0 means any; Value1 is summed per item code (null code as 0),
            // rounded to three decimals, and only positive sums kept. Example: rows 5 and -2.0004
            // sum to 2.9996, kept as 3.
            var stock = oDbcontext.Tran2Set.Where(t => t.RecType == Controller.Constants.VoucherConstants.T2_ITEM_DATA && t.Date < dayAfter
                    && (mcCode == 0 || t.MasterCode2 == mcCode) && (itemCode == 0 || t.MasterCode1 == itemCode))
                .GroupBy(t => t.MasterCode1 ?? 0).Select(g => new { Code = g.Key, Qty = g.Sum(t => t.Value1) }).ToList()
                .Where(s => Math.Round(s.Qty, 3) > 0).ToDictionary(s => s.Code, s => Math.Round(s.Qty, 3));
            // Items keep getItemList's name order, and PhyStock and Curr_Stk both get the rounded
            // quantity.
            var items = getItemList().Where(i => stock.ContainsKey(i.Item_ID)).ToList();
            foreach (var i in items) i.PhyStock = i.Curr_Stk = stock[i.Item_ID];
            return items;
        }

        public bool isAnyVchExists() => oDbcontext.Tran1Set.Any();

        public bool isAnyItemVchExists() => oDbcontext.Tran2Set.Any(t => t.RecType == Controller.Constants.VoucherConstants.T2_ITEM_DATA);

        public bool isAnyVchExists(List<int> VchIds)
        {
            // A null or empty list gives false without a query.
            if (VchIds == null || VchIds.Count == 0) return false;
            return oDbcontext.Tran1Set.Any(t => VchIds.Contains(t.VchCode));
        }

        #endregion

        #region  General functions

        /// <summary>
        /// The price of the item's latest sale (per main unit; uomName names the unit the label
        /// shows, and the sale rows keep the main-unit price).
        /// </summary>
        public double getBCNLatestSalesPrice(int itemId, string uomName) => latestSaleRow(itemId)?.Price ?? 0;

        /// <summary>
        /// Zero or negative codes give "" without a lookup.
        /// </summary>
        public string getItemCategoryName(int itemcatID) => itemcatID <= 0 ? "" : masterOf(itemcatID)?.Name ?? "";

        /// <summary>
        /// The account's name, GSTIN and city (from its address row, CMASTERID = the code as text).
        /// </summary>
        public (string partyNAme, string partyGST, string partyPlace) getMasterSLNames(int accId)
        {
            var acc = masterOf(accId);
            if (acc == null) return ("", "", "");
            string key = accId.ToString();
            // The account's first address row by ID, the same row AccountRepository keeps its
            // GSTIN in.
            var address = oDbcontext.MasterAddressInfoSet.Where(a => a.CMASTERID == key).OrderBy(a => a.ID).FirstOrDefault();
            return (acc.Name ?? "", address?.CTXREGCODE ?? "", address?.CCITYNAME ?? "");
        }

        public string getMasterAlias(int MasterId, short MasterType)
            => oDbcontext.Master1Set.Where(m => m.Code == MasterId && m.MasterType == MasterType).Select(m => m.Alias).FirstOrDefault() ?? "";

        public string getMasterPrintName(int MasterId) => masterOf(MasterId)?.PrintName ?? "";

        public string getAccNotesStr(int AccId)
        {
            var acc = masterOf(AccId);
            if (acc == null) return "";
            // Joins the account's non-blank notes, trimmed, with single spaces.
            return string.Join(" ", new[] { acc.Notes1, acc.Notes2, acc.Notes3 }.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()));
        }

        /// <summary>
        /// The two narration lines of the item line iSrNo of voucher iTranId.
        /// </summary>
        public string[] getItemDescByVchAndSrNo(int iTranId, int iSrNo)
        {
            // The first row of that voucher and line; both narrations are "" when there is none.
            var row = oDbcontext.ItemSerialNoSet.FirstOrDefault(r => r.VoucherCode == iTranId && r.ItemSrNo == iSrNo);
            return new[] { row?.Narration1 ?? "", row?.Narration2 ?? "" };
        }

        /// <summary>
        /// The category (parent group) name of the item.
        /// </summary>
        public string getItemCategoryStr(int ActId)
        {
            var item = masterOf(ActId);
            return item == null ? "" : getItemCategoryName(item.ParentGroupCode ?? 0);
        }

        #endregion
    }
}
