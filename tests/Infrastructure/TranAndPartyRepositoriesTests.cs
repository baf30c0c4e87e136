using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Domain.Entities;
using global::Controller.DTOs;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class TranAndPartyRepositoriesTests
    {
        [Fact]
        public void ConfigRecTypes_AreUniqueAcrossRepositories()
        {
            var codes = typeof(SearchPartyRepository).Assembly.GetTypes()
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .Where(f => f.IsLiteral && f.Name.StartsWith("RECTYPE_") && f.FieldType == typeof(short))
                .Select(f => (f.DeclaringType.Name + "." + f.Name, (short)f.GetValue(null))).ToList();
            var twice = codes.GroupBy(c => c.Item2).Where(g => g.Count() > 1).Select(g => string.Join(" / ", g.Select(c => c.Item1))).ToList();
            Assert.Empty(twice);
        }

        [Fact]
        public void SearchParty_MatchesAllGivenTexts_CapsAtTen()
        {
            var db = new InMemoryMasterDbContext();
            for (int i = 1; i <= 12; i++)
            {
                db.Master1Set.Add(new Master1Entity { Code = i, MasterType = 2, Name = "Party " + i });
                db.MasterAddressInfoSet.Add(new MasterAddressInfoEntity { ID = i, CMASTERID = i.ToString(), CHP = i == 3 ? "9811100003" : "70000000" + i });
            }
            var repo = new SearchPartyRepository(db);

            var one = repo.searchMobileNoAndParty("98111", "party", "", true, false, false);
            Assert.Equal(3, one.Rows.Single().Code);
            Assert.Empty(repo.searchMobileNoAndParty("98111", "nobody", "", true, false, false).Rows);

            var capped = repo.searchMobileNoAndParty("", "party", "", true, false, false);
            Assert.Equal(10, capped.Rows.Count);
            Assert.True(capped.ShowAll);
            Assert.Equal(12, repo.searchMobileNoAndParty("", "party", "", true, false, true).Rows.Count);
        }

        [Fact]
        public void Transporters_ShareTheShortMasterStore_RefuseNameTwice()
        {
            var db = new InMemoryMasterDbContext();
            string msg = "";
            Assert.True(new ShortMasterRepository(db).saveTransporter("Fast Cargo", "07AAAAA0000A1Z5", ref msg, new TransporterDetDTO()));
            var repo = new TransporterRepository(db);

            var list = repo.LoadTransporters();
            Assert.Equal("07AAAAA0000A1Z5", list.Single(t => t.S10 == "Fast Cargo").S11);

            list.Add(new GeneralDTO { S10 = "Road Lines", S1 = "Main Road", L1 = 5 });
            Assert.True(repo.SaveTransporters(list, ref msg));
            Assert.Equal(new[] { "Fast Cargo", "Road Lines" }, repo.LoadTransporters().Select(t => t.S10).ToArray());
            Assert.Equal("Main Road", repo.LoadTransporters()[1].S1);
            Assert.True(repo.IsDuplicateTransporter("road lines", 0));

            list.Add(new GeneralDTO { S10 = "ROAD LINES" });
            Assert.False(repo.SaveTransporters(list, ref msg));
            Assert.Contains("more than once", msg);
            Assert.Equal(2, repo.LoadTransporters().Count);
        }

        [Fact]
        public void PortCodes_SavedOnTwoVouchers_AreLoadedOnce()
        {
            var db = new InMemoryMasterDbContext();
            var gst = new GSTRepository(db);
            gst.saveVchOtherInfo(1, "", "", DateTime.MinValue, 0, 0, "", "", "", "INNSA1", DateTime.MinValue);
            gst.saveVchOtherInfo(2, "", "", DateTime.MinValue, 0, 0, "", "", "", "INMAA1", DateTime.MinValue);
            gst.saveVchOtherInfo(3, "", "", DateTime.MinValue, 0, 0, "", "", "", "INNSA1", DateTime.MinValue);
            var ports = new global::Controller.Services.TransporterService(new TransporterRepository(db)).LoadPortsFromVouchers();
            Assert.Equal(new[] { "INNSA1", "INMAA1" }, ports.Select(p => p.S1).ToArray());
        }

        [Fact]
        public void SearchParty_FoundOnlyByItsBillingDetailsMobile()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 5, VchType = 9, VchNo = "S-5", Date = new DateTime(2025, 6, 10) });
            Assert.True(new InvoiceRepository(db).saveBillingDet(5, new BillingDetDTO { PartyName = "Anil Kumar", MobileNo = "9812345678" }));
            var repo = new SearchPartyRepository(db);

            var row = repo.searchMobileNoAndParty("98123", "", "", false, true, false).Rows.Single();
            Assert.Equal((5L, 9, "S-5", "Anil Kumar", true, "Billing Details"), (row.Code, row.VchType, row.VchNo, row.Name, row.IsBilling, row.FoundInTag));
            Assert.Empty(repo.searchMobileNoAndParty("98123", "", "", true, false, false).Rows);
            // Its transactions, as the screen asks for them: the vouchers billed to that name and mobile.
            Assert.Equal(5, repo.getAllTran(row.Code, row.MasterType, 0, 1, row.Name, row.MobileNo, row.Email, true).Single().VchCode);
        }

        [Fact]
        public void TranServices_ChallanAdjustmentAndVchTypes()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran2Set.Add(new Tran2Entity { VchCode = 1, VchType = 4, RecType = 2, MasterCode1 = 7, Value1 = 10, Balance1 = 10 });
            var repo = new TranServicesRepository(db);
            Assert.False(repo.ifChallanAdjustmentExist());
            db.Tran2Set.Add(new Tran2Entity { VchCode = 2, VchType = 11, RecType = 2, MasterCode1 = 7, Value1 = -5, Balance1 = -2 });
            Assert.True(repo.ifChallanAdjustmentExist());

            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 4 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 3, VchType = 9 });
            string found = "";
            Assert.True(repo.tranExistForVchTypes(new List<int> { 9, 4, 2 }, ref found));
            Assert.Equal("4,9", found);
            Assert.False(repo.tranExistForVchTypes(new List<int> { 2 }, ref found));
        }

        [Fact]
        public void OpeningRef_DeleteRefusedOnceAdjusted()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new OpeningRefRepository(db);
            string err = "";
            var dto = new OpeningRefDTO { RefNo = "OP-1", Qty1 = 4 };
            Assert.True(repo.SaveNewReference(5, 100, 1, 7, 12, dto, ref err));
            Assert.True(repo.NewRefNoExists(12, 5, 100, "op-1", 12));
            Assert.Equal("OP-1", repo.LoadReferences(5, 100, 1, 12).Single().RefNo);

            db.Tran3Set.Add(new Tran3Entity { RefCode = dto.RefCode, MasterCode1 = 5, Method = 2, Value1 = 1 });
            Assert.False(repo.DeleteReference(5, 7, dto.RefCode, 100, 1, ref err));
            Assert.True(repo.LoadReferences(5, 100, 1, 12).Single().HasAdjustments);
            Assert.Equal(dto.RefCode + 1, repo.GetNextRefCode());

            var item = new OpeningRefDTO { RefNo = "ORD-9" };
            Assert.True(repo.SaveNewReference(5, 0, 0, 7, 12, item, ref err));
            Assert.Equal("ORD-9", repo.LoadItemReferences(5, 7, 12).Single().RefNo);
            Assert.True(repo.ItemRefNoExists(5, 7, 12, " ord-9 ", 0));
            Assert.False(repo.ItemRefNoExists(5, 7, 12, "ORD-9", item.RefCode));
        }

        [Fact]
        public void Dashboard_OverdueIsThePendingBillsPastDue()
        {
            var db = new InMemoryMasterDbContext();
            DateTime to = new DateTime(2025, 6, 30);
            db.Tran3Set.Add(new Tran3Entity { MasterCode1 = 1, RefCode = 1, Method = 1, Date = new DateTime(2025, 4, 1), DueDate = new DateTime(2025, 5, 1), Value1 = 500 });
            db.Tran3Set.Add(new Tran3Entity { MasterCode1 = 1, RefCode = 1, Method = 2, Date = new DateTime(2025, 5, 10), Value1 = -200 });
            db.Tran3Set.Add(new Tran3Entity { MasterCode1 = 2, RefCode = 2, Method = 1, Date = new DateTime(2025, 6, 1), DueDate = new DateTime(2025, 7, 15), Value1 = 300 });
            db.Tran3Set.Add(new Tran3Entity { MasterCode1 = 3, RefCode = 3, Method = 1, Date = new DateTime(2025, 5, 1), Value1 = -400 });

            var dto = new DashboardRepository(db).getReceivablesAndPayables(new DateTime(2025, 4, 1), to);
            Assert.Equal(600, dto.receivables);
            Assert.Equal(300, dto.overdueReceivables);
            Assert.Equal(400, dto.overduePayables);
        }

        [Fact]
        public void GSTAdvance_PendingIsAdvanceLessOtherVouchersAdjustments()
        {
            var db = new InMemoryMasterDbContext();
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 14, Date = new DateTime(2025, 4, 5), GSTRectype = 56 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 2, VchType = 9, Date = new DateTime(2025, 5, 5), GSTRectype = 60 });
            var repo = new GSTAdvanceRepository(db);
            Assert.True(repo.saveGSTAdvanceAdjustment(1, 8, 1, new List<ItemGstDetDTO> { new ItemGstDetDTO { OrgVchNo = "ADV-1", AdvanceAmt = 1000 } }));
            Assert.False(repo.ifGSTAdvanceRefAdjusted("adv-1", 8, 14));
            Assert.True(repo.saveGSTAdvanceAdjustment(2, 8, 1, new List<ItemGstDetDTO> { new ItemGstDetDTO { OrgVchNo = "ADV-1", AdvanceAmt = 400 } }));

            Assert.True(repo.ifGSTAdvanceRefAdjusted("adv-1", 8, 14));
            Assert.Equal(600, repo.getPendingGSTAdvanceCol(8, 0, new DateTime(2025, 6, 1), 14, 0).Single().AdvanceAmt);
            Assert.Equal(1000, repo.getPendingGSTAdvanceCol(8, 2, new DateTime(2025, 6, 1), 14, 0).Single().AdvanceAmt);
            Assert.Empty(repo.getPendingGSTAdvanceCol(8, 0, new DateTime(2025, 4, 1), 14, 0));
            Assert.True(repo.checkIfRefNoExistForPartyInAdvance("ADV-1", 8, 0, 14));
            Assert.False(repo.checkIfRefNoExistForPartyInAdvance("ADV-1", 8, 1, 14));
            Assert.Empty(repo.getPendingVATAdvanceCol(8, 0, new DateTime(2025, 6, 1), 14, 0));
        }

        [Fact]
        public void ListingFilters_OneRowPerScreenVoucherTypeAndCreator()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new ListingFiltersRepository(db);
            repo.saveFilters(new MastVchListingFiltersEntity { ScreenType = 1, VoucherType = 9, DateFilterKey = 3 });
            repo.saveFilters(new MastVchListingFiltersEntity { ScreenType = 1, VoucherType = 9, SortColumn = "Date" });
            repo.saveFilters(new MastVchListingFiltersEntity { ScreenType = 1, VoucherType = 2, SortColumn = "No" });

            Assert.Equal(2, db.MastVchListingFiltersSet.Count());
            Assert.Equal("Date", repo.getFilters(1, 9, 0, 0).SortColumn);
            Assert.Null(repo.getFilters(1, 9, 1, 0));
        }

        [Fact]
        public void ItemAlias_RefusedWhenAnotherMasterHasIt()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 1, MasterType = 6, Name = "Pen" });
            db.Master1Set.Add(new Master1Entity { Code = 2, MasterType = 2, Name = "Party", Alias = "P01" });
            var repo = new ItemRepository(db);

            Assert.False(repo.updateItemAlias(1, " p01 ", out string err));
            Assert.Contains("Party", err);
            Assert.True(repo.updateItemAlias(1, "PEN01", out err));
            Assert.Equal("PEN01", db.Master1Set.Single(m => m.Code == 1).Alias);
            Assert.False(repo.updateItemAlias(2, "X", out err));
        }
    }
}
