using System.Linq;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Initializer;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Each master kind through the services its screens call, on the repositories InfrastructureInitializer
    /// registers for a company: created, found in its own list (the listing of its menu), loaded for modifying
    /// and saved back with every stored detail, and deleted as the listing deletes it.
    /// </summary>
    [Collection("ContextFactory")]
    public class MasterLifecycleTests
    {
        /// <summary>A new company with its two party groups, its repositories registered.</summary>
        internal static InMemoryMasterDbContext company()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 116, MasterType = 1, Name = "Sundry Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 117, MasterType = 1, Name = "Sundry Creditors" });
            InfrastructureInitializer.RegisterRepositories(db);
            return db;
        }

        internal static ReportRowsDTO[] listing(int masterType, int? groupCode = null)
            => new MastListingService().getMastListPage(masterType, 0, 30, null, "All", groupCode, null, "Name", true, null).rows.ToArray();

        private static bool delete(int code, ref string err) => ServiceRegistry.Resolve<MasterService>().deleteMasterByCode(code, ref err);

        [Fact]
        public void AccountUnderSundryDebtors_KeepsItsDetailsAcrossModify()
        {
            var db = company();
            var accounts = new AccountService();
            string err = "";
            var dto = new AccountDTO { Name = "Ravi Traders", ParentGroup = "Sundry Debtors",
                Address = new AddressDTO { Address1 = "MG Road", GSTNo = "27AAAAA0000A1Z5", ITPAN = "AAAAA0000A" } };
            Assert.True(accounts.createAccount(dto, ref err), err);

            var row = listing(MasterConstants.ACC_MAST, SystemPredefAcGroups.sundryDebtors).Single();   // the customers' list (M04-01)
            Assert.Equal(("Ravi Traders", "Sundry Debtors"), (row.C1, row.C3));
            Assert.Empty(listing(MasterConstants.ACC_MAST, SystemPredefAcGroups.sundryCreditors));

            var loaded = accounts.getAccountByName("ravi traders");   // as the account forms load it for modifying
            loaded.Alias = "RT";
            Assert.True(accounts.modifyAccount("Ravi Traders", loaded, ref err), err);
            var saved = accounts.getAccountByName("Ravi Traders");
            Assert.Equal(("RT", "MG Road", "27AAAAA0000A1Z5", "AAAAA0000A"), (saved.Alias, saved.Address.Address1, saved.Address.GSTNo, saved.Address.ITPAN));
            Assert.True(saved.Code >= 1001);   // codes below 1000 are the pre-defined masters the screens will not delete

            Assert.True(delete((int)row.L1, ref err), err);
            Assert.Null(accounts.getAccountByName("Ravi Traders"));
            Assert.Empty(db.ConfigSet.Where(c => c.Code == row.L1));
        }

        [Fact]
        public void ItemWithUnitAndGroup_IsListedUnderItsGroupAndKeepsItsGeneratedAlias()
        {
            company();
            string err = "";
            Assert.True(new GroupService().CreateGroup(MasterConstants.IGRP_MAST, new GroupMastDTO { Name = "Stationery" }, ref err), err);
            Assert.True(new UnitMasterService().createUnitMaster(new UnitMastDTO { Name = "Pcs" }, ref err), err);
            var items = new ItemService();
            Assert.True(items.createItem(new ItemDTO { Name = "Pen", ParentGroup = "Stationery", MainUnit = "Pcs", MainUnitName = "Pcs", SalePrice = 10 }, ref err), err);

            var row = listing(MasterConstants.ITEM_MAST).Single();
            Assert.Equal(("Pen", "Stationery"), (row.C1, row.C3));

            Assert.Equal(1, items.autoGenerateItemAliases(true, 0, "P", "", 1, true, null).updated);
            var pen = items.getItemByName("pen");
            pen.SalePrice = 12;
            Assert.True(items.modifyItem("Pen", pen, ref err), err);
            pen = items.getItemByName("Pen");
            Assert.Equal(("P1", "Pcs", "Stationery", 12.0), (pen.Alias, pen.MainUnitName, pen.ParentGroup, pen.SalePrice));

            Assert.True(delete(pen.Code, ref err), err);
            Assert.Null(items.getItemByName("Pen"));
            Assert.Empty(listing(MasterConstants.ITEM_MAST));
        }

        [Fact]
        public void Group_KeepsItsDetailsAcrossModifyAndIsNotDeletedWhileItHoldsItems()
        {
            company();
            string err = "";
            var groups = new GroupService();
            Assert.True(groups.CreateGroup(MasterConstants.IGRP_MAST, new GroupMastDTO { Name = "Stationery", ItemHSNCode = "4820", TaxCatName = "GST 12%" }, ref err), err);
            Assert.True(groups.CreateGroup(MasterConstants.IGRP_MAST, new GroupMastDTO { Name = "Pens", ParentGroupName = "Stationery" }, ref err), err);
            Assert.Equal(new[] { "Pens", "Stationery" }, listing(MasterConstants.IGRP_MAST).Select(r => r.C1));

            var g = groups.GetGroupByName(MasterConstants.IGRP_MAST, "stationery");   // as GroupMast loads it for modifying
            Assert.True(g.IsPrimary);
            g.Alias = "STN";
            Assert.True(groups.ModifyGroup(MasterConstants.IGRP_MAST, "Stationery", g, ref err), err);
            g = groups.GetGroupByName(MasterConstants.IGRP_MAST, "Stationery");
            Assert.Equal(("STN", "4820", "GST 12%"), (g.Alias, g.ItemHSNCode, g.TaxCatName));
            var pens = groups.GetGroupByName(MasterConstants.IGRP_MAST, "Pens");
            Assert.Equal(("Stationery", false), (pens.ParentGroupName, pens.IsPrimary));

            var items = new ItemService();
            Assert.True(items.createItem(new ItemDTO { Name = "Pen", ParentGroup = "Pens" }, ref err), err);
            Assert.False(delete(pens.Code, ref err));
            Assert.NotNull(groups.GetGroupByName(MasterConstants.IGRP_MAST, "Pens"));
            Assert.True(delete(items.getItemByName("Pen").Code, ref err), err);
            Assert.True(delete(pens.Code, ref err), err);
            Assert.Null(groups.GetGroupByName(MasterConstants.IGRP_MAST, "Pens"));
        }

        [Fact]
        public void BillSundry_KeepsAllItsFieldsAcrossModify()
        {
            company();
            string err = "";
            var bs = new BSMastService();
            Assert.True(bs.createBSMast(new BSMastDTO { Name = "Freight", Type = 1, AffectAccountingInSale = true, SalesAccName = "Freight Outward",
                AmountBasis = 2, PercentOfAmount = 5, DefaultValue = 100 }, ref err), err);

            var row = listing((int)DbTables.tccMast).Single();   // the Bill Sundry list (M10-15-04)
            Assert.Equal("Freight", row.C1);

            var loaded = bs.getBsMastByName("freight");
            loaded.DefaultValue = 150;
            Assert.True(bs.modifyBSMast("Freight", loaded, ref err), err);
            var saved = bs.getBsMastByName("Freight");
            Assert.Equal((1, true, "Freight Outward", 2, 5.0, 150.0),
                (saved.Type, saved.AffectAccountingInSale, saved.SalesAccName, saved.AmountBasis, saved.PercentOfAmount, saved.DefaultValue));

            Assert.True(delete((int)row.L1, ref err), err);
            Assert.Null(bs.getBsMastByName("Freight"));
        }

        // The engine's name/code answers as BSMastViewModel's other-bill-sundry picker turns the picked codes into names.
        [Fact]
        public void MasterNamesComeBackFromCodes_ABillSundryKeepsItsOtherBillSundry()
        {
            company();
            Assert.Equal("Sundry Debtors", (string)BusyObj.ms.MasterCode2Name(116));
            Assert.Equal(116, (int)BusyObj.ms.MasterName2CodeIfExist("Sundry Debtors", MasterConstants.AGRP_MAST));
            Assert.Equal(0, (int)BusyObj.ms.MasterName2CodeIfExist("Nobody", MasterConstants.AGRP_MAST));
            string err = "";
            var bs = new BSMastService();
            Assert.True(bs.createBSMast(new BSMastDTO { Name = "Freight" }, ref err), err);
            string picked = BusyObj.ms.MasterCode2NameIfExist((long)MasterHelper.MasterName2CodeIfExist("Freight", MasterConstants.BS_MAST));
            Assert.True(bs.createBSMast(new BSMastDTO { Name = "Insurance", OtherBSName = picked, OtherBSNameCol = new System.Collections.Generic.List<string> { picked } }, ref err), err);
            Assert.Equal(new[] { "Freight" }, bs.getBsMastByName("Insurance").OtherBSNameCol);
        }

        // The broker (salesman) screen saves and reopens through BrokerMastService; the broker list (M10-15-07) shows the contacts.
        [Fact]
        public void Broker_KeepsItsContactDetailsAndCommission_WhichItsListShows()
        {
            company();
            string err = "";
            var brokers = new BrokerMastService();
            var ravi = new BrokerMastDTO { Name = "Ravi", Address = new AddressDTO { Mobile = "9810000001", WhatsAppNo = "9810000002", Email = "ravi@example.com" },
                BrokerageConfigured = true, BrokerageMode = 1, Brokerage = 2.5, FreezeBrokerage = true, SalesBrokerageDebitAccFrom = 1, PurcBrokerageDebitAccFrom = 2,
                BrokerCrAccName = "Commission Payable" };
            Assert.True(brokers.createBroker(ravi, ref err), err);
            var opened = brokers.getBrokerByName("Ravi");
            Assert.Equal(("9810000001", "9810000002", "ravi@example.com"), (opened.Address.Mobile, opened.Address.WhatsAppNo, opened.Address.Email));
            Assert.Equal((true, 1, 2.5, true, 1, 2, "Commission Payable"), (opened.BrokerageConfigured, opened.BrokerageMode, opened.Brokerage, opened.FreezeBrokerage,
                opened.SalesBrokerageDebitAccFrom, opened.PurcBrokerageDebitAccFrom, opened.BrokerCrAccName));
            (opened.Address.Mobile, opened.Brokerage, opened.FreezeBrokerage, opened.SalesBrokerageDebitAccFrom, opened.SalesBrokerageDebitAccName) = ("9810000003", 3, false, 0, "Commission");
            Assert.True(brokers.modifyBroker("Ravi", opened, ref err), err);
            opened = brokers.getBrokerByName("Ravi");
            Assert.Equal((true, 3.0, false, 0, "Commission", 2), (opened.BrokerageConfigured, opened.Brokerage, opened.FreezeBrokerage, opened.SalesBrokerageDebitAccFrom,
                opened.SalesBrokerageDebitAccName, opened.PurcBrokerageDebitAccFrom));

            var row = listing(MasterConstants.BROKER_MAST).Single();
            Assert.Equal(("Ravi", "9810000003", "9810000002", "ravi@example.com"), (row.C1, row.C3, row.C4, row.C5));
        }

        [Fact]
        public void Unit_IsRenamedWithItsQuantityCodesKept()
        {
            company();
            string err = "";
            var units = new UnitMasterService();
            Assert.True(units.createUnitMaster(new UnitMastDTO { Name = "Pcs", UQC = "PCS-PIECES", UQCEInvoice = "PCS-PIECES" }, ref err), err);
            Assert.Equal("Pcs", listing((int)DbTables.tmodeofPaymentMast).Single().C1);   // the Unit list (M10-15-27)

            var unit = units.getUnitMasterByName("pcs");
            unit.Name = "Pieces";
            Assert.True(units.modifyUnitMaster("Pcs", unit, ref err), err);
            var saved = units.getUnitMasterByName("Pieces");
            Assert.Equal(("PCS-PIECES", "PCS-PIECES"), (saved.UQC, saved.UQCEInvoice));

            Assert.True(delete(saved.Code, ref err), err);
            Assert.Empty(listing((int)DbTables.tmodeofPaymentMast));
        }

        [Fact]
        public void State_IsRenamedWithItsCodeKept()
        {
            company();
            string err = "";
            var shortMasters = new ShortMasterService();
            Assert.True(shortMasters.createShortMaster(new ShortMasterDTO { Name = "Maharashtra", MasterType = MasterConstants.STATE_MAST, TinDigit = "27" }, ref err), err);
            var row = listing((int)DbTables.tposMast).Single();   // the State list (M10-15-23)
            Assert.Equal("Maharashtra", row.C1);

            var state = shortMasters.getShortMasterByName("maharashtra", MasterConstants.STATE_MAST);
            state.Name = "Maharashtra State";
            Assert.True(shortMasters.modifyShortMaster("Maharashtra", state, ref err), err);
            Assert.Equal("27", shortMasters.getShortMasterByName("Maharashtra State", MasterConstants.STATE_MAST).TinDigit);

            Assert.True(shortMasters.canDeleteShortMaster(row.L1, MasterConstants.STATE_MAST, ref err), err);
            Assert.True(delete((int)row.L1, ref err), err);
            Assert.Empty(listing((int)DbTables.tposMast));
        }

        [Fact]
        public void Warehouse_KeepsEveryFieldOfItsScreenAndIsListedWithItsGroup()
        {
            var db = company();
            db.Master1Set.Add(new Master1Entity { Code = 1501, MasterType = MasterConstants.MCGRP_MAST, Name = "North" });
            db.Master1Set.Add(new Master1Entity { Code = 1502, MasterType = MasterConstants.MCGRP_MAST, Name = "South" });
            string err = "";
            var mcs = new MCMastService();
            // As Mast_MCViewModel.populateDTO fills it.
            var dto = new MCMastDTO { MasterType = MasterConstants.MC_MAST, Name = "East Store", ParentGroup = "North", StockBelongsToYou = true, StockAccount = "Stock A",
                SalesAccount = "Sales A", PurchaseAccount = "Purc A", AccInSTkTfr = true, AccNameAffectedBYMC = "Transit", MasterSeriesGroup = "Retail",
                Address = new AddressDTO { Address1 = "1 Mall Road", Station = "Delhi" } };
            Assert.True(mcs.saveMCMaster(dto, ref err), err);
            Assert.Equal(("East Store", "North"), (listing(MasterConstants.MC_MAST).Single().C1, listing(MasterConstants.MC_MAST).Single().C3));

            var open = mcs.getMCMasterByName(MasterConstants.MC_MAST, "East Store");
            Assert.Equal(("North", true, "Stock A", "Sales A", "Purc A", true, "Transit", "Retail", "1 Mall Road"), (open.ParentGroup, open.StockBelongsToYou,
                open.StockAccount, open.SalesAccount, open.PurchaseAccount, open.AccInSTkTfr, open.AccNameAffectedBYMC, open.MasterSeriesGroup, open.Address.Address1));
            (open.ParentGroup, open.StockBelongsToYou, open.StockAccount, open.AccNameAffectedBYMC) = ("South", false, "Stock B", "");
            Assert.True(mcs.modifyMCMaster(MasterConstants.MC_MAST, "East Store", open, ref err), err);
            open = mcs.getMCMasterByName(MasterConstants.MC_MAST, "East Store");
            Assert.Equal(("South", false, "Stock B", "Sales A", "", "Delhi"), (open.ParentGroup, open.StockBelongsToYou, open.StockAccount, open.SalesAccount,
                open.AccNameAffectedBYMC, open.Address.Station));
            Assert.Equal("South", listing(MasterConstants.MC_MAST).Single().C3);
        }
    }
}
