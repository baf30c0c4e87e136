// Company jobs beside its life (same set-up): a company made here chosen as the source of a copy (as the copy
// dialog checks it and the company form copies it), the year change's own step, and the company list's data size.
using System;
using System.IO;
using System.Linq;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF;
using Presentation.DatabaseInitializer;
using Xunit;

namespace Tests.Infrastructure
{
    public partial class CompanyLifecycleTests
    {
        [Fact]
        public void CopySource_CreatedHereIsAccepted_AndItsMastersArrive()
        {
            createAndOpen("Alpha Traders", "Beta Stores");
            string err = "";
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Sharma & Sons", ParentGroup = "Sundry Debtors" }, ref err), err);
            new DbConfigSetter().setDbConfig("0002", 2025, dataPath);

            Assert.True(service.isBusyMagicCompany("0001"));
            Assert.True(service.copyFromExistingCompany("0001", false, false, ref err), err);
            Assert.Equal(116, companyDb("0002").Master1Set.Single(m => m.Name == "Sharma & Sons").ParentGroupCode);

            // A company that another edition made carries no flag of this program.
            var alpha = companyDb("0001").ConfigSet;
            alpha.Remove(alpha.Single(c => c.RecType == CompanyRepository.RECTYPE_COMP_FLAGS && c.Code == CompanyRepository.FLAG_BUSYMAGIC));
            Assert.False(service.isBusyMagicCompany("0001"));
        }

        [Fact]
        public void YearChange_StartsANewYearWithTheMastersAndNoVoucher_AndThePreviousYearKeepsItsSale()
        {
            createAndOpen("Alpha Traders");
            companyDb("0001").Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 9, VchNo = "S-1", Date = new DateTime(2025, 6, 10) });
            companyDb("0001").Tran2Set.Add(new Tran2Entity { VchCode = 1, RecType = 1, SrNo = 1, MasterCode1 = 116, Value1 = 500 });
            string err;
            Assert.True(service.runPostChangeFYMigration(BusyObj.fy, 2026, out err), err);
            Assert.Equal(new[] { "2025", "2026" }, service.getAllFinYears("0001"));
            Assert.Equal(2026, BusyObj.fy);
            service.loadCompanyConfig();
            service.loadCompSettings();
            Assert.Equal((new DateTime(2026, 4, 1), "01-04-2026"), (CompSettings.CurFY, CompanyConfig.curFY));
            var year2026 = ContextFactory.GetDbContext();
            Assert.Contains(year2026.Master1Set, m => m.Name == "Sundry Debtors");
            Assert.Empty(year2026.Tran1Set);
            Assert.Empty(year2026.Tran2Set);

            Assert.True(service.runPostChangeFYMigration(BusyObj.fy, 2025, out err), err);
            Assert.Equal(new[] { "2025", "2026" }, service.getAllFinYears("0001"));
            service.loadCompSettings();
            Assert.Equal(new DateTime(2025, 4, 1), CompSettings.CurFY);
            Assert.Equal("S-1", ContextFactory.GetDbContext().Tran1Set.Single().VchNo);
        }

        [Fact]
        public void CompanyListDataSize_IsItsDatabasesSize()
        {
            createAndOpen("Alpha Traders", "Beta Stores");
            File.WriteAllBytes(ContextFactory.GetAccessFilePath("0002", 2025), new byte[4096]);

            var beta = service.getCompanyList(dataPath)[1];
            Assert.Equal(4096, service.getCompanyDataSizeBytes(beta.Code, beta.dataFilePath));
        }
    }
}
