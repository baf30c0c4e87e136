using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Initializer;
using Xunit;
using static Tests.Vouchers.VoucherTestData;

namespace Tests.Infrastructure
{
    /// <summary>
    /// Master and voucher lookups the screens reach (parameter entry, auto adjustment, the startup trial
    /// check, the master screens, the e-way bill selection and Update Purchase Bill Details), over what
    /// the masters and vouchers saved through their services leave in the test data layer.
    /// </summary>
    [Collection("ContextFactory")]
    public class ReachedLookupsTests
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private readonly InMemoryMasterDbContext db = new InMemoryMasterDbContext();
        private readonly IMasterServiceRepository repo;

        public ReachedLookupsTests()
        {
            db.Master1Set.Add(new Master1Entity { Code = 116, MasterType = MasterConstants.AGRP_MAST, Name = "Sundry Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 11, MasterType = MasterConstants.ACC_MAST, Name = "Ravi Traders", ParentGroupCode = 116 });
            db.Master1Set.Add(new Master1Entity { Code = 12, MasterType = MasterConstants.ACC_MAST, Name = "Sales" });
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = MasterConstants.ITEM_MAST, Name = "Shirt", Alias = "SH" });
            db.Master1Set.Add(new Master1Entity { Code = 30, MasterType = MasterConstants.MC_MAST, Name = "Main Store" });
            InfrastructureInitializer.RegisterRepositories(db);
            repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
        }

