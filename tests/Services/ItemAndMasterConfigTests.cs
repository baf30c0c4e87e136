using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Rules under the master screens: the item master saves and loads whole items (ItemService over the item
    /// repository), item prices in force on a date, and the master configuration's codes.
    /// </summary>
    public class ItemAndMasterConfigTests
    {
        [Fact]
        public void ItemSavedAsDtoLoadsBackWithPricesHsnAndRename()
        {
            var db = new InMemoryMasterDbContext();
            var svc = new ItemService(new ItemRepository(db));
            var dto = new ItemDTO { Name = "Pen", Alias = "P1", SalePrice = 12.5, HSNCode = "9608",
                SaleMultiPrices = new List<SaleMultiPricesInfo> { new MultiPriceDateWiseUI { WEFDate = new DateTime(2025, 4, 1) }.ToSaleMultiPricesInfo() } };
            dto.SaleMultiPrices[0].Prices[0] = 11;
            string msg = null;
            Assert.True(svc.createItem(dto, ref msg));
            Assert.False(svc.createItem(new ItemDTO { Name = "pen" }, ref msg));

            var back = svc.getItemByName("PEN");
            Assert.True(back.Code > 0);
            Assert.Equal(12.5, back.SalePrice);
            Assert.Equal(11, MultiPriceDateWiseUI.FromSaleMultiPricesInfo(back.SaleMultiPrices[0]).Prices[0]);
            Assert.Equal("9608", svc.getItemHSNAsOfDate("Pen", DateTime.Today));

            back.Name = "Pencil";
            Assert.True(svc.modifyItem("Pen", back, ref msg));
            Assert.Null(svc.getItemByName("Pen"));
            Assert.Equal("P1", svc.getItemByName("Pencil").Alias);
        }

        [Fact]
        public void ItemTakesTheHeadOfficePriceInForceOnTheDate()
        {
            var dto = new ItemDTO { SalePrice = 1, MaintainMultiBranchDet = new List<BranchWisePriceInfo>
            {
                new BranchWisePriceInfo { tmpBranchCode = 0, WEFDate = new DateTime(2025, 4, 1), SalePrice = 10 },
                new BranchWisePriceInfo { tmpBranchCode = 0, WEFDate = new DateTime(2025, 6, 1), SalePrice = 20 },
                new BranchWisePriceInfo { tmpBranchCode = 3, WEFDate = new DateTime(2025, 5, 1), SalePrice = 30 },
            } };
            var svc = new MasterService();
            svc.getUpdatedItemMastDateWisePricing(dto, new DateTime(2025, 5, 15));
            Assert.Equal(10, dto.SalePrice);
            svc.getUpdatedItemMastDateWisePricing(dto, new DateTime(2025, 3, 1));   // none yet: unchanged
            Assert.Equal(10, dto.SalePrice);
        }

        [Fact]
        public void MasterConfigCodesRoundTripAndUnknownNamesFallBack()
        {
            Assert.Equal(8, MasterHelper.AddnInfoStr2Num(6, MasterHelper.AddnInfoNum2Str(6, 8)));   // item current stock
            Assert.Equal(0, MasterHelper.AddnInfoStr2Num(2, "No Such Info"));
            Assert.Equal("", MasterHelper.AddnInfoNum2Str(2, 23));
            Assert.Equal(6, MasterHelper.Name2DataType(MasterHelper.DataType2Name(6)));
            Assert.Equal(2, MasterHelper.NATypeName2Code("Alias Only"));
            Assert.Equal(0, MasterHelper.NATypeName2Code("?"));
        }
    }
}
