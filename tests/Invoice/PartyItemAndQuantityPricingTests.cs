using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Vouchers;
using Xunit;

namespace Tests.Invoice
{
    /// <summary>
    /// Prices a sale's row takes: the party-item structures (frmPIRConfig) and quantity slabs (frmQtySlabDiscount)
    /// saved through OtherServices as those screens save them, read by the invoice's pricing lookup through the
    /// registered master repository; the item's date-wise prices on the voucher date.
    /// </summary>
    [Collection("ContextFactory")]
    public class PartyItemAndQuantityPricingTests : VoucherTestData
    {
        private static readonly DateTime apr1 = new DateTime(2025, 4, 1), apr10 = new DateTime(2025, 4, 10), apr15 = new DateTime(2025, 4, 15);
        private readonly OtherServices screens = new OtherServices();

        public PartyItemAndQuantityPricingTests()
        {
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IItemRepository>(new ItemRepository(db));
            db.master(116, 1, "Sundry Debtors");
            db.master(11, 2, "Ravi Traders", 116);
            db.master(13, 2, "Mohan Stores", 116);
            db.master(15, 5, "Stationery");
            db.master(20, 6, "Pen", 15);
        }

        private static IQDData slab(int vchType, int no, int basis, double qty, double price)
            => new IQDData { SrNo = no, MasterCode = 20, MasterType = 5, VchType = vchType, DiscBasis = basis, Qty = qty, Price = price };

        private string prices(int vchType, DateTime? on) => string.Join(",", screens.loadIQD(5, 20, vchType, on).Select(s => s.Price));

        [Fact]
        public void PartyItemRate_AndTenUnitSlab_PriceTheSale()
        {
            screens.savePIR(4, 11, 0, new List<PIRData> { new PIRData { MasterCode = 20, Price = 42, DiscPerc = 5 } }, 9, 20, null, 1, apr10, 0);
            screens.saveIQD(new List<IQDData> { slab(9, 1, 1, 10, 48), slab(9, 2, 2, 10, 45) }, 20, 9, 5, apr1);
            var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();

            var p = new PricingInfo { Price = 50 };
            Assert.True(repo.getPIRPrice1(9, 20, 11, 0, 0, ref p, apr15));
            Assert.Equal((42.0, 5.0), (p.Price, p.DiscPercentage));
            Assert.False(repo.getPIRPrice1(9, 20, 11, 0, 0, ref p, apr1));     // not yet in force
            Assert.False(repo.getPIRPrice1(9, 20, 13, 0, 0, ref p, apr15));
            Assert.Equal(apr10, screens.GetLastDateForIQDAndPIR(4, 11, 9, 0));

            // The other party's group has a rate for the item's group: the nearest rows are taken.
            screens.savePIR(1, 116, 0, new List<PIRData> { new PIRData { MasterCode = 15, Price = 44 } }, 9, 0, null, 3, apr1, 0);
            Assert.True(repo.getPIRPrice1(9, 20, 13, 0, 0, ref p, apr15));
            Assert.Equal(44, p.Price);

            var q = new PricingInfo();
            Assert.True(repo.getIQDPrice(9, 20, 13, 10, apr15, ref q));
            Assert.Equal(48, q.Price);
            Assert.True(repo.getIQDPrice(9, 20, 13, 12, apr15, ref q));
            Assert.Equal(45, q.Price);
            Assert.False(repo.getIQDPrice(2, 20, 13, 12, apr15, ref q));
        }

        [Fact]
        public void SalesAndPurchaseSlabs_SurviveEachOthersSaves()
        {
            // Without date-wise pricing both are saved as of the year's start and loaded whatever the date.
            screens.saveIQD(new List<IQDData> { slab(9, 1, 2, 5, 48) }, 20, 9, 5, apr1);
            screens.saveIQD(new List<IQDData> { slab(2, 1, 2, 5, 40) }, 20, 2, 5, apr1);
            screens.saveIQD(new List<IQDData> { slab(9, 1, 2, 8, 47) }, 20, 9, 5, apr1);
            Assert.Equal(("47", "40"), (prices(9, null), prices(2, null)));

            // Date-wise: a later purchase structure hides no sales slabs; clearing the purchase slabs of a date keeps its sales ones.
            screens.saveIQD(new List<IQDData> { slab(2, 1, 2, 5, 39) }, 20, 2, 5, apr10);
            Assert.Equal(("47", "39"), (prices(9, apr15), prices(2, apr15)));
            screens.saveIQD(new List<IQDData> { slab(9, 1, 2, 5, 46) }, 20, 9, 5, apr10);
            screens.saveIQD(new List<IQDData>(), 20, 2, 5, apr10);
            Assert.Equal(("46", "40"), (prices(9, apr15), prices(2, apr15)));
            Assert.Equal(apr10, screens.GetLastDateForIQDAndPIR(5, 20, 9, 0));
        }

        [Fact]
        public void DateWisePriceOfNextMonth_NotOnTodaysVoucher()
        {
            bool old = CompSettings.EnableDatewisePricing;
            CompSettings.EnableDatewisePricing = true;
            try
            {
                string err = "";
                var rows = new List<BranchWisePriceInfo>
                {
                    new BranchWisePriceInfo { WEFDate = DateTime.Today.AddMonths(-1), SalePrice = 100 },
                    new BranchWisePriceInfo { WEFDate = DateTime.Today.AddMonths(1), SalePrice = 120 },
                };
                Assert.True(new ItemService().createItem(new ItemDTO { Name = "Ink", SalePrice = 120, MaintainMultiBranchDet = rows }, ref err), err);
                Assert.Equal(100, new InvoiceService().getItemDetails("Ink", DateTime.Today).SalePrice);
                Assert.Equal(120, new InvoiceService().getItemDetails("Ink", DateTime.Today.AddMonths(1)).SalePrice);
            }
            finally { CompSettings.EnableDatewisePricing = old; }
        }
    }
}
