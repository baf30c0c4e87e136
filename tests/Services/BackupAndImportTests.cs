using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>A backup taken through BackupRestoreService is logged for its company, as the start-up reminder reads it.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class BackupLoggingTests
    {
        [Fact]
        public void EachBackupOfTheOpenCompanyIsLoggedAndAFailedOneIsItsLatestRun()
        {
            string root = Path.Combine(Path.GetTempPath(), "bkplog" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "data", "0001"));
            File.WriteAllText(Path.Combine(root, "data", "0001", "db2024.bds"), "data");
            var log = new BackupLogRepository(new InMemoryMasterDbContext());
            ServiceRegistry.Register<IBackupLogRepository>(log);
            string oldPath = GlobalVars.dataPath, oldComp = GlobalVars.compCode;
            int oldProvider = GlobalVars.provider;
            try
            {
                GlobalVars.dataPath = Path.Combine(root, "data") + Path.DirectorySeparatorChar;
                GlobalVars.provider = Provider.access;
                GlobalVars.compCode = "0001";
                var svc = new BackupRestoreService();
                Assert.True(log.IsNewCompany("0001"));

                svc.BackupDatabase(Path.Combine(root, "bkp"), "0001", "2024-25", null, "Acme", null);
                var (last, failed, _) = log.GetLastBackupInfo("0001");
                Assert.False(log.IsNewCompany("0001"));
                Assert.False(failed);
                Assert.True(last > DateTime.Now.AddMinutes(-5));

                // A company that is not the open one is backed up unlogged (its log is in its own database).
                Directory.CreateDirectory(Path.Combine(root, "data", "0002"));
                svc.BackupDatabase(Path.Combine(root, "bkp2"), "0002", "2024-25", null, "Beta", null);
                Assert.True(log.IsNewCompany("0002"));

                // The open company's data folder is gone: the run fails, and is logged as failed.
                Directory.Delete(Path.Combine(root, "data", "0001"), true);
                Assert.ThrowsAny<Exception>(() => svc.BackupDatabase(Path.Combine(root, "bkp3"), "0001", "2024-25", null, "Acme", null));
                var after = log.GetLastBackupInfo("0001");
                Assert.True(after.blnIsBackgroundBackup);
                Assert.Equal(last, after.dtLastBackupDate);
            }
            finally
            {
                GlobalVars.compCode = oldComp;
                GlobalVars.dataPath = oldPath;
                GlobalVars.provider = oldProvider;
                Directory.Delete(root, true);
            }
        }
    }

    /// <summary>Master import (frmImportExcel) matching existing masters on the key field the screen picks.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class ImportByKeyFieldTests
    {
        private static List<ImportExcelProcessor.Mapping> map(params string[] fields)
            => fields.Select((f, i) => new ImportExcelProcessor.Mapping { FieldName = f, ExcelColumn = i + 1 }).ToList();

        [Fact]
        public void ByAliasAnExistingItemIsFoundAndRenamedAndAnUnknownAliasIsRejected()
        {
            var db = new InMemoryMasterDbContext();
            ServiceRegistry.Register<IItemRepository>(new ItemRepository(db));
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            var proc = new ImportExcelProcessor();
            var fields = map("ITEM_NAME", "ITEM_ALIAS", "ITEM_SALE_PRICE");

            string first = MasterImportTests.writeSheet(new[] { "Name", "Alias", "Price" }, new[] { "Pen", "P1", "10" });
            Assert.Equal(1, proc.Run(6, first, 1, 2, 0, true, false, fields, null, "Pcs", null, null, null, null, new ImportExcelProcessor.ImportOptions()).Succeeded);

            string second = MasterImportTests.writeSheet(new[] { "Name", "Alias", "Price" }, new[] { "Blue Pen", "P1", "20" }, new[] { "Ink", "P9", "5" });
            var r = proc.Run(6, second, 1, 2, 0, false, true, fields, null, null, null, null, null, null,
                new ImportExcelProcessor.ImportOptions { KeyField = "Alias" });

            Assert.Equal((1, 1), (r.Succeeded, r.Failed));
            var items = new ItemService();
            Assert.Null(items.getItemByName("Pen"));
            Assert.Equal(20, items.getItemByName("Blue Pen").SalePrice);
            Assert.Contains("'P9' does not exist", File.ReadAllText(r.ErrorLogPath));
        }

        [Fact]
        public void NewItemsTakeTheScreensChoicesAndDateWiseOptionsKeepPriceAndHsnFromTheirDates()
        {
            var db = new InMemoryMasterDbContext();
            ServiceRegistry.Register<IItemRepository>(new ItemRepository(db));
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            var proc = new ImportExcelProcessor();
            var wef = new DateTime(2024, 4, 1);
            string sheet = MasterImportTests.writeSheet(new[] { "Name", "Price", "HSN" }, new[] { "Pen", "12", "9608" });
            var r = proc.Run(6, sheet, 1, 2, 0, true, false, map("ITEM_NAME", "ITEM_SALE_PRICE", "ITEM_HSN_CODE"),
                null, "Pcs", "Box", "Carton", "North", "Main/Alt.",
                new ImportExcelProcessor.ImportOptions { DateWisePricingDate = wef, DateWiseHSNDate = wef, SaveHSNOnDate = true });

            Assert.Equal(1, r.Succeeded);
            var pen = new ItemService().getItemByName("Pen");
            Assert.Equal(("Carton", "North", (short)1), (pen.PackingUnitName, pen.MasterSeriesGroup, pen.ConFactorType));
            var row = Assert.Single(pen.MaintainMultiBranchDet);
            Assert.Equal((wef, 12d), (row.WEFDate, row.SalePrice));
            Assert.Equal(("9608", wef), (pen.DateWiseHSNInfo.Single().HSN, pen.DateWiseHSNInfo.Single().wef));
        }
    }

    /// <summary>An invoice scan (CreateInvoiceViewModel.ApplyPendingOcr) asks for its unknown items as receipts and payments do for accounts.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class OcrInvoiceItemPassTests
    {
        [Fact]
        public void KnownItemsTakeTheMasterNameAndAnUnknownOneIsCreatedWhenTheScreenSaysSo()
        {
            var db = new InMemoryMasterDbContext();
            ServiceRegistry.Register<IItemRepository>(new ItemRepository(db));
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            string err = null;
            Assert.True(new ItemService().createItem(new global::Controller.DTOs.ItemDTO { Name = "Pen", Alias = "P1" }, ref err));
            var dto = new global::Controller.DTOs.InvoiceDTO
            {
                ItemEntries = new List<global::Controller.DTOs.ItemDetail>
                {
                    new global::Controller.DTOs.ItemDetail { ItemName = "p1" },
                    new global::Controller.DTOs.ItemDetail { ItemName = "Stapler" },
                }
            };

            var pass = global::Controller.OCR.OcrMasterMappingService.buildInvoiceItemPass(dto);
            Assert.True(pass.NeedsItemMapping);
            Assert.Equal("Pen", dto.ItemEntries[0].ItemName);
            var missing = Assert.Single(pass.MissingMasters);
            Assert.Equal("Stapler", missing.OcrName);

            missing.Name = "Stapler Big";
            global::Controller.OCR.OcrMasterMappingService.commitItemMappings(dto, pass);
            Assert.Equal("Stapler Big", dto.ItemEntries[1].ItemName);
            Assert.NotNull(new ItemService().getItemByName("Stapler Big"));
            Assert.False(global::Controller.OCR.OcrMasterMappingService.buildInvoiceItemPass(dto).HasAny);
        }
    }
}
