using System.Collections.Generic;
using System.IO;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Repositories.EF;
using NPOI.XSSF.UserModel;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>Master import from a sheet (frmImportExcel): mapped columns fill the item DTO that ItemService saves.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class MasterImportTests
    {
        internal static string writeSheet(params string[][] rows)
        {
            string path = Path.Combine(Path.GetTempPath(), "pb2-import-" + Path.GetRandomFileName() + ".xlsx");
            var wb = new XSSFWorkbook();
            var sh = wb.CreateSheet("Items");
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sh.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++) row.CreateCell(c).SetCellValue(rows[r][c]);
            }
            using (var fs = File.Create(path)) wb.Write(fs);
            return path;
        }

        [Fact]
        public void TwoItemRowsAreCreatedThenAnExistingOneIsModifiedAndAnUnknownOneRejected()
        {
            var db = new InMemoryMasterDbContext();
            ServiceRegistry.Register<IItemRepository>(new ItemRepository(db));
            var map = new List<ImportExcelProcessor.Mapping>
            {
                new ImportExcelProcessor.Mapping { FieldName = "ITEM_NAME", ExcelColumn = 1 },
                new ImportExcelProcessor.Mapping { FieldName = "ITEM_SALE_PRICE", ExcelColumn = 2 },
            };
            Assert.Contains("ITEM_SALE_PRICE", ItemFieldDefinitions.ImportableNames);
            var proc = new ImportExcelProcessor();

            string first = writeSheet(new[] { "Name", "Price" }, new[] { "Pen", "12.5" }, new[] { "Ink", "40" });
            var r1 = proc.Run(6, first, 1, 2, 0, true, false, map, null, "Pcs", null, null, null, null, new ImportExcelProcessor.ImportOptions());
            Assert.Equal((2, 2, 0), (r1.Processed, r1.Succeeded, r1.Failed));
            var items = new ItemService();
            Assert.Equal(12.5, items.getItemByName("Pen").SalePrice);
            Assert.Equal("Pcs", items.getItemByName("Ink").MainUnit);

            string second = writeSheet(new[] { "Name", "Price" }, new[] { "Pen", "13" }, new[] { "Ruler", "5" });
            var r2 = proc.Run(6, second, 1, 2, 0, false, true, map, null, null, null, null, null, null, new ImportExcelProcessor.ImportOptions());
            Assert.Equal((1, 1), (r2.Succeeded, r2.Failed));
            Assert.Equal(13, items.getItemByName("Pen").SalePrice);
            Assert.Null(items.getItemByName("Ruler"));
            Assert.Contains("Row 3", File.ReadAllText(r2.ErrorLogPath));
        }
    
    }

    /// <summary>Voucher import format rules (frmPartyItemCols): field kinds per voucher type, their stored numbers, valid names.</summary>
    public class ImportVchFormatCatalogTests
    {
        [Fact]
        public void InventoryAndAccountingFormatsOfferTheirOwnKindsAndDefaultsPassTheirOwnValidation()
        {
            Assert.True(ImportVchFieldCatalog.IsInventoryPrid(240));     // sales
            Assert.False(ImportVchFieldCatalog.IsInventoryPrid(247));    // payment
            Assert.DoesNotContain(ImportVchFieldCatalog.TYPE_ITEM, ImportVchFieldCatalog.AvailableTypes(247));
            Assert.Equal(10, ImportVchFieldCatalog.TypeToPrsubId("Body Field", false));
            Assert.Equal("Body Field", ImportVchFieldCatalog.PrsubIdToType(10, false));
            Assert.Equal("Item Field", ImportVchFieldCatalog.PrsubIdToType(3, true));
            Assert.True(ImportVchFieldCatalog.IsValidComponentFor(240, "Item Field", "item_name"));
            Assert.False(ImportVchFieldCatalog.IsValidComponentFor(247, "Item Field", "ITEM_NAME"));
            Assert.False(ImportVchFieldCatalog.IsValidComponentFor(240, "Item Field", "NO_SUCH_FIELD"));
            foreach (int prid in new[] { 240, 247 })
                foreach (var d in ImportVchFieldCatalog.BuildDefaultRows(prid, 0, false, true))
                    Assert.True(ImportVchFieldCatalog.IsValidComponentFor(prid,
                        ImportVchFieldCatalog.PrsubIdToType(d.FldType, ImportVchFieldCatalog.IsInventoryPrid(prid)), d.FldName), d.FldName);
            Assert.Equal(1, ImportFieldMapper.ConversionTypeStr2Num("Main/Alt."));
        }
    }

    /// <summary>Voucher import (FrmImportInvVch): rows grouped into vouchers by VCH_NO; a bad row is logged and the user's choice decides.</summary>
    public class ImportVchEngineTests
    {
        [Fact]
        public void RowsWithABlankVchNoJoinTheVoucherAboveAndAbortStopsAtTheFirstBadVoucher()
        {
            string path = MasterImportTests.writeSheet(new[] { "No", "Item", "Qty" }, new[] { "1", "Pen", "two" }, new[] { "", "Ink", "1" }, new[] { "2", "Pad", "x" });
            global::Controller.DTOs.ImportVchContextDTO ctx() => new global::Controller.DTOs.ImportVchContextDTO
            {
                FilePath = path, SheetNo = 1, StartRow = 2, VchType = 9, AddVouchers = true,
                HeaderFields = { new global::Controller.DTOs.FormatFieldMapping { FieldName = "VCH_NO", ExcelColLetter = "A" } },
                BodyFields = { new global::Controller.DTOs.FormatFieldMapping { FieldName = "ITEM_NAME", ExcelColLetter = "B" },
                               new global::Controller.DTOs.FormatFieldMapping { FieldName = "QTY", ExcelColLetter = "C" } },
            };
            var skip = new ImportVchEngine(null, null, null, p => ErrorChoice.Skip).Run(ctx());
            Assert.Equal((3, 2, 2, 3), (skip.RowsRead, skip.ProcessedCount, skip.ErrorCount, skip.RowsFailed));
            Assert.Contains("Row 4", skip.ErrorLogEntries[1]);
            Assert.Contains("QTY", skip.ErrorLogEntries[1]);

            var abort = new ImportVchEngine(null, null, null, p => ErrorChoice.AbortImport).Run(ctx());
            Assert.Equal((1, 1), (abort.ProcessedCount, abort.ErrorCount));
        }
    }

    /// <summary>Voucher import (FrmImportInvVch): the screen's defaults stand for blank columns, saved through InvoiceService.</summary>
    [Collection("ContextFactory")]
    public class ImportVchDefaultsTests : Tests.Vouchers.VoucherTestData
    {
        [Fact]
        public void ASalesSheetTakesTheScreensAccountWarehouseAndAmounts()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            Tests.Vouchers.TestMasters.master(db, 11, 2, "Ravi Traders", 116);
            Tests.Vouchers.TestMasters.master(db, 12, 2, "Sales");
            Tests.Vouchers.TestMasters.master(db, 20, 6, "Pen");
            Tests.Vouchers.TestMasters.master(db, 21, 6, "Ink");
            Tests.Vouchers.TestMasters.master(db, 30, 11, "Main Store");
            string path = MasterImportTests.writeSheet(new[] { "No", "Item", "Qty", "Price" }, new[] { "S-1", "Pen", "2", "10" }, new[] { "S-2", "Ink", "3", "20" }, new[] { "S-3", "Pen", "two", "10" });
            var ctx = new global::Controller.DTOs.ImportVchContextDTO
            {
                FilePath = path, SheetNo = 1, StartRow = 2, VchType = 9, AddVouchers = true, SilentImport = true, DefaultDate = new System.DateTime(2025, 6, 10),
                DefaultPartyName = "Ravi Traders", DefaultSPAccName = "Sales", DefaultMCName = "Main Store", AutoCalcItemAmount = true,
                HeaderFields = { new global::Controller.DTOs.FormatFieldMapping { FieldName = "VCH_NO", ExcelColLetter = "A" } },
                BodyFields = { new global::Controller.DTOs.FormatFieldMapping { FieldName = "ITEM_NAME", ExcelColLetter = "B" },
                               new global::Controller.DTOs.FormatFieldMapping { FieldName = "QTY", ExcelColLetter = "C" },
                               new global::Controller.DTOs.FormatFieldMapping { FieldName = "PRICE", ExcelColLetter = "D" } },
            };
            var result = new ImportVchEngine(null, null, null, null).Run(ctx);
            Assert.Equal((3, 2, 1), (result.RowsRead, result.ImportedCount, result.ErrorCount));

            var saved = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(db.Tran1Set, t => new InvoiceService().getInvoiceByCode(t.VchCode, 9)));
            Assert.Equal(new[] { "S-1 Sales Main Store 20", "S-2 Sales Main Store 60" },
                saved.ConvertAll(v => v.VchNo + " " + v.MasterName2 + " " + v.ConMCName + " " + v.ItemEntries[0].Amt).ToArray());
        }
    }

    /// <summary>Opening serials and batches, as the opening imports keep them in the item (ItemService), offered on a sale.</summary>
    [Collection("ContextFactory")]
    public class OpeningSerialsTests : Tests.Vouchers.VoucherTestData
    {
        [Fact]
        public void AnItemsOpeningSerialsAndBatchAreOfferedOnASale_AndASerialIsNotSoldTwice()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            var masters = new MasterServiceRepository(db);
            register<IMasterServiceRepository>(masters);
            var items = new ItemRepository(db);
            register<IItemRepository>(items);
            Tests.Vouchers.TestMasters.master(db, 11, 2, "Ravi Traders", 116);
            Tests.Vouchers.TestMasters.master(db, 30, 11, "Main Store");
            var opening = new global::Controller.DTOs.OPMCStockDetail { MCName = "Main Store", OPStockMainUnit = 3,
                ItemSerialNoEntries = new List<global::Controller.DTOs.ItemSerialNoDetail> { new global::Controller.DTOs.ItemSerialNoDetail { SerialNo = "SN-1" }, new global::Controller.DTOs.ItemSerialNoDetail { SerialNo = "SN-2" } },
                PendingBatches = new List<global::Controller.DTOs.BatchReference> { new global::Controller.DTOs.BatchReference { BatchNo = "B-1", Qty = 1 } } };
            string err = null;
            Assert.True(new ItemService().createItem(new global::Controller.DTOs.ItemDTO { Name = "Phone", OPStockDetails = new List<global::Controller.DTOs.OPMCStockDetail> { opening } }, ref err), err);
            int item = new ItemService().getItemByName("Phone").Code;
            var day = new System.DateTime(2025, 6, 10);

            Assert.Equal(new[] { "SN-1", "SN-2" }, masters.getPendingItemSerialNumbers(item, 30, 0, day).ConvertAll(s => s.SerialNo).ToArray());
            Assert.Equal("B-1", Assert.Single(items.GetItemBatchesPendingRefs(item, 30, 0, 9, day, day)).BatchNo);

            var sale = new global::Controller.DTOs.InvoiceDTO { VchType = 9, VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            sale.ItemEntries.Add(new global::Controller.DTOs.ItemDetail { ItemName = "Phone", Qty = 1, Price = 100, Amt = 100,
                ItemSerialNoDet = new List<global::Controller.DTOs.ItemSerialNoDataDTO> { new global::Controller.DTOs.ItemSerialNoDataDTO { SerialNo = "SN-1" } } });
            save(sale);
            var again = new List<global::Controller.DTOs.ItemSerialNoDetail> { new global::Controller.DTOs.ItemSerialNoDetail { SerialNo = "SN-1" } };
            Assert.True(masters.isItemSerialNumberExists(item, 0, again, 30, false, true, false, out err));
            Assert.Contains("SN-1", err);
        }
    }
}
