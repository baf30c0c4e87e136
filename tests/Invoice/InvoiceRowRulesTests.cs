using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Invoice
{
    /// <summary>The Controller rules the invoice screen's item rows rest on (discount/markup stages, surcharge, pricing side, MRP dialog).</summary>
    [Collection("ContextFactory")]
    public class InvoiceRowRulesTests
    {
        private static ItemDetail row(double qty, double listPrice) => new ItemDetail { Qty = qty, ListPrice = listPrice, Price = listPrice };

        [Fact]
        public void CompoundDiscountStagesRunOnTheValueLeftByTheStageBefore()
        {
            int oldCur = CompSettings.CurDecimal, oldDisc = CompSettings.ItemwiseDiscDecimal;
            CompSettings.CurDecimal = 2; CompSettings.ItemwiseDiscDecimal = 2;
            try
            {
                var d = row(2, 100);
                d.CompoundDiscount = "10+5";
                double pct = new DSMastService(null).getSimpleDiscFromCompoundDiscount(1, d, 0, out double amt);
                Assert.Equal(29, amt);          // 10% of 200 = 20, then 5% of 180 = 9
                Assert.Equal(14.5, pct);

                var simpleAmt = row(2, 100);
                simpleAmt.Discount = 15;        // no percentage: the amount stands
                var stages = DSMastService.discMarkupStages(1, simpleAmt, null, out bool onAmt);
                Assert.Equal(new[] { 15.0 }, stages);
                Assert.True(onAmt);
            }
            finally { CompSettings.CurDecimal = oldCur; CompSettings.ItemwiseDiscDecimal = oldDisc; }
        }

        [Fact]
        public void MarkupStartsFromThePriceAfterDiscountAndKeepsItsStages()
        {
            int oldCur = CompSettings.CurDecimal;
            CompSettings.CurDecimal = 2;
            try
            {
                var d = row(4, 100);
                d.tmpNettPriceAfterDiscount = 90;
                d.MarkupPercent = 10;
                double after = 0;
                new GSTAdvanceService(null).updateDiscAmtColForDiscountMarkup(2, d, null, 0, ref after);
                Assert.Equal(396, after);       // 4 x 90 = 360, plus 10% = 396
                Assert.Equal(new[] { 36.0 }, d.tmpTotalMarkupAmtCol);
                Assert.Equal(99, d.tmpNettPriceAfterMarkup);
            }
            finally { CompSettings.CurDecimal = oldCur; }
        }

        [Fact]
        public void SurchargeNeedsItTurnedOnATaxableTypeAndOnCentralTheCentralSetting()
        {
            bool oldSt = CompSettings.STSurcharge, oldCentral = CompSettings.SurchargeApplyOnCentral;
            int oldCur = CompSettings.CurDecimal;
            var gst = new GSTAdvanceService(null);
            try
            {
                CompSettings.CurDecimal = 2;
                CompSettings.STSurcharge = false;
                Assert.False(gst.surchargeApplicable(new STPTMastDTO { Type = 0 }, true, true));
                CompSettings.STSurcharge = true;
                CompSettings.SurchargeApplyOnCentral = false;
                Assert.True(gst.surchargeApplicable(new STPTMastDTO { Type = 0 }, true, true));
                Assert.False(gst.surchargeApplicable(new STPTMastDTO { Type = 1 }, true, true));
                Assert.False(gst.surchargeApplicable(new STPTMastDTO { Type = 0, Exempted = true }, true, true));
                CompSettings.SurchargeApplyOnCentral = true;
                Assert.True(gst.surchargeApplicable(new STPTMastDTO { Type = 1 }, true, true));
                Assert.Equal(1.25, gst.calSurchargeAmt(10, 12.5, null, false, 0, 0, 0, false, 5, 0, 0, 0, 0));
            }
            finally { CompSettings.STSurcharge = oldSt; CompSettings.SurchargeApplyOnCentral = oldCentral; CompSettings.CurDecimal = oldCur; }
        }

        [Fact]
        public void DefaultPricesFollowTheVoucherSideIncludingTheChallans()
        {
            var item = new ItemDTO { DefaultPricesAppliedOnSales = 1, DefaultPricesAppliedOnPurc = 0 };
            Assert.Equal(1, CommonFnc.GetDefaultPricesAppliedOn(item, VoucherConstants.SALE, 0));
            Assert.Equal(0, CommonFnc.GetDefaultPricesAppliedOn(item, VoucherConstants.PURCHASE, 0));
            Assert.Equal(1, CommonFnc.GetDefaultPricesAppliedOn(item, VoucherConstants.MATERIAL_ISSUE, 3));
            Assert.Equal(0, CommonFnc.GetDefaultPricesAppliedOn(item, VoucherConstants.MATERIAL_ISSUE, 4));
            Assert.Equal(1, CommonFnc.GetDefaultPricesAppliedOn(item, VoucherConstants.MATERIAL_RECEIPT, 4));

            Assert.True(CommonFnc.PricingModeApplicableForVchType(VoucherConstants.SALE, 0));
            Assert.False(CommonFnc.PricingModeApplicableForVchType(VoucherConstants.STOCK_TRANSFER, 0));
            Assert.False(CommonFnc.PricingModeApplicableForVchType(VoucherConstants.MATERIAL_ISSUE, 0));
            Assert.True(VchHelper.checkToUseFreeQtyOrNot(VoucherConstants.SALE));
            Assert.False(VchHelper.checkToUseFreeQtyOrNot(VoucherConstants.JOURNAL));
        }

        [Fact]
        public void MRPDialogResultRepricesOnlyWhenTheMRPChangedAndThePriceFollowsIt()
        {
            bool oldMake = CompSettings.MakeMRPAsSalePrice;
            string oldSym = CompSettings.CurSymbol;
            var svc = new InvoiceService(null);
            try
            {
                CompSettings.CurSymbol = "Rs";
                CompSettings.MakeMRPAsSalePrice = true;
                var d = new ItemDetail { ItemMRP = 100 };
                bool uc = false;
                svc.ApplyMRPChanges(d, new ItemMRPInput { ItemMRP = 100 }, 100, "Rs", ref uc);
                Assert.False(uc);
                svc.ApplyMRPChanges(d, new ItemMRPInput { ItemMRP = 120 }, 100, "Rs", ref uc);
                Assert.True(uc);
                Assert.Equal(120, d.ItemMRP);

                svc.ApplyMRPChanges(d, new ItemMRPInput { ItemMRP = 2 }, 0, "USD", ref uc);
                Assert.Equal(2, d.ItemMRPAltCur);   // another currency: the alternate-currency MRP
                Assert.Equal(120, d.ItemMRP);
            }
            finally { CompSettings.MakeMRPAsSalePrice = oldMake; CompSettings.CurSymbol = oldSym; }
        }

        [Fact]
        public void MRPDialogOpenedOnAnMRPFillsItsLastSalePriceOrHintsAtADifferentOne()
        {
            var db = new InMemoryMasterDbContext();
            db.ItemSerialNoSet.Add(new ItemSerialNoEntity { ItemCode = 5, VoucherType = VoucherConstants.SALE, VoucherCode = 1, Date = new System.DateTime(2025, 4, 1), Mrp = 100, Price = 90 });
            frmItemMRPViewModel opened(double salePrice)
            {
                var vm = Tests.Presentation.Bare.bare<frmItemMRPViewModel>();   // its constructor builds the top bar (WPF images)
                typeof(frmItemMRPViewModel).GetField("_invoiceService", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(vm, new InvoiceService(new InvoiceRepository(db)));
                vm.Initialize(new ItemMRPInput { ItemName = "Pen", ItemMRP = 100, SalePrice = salePrice, SalesPriceReq = true, QtyIn = true, tmpItemCode = 5, VchDate = new System.DateTime(2025, 4, 5) });
                return vm;
            }
            Assert.Equal(90, ConvertHelper.string2Double(opened(0).SalesPrice, 0));
            var differing = opened(95);
            Assert.Equal(95, ConvertHelper.string2Double(differing.SalesPrice, 0));
            Assert.True(differing.IsLastSalesPriceInfoVisible);
        }

        [Fact]
        public void APickedMRPWiseStockRowIsCopiedToTheRowAndNoDialogFollows()
        {
            var svc = new InvoiceService(null);
            var d = new ItemDetail { ItemName = "Soap", ItemMRP = 40, SalesPrice = 35 };
            bool stillShow = svc.ShowItemMRPWiseStock(0, false, d, new VchConfigDTO(), VoucherConstants.SALE, 0, System.DateTime.Today,
                "", 0, 1, 0, "", out int added, input => { input.ItemMRP = 45; input.SalePrice = 42; return true; });
            Assert.False(stillShow);
            Assert.Equal(1, added);
            Assert.Equal(45, d.ItemMRP);
            Assert.Equal(42, d.SalesPrice);

            stillShow = svc.ShowItemMRPWiseStock(0, false, d, new VchConfigDTO(), VoucherConstants.SALE, 0, System.DateTime.Today,
                "", 0, 1, 0, "", out added, input => false);
            Assert.True(stillShow);          // nothing picked: the MRP dialog opens
            Assert.Equal(0, added);
            Assert.Equal(45, d.ItemMRP);
        }

        [Fact]
        public void AnItemIsEnteredInItsMainAlternateOrPackingUnitOnly()
        {
            var item = new ItemDTO { MainUnitName = "Pcs", AltUnitName = "Box", PackingUnitReq = false, PackingUnitName = "Ctn" };
            Assert.True(MasterHelper.ValidItemMainUnit("Pen", "pcs", false, item));
            Assert.True(MasterHelper.ValidItemMainUnit("Pen", "Box", false, item));
            Assert.False(MasterHelper.ValidItemMainUnit("Pen", "Ctn", false, item));
            item.PackingUnitReq = true;
            Assert.True(MasterHelper.ValidItemMainUnit("Pen", "Ctn", false, item));
            Assert.False(MasterHelper.ValidItemMainUnit("Pen", "", false, item));
            Assert.True(MasterHelper.ValidItemMainUnit("Pen", "", true, item));
        }
    }
}