        private static InvoiceDTO voucher(int vchType, string no, DateTime date, params ItemDetail[] items)
        {
            var dto = new InvoiceDTO { VchType = vchType, VchNo = no, Date = date, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            dto.ItemEntries.AddRange(items);
            return dto;
        }

        private static ItemDetail shirts(double qty, double price, string colour, string bcn)
            => new ItemDetail
            {
                ItemName = "Shirt", Qty = qty, Price = price, Amt = qty * price,
                ParamStockEntries = new List<ParamStockDetails> { new ParamStockDetails { Param1 = colour, BCN = bcn, MainQty = qty, MRP = 999, SalesPrice = 950, MainUnitPrice = price } }
            };

        // The parameter entry of a line: a barcode bought and partly sold gives its stock, last purchase,
        // last issue (a sale return's prices) and details; the combination gives its stock and receipt price.
        [Fact]
        public void BarcodeAndParameterStock_FromAPurchaseAndASale()
        {
            save(voucher(VoucherConstants.PURCHASE, "P-1", day, shirts(3, 800, "Red", "B1")));
            long sale = save(voucher(VoucherConstants.SALE, "S-1", day.AddDays(2), shirts(1, 900, "Red", "B1")));
            var master = new MasterService();
            DateTime later = day.AddDays(5);

            Assert.Equal((2d, 999d, 950d), tail(repo.getBCNClosingStock("b1", 30, later, 0, 0, 0, false)));
            Assert.Equal(3, repo.getBCNClosingStock("B1", 30, later, 0, 0, sale, false).Item1);
            Assert.Equal(0, repo.getBCNClosingStock("B1", 31, later, 0, 0, 0, false).Item1);
            Assert.Equal((day, 800d), master.getLastPurcDateOfBCN("B1", 20, later));
            Assert.Equal(DateTime.MinValue, master.getLastPurcDateOfBCN("B1", 20, day.AddDays(-1)).Item1);

            var (issued, outDet) = master.getBCNLastQtyOutDet("B1", 20, later);
            Assert.True(issued);
            Assert.Equal(("Red", 1d, 900d), (outDet.Param1, outDet.MainQty, outDet.Amount));
            Assert.False(master.getBCNLastQtyOutDet("B1", 20, day.AddDays(1)).Item1);

            var (found, det) = repo.getParamDetailsFromBCN("B1", 20, 30, 0, later);
            Assert.True(found);
            Assert.Equal(("Red", 2d, 1600d), (det.Param1, det.MainQty, det.Amount));
            Assert.False(repo.getParamDetailsFromBCN("B9", 20, 30).Item1);

            Assert.Equal(2, repo.getParamClosingStock(20, 30, later, "RED", "", "", "", "", 0, 0, 0, false).Item1);
            Assert.Equal((0d, 0d, 5d, 7d, 2d), repo.getParamClosingStock(20, 30, later, "Blue", "", "", "", "", 5, 7, 0, false, 2));
            Assert.Equal((true, 800d, 0d), repo.getParamNewRefPrice(20, 30, "Red", "", "", "", "", 999, 950));
            Assert.False(repo.getParamNewRefPrice(20, 30, "Red", "", "", "", "", 500, 0).Item1);
            Assert.Equal((true, "B1"), repo.checkIfParamDetExistsForAnItem(20));
            Assert.Equal((false, ""), repo.checkIfParamDetExistsForAnItem(21));
        }

        private static (double, double, double) tail((double, double, double, double) r) => (r.Item1, r.Item3, r.Item4);

        // Clear/Auto Adjust References: the accounts with their bill-by-bill setting and group, the parties
        // of orders, and the items with their batch-wise setting.
        [Fact]
        public void AutoAdjustLists_AccountsOrderPartiesAndItems()
        {
            string err = "";
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Mohan", ParentGroup = "Sundry Debtors", BillByBillBalancing = true }, ref err), err);
            Assert.True(new ItemService().createItem(new ItemDTO { Name = "Rice", BatchByBatchDetails = true }, ref err), err);
            int mohan = repo.getMasterCode("Mohan", MasterConstants.ACC_MAST), rice = repo.getMasterCode("Rice", MasterConstants.ITEM_MAST);
            save(voucher(VoucherConstants.SALE_ORDER, "O-1", day));
            var master = new MasterService();

            Assert.Equal(new[] { (11, false, 116), (12, false, 0), (mohan, true, 116) }, master.getAccountsForAutoAdjust(0).Select(a => (a.Code, a.Auto, a.GrpCode)));
            Assert.Equal(new[] { 11, mohan }, master.getAccountsForAutoAdjust(116).Select(a => a.Code));
            Assert.Equal(new[] { (11, 116) }, master.getAccountsForOrderAutoAdjust().Select(a => (a.Code, a.GrpCode)));
            Assert.Equal(new[] { (20, false), (rice, true) }, master.getItemsForAutoAdjust().Select(i => (i.Code, i.Auto)));
        }

        // The startup check for a difference in trial: the accounts' openings and their closing balances.
        [Fact]
        public void TrialBalanceTotals_OpeningsAndClosingsOfTheAccounts()
        {
            string err = "";
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Capital", OPBal = 600 }, ref err), err);
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Cash", OPBal = -1000 }, ref err), err);
            var master = new MasterService();
            Assert.Equal((600d, 1000d, 1000d, 600d), master.getTrialBalanceTotals());

            save(voucher(VoucherConstants.SALE, "S-1", day, new ItemDetail { ItemName = "Shirt", Qty = 1, Price = 900, Amt = 900 }));
            var (crOb, drOb, drCb, crCb) = master.getTrialBalanceTotals();
            Assert.Equal((600d, 1000d), (crOb, drOb));
            Assert.Equal((1900d, 1500d), (drCb, crCb));
        }

        // Master screens: the bulk image upload lists the items, the parameter entry and order openings name
        // the item's units, and an item group's tax category and HSN go to the item master.
        [Fact]
        public void MasterLookups_ImageUploadList_UnitNames_GroupTaxDetails()
        {
            string err = "";
            db.Master1Set.Add(new Master1Entity { Code = 40, MasterType = MasterConstants.TAX_CATEGORY_MAST, Name = "GST 5%" });
            Assert.True(new ItemService().createItem(new ItemDTO { Name = "Atta", MainUnitName = "Bag", AltUnitName = "Kg" }, ref err), err);
            Assert.True(new GroupService().CreateGroup(MasterConstants.IGRP_MAST, new GroupMastDTO { Name = "Grocery", TaxCatName = "gst 5%", ItemHSNCode = "1101" }, ref err), err);
            var master = new MasterService();

            var items = master.getMastersForBulkImageUpload(MasterConstants.ITEM_MAST);
            Assert.Equal(new[] { ("Atta", ""), ("Shirt", "SH") }, items.Select(i => (i.Item2, i.Item3)));
            Assert.Equal(("Bag", "Kg"), master.getItemUnitNames(items[0].Item1));
            Assert.Equal(("", ""), master.getItemUnitNames(20));
            Assert.Equal((40L, "1101"), repo.GetItemTaxDetails(repo.getMasterCode("Grocery", MasterConstants.IGRP_MAST)));
            Assert.Equal((0L, ""), repo.GetItemTaxDetails(20));
        }

        // Update Purchase Bill Details lists the purchases, then only those still without a bill number; the
        // e-way bill selection finds a voucher needing an e-invoice that has none.
        [Fact]
        public void PurchaseBillDetails_AndTheEInvoiceCheck()
        {
            long p1 = save(voucher(VoucherConstants.PURCHASE, "P-1", day, new ItemDetail { ItemName = "Shirt", Qty = 1, Price = 500, Amt = 500 }));
            save(voucher(VoucherConstants.PURCHASE, "P-2", day.AddDays(1)));
            save(voucher(VoucherConstants.SALE, "S-1", day));
            var invoices = ServiceRegistry.Resolve<IInvoiceRepository>();
            var gst = ServiceRegistry.Resolve<IGSTRepository>();
            gst.savePurcBillDet(p1, "INV-77", day);

            var all = invoices.getVouchersForPurchaseBillDet(day, day.AddDays(5), "", 0, 0L, false);
            Assert.Equal(new[] { ("P-1", "INV-77", 500d), ("P-2", "", 0d) }, all.Select(v => (v.VchNo, v.OriginalInvNo, v.OriginalInvValue ?? -1)));
            Assert.Equal(new[] { "P-2" }, invoices.getVouchersForPurchaseBillDet(day, day.AddDays(5)).Select(v => v.VchNo));
            Assert.Equal(new[] { "P-1" }, invoices.getVouchersForPurchaseBillDet(day, day.AddDays(5), pendingOnly: false, billNo: "inv-77").Select(v => v.VchNo));

            var sale = voucher(VoucherConstants.SALE, "S-2", day);
            sale.VchOtherInfoDetails = new VchOtherInfoDTO { EInvoiceReq = true };
            long s2 = save(sale);
            Assert.True(invoices.checkIfEInvAppForVch(s2, out string msg));
            Assert.Equal("", msg);
            gst.updateEInvDetails(s2, "ACK-1", day, "IRN-1");
            Assert.False(invoices.checkIfEInvAppForVch(s2, out _));
            Assert.False(invoices.checkIfEInvAppForVch(p1, out _));
            Assert.False(invoices.checkIfEInvAppForVch(999, out msg));
            Assert.NotEqual("", msg);
        }
    }
}
