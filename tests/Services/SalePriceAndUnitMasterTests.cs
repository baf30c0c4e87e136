using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>Controller rules the "update sales price from purchase price" and unit master screens rest on.</summary>
    public class SalePriceAndUnitMasterTests
    {
        [Fact]
        public void SalePriceFromPurchasePrice_ModesAndRoundOff()
        {
            // percentage markup, rounded to the nearest 5 (112 -> 110)
            Assert.Equal(110, CommonFnc.CalculateSPFromPPValue(100, 0, 12, 2, 5), 6);
            // inclusive percentage: 20% of the sale price is the margin (100 -> 125), rounded up to 10
            Assert.Equal(130, CommonFnc.CalculateSPFromPPValue(100, 1, 20, 0, 10), 6);
            // an amount added, rounded down; an exact multiple stays as it is
            Assert.Equal(100, CommonFnc.CalculateSPFromPPValue(90, 2, 19, 1, 10), 6);
            Assert.Equal(120, CommonFnc.CalculateSPFromPPValue(100, 0, 20, 0, 10), 6);
            // no round-off, and nearest-to 0 counts as 1
            Assert.Equal(107.5, CommonFnc.CalculateSPFromPPValue(100, 0, 7.5, 3, 0), 6);
            Assert.Equal(108, CommonFnc.CalculateSPFromPPValue(100, 0, 7.5, 2, 0), 6);
        }

        [Fact]
        public void PurchasePriceOfTheVoucherRow_FollowsTheItemsBasis()
        {
            var row = new ItemDetail
            {
                ListPrice = 50, DiscountPercent = 10, Qty = 4, Amt = 180, STAmount = 18,
                tmpItemMast = new ItemDTO()
            };
            var svc = new OtherServicesExt();
            row.tmpItemMast.SPFromPPBasis = 0;
            Assert.Equal(50, svc.calcPriceToUpdateSPFromPP(row, null), 6);
            row.tmpItemMast.SPFromPPBasis = 1;
            Assert.Equal(45, svc.calcPriceToUpdateSPFromPP(row, null), 6);
            row.tmpItemMast.SPFromPPBasis = 2;
            Assert.Equal(45, svc.calcPriceToUpdateSPFromPP(row, null), 6);
            row.tmpItemMast.SPFromPPBasis = 3;
            Assert.Equal(49.5, svc.calcPriceToUpdateSPFromPP(row, null), 6);
            row.Qty = 0;
            Assert.Equal(50, svc.calcPriceToUpdateSPFromPP(row, null), 6);
        }

        [Fact]
        public void UnitMaster_SavesAndLoadsTheUqcsWithTheUnit()
        {
            var svc = new UnitMasterService(new UnitMastRepository(new InMemoryMasterDbContext()));
            string err = "";
            Assert.Contains("NOS-NUMBERS", svc.getUqcList());
            Assert.True(svc.createUnitMaster(new UnitMastDTO { Name = "Pcs", UQC = "PCS-PIECES", UQCEWayBill = "NOS-NUMBERS" }, ref err));
            Assert.False(svc.createUnitMaster(new UnitMastDTO { Name = "pcs" }, ref err));

            var pcs = svc.getUnitMasterByName("PCS");
            Assert.Equal("PCS-PIECES", pcs.UQC);
            Assert.Equal("NOS-NUMBERS", pcs.UQCEWayBill);
            Assert.Equal("Pcs", pcs.PrintName);

            pcs.Name = "Pieces";
            pcs.UQCEInvoice = "PCS-PIECES";
            Assert.True(svc.modifyUnitMaster("Pcs", pcs, ref err));
            Assert.Null(svc.getUnitMasterByName("Pcs"));
            Assert.Equal("PCS-PIECES", svc.getUnitMasterByName("Pieces").UQCEInvoice);
        }
    }
}
