using System;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// The dashboard's cash/bank, order and challan tiles and its trend, through DashboardService as
    /// FrmDashboard2ViewModel calls it, over vouchers saved through InvoiceService.
    /// </summary>
    [Collection("ContextFactory")]
    public class DashboardTilesTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private readonly DashboardService dashboard;

        public DashboardTilesTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            dashboard = new DashboardService(new DashboardRepository(db));
            db.master(111, 1, "Cash-in-hand");
            db.master(112, 1, "Bank Accounts");
            db.master(10, 2, "Cash", 111);
            db.master(14, 2, "State Bank", 112);
            db.master(11, 2, "Ravi Traders", 116);
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
        }

        private static void receipt(string vchNo, string into, double amount)
        {
            var dto = new InvoiceDTO { VchType = 14, VchNo = vchNo, Date = day, MasterName1 = into };
            dto.AccEntries.Add(new AccDetail { AccountName = into, AmountType = 1, AmtMainCur = amount });
            dto.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = amount });
            save(dto);
        }

        private static void itemVch(int vchType, string vchNo)
        {
            var dto = new InvoiceDTO { VchType = vchType, VchNo = vchNo, Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            dto.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 10, Price = 5, Amt = 50 });
            save(dto);
        }

        [Fact]
        public void CashAndBank_AreTheOpeningPlusTheSavedReceipts()
        {
            // Openings of 1000 and 2000 Dr, kept credit positive as the account screen gives them.
            db.Folio1Set.Add(new Folio1Entity { Number = 10, Amount1 = -1000 });
            db.Folio1Set.Add(new Folio1Entity { Number = 14, Amount1 = -2000 });
            receipt("R-1", "Cash", 300);
            receipt("R-2", "State Bank", 500);

            // The screens show these negated.
            Assert.Equal(-1300, dashboard.getClosingBalanceOfCashAccounts(day));
            Assert.Equal(-2500, dashboard.getClosingBalanceOfBankAccounts(day));
            Assert.Equal(-1000, dashboard.getClosingBalanceOfCashAccounts(day.AddDays(-1)));
        }

        [Fact]
        public void EWayBillTile_CountsTheSalesSavedWithEWayBillRequired()
        {
            var dto = new InvoiceDTO { VchType = 9, VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            dto.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 10, Price = 5, Amt = 50 });
            dto.VchOtherInfoDetails.EWayBillReqd = true;
            save(dto);
            itemVch(9, "S-2");

            Assert.Equal(1, dashboard.getEwayBillCount(day, day));
        }

        [Fact]
        public void OrderAndChallanTiles_CountSaleAndPurchaseApart()
        {
            itemVch(13, "PO-1");
            itemVch(13, "PO-2");
            itemVch(12, "SO-1");
            itemVch(11, "DC-1");

            dashboard.getPendingOrdersBoth(day, day, out int sale, out int purchase);
            Assert.Equal((1, 2), (sale, purchase));
            Assert.Equal(2, dashboard.getPendingOrder(day, day, false));
            dashboard.getPendingChallansBoth(day, day, out int delivery, out int purchaseChallans);
            Assert.Equal((1, 0), (delivery, purchaseChallans));
        }

        [Fact]
        public void SaleTrend_ComparesWithThePeriodTheScreenGives()
        {
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, Date = new DateTime(2025, 4, 10), VchSalePurcAmt = 400 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, Date = new DateTime(2025, 5, 10), VchSalePurcAmt = 100 });

            Assert.Equal("+50%", dashboard.getSaleTrendPercentage(new DateTime(2025, 5, 1), new DateTime(2025, 5, 31), 150));
        }
    }
}
