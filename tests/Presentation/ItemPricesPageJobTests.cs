// The item page's price boxes: the prices typed there reach the item master its save writes, and the
// sale's item lookup offers the sale price. The view model's constructor builds its top bar (WPF images), so its own
// PopulateDTO runs on an uninitialised instance with the properties the boxes bind set.
using System;
using Controller.DTOs;
using Controller.Services;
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
    }
}
