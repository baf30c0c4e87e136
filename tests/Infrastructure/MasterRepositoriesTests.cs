using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using Controller.DTOs;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Xunit;

namespace Tests.Infrastructure
{
    public class MasterRepositoriesTests
    {
        [Fact]
        public void Country_CreateAssignsNextCode_RefusesDuplicateName()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 7, MasterType = 2, Name = "India" });
            var repo = new CountryRepository(db);

            Assert.True(repo.createCountry(new Master1Entity { Name = " India " }, out _));
            var dto = repo.getCountryByName("India");
            Assert.Equal(1001, dto.COUNTRYID);   // user masters from 1001

            Assert.False(repo.createCountry(new Master1Entity { Name = "India" }, out string msg));
            Assert.Contains("already exists", msg);
            Assert.False(repo.createCountry(new Master1Entity { Name = " " }, out _));
            Assert.Null(repo.getCountryByName("Nepal"));
        }

        [Fact]
        public void Country_ModifyScreenSave_RenamesTheLoadedRecord()
        {
            var svc = new CountryService(new CountryRepository(new InMemoryMasterDbContext()));
            Assert.True(svc.createCountry(new CountryDTO { Name = "Burma" }, out _));
            // The modify screen after loading "Burma" (its constructor builds WPF images, so its fields are set here).
            var vm = Tests.Presentation.Bare.bare<CountryMasterViewModel>();
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            vm.GetType().GetField("_countryService", flags).SetValue(vm, svc);
            vm.GetType().GetField("_mode", flags).SetValue(vm, 2);
            vm.GetType().GetField("_oldName", flags).SetValue(vm, "Burma");
            vm.CountryName = "Myanmar";
            vm.TinDigit = "MM";

            var dto = (CountryDTO)Tests.Presentation.Bare.call(vm, "populateDTO");
            Assert.True(svc.createCountry(dto, out string msg), msg);
            Assert.Null(svc.getCountryByName("Burma"));
            Assert.Equal((1001, "MM"), (svc.getCountryByName("Myanmar").Code, svc.getCountryByName("Myanmar").TinDigit));
        }

        [Fact]
        public void ImportExcelConfig_WriteThenReadSameSlot_EachMasterTypeItsOwn()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new ImportExcelConfigRepository(db);
            Assert.Null(repo.Read(6, 83));

            repo.Write(new ImportExcelConfigDTO { MasterType = 6, VchDateFormat = "dd-MM-yyyy", Qty = 2 }, 83);
            repo.Write(new ImportExcelConfigDTO { MasterType = 6, VchDateFormat = "yyyy-MM-dd", Qty = 3 }, 83);

            var read = repo.Read(6, 83);
            Assert.Equal("yyyy-MM-dd", read.VchDateFormat);
            Assert.Equal(3, read.Qty);
            Assert.Single(db.ConfigSet.ToList());
            Assert.Null(repo.Read(6, 20));

            // The master import screen saves every master type in slot 20: accounts and items keep their own.
            repo.Write(new ImportExcelConfigDTO { MasterType = 2, Qty = 4 }, 20);
            repo.Write(new ImportExcelConfigDTO { MasterType = 6, Qty = 5 }, 20);
            Assert.Equal(4, repo.Read(2, 20).Qty);
            Assert.Equal(5, repo.Read(6, 20).Qty);
            Assert.Null(repo.Read(5, 20));
        }

        [Fact]
        public void SmsApiConfig_AddRenameDelete()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new SmsApiConfigRepository(db);
            string err = "";

            Assert.True(repo.SaveSmsApiConfig(new SmsApiDTO { apiName = "WhatsApp API", smsLength = 500 }, 1, ref err));
            Assert.False(repo.SaveSmsApiConfig(new SmsApiDTO { apiName = "whatsapp api" }, 1, ref err));
            Assert.False(repo.SaveSmsApiConfig(new SmsApiDTO { apiName = "Other" }, 2, ref err));
            Assert.True(repo.SaveSmsApiConfig(new SmsApiDTO { apiName = "Bulk SMS", smsLength = 160 }, 2, "WhatsApp API", ref err));

            Assert.Equal(new[] { "Bulk SMS" }, repo.GetAllSmsApiNames());
            Assert.Equal(160, repo.LoadSmsApiConfig("bulk sms").smsLength);
            Assert.True(repo.DeleteSmsApiConfig("Bulk SMS", ref err));
            Assert.False(repo.DeleteSmsApiConfig("Bulk SMS", ref err));
            Assert.Empty(repo.GetAllSmsApiNames());
        }

        [Fact]
        public void ShortMasters_CreateRenameFindAsJson()
        {
            var db = new InMemoryMasterDbContext();
            var units = new UnitMastRepository(db);
            var stpt = new STPTMastRepository(db);
            string err = "";

            Assert.True(units.createUnitMaster("Pcs.", ref err));
            Assert.False(units.createUnitMaster(" PCS. ", ref err));
            Assert.True(stpt.createStPtMaster(13, "Pcs.", ref err));
            Assert.True(units.checkIfUnitMasterExists("pcs."));
            Assert.Equal("Pcs.", Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(units.getUnitMasterByNameForOcr("PCS")).Name);

            Assert.True(units.createUnitMaster("Kg", ref err));
            Assert.False(units.modifyUnitMaster("Kg", "pcs.", ref err));
            Assert.True(units.modifyUnitMaster("Kg", "Kgs", ref err));
            var kgs = Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(units.getUnitMasterByName("kgs"));
            Assert.Equal(8, kgs.MasterType);
            Assert.Null(units.getUnitMasterByName("Kg"));
            Assert.NotNull(stpt.getStPtMasterByCode(13, 1002));
            Assert.Null(stpt.getStPtMasterByCode(14, 1002));
        }

        [Fact]
        public void MCMaster_FromXmlRecord()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new MCMastRepository(db);
            string code = "";
            Assert.True(repo.createMCMaster(11, "<Master><Name>Main Store</Name><Alias>MS</Alias><ParentGroupCode>3</ParentGroupCode></Master>", ref code));
            Assert.Equal("1001", code);
            Assert.False(repo.createMCMaster(11, "<Master><Name>main store</Name></Master>", ref code));
            Assert.True(repo.modifyMCMaster(11, "1001", "<Master><Alias>M1</Alias></Master>", ref code));
            var mc = Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(repo.getMCMasterByName(11, "Main Store"));
            Assert.Equal("M1", mc.Alias);
            Assert.Equal(3, mc.ParentGroupCode);
        }

        [Fact]
        public void TaxCategory_RatesAndTaxTypeScope()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new TaxCategoryRepository(db);
            string err = "";
            Assert.True(repo.createTaxCategory(1, "GST 18%", ref err));
            Assert.True(repo.createTaxCategory(2, "GST 18%", ref err));
            Assert.False(repo.createTaxCategory(1, "gst 18%", ref err));
            var cat = db.Master1Set.First(m => m.Option1 == 1);
            cat.Value1 = 18; cat.Value4 = 9; cat.Option2 = 1;

            repo.GetTaxRateFromTaxCategoryCode(cat.Code, out double input, out _, out _, out double sale, out _, out _, out int calc, out _);
            Assert.Equal(18, input);
            Assert.Equal(9, sale);
            Assert.Equal(1, calc);
            Assert.Null(repo.getTaxCategoryByCode(2, cat.Code));
        }

        [Fact]
        public void TaxCategory_DtoSaveKeepsDetails_RenameRefusesUsedName()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new TaxCategoryRepository(db);
            string err = "";
            var dto = new TaxCategoryMastDTO { MasterType = 1, Name = "GST 5%", GSType = 2, StockAccName = "Stock",
                BranchEntries = new List<TaxCategoryMastDTO.BranchTaxDetail> { new TaxCategoryMastDTO.BranchTaxDetail { BranchName = "Main",
                    DateWiseInfo = new List<TaxCategoryMastDTO.DateWiseTaxInfo> { new TaxCategoryMastDTO.DateWiseTaxInfo { TaxRateLocal = 2.5 } } } } };
            Assert.True(repo.saveTaxCategoryDTO(dto, null, ref err));
            Assert.True(repo.createTaxCategory(1, "GST 12%", ref err));

            dto.Name = "GST 12%";
            Assert.False(repo.saveTaxCategoryDTO(dto, "GST 5%", ref err));
            dto.Name = "GST 5% (Goods)";
            dto.GSType = 3;
            Assert.True(repo.saveTaxCategoryDTO(dto, "gst 5%", ref err));

            var read = repo.getTaxCategoryDTOByName(1, "gst 5% (goods)");
            Assert.Equal(3, read.GSType);
            Assert.Equal(2.5, read.BranchEntries.Single().DateWiseInfo.Single().TaxRateLocal);
            Assert.Empty(repo.getTaxCategoryDTOByName(1, "GST 12%").BranchEntries);
            Assert.Null(repo.getTaxCategoryDTOByName(2, "GST 5% (Goods)"));
        }

        [Fact]
        public void Broker_CreateFromJson_ModifyListedFieldsOnly()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new BrokerMastRepository(db);
            string msg = "";
            Assert.True(repo.createBroker("{\"Name\":\"Ravi\",\"Alias\":\"R\",\"Value1\":2.5}", ref msg));
            var ravi = Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(repo.getBrokerByName("ravi"));
            Assert.Equal(19, ravi.MasterType);
            Assert.Equal(2.5, ravi.Value1);

            Assert.True(repo.modifyBroker("{\"Code\":" + ravi.Code + ",\"Name\":\"Ravi K\",\"Alias\":\"X\"}", "Name", ref msg));
            var after = db.Master1Set.Single();
            Assert.Equal("Ravi K", after.Name);
            Assert.Equal("R", after.Alias);
            Assert.False(repo.modifyBroker("{\"Code\":99}", "Name", ref msg));
        }

        [Fact]
        public void CostCentre_RenameAndOpeningBalance()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new CCMastRepository(db);
            string msg = "";
            Assert.True(repo.saveCCMaster(3, "Admin", ref msg));
            Assert.True(repo.saveCCMaster(3, "Sales", ref msg));
            Assert.False(repo.modifyCCMaster(3, "sales", "Admin", ref msg));
            Assert.True(repo.modifyCCMaster(3, "Office", "Admin", ref msg));
            Assert.NotNull(repo.getCCMasterByName(3, "office"));
            db.Folio1Set.Add(new Folio1Entity { Number = 2, Amount1 = 150 });
            Assert.Equal(150, repo.getCCOpBalFromFolio1(2));
            Assert.Null(repo.getCCOpBalFromFolio1(1));
        }

        [Fact]
        public void Group_CreateUnderParentType_FindByAlias()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 5, MasterType = 5, Name = "Finished Goods" });
            var repo = new GroupRepository(db);
            string err = "";
            Assert.True(repo.createGroup(5, "Soaps", ref err));
            var soaps = db.Master1Set.Single(m => m.Name == "Soaps");
            Assert.Equal(5, soaps.MasterType);
            Assert.Equal(5, soaps.ParentGroupCode);

            Assert.True(repo.modifyGroup((short)soaps.Code, "Soap", "Sabun", ref err));
            Assert.False(repo.modifyGroup((short)soaps.Code, "finished goods", "", ref err));
            soaps.Alias = "SP";
            Assert.True(repo.checkIfAliasExists(5, "sp"));
            Assert.Equal("Sabun", Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(repo.getGroupByName(5, "SP")).PrintName);
        }

        [Fact]
        public void BranchAlias_NotAnotherBranchs()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new BranchRepository(db);
            string msg = "", err = "";
            Assert.True(repo.createBranch("{\"Name\":\"Pune\",\"Alias\":\"BR001\"}", ref msg));
            Assert.True(repo.validBranchAlias("Pune", "br001", ref err));
            Assert.False(repo.validBranchAlias("Nagpur", "BR001", ref err));
            Assert.Equal("Alias 'BR001' already exists.", err);
            Assert.True(repo.deleteBranch(1001));
            Assert.Empty(repo.getBranchList());
        }

        [Fact]
        public void CreateTableScript_MapsColumnsAndSkipsAliases()
        {
            using (var ctx = new SqlServerDbContext("Data Source=127.0.0.1;Initial Catalog=none"))
            {
                string script = ctx.CreateTableScript(typeof(UserLoginScheduleEntity));
                Assert.StartsWith("CREATE TABLE [UserLoginSchedule] (", script);
                Assert.Contains("[UserId] INT", script);
                Assert.Contains("[StartTime] TIME", script);
                Assert.DoesNotContain("[userId]", script);
                Assert.DoesNotContain("[fromTime]", script);
            }
        }

        [Fact]
        public void BillSundry_NatureAndMrpFlag_ByName()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new BSMastRepository(db);
            string msg = null;
            Assert.True(repo.createBSMast("{\"Name\":\"Freight\",\"Option1\":3}", ref msg));
            Assert.True(repo.createBSMast(new Master1Entity { Name = "Round Off", Option1 = 5 }));
            Assert.True(repo.createBSMast(new Master1Entity { Name = "Round Off 2", Option1 = 5 }));
            Assert.False(repo.createBSMast("{\"Name\":\"freight \"}", ref msg));

            Assert.Equal(3, repo.getBSNatureByName("FREIGHT"));
            Assert.Equal("Round Off", repo.getBSNameByNature(5).bsName);
            Assert.Equal(("", 0L), repo.getBSNameByNature(9));

            Assert.False(repo.getMRPOverNAboveByName("Freight"));
            repo.setMRPOverNAboveByName("Freight", true);
            Assert.True(repo.getMRPOverNAboveByName("Freight"));

            Assert.True(repo.modifyBSMast("{\"Name\":\"Freight\",\"Option1\":4}", "Option1", ref msg));
            Assert.Equal(4, repo.getBSNatureByName("Freight"));
            var dto = repo.getBSMastDTOByName("freight");
            Assert.Equal(4, dto.BSNatureInt);
            Assert.True(dto.MRPOverNAbove);
            Assert.Null(repo.getBSMastDTOByName("Discount"));
        }

        [Fact]
        public void Item_CreateModifyByXml_HsnAsOfDate()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new ItemRepository(db);
            string msg = null;
            Assert.True(repo.createItem("<Item><Name>Pen</Name><Alias>P1</Alias><HSNCode>9608</HSNCode>"
                + "<DateWiseHSNInfo><DateWiseHSN><HSN>960810</HSN><wef>2025-04-01</wef></DateWiseHSN></DateWiseHSNInfo></Item>", ref msg));
            Assert.True(repo.createItem("<Item><Name>Ink</Name></Item>", ref msg));
            Assert.False(repo.modifyItem("Pen", "<Item><Name>ink</Name></Item>", ref msg));
            Assert.Contains("already exists", msg);

            Assert.Equal("9608", repo.getItemHSNAsOfDate("Pen", new DateTime(2025, 3, 31)));
            Assert.Equal("960810", repo.getItemHSNAsOfDate("Pen", new DateTime(2025, 4, 1)));
            Assert.Contains("\"Alias\":\"P1\"", repo.getItemByName("pen"));
        }

        [Fact]
        public void Item_PendingBatches_BalanceOverOtherVouchers()
        {
            var db = new InMemoryMasterDbContext();
            db.ItemSerialNoSet.Add(new ItemSerialNoEntity { RecordType = 2, ItemCode = 5, MaterialCentreCode = 1, VoucherCode = 10, BatchNo = "B1", Quantity = 10, Date = new DateTime(2025, 4, 1), ExpiryDate = "2026-01-31" });
            db.ItemSerialNoSet.Add(new ItemSerialNoEntity { RecordType = 2, ItemCode = 5, MaterialCentreCode = 1, VoucherCode = 11, BatchNo = "b1", Quantity = -4, Date = new DateTime(2025, 4, 2) });
            db.ItemSerialNoSet.Add(new ItemSerialNoEntity { RecordType = 2, ItemCode = 5, MaterialCentreCode = 1, VoucherCode = 12, BatchNo = "B2", Quantity = 3, Date = new DateTime(2025, 4, 3), ExpiryDate = "2025-05-01" });
            db.ItemSerialNoSet.Add(new ItemSerialNoEntity { RecordType = 2, ItemCode = 5, MaterialCentreCode = 1, VoucherCode = 13, BatchNo = "B2", Quantity = -3, Date = new DateTime(2025, 4, 4) });
            var repo = new ItemRepository(db);

            var pending = repo.GetItemBatchesPendingRefs(5, 1, 0, 1, DateTime.MinValue, new DateTime(2025, 6, 1));
            var b1 = Assert.Single(pending);
            Assert.Equal(6, b1.Qty);
            Assert.Equal(new DateTime(2026, 1, 31), b1.ExpiryDate);
            // Editing voucher 13: its outward row does not count, so B2 is pending again unless expired.
            Assert.Equal(2, repo.GetItemBatchesPendingRefs(5, 1, 13, 1, DateTime.MinValue, new DateTime(2025, 4, 20)).Count);
            Assert.Single(repo.GetItemBatchesPendingRefs(5, 1, 13, 1, DateTime.MinValue, new DateTime(2025, 6, 1), true));

            Assert.Equal(2, repo.CheckIfBatchExist(5, new System.Collections.Generic.List<string> { "NEW", " b2 " }, 10));
            Assert.Equal(0, repo.CheckIfBatchExist(6, new System.Collections.Generic.List<string> { "B1" }, 10));
        }

        [Fact]
        public void Account_BulkByGstin_RefusesTakenGstin_ContactFallback()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new AccountRepository(db);
            string err = null;
            Assert.False(repo.saveAccMast4BulkCreationByGSTINFromXML(
                "<Accounts><Account><Name>Alpha</Name><GSTIN>07AAAAA0000A1Z5</GSTIN></Account>"
                + "<Account><Name>Beta</Name><GSTIN>07aaaaa0000a1z5</GSTIN></Account>"
                + "<Account><Name>Gamma</Name></Account></Accounts>", ref err));
            Assert.Contains("Beta", err);
            Assert.True(repo.checkIfAccountExists("gamma"));
            Assert.False(repo.checkIfAccountExists("Beta"));

            int alpha = Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(repo.getAccountByNamne("Alpha")).Code;
            Assert.Equal("Alpha", repo.IsGSTINAlreadyExist("07AAAAA0000A1Z5"));
            Assert.Equal("", repo.IsGSTINAlreadyExist("07AAAAA0000A1Z5", alpha));
            Assert.Equal("07AAAAA0000A1Z5", repo.getGSTINForPartyCode(alpha));

            Assert.True(repo.updateMobileByMasterCode(alpha, "9800000001", false));
            Assert.Equal("9800000001", repo.getWhatsAppOrMobileByMasterCode(alpha, true));
            Assert.True(repo.updateMobileByMasterCode(alpha, "9800000002", true));
            Assert.Equal("9800000002", repo.getWhatsAppOrMobileByMasterCode(alpha, true));
            Assert.False(repo.updateEmailByMasterCode(999, "x@y.z"));
        }
    }
}
