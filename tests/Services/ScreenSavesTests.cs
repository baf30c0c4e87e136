using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Printing.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>Saves of the settings screens that were only messages, through the services the screens call.</summary>
    [Collection("ContextFactory")]
    public class ScreenSavesTests
    {
        /// <summary>The report header screen (frmConfigPrintReports) keeps each section of each format of a report.</summary>
        [Fact]
        public void ReportHeader_KeptPerFormatAndSectionAndReadBack()
        {
            var print = new PrintingService(new PrintRepository(new InMemoryMasterDbContext()));
            Assert.Empty(print.loadReportHeader(7, 2, "Standard"));

            print.saveReportHeader(7, 2, "Standard", new Dictionary<string, string> { ["FirstPagePortrait"] = "Sales Register", ["SetAsDefaultFormat"] = "False" });
            print.saveReportHeader(7, 8, "Standard", new Dictionary<string, string> { ["FirstPagePortrait"] = "Footer" });
            print.saveReportHeader(7, 2, "Short", new Dictionary<string, string> { ["FirstPagePortrait"] = "Short header" });

            Assert.Equal("Sales Register", print.loadReportHeader(7, 2, " standard ")["FirstPagePortrait"]);
            Assert.Equal("False", print.loadReportHeader(7, 2, "Standard")["SetAsDefaultFormat"]);
            Assert.Equal("Footer", print.loadReportHeader(7, 8, "Standard")["FirstPagePortrait"]);
            Assert.Equal("Short header", print.loadReportHeader(7, 2, "Short")["FirstPagePortrait"]);
            Assert.Empty(print.loadReportHeader(8, 2, "Standard"));

            print.saveReportHeader(7, 2, "Standard", new Dictionary<string, string> { ["FirstPagePortrait"] = "Changed" });
            Assert.Equal("Changed", print.loadReportHeader(7, 2, "Standard")["FirstPagePortrait"]);
            Assert.Equal("Footer", print.loadReportHeader(7, 8, "Standard")["FirstPagePortrait"]);
        }

        /// <summary>Partial data freezing (FrmDataFreezSelective) keeps flags, series and dates in FreezingRepository's year row.</summary>
        [Fact]
        public void PartialFreeze_KeptWithTheYearsFreezeAndReadBack()
        {
            var repo = new FreezingRepository(new InMemoryMasterDbContext());
            repo.UpdateFullFreeze(new DateTime(2025, 3, 31), false);
            var cfg = repo.LoadFreezeConfig();
            cfg.PartialFreezConfig = new Dictionary<int, FreezeVchConfigDTO>
            {
                [9] = new FreezeVchConfigDTO { VchType = 9, Frze = true, FrzeType = PartialFreezeMode.SeriesWise, FrzeDate = new DateTime(2025, 5, 31),
                    FrzeCol = new List<SeriesWiseFrzeDTO> { new SeriesWiseFrzeDTO { VchSeriesCode = 7, VchSeriesName = "Main", VchType = 9, FrzeDate = new DateTime(2025, 5, 31) } } },
                [19] = new FreezeVchConfigDTO { VchType = 19, Frze = false, FrzeType = PartialFreezeMode.DateWise }
            };
            cfg.OpItemBal = cfg.DataFreezed = true;
            repo.UpdatePartialFreeze(cfg);

            var kept = repo.LoadFreezeConfig();
            Assert.Equal(FreezeType.Partial, kept.FreezeType);
            Assert.True(kept.OpItemBal);
            Assert.Equal("Main", kept.PartialFreezConfig[9].FrzeCol.Single().VchSeriesName);
            Assert.Equal(new DateTime(2025, 5, 31), kept.PartialFreezConfig[9].FrzeCol.Single().FrzeDate);
            Assert.False(kept.PartialFreezConfig[19].Frze);
            Assert.Equal(new DateTime(2025, 3, 31), kept.FreezeDate);
        }

        /// <summary>Item parameter-wise critical levels (FrmItemParameterCriticalLevels) are kept per item and warehouse.</summary>
        [Fact]
        public void ItemParamCriticalLevels_KeptPerItemAndWarehouse()
        {
            var repo = new ItemRepository(new InMemoryMasterDbContext());
            Assert.Empty(repo.loadItemParamCriticalLevels(5, 0));
            repo.saveItemParamCriticalLevels(5, 0, new List<ItemParamCriticalLevelDTO> { new ItemParamCriticalLevelDTO { Param1 = "Red", Param2 = "XL", MinimumLevelQty = 2, ReorderLevelQty = 5, MaximumLevelQty = 20 } });
            repo.saveItemParamCriticalLevels(5, 20, new List<ItemParamCriticalLevelDTO> { new ItemParamCriticalLevelDTO { Param1 = "Blue", MaximumLevelQty = 9 } });

            var row = repo.loadItemParamCriticalLevels(5, 0).Single();
            Assert.Equal(("Red", "XL", 2d, 5d, 20d), (row.Param1, row.Param2, row.MinimumLevelQty, row.ReorderLevelQty, row.MaximumLevelQty));
            Assert.Equal("Blue", repo.loadItemParamCriticalLevels(5, 20).Single().Param1);
            Assert.Empty(repo.loadItemParamCriticalLevels(6, 0));

            repo.saveItemParamCriticalLevels(5, 0, new List<ItemParamCriticalLevelDTO>());
            Assert.Empty(repo.loadItemParamCriticalLevels(5, 0));
            Assert.Single(repo.loadItemParamCriticalLevels(5, 20));
        }

        /// <summary>The bar code design screen (frmDND) keeps the element being edited and the controls added.</summary>
        [Fact]
        public void BarcodeDesign_KeptAndReadBack()
        {
            var print = new PrintingService(new PrintRepository(new InMemoryMasterDbContext()));
            Assert.Empty(print.loadBarcodeDesign().Controls);

            print.saveBarcodeDesign(new BarcodeDesignDTO
            {
                Current = new Dictionary<string, string> { ["Type"] = "Text", ["Rotate"] = "True", ["SelectedColour"] = "#FFFF0000" },
                Controls = new List<Dictionary<string, string>> { new Dictionary<string, string> { ["Type"] = "Barcode", ["Top"] = "4" } }
            });

            var kept = print.loadBarcodeDesign();
            Assert.Equal("True", kept.Current["Rotate"]);
            Assert.Equal("#FFFF0000", kept.Current["SelectedColour"]);
            Assert.Equal("4", kept.Controls.Single()["Top"]);
        }
    }
}
