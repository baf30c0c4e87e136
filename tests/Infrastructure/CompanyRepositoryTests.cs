using System;
using System.IO;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Initializer;
using Infrastructure.Repositories.Common;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    /// <summary>
    /// The company repository works on the thread's context and on GlobalVars (process-wide), so these
    /// tests run in the non-parallel collection and put the state back.
    /// </summary>
    [Collection("ContextFactory")]
    public class CompanyRepositoryTests : IDisposable
    {
        private readonly int savedProvider = GlobalVars.provider;
        private readonly string savedDataPath = GlobalVars.dataPath;
        private readonly InMemoryMasterDbContext db = new InMemoryMasterDbContext();

        public CompanyRepositoryTests()
        {
            ContextFactory.SetThreadDbContext(db);
        }

        public void Dispose()
        {
            ContextFactory.SetThreadDbContext(null);
            GlobalVars.provider = savedProvider;
            GlobalVars.dataPath = savedDataPath;
            DbContextLifecycle.OpenFormLoadScopeFactory = null;
            DbContextLifecycle.OpenFinancialYearScopeFactory = null;
            DbContextLifecycle.FinancialYearAvailableCheck = null;
        }

        [Fact]
        public void StartPath_RegistersCompanyAndCommonRepositories()
        {
            InfrastructureInitializer.Initialize(false, true, "T010", 2025, "", false);
            InfrastructureInitializer.Initialize(true, true, "", 0, "", false);

            Assert.IsType<CompanyRepository>(ServiceRegistry.Resolve<ICompanyRepository>());
            Assert.IsType<CommonRepository>(ServiceRegistry.Resolve<ICommonRepository>());
            // Registering the company repository again (as the backup screen does) keeps the open company.
            Assert.Equal("T010", ContextFactory.compCode);
            Assert.Equal(2025, global::Controller.BusyObjects.BusyObj.fy);
        }

        [Fact]
        public void CompSettings_SaveLoad_RejectsBrokenXml()
        {
            ICompanyRepository repo = new CompanyRepository();
            Assert.Equal("", repo.loadCompSettings());

            string msg = null;
            Assert.True(repo.saveCompSettings("<CompSettings><QtyDecimal>2</QtyDecimal></CompSettings>", ref msg));
            Assert.Equal("<CompSettings><QtyDecimal>2</QtyDecimal></CompSettings>", repo.loadCompSettings());

            Assert.False(repo.saveCompSettings("<CompSettings>", ref msg));
            Assert.NotEmpty(msg);
            Assert.Contains("QtyDecimal", repo.loadCompSettings());
            Assert.Single(db.ConfigSet.ToList());
        }

        [Fact]
        public void Flags_AndShortName_KeptPerCompany()
        {
            ICompanyRepository repo = new CompanyRepository();
            string msg = null;
            Assert.False(repo.getPOSBillingFlag());
            Assert.True(repo.setPOSBillingFlag(true, ref msg));
            Assert.True(repo.getPOSBillingFlag());
            Assert.False(repo.getShowSPFromPPAtVchSaving());

            Assert.True(repo.updateCompanyShortName("ABC", ref msg));
            Assert.Contains("<companyShortName>ABC</companyShortName>", repo.getCompanyConfig());
        }

        [Fact]
        public void Cache_UpsertReplaces_OldestOfTheCompanyYear_ClearByType()
        {
            ICompanyRepository repo = new CompanyRepository();
            repo.upsertCache("CompSettings|C1|2025", "v1", "CompSettings", 2025, null, "2025");
            repo.upsertCache("CompSettings|C1|2025", "v2", "CompSettings", 2025, 20250401, "2025");
            repo.upsertCache("UserContext|C1|2025|ADMIN", "u", "UserContext", 2025, null, "2025");
            db.CacheStoreSet.Single(c => c.cachekey == "UserContext|C1|2025|ADMIN").createdon = new DateTime(2020, 1, 1);

            Assert.Equal("v2", repo.getCacheValue("CompSettings|C1|2025"));
            Assert.Equal(2, db.CacheStoreSet.Count());
            Assert.Equal(new DateTime(2020, 1, 1), repo.getOldestCacheDate("C1", 2025));
            Assert.Null(repo.getOldestCacheDate("C1", 2024));
            Assert.Null(repo.getOldestCacheDate("C2", 2025));

            repo.clearCacheByType("UserContext");
            Assert.Null(repo.getCacheValue("UserContext|C1|2025|ADMIN"));
            repo.clearAllCache();
            Assert.Empty(db.CacheStoreSet);
        }

        [Fact]
        public void BdepPassword_ChangesOnlyThePassword()
        {
            ICompanyRepository repo = new CompanyRepository();
            var dto = new BDEPConfigDTO();
            typeof(BDEPConfigDTO).GetField("_upiMerchantID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(dto, "M-1");
            repo.updateBDEPConfigInDB(dto);

            repo.updateBDEPPasswordInDB("secret");

            string json = db.ConfigSet.Single(c => c.RecType == CompanyRepository.RECTYPE_BDEP_CONFIG).Value;
            Assert.Contains("M-1", json);
            Assert.Contains("secret", json);
            repo.clearBDEPConfigInDB();
            Assert.Empty(db.ConfigSet);
        }

        [Fact]
        public void AccessCompanyList_FoldersWithYearFiles_YearsAscending()
        {
            string dataPath = Path.Combine(Path.GetTempPath(), "comp-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dataPath + "1001");
            File.WriteAllText(Path.Combine(dataPath + "1001", string.Format(ContextFactory.AccessYearFileFormat, 2025)), "");
            File.WriteAllText(Path.Combine(dataPath + "1001", string.Format(ContextFactory.AccessYearFileFormat, 2023)), "");
            Directory.CreateDirectory(dataPath + "Backup");
            File.WriteAllText(Path.Combine(dataPath + "Backup", "notes.txt"), "");
            try
            {
                GlobalVars.provider = 1;
                GlobalVars.dataPath = dataPath;
                ICompanyRepository repo = new CompanyRepository();

                var list = repo.getCompanyList(out string err);

                Assert.Equal("", err);
                CompanyInfoDTO c = Assert.Single(list);
                Assert.Equal("1001", c.Name);
                Assert.Equal("1001", c.Code);
                Assert.Equal("2023-24, 2025-26", c.CompFYStr);
                Assert.Equal(new[] { "2023", "2025" }, repo.getAllFinYears("", "1001"));
                Assert.Empty(repo.getAllFinYears("", "Backup"));

                Assert.False(repo.deleteCompanyYear("1001", 2024, out err));
                Assert.True(repo.deleteCompanyYear("1001", 2023, out err));
                Assert.Equal(new[] { "2025" }, repo.getAllFinYears("", "1001"));
                Assert.False(repo.deleteCompanyYear("1001", 2025, out err));
                Assert.Contains("only", err);
                Assert.False(repo.isCompanyDatabaseInUse("1001"));

                // A Jet lock file entry of this computer is the program itself; another computer's is another user.
                string ldb = Path.Combine(dataPath + "1001", "DB2025.ldb");
                File.WriteAllBytes(ldb, ldbEntry(Environment.MachineName));
                Assert.False(repo.isCompanyDatabaseInUse("1001"));
                File.WriteAllBytes(ldb, ldbEntry(Environment.MachineName).Concat(ldbEntry("OTHER-PC")).ToArray());
                Assert.True(repo.isCompanyDatabaseInUse("1001"));
            }
            finally
            {
                Directory.Delete(dataPath, true);
            }
        }

        private static byte[] ldbEntry(string machine)
        {
            var entry = new byte[64];
            System.Text.Encoding.ASCII.GetBytes(machine).CopyTo(entry, 0);
            System.Text.Encoding.ASCII.GetBytes("Admin").CopyTo(entry, 32);
            return entry;
        }

        [Fact]
        public void ValidateSqlCredentials_UnreachableServer_GivesMessage()
        {
            ICommonRepository common = new CommonRepository();
            Assert.False(common.ValidateSqlCredentials("sa", "x", "127.0.0.1", "1", out string err));
            Assert.NotEmpty(err);
        }
    }
}
