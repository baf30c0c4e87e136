// Inputs the pages now show: the settlement configuration's mode caption, can-change-account, default mode
// and print-after-saving choices saved with the series configuration and read back; the master import's "Retain
// Existing Master Series Group" choice when it modifies an existing item.
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Tests.Services;
using Xunit;

namespace Tests.Presentation
{
    [Collection("Controller.ServiceRegistry")]
    public class SettlementAndImportOptionsPageTests
    {
        [Fact]
        public void SettlementChoicesSaveWithTheSeriesAndLoadBack()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 50, MasterType = 2, Name = "Cash" });
            var masterRepo = new MasterServiceRepository(db);
            ServiceRegistry.Register<IMasterServiceRepository>(masterRepo);
            var svc = new VchSeriesConfigService(new VchSeriesConfigRepository(db, masterRepo));
            string err = "";
            var series = new VchSeriesIDDTO { SeriesName = "Counter", VchType = 9 };
            Assert.True(svc.saveVchSeries(series, 1, null, 21, ref err));

            // As FrmVchConfigChild opens the settlement page and saves the series configuration.
            VchConfigDTO config = svc.loadConfig(series.VchSeriesID);
            config.NoOfFormats = 3;
            var page = new FrmSettlementConfigViewModel();
            page.SetData(config);
            page.OnSaveCompleted += () => config.SettlementConfig = page.GetData();
            page.CashAllow = true;
            page.CashAccName = "Cash";
            page.CashCaption = " Cash Sale ";
            page.CashCanChangeAcc = true;
            page.DefaultSettlementMode = "First Settlement";
            page.PrintInvoiceAfterSaving = true;
            page.PrintFormat = "Format 2";
            page.OkCommand.Execute(null);
            Assert.True(svc.saveVoucherConfiguration(config, ref err), err);

            var reopened = new FrmSettlementConfigViewModel();
            reopened.SetData(svc.loadConfig(series.VchSeriesID));
            Assert.Equal(("Cash Sale", true, "First Settlement"), (reopened.CashCaption, reopened.CashCanChangeAcc, reopened.DefaultSettlementMode));
            Assert.Equal((true, "Format 2"), (reopened.PrintInvoiceAfterSaving, reopened.PrintFormat));
            Assert.False(reopened.ChequeCanChangeAcc);
        }

        [Fact]
        public void SpecifySettlementDetailsTickedIsStoredAndShownOnReopen()
        {
            var config = new VchConfigDTO();
            var page = new FrmSettlementConfigViewModel();
            page.SetData(config);
            page.SpecifySettlementDetails = true;
            page.OkCommand.Execute(null);
            Assert.True(page.GetData().AddSettlementDetailsFromUtilityOnly);

            var reopened = new FrmSettlementConfigViewModel();
            reopened.SetData(new VchConfigDTO { SettlementConfig = page.GetData() });
            Assert.True(reopened.SpecifySettlementDetails);
        }

        [Fact]
        public void ModifyingAnItemKeepsItsMasterSeriesGroupOnlyWhenRetainIsTicked()
        {
            var db = new InMemoryMasterDbContext();
            ServiceRegistry.Register<IItemRepository>(new ItemRepository(db));
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            var proc = new ImportExcelProcessor();
            var fields = new[] { "ITEM_NAME", "MASTER_SERIES_GROUP" }
                .Select((f, i) => new ImportExcelProcessor.Mapping { FieldName = f, ExcelColumn = i + 1 }).ToList();
            string first = MasterImportTests.writeSheet(new[] { "Name", "Group" }, new[] { "Pen", "North" });
            Assert.Equal(1, proc.Run(6, first, 1, 2, 0, true, false, fields, null, "Pcs", null, null, null, null, new ImportExcelProcessor.ImportOptions()).Succeeded);

            string second = MasterImportTests.writeSheet(new[] { "Name", "Group" }, new[] { "Pen", "South" });
            Assert.Equal(1, proc.Run(6, second, 1, 2, 0, false, true, fields, null, null, null, null, null, null,
                new ImportExcelProcessor.ImportOptions { RetainMSGCode = true }).Succeeded);
            Assert.Equal("North", new ItemService().getItemByName("Pen").MasterSeriesGroup);

            Assert.Equal(1, proc.Run(6, second, 1, 2, 0, false, true, fields, null, null, null, null, null, null,
                new ImportExcelProcessor.ImportOptions()).Succeeded);
            Assert.Equal("South", new ItemService().getItemByName("Pen").MasterSeriesGroup);
        }
    }
}
