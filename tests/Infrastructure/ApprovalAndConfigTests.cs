using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    /// <summary>
    /// The approval screen (frmApproval), the authorisation, silent and import configurations and the
    /// party-wise item rates (frmPIRConfig), through the services and the registered master repository
    /// the screens call, over the in-memory company.
    /// </summary>
    [Collection("Controller.ServiceRegistry")]
    public class ApprovalAndConfigTests
    {
        private static InMemoryMasterDbContext company()
        {
            var db = new InMemoryMasterDbContext();
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            return db;
        }

        [Fact]
        public void EntriesLeftForApprovalAreListedRejectedAndApproved()
        {
            var db = company();
            db.Master1Set.Add(new Master1Entity { Code = 3, MasterType = 2, Name = "Ram Traders", ApprovalStatus = 2 });
            db.Master1Set.Add(new Master1Entity { Code = 4, MasterType = 2, Name = "Shyam & Co", ApprovalStatus = 1 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 10, VchType = 9, Date = new DateTime(2025, 5, 1), VchNo = "1", MasterCode1 = 3, VchAmtBaseCur = 500, ApprovalStatus = 2 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 11, VchType = 9, Date = new DateTime(2025, 5, 2), VchNo = "2", MasterCode1 = 3, VchAmtBaseCur = 80, ApprovalStatus = 2 });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 10, RecType = 1, SrNo = 1, MasterCode1 = 3, Value1 = 500 });
            var svc = new MasterService();
            svc.SaveAuthorisationData(new List<AuthorisationRowDTO> { new AuthorisationRowDTO { MasterType = 2, Users = new List<string> { "ANIL" } } }, 0);
            svc.SaveAuthorisationData(new List<AuthorisationRowDTO> { new AuthorisationRowDTO { Type = 9, Users = new List<string> { "ANIL" } } }, 1);
            var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
            DateTime from = new DateTime(2025, 4, 1), to = new DateTime(2026, 3, 31);

            Assert.True(repo.masterLeftForApproval(0) && repo.vchLeftForApproval(0, 0));
            Assert.Equal("Ram Traders", repo.getPendingApprovalMasters(false, "anil", false).Single().MasterName);
            Assert.Empty(repo.getPendingApprovalMasters(false, "RITA", false));
            Assert.Single(repo.getPendingApprovalMasters(false, "RITA", true));
            Assert.False(repo.isUserAuthorisedForVoucher(9, 5, "RITA", false));
            var pending = repo.getPendingApprovalVouchers(9, 0, from, to, false, "ANIL", false);
            Assert.Equal(new[] { 10, 11 }, pending.Select(v => v.VchCode));
            Assert.Equal(("Ram Traders", 500d), (pending[0].AccountLines.Single().AccountName, pending[0].AccountLines.Single().Amount));

            Assert.Equal(1, repo.rejectVouchers(new[] { 11 }, "ANIL", "Wrong rate"));
            Assert.Equal(new[] { 10 }, repo.getPendingApprovalVouchers(9, 0, from, to, false, "ANIL", false).Select(v => v.VchCode));
            Assert.True(repo.getPendingApprovalVouchers(9, 0, from, to, true, "ANIL", false).Single(v => v.VchCode == 11).IsRejected);
            var rejected = repo.getRejectedForUserVouchers(0, 0, false, from, to, "ANIL", false).Single();
            Assert.Equal((11, "ANIL", "Wrong rate"), (rejected.VchCode, rejected.RejectedBy, rejected.RejectionReason));
            Assert.Empty(repo.getRejectedForUserVouchers(0, 0, true, from, to, "ANIL", false));   // rejected today, not in that range

            Assert.Equal(1, repo.approveVouchers(new[] { 10 }, "ANIL", null));
            Assert.Equal(1, repo.approveMasters(new[] { 3, 4 }, "ANIL", "ok"));
            Assert.Empty(repo.getPendingApprovalVouchers(9, 0, from, to, false, "ANIL", true));
            Assert.False(repo.vchLeftForApproval(9, 10));
            Assert.True(repo.vchLeftForApproval(9, 11));
            Assert.False(repo.masterLeftForApproval(2));
            Assert.Equal("ANIL", db.Master1Set.Single(m => m.Code == 3).ApprovedBy);
        }

        [Fact]
        public void ConfigurationsAreSavedAndReadBack()
        {
            company();
            var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
            var svc = new MasterService();
            svc.SaveAuthorisationData(new List<AuthorisationRowDTO> { new AuthorisationRowDTO { Type = 9, VchSeriesCode = 21, Users = new List<string> { "ANIL" }, PostVoucher = true } }, 1);
            var row = svc.LoadAuthorisationData(1).Single();
            Assert.Equal((9, 21L, "ANIL", true), (row.Type, row.VchSeriesCode, row.Users.Single(), row.PostVoucher));
            Assert.Empty(svc.LoadAuthorisationData(0));
            Assert.True(repo.isUserAuthorisedForVoucher(9, 21, "anil", false));
            Assert.False(repo.isUserAuthorisedForVoucher(9, 22, "anil", false));
            Assert.True(repo.isUserAuthorisedForAnyApproval("Anil"));
            Assert.False(repo.isUserAuthorisedForAnyApproval("RITA"));

            repo.updateSilentConfigIncludeRejected(2);
            Assert.Equal(2, new OtherServicesExt().getSilentConfig().IncludeRejectedOptForApproval);

            repo.getXMLImportConfig(out short vchOpts, out bool addVch, out _, out _, out _, out bool opBalsNew);
            Assert.True(addVch && opBalsNew);   // the import screen's own defaults until saved
            Assert.True(repo.saveXMLImportConfig(@"C:\Data\Vh000001.XML", 3, false, true, false, true, false, out _));
            repo.getXMLImportConfig(out vchOpts, out addVch, out bool modVch, out _, out bool otherInfo, out opBalsNew);
            Assert.Equal((3, false, true, true, false), (vchOpts, addVch, modVch, otherInfo, opBalsNew));
            Assert.Equal(@"C:\Data\Vh000001.XML", repo.getXMLImportFilePath());

            Assert.True(repo.tryAcquireVchReconcileLock());
            Assert.False(repo.tryAcquireVchReconcileLock());
        }

        [Fact]
        public void DemoCopyRunsOnlyItsAllowanceOfGstinValidations()
        {
            company();
            bool demo = GlobalVars.DEMO_COPY;
            try
            {
                GlobalVars.DEMO_COPY = true;
                var svc = new GSTINValidationService();
                string msg = "";
                for (int i = 0; i < MasterServiceRepository.DEMO_GSTIN_HSN_VALIDATIONS; i++)
                    Assert.True(svc.ChkToValidateGSTIN_HSNInDemoMode(ref msg));
                Assert.False(svc.ChkToValidateGSTIN_HSNInDemoMode(ref msg));
                Assert.NotEqual("", msg);
            }
            finally { GlobalVars.DEMO_COPY = demo; }
        }

        [Fact]
        public void PartyItemRatesAreSavedAndLoadedInForceOnTheDate()
        {
            company();
            var ms = new MasterService();
            var other = new OtherServices();
            long party = ms.createDefaultMaster(2, "Ram Traders", 0);
            long pen = ms.createDefaultMaster(6, "Pen", 0);
            long ink = ms.createDefaultMaster(6, "Ink", 0);
            Assert.Equal(party, ms.createDefaultMaster(2, "ram traders", 0));
            DateTime april = new DateTime(2025, 4, 1), june = new DateTime(2025, 6, 1);

            other.savePIR(4, party, 0, new List<PIRData> { new PIRData { MasterCode = pen, Price = 10 }, new PIRData { MasterCode = ink, Price = 50, DiscPerc = 5 } },
                9, 0, null, 3, april, 0);
            other.savePIR(4, party, 0, new List<PIRData> { new PIRData { MasterCode = pen, Price = 12 } }, 9, pen, null, 1, june, 0);

            var may = other.loadPIR(4, party, 9, new DateTime(2025, 5, 15), 0, false, 0, null, false, null, 0);
            Assert.Equal(new[] { (pen, 10d), (ink, 50d) }, may.Select(p => (p.MasterCode, p.Price)));
            var july = other.loadPIR(4, party, 9, new DateTime(2025, 7, 1), 0, false, 0, null, false, null, 0);
            Assert.Equal(new[] { 12d, 50d }, july.Select(p => p.Price));
            Assert.Equal(new[] { april, june }, other.loadPIR(4, pen, 9, april, 0, true, party, june, false, null, 0).Select(p => p.PIRWEF));
            Assert.Empty(other.loadPIR(4, party, 2, june, 0, false, 0, null, false, null, 0));   // another voucher type

            Assert.False(ms.checkPIRCombinationExist(4, party, ink, 9, new DateTime(2025, 3, 1), 0));
            other.savePIRForItem(4, party, new PIRData { MasterCode = ink, Price = 55, PIRWEF = june }, 9, june, 0);
            Assert.True(ms.checkPIRCombinationExist(4, party, ink, 9, june, 0));
            Assert.Equal(55, other.loadPIR(4, party, 9, june, 0, false, 0, null, false, new List<long> { ink }, 0).Single().Price);
        }

        [Fact]
        public void DefaultPriceDiscIsTakenFromTheItemMaster()
        {
            var db = company();
            string msg = null;
            Assert.True(new ItemService(new ItemRepository(db)).createItem(new ItemDTO { Name = "Pen", SalePrice = 10, PurchasePrice = 7, SalesDiscount = 2, MRP = 15,
                MaintainMultiBranchDet = new List<BranchWisePriceInfo> { new BranchWisePriceInfo { tmpBranchCode = 5, WEFDate = new DateTime(2025, 6, 1), SalePrice = 11 } } }, ref msg));
            var ms = new MasterService();

            var sale = ms.getItemsDefaultPriceDisc(9, 0, 0, null).Single();
            Assert.Equal((10d, 2d, 15d), (sale.Price, sale.DiscPerc, sale.MRP));
            Assert.Equal(7, ms.getItemsDefaultPriceDisc(2, 0, 0, null).Single().Price);
            Assert.Equal(11, ms.getItemsDefaultPriceDiscForBranch(5, 9, 0, new DateTime(2025, 7, 1), null).Single().Price);
            Assert.Equal(10, ms.getItemsDefaultPriceDiscForBranch(5, 9, 0, new DateTime(2025, 5, 1), null).Single().Price);
        }
    }
}
