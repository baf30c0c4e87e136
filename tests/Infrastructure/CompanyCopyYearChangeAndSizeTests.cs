// Company jobs beside its life (same set-up): a company made here chosen as the source of a copy (as the copy
// dialog checks it and the company form copies it), the year change's own step, and the company list's data size.
using System.IO;
using System.Linq;
using Controller.BusyObjects;
using Controller.DTOs;
using Controller.Services;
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
        public void YearChange_KeepsThePreviousYear_AndAnExistingYearIsOpenedAsItIs()
        {
            createAndOpen("Alpha Traders");
            string err;
            Assert.True(service.runPostChangeFYMigration(BusyObj.fy, 2026, out err), err);
            Assert.Equal(new[] { "2025", "2026" }, service.getAllFinYears("0001"));
            Assert.Equal(2026, BusyObj.fy);

            Assert.True(service.runPostChangeFYMigration(BusyObj.fy, 2025, out err), err);
            Assert.Equal(new[] { "2025", "2026" }, service.getAllFinYears("0001"));
            Assert.Contains(companyDb("0001").Master1Set, m => m.Name == "Sundry Debtors");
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
