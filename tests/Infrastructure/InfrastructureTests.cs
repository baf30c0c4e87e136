using System;
using System.Linq;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Initializer;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    /// <summary>
    /// These tests set process-wide state (ContextFactory, the DbContextLifecycle hooks, ServiceRegistry),
    /// so they run alone and put the hooks back afterwards.
    /// </summary>
    [CollectionDefinition("ContextFactory", DisableParallelization = true)]
    public class ContextFactoryCollection
    {
    }

    [Collection("ContextFactory")]
    public class InitializerTests : IDisposable
    {
        public void Dispose()
        {
            global::Controller.Registry.DbContextLifecycle.OpenFormLoadScopeFactory = null;
            global::Controller.Registry.DbContextLifecycle.OpenFinancialYearScopeFactory = null;
            global::Controller.Registry.DbContextLifecycle.FinancialYearAvailableCheck = null;
            ContextFactory.SetThreadDbContext(null);
        }

        [Fact]
        public void Initialize_RegistersRepositoriesOnTheCompanyContext()
        {
            InfrastructureInitializer.Initialize(false, true, "T001", 2025, "", false);

            Assert.True(InfrastructureInitializer.initialized);
            Assert.IsType<SqlServerDbContext>(ContextFactory.GetDbContext());
            Assert.IsType<ImageRepository>(ServiceRegistry.Resolve<IImageRepository>());
            Assert.IsType<UserControlRepository>(ServiceRegistry.Resolve<IUserControlRepository>());
            Assert.IsType<UserLogRepository>(ServiceRegistry.Resolve<IUserLogRepository>());
            Assert.IsType<UserRepository>(ServiceRegistry.Resolve<IUserRepository>());
            Assert.IsType<DashboardCacheRepository>(ServiceRegistry.Resolve<IDashboardCacheRepository>());
            Assert.IsType<CountryRepository>(ServiceRegistry.Resolve<ICountryRepository>());
            Assert.IsType<ImportExcelConfigRepository>(ServiceRegistry.Resolve<IImportExcelConfigRepository>());
            Assert.IsType<SmsApiConfigRepository>(ServiceRegistry.Resolve<ISmsApiConfigRepository>());
            Assert.Equal("T001", global::Controller.BusyObjects.BusyObj.compCode);
            Assert.NotNull(ServiceRegistry.Resolve<IUnitMastRepository>());
            Assert.NotNull(ServiceRegistry.Resolve<IGroupRepository>());
            Assert.NotNull(ServiceRegistry.Resolve<IVoucherNumberingRepository>());
            Assert.NotNull(ServiceRegistry.Resolve<IMastConfigRepository>());
            Assert.NotNull(ServiceRegistry.Resolve<IPartyOpStockRepository>());
            Assert.NotNull(ServiceRegistry.Resolve<IBCNAutoStructRepository>());
            Assert.NotNull(ServiceRegistry.Resolve<IBackupLogRepository>());
            Assert.NotNull(ServiceRegistry.Resolve<IBSMastRepository>());
            Assert.NotNull(ServiceRegistry.Resolve<IDbContextBatchController>());
            Assert.IsType<SchemeMastRepository>(ServiceRegistry.Resolve<ISchemeMastRepository>());
            Assert.IsType<TDSMastRepository>(ServiceRegistry.Resolve<ITDSMastRepository>());
            Assert.IsType<BranchSyncRepository>(ServiceRegistry.Resolve<IBranchSyncRepository>());
            Assert.IsType<BankFeedRepository>(ServiceRegistry.Resolve<IBankFeedRepository>());
            Assert.IsType<ShortMasterRepository>(ServiceRegistry.Resolve<IShortMasterRepository>());
            Assert.IsType<UserPref1Repository>(ServiceRegistry.Resolve<IUserPref1Repository>());
            Assert.IsType<MastListingRepository>(ServiceRegistry.Resolve<IMastListingRepository>());
            Assert.IsType<BarCodeRepository>(ServiceRegistry.Resolve<global::Controller.Printing.Barcode_Printing.Interfaces.IBarCodeRepository>());
            Assert.IsType<SearchPartyRepository>(ServiceRegistry.Resolve<ISearchPartyRepository>());
            Assert.IsType<TransporterRepository>(ServiceRegistry.Resolve<ITransporterRepository>());
            Assert.IsType<TranServicesRepository>(ServiceRegistry.Resolve<ITranServicesRepository>());
            Assert.IsType<OpeningRefRepository>(ServiceRegistry.Resolve<IOpeningRefRepository>());
            Assert.IsType<GSTAdvanceRepository>(ServiceRegistry.Resolve<IGSTAdvanceRepository>());
            Assert.IsType<ListingFiltersRepository>(ServiceRegistry.Resolve<IListingFiltersRepository>());
            Assert.IsType<DataSyncQueueRepository>(ServiceRegistry.Resolve<IDataSyncQueueRepository>());
            Assert.IsType<DataSyncBORepository>(ServiceRegistry.Resolve<IDataSyncBORepository>());
            Assert.IsType<BankRecoExportRepository>(ServiceRegistry.Resolve<IBankRecoExportRepository>());
            Assert.IsType<MasterServiceRepository>(ServiceRegistry.Resolve<IMasterServiceRepository>());
            Assert.IsType<PrintRepository>(ServiceRegistry.Resolve<IPrintRepository>());
            Assert.IsType<GSTRepository>(ServiceRegistry.Resolve<IGSTRepository>());
            Assert.IsType<InvoiceRepository>(ServiceRegistry.Resolve<IInvoiceRepository>());
            Assert.IsType<TDSRepository>(ServiceRegistry.Resolve<ITDSRepository>());
            Assert.IsType<DataSyncBOCountRepository>(ServiceRegistry.Resolve<IDataSyncBOCountRepository>());
            Assert.IsType<global::Controller.Services.HoDataSyncEngine>(ServiceRegistry.Resolve<IDataSyncEngine>());
            Assert.IsType<global::Controller.Services.ReceiveDataFromBoServices>(ServiceRegistry.Resolve<IReceiveDataFromBoServices>());
            Assert.IsType<HeadOfficeSyncConfigRepository>(ServiceRegistry.Resolve<IHeadOfficeSyncConfigRepository>());
            var conn = ServiceRegistry.Resolve<IConnectionInfoProvider>();
            Assert.False(conn.IsAccess);
            Assert.Contains("T001_2025", conn.GetCurrentFyConnectionString());
            Assert.Contains("T001_2024", conn.GetPreviousFyConnectionString());
        }

        [Fact]
        public void ContextFactory_NewCompanyDropsOldContext_ThreadContextWins()
        {
            ContextFactory.Configure(true, "T002", 2025, "");
            var first = ContextFactory.GetDbContext();
            Assert.Same(first, ContextFactory.GetDbContext());
            ContextFactory.Configure(true, "T003", 2025, "");
            Assert.NotSame(first, ContextFactory.GetDbContext());

            using (global::Controller.Registry.DbContextLifecycle.openFinancialYearScope(2024))
            {
                var yearCtx = (SqlServerDbContext)ContextFactory.GetDbContext();
                Assert.Contains("T003_2024", yearCtx.Database.Connection.ConnectionString);
            }
            Assert.Contains("T003_2025", ((SqlServerDbContext)ContextFactory.GetDbContext()).Database.Connection.ConnectionString);

            var mem = new InMemoryMasterDbContext();
            ContextFactory.SetThreadDbContext(mem);
            try { Assert.Same(mem, ContextFactory.GetDbContext()); }
            finally { ContextFactory.SetThreadDbContext(null); }
        }
    }

    public class UserRepositoriesTests
    {
        [Fact]
        public void UserControl_SaveRenameDelete()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new UserControlRepository(db);

            Assert.True(repo.Save(new UserControlEntity { Name = "M02-04-01", Description = "Data Freezing" }, out _));
            Assert.False(repo.Save(new UserControlEntity { Name = "M02-04-01" }, out string dupMsg));
            Assert.NotEmpty(dupMsg);
            Assert.True(repo.UpdateCaption("M02-04-01", "Freeze", out _));
            Assert.Equal("Freeze", repo.GetAll().Single().Description);
            Assert.False(repo.Delete("nope", out _));
            Assert.True(repo.Delete("M02-04-01", out _));
            Assert.Empty(repo.GetAll());
        }

        [Fact]
        public void UserLog_DeleteTillDate_KeepsLaterDays()
        {
            var db = new InMemoryMasterDbContext();
            db.BusyUserLogSet.Add(new BusyUserLogEntity { guid = "a", entrydate = new DateTime(2025, 1, 10, 18, 0, 0) });
            db.BusyUserLogSet.Add(new BusyUserLogEntity { guid = "b", entrydate = new DateTime(2025, 1, 11, 9, 0, 0) });
            var repo = new UserLogRepository(db);
            repo.writeUtilitiesLog("M02-04-01", "Full freeze removed");

            repo.deleteUserLogTillDate(new DateTime(2025, 1, 10), out string msg);

            Assert.Contains("1 ", msg);
            var left = db.BusyUserLogSet.ToList();
            Assert.Equal(2, left.Count);
            Assert.Contains(left, l => l.guid == "b");
            Assert.Contains(left, l => l.masterid == "M02-04-01" && l.changedprop == "Full freeze removed");
        }

        [Fact]
        public void BatchController_SavesOnlyAtOutermostCommit()
        {
            var db = new InMemoryMasterDbContext();
            var batch = new DbContextBatchController(db);
            batch.BeginBatch();
            batch.BeginBatch();
            batch.EndBatch(true);
            Assert.Equal(0, db.SaveCount);
            batch.EndBatch(true);
            Assert.Equal(1, db.SaveCount);
        }
    }
}
