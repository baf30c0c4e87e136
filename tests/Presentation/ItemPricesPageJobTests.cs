// The item page's price boxes: the prices typed there reach the item master its save writes, and the
// sale's item lookup offers the sale price. The view model's constructor builds its top bar (WPF images), so its own
// PopulateDTO runs on an uninitialised instance with the properties the boxes bind set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Domain.Entities;
using Domain.Users.Core;
using Presentation.ViewModels;
using Tests.Services;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class ItemPricesPageJobTests
    {
        [Fact]
        public void ItemTypedWithPrices_IsSavedWithThemAndItsSaleOffersTheSalePrice()
        {
            MasterLifecycleTests.company();
            var vm = Bare.bare<ItemMastViewModel>();
            vm.Name = "Pen";
            vm.SalesPrice = "12";
            vm.PurcPrice = "10";
            vm.MRP = "15";
            var dto = (ItemDTO)Bare.call(vm, "PopulateDTO");
            string err = "";
            var items = new ItemService();
            Assert.True(items.createItem(dto, ref err), err);

            var pen = items.getItemByName("Pen");   // as the page loads it for modifying
            Assert.Equal((12.0, 10.0, 15.0), (pen.SalePrice, pen.PurchasePrice, pen.MRP));
            Assert.Equal(12.0, new InvoiceService().getItemDetails("Pen", DateTime.Today).SalePrice);   // the sale's item row
        }

        [Fact]
        public void BranchUserSavingDatewisePrices_BeforeHisBranchHasAny_KeepsTheHeadOfficeRow()
        {
            MasterLifecycleTests.company().Master1Set.Add(new Master1Entity { Code = 40, MasterType = MasterConstants.BRANCH_MAST, Name = "NORTH" });
            UserSession.initialize(UserContextBuilder.build(new UserProfileEntity { userId = 7, userName = "CLERK" },
                new UserGeneralRightsEntity { specifyBranch = true, branchName = "NORTH" }, null, null, null, null, null, null, true));
            CompSettings.MaintainMultiBranchDet = CompSettings.EnableDatewisePricing = true;
            try
            {
                var vm = Bare.bare<ItemMastViewModel>();
                typeof(ItemMastViewModel).GetField("_masterService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, new MasterService());
                typeof(ItemMastViewModel).GetField("_branchWisePriceInfo", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(vm, new List<BranchWisePriceInfo> { new BranchWisePriceInfo { SalePrice = 12, WEFDate = new DateTime(2025, 4, 1) } });
                var dto = new ItemDTO { Name = "Pen" };
                Bare.call(vm, "ManipulatePricesBranchWiseForLoading", dto);   // the page opens the item
                Bare.call(vm, "ManipulatePricesBranchWiseForSaving", dto);    // and saves it unchanged
                Assert.Equal(new long[] { 0, 40 }, dto.MaintainMultiBranchDet.Select(p => p.tmpBranchCode).OrderBy(c => c));
            }
            finally { UserSession.clear(); CompSettings.MaintainMultiBranchDet = CompSettings.EnableDatewisePricing = false; }
        }
    }
}
