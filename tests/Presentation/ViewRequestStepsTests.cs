// What a page does when its view model asks: the party-item price structure puts the item master's default
// prices and discounts into its grid (frmPIRConfig handles InsertDefaultValueIntoGrid through defaultRowsInGrid).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Vouchers;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class ViewRequestStepsTests : VoucherTestData
    {
        [Fact]
        public void PartyItemPrices_LoadDefaults_PutsEachItemsDefaultsInItsRow()
        {
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IItemRepository>(new ItemRepository(db));
            string err = "";
            Assert.True(new ItemService().createItem(new ItemDTO { Name = "Ink", SalePrice = 120, SalesDiscount = 5 }, ref err), err);
            Assert.True(new ItemService().createItem(new ItemDTO { Name = "Pen", SalePrice = 10 }, ref err), err);
            Assert.True(new ItemService().createItem(new ItemDTO { Name = "Clip", SalePrice = 2 }, ref err), err);

            // The grid as the page shows it (item in column 1), without the view model's constructor, whose top bar needs WPF.
            var vm = (frmPIRConfigViewModel)FormatterServices.GetUninitializedObject(typeof(frmPIRConfigViewModel));
            var shown = new[] { "Pen", "", "Ink" };
            vm.GridRowCount = () => shown.Length;
            vm.GridCellText = (row, col) => col == 1 ? shown[row] : "";
            List<PIRData> defaults = new MasterService().getItemsDefaultPriceDisc(VoucherConstants.SALE, 0, 0, null);

            var rows = vm.defaultRowsInGrid(defaults);

            Assert.Equal(new[] { (0, 10.0, 0.0), (2, 120.0, 5.0) }, rows.Select(r => (r.row, r.values.Price, r.values.DiscPerc)));
        }
    }
}
