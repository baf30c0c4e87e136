using Infrastructure.Database.DatabaseContext;
using Controller.Interfaces;
using Controller.Registry;
using Infrastructure.Repositories.EF;
using Infrastructure.Repositories.Common;
using System.Linq;
using Domain.Enums;
using Domain.Users.Core;
using Domain.Users.Policies;

namespace Infrastructure.Initializer
{
    /// <summary>
    /// Runs one-time setup of the infrastructure layer under _lockObject.
    /// </summary>
    public static partial class InfrastructureInitializer
    {
        private static readonly object _lockObject = new object();
        /// <summary>
        /// True once initialization has run.
        /// </summary>
        public static bool initialized = false;

        /// <summary>
        /// Registers the repositories in ServiceRegistry: the common repository always, the company
        /// repository with registerCompReg. For an opened company (neither registerCompReg nor
        /// commonRepOnly) it points the contexts and the engine objects at the company compCode and
        /// year fy and registers every repository of that database's context; the other two calls
        /// (made at start-up and again by screens such as backup while a company is open) leave the
        /// open company as it is.
        /// </summary>
        public static void Initialize(bool registerCompReg, bool isSqlDb, string compCode, int fy, string accessDbPath, bool commonRepOnly)
        {
            lock (_lockObject)
            {
                ServiceRegistry.Register<ICommonRepository>(new CommonRepository());
                ServiceRegistry.Register<IDataConversionService>(new DataConversionService());
                if (registerCompReg)
                    ServiceRegistry.Register<ICompanyRepository>(new CompanyRepository());
                if (registerCompReg || commonRepOnly)
                {
                    initialized = true;
                    return;
                }
                ContextFactory.Configure(isSqlDb, compCode, fy, accessDbPath);
                // The engine objects open the same company and year.
                Controller.BusyObjects.BusyObj.compCode = compCode;
                Controller.BusyObjects.BusyObj.isSqlDb = isSqlDb;
                Controller.BusyObjects.BusyObj.fy = fy;
                Controller.BusyObjects.BusyObj.accessDbPath = accessDbPath;
                RegisterRepositories(ContextFactory.GetDbContext());
                initialized = true;
            }
        }

        /// <summary>
        /// Registers every repository of a company database on the given context.
        /// </summary>
        public static void RegisterRepositories(IMasterDbContext context)
        {
            ServiceRegistry.Register<IConnectionInfoProvider>(new ConnectionInfoProvider());
            ServiceRegistry.Register<IDbContextBatchController>(new DbContextBatchController(context));
            // Its members not written yet refuse with NotSupportedException (MasterServiceRepository.Pending.cs).
            var masterServiceRepository = new MasterServiceRepository(context);
            ServiceRegistry.Register<IMasterServiceRepository>(masterServiceRepository);
            handEngineProgramData(context, masterServiceRepository);
            handEngineJobData(context, masterServiceRepository);
            // The short-master and bill-by-bill screens ask the registry for the service itself.
            ServiceRegistry.Register<Controller.Services.MasterService>(new Controller.Services.MasterService(masterServiceRepository));
            // Likewise PrintRepository.Pending.cs.
            ServiceRegistry.Register<IPrintRepository>(new PrintRepository(context, masterServiceRepository));
            // The serial-no. print settings screen asks the registry for the printing service itself.
            ServiceRegistry.Register<Controller.Printing.Services.PrintingService>(new Controller.Printing.Services.PrintingService());
            // Likewise InvoiceRepository.Pending.cs.
            ServiceRegistry.Register<IInvoiceRepository>(new InvoiceRepository(context));
            // Likewise GSTRepository.Pending.cs.
            var gstRepository = new GSTRepository(context, masterServiceRepository, new AccountRepository(context));
            ServiceRegistry.Register<IGSTRepository>(gstRepository);
            // The GST return files the engine is handed go into this company's data (the engine's stand-in hands them on).
            BusyEngine.BM2L.CFixedInterface1.GSTReturnFileStore = gstRepository.saveGSTReturnFile;
            ServiceRegistry.Register<IImageRepository>(new ImageRepository(context));
            ServiceRegistry.Register<IUserControlRepository>(new UserControlRepository(context));
            // The favourites (FavoritesService) are kept through it.
            ServiceRegistry.Register<IUserControlService>(new Controller.Services.UserControlService());
            ServiceRegistry.Register<IUserLogRepository>(new UserLogRepository(context));
            ServiceRegistry.Register<IUserRepository>(new UserRepository(context));
            ServiceRegistry.Register<IDashboardCacheRepository>(new DashboardCacheRepository(context));
            ServiceRegistry.Register<IDashboardRepository>(new DashboardRepository(context));
            ServiceRegistry.Register<ICountryRepository>(new CountryRepository(context));
            ServiceRegistry.Register<IImportExcelConfigRepository>(new ImportExcelConfigRepository(context));
            ServiceRegistry.Register<ISmsApiConfigRepository>(new SmsApiConfigRepository(context));
            ServiceRegistry.Register<IMCMastRepository>(new MCMastRepository(context));
            ServiceRegistry.Register<ISTPTMastRepository>(new STPTMastRepository(context));
            ServiceRegistry.Register<ITaxCategoryRepository>(new TaxCategoryRepository(context));
            ServiceRegistry.Register<IUnitMastRepository>(new UnitMastRepository(context));
            ServiceRegistry.Register<IBrokerMastRepository>(new BrokerMastRepository(context));
            ServiceRegistry.Register<IDSMastRepository>(new DSMastRepository(context));
            ServiceRegistry.Register<ICCMastRepository>(new CCMastRepository(context));
            ServiceRegistry.Register<IGroupRepository>(new GroupRepository(context));
            ServiceRegistry.Register<IBranchRepository>(new BranchRepository(context));
            ServiceRegistry.Register<IWarningAlarmRepository>(new WarningAlarmRepository(context));
            ServiceRegistry.Register<IFAQGroupRepository>(new FAQGroupRepository(context));
            ServiceRegistry.Register<IBackupLogRepository>(new BackupLogRepository(context));
            ServiceRegistry.Register<IVoucherNumberingRepository>(new VoucherNumberingRepository(context));
            ServiceRegistry.Register<IMastConfigRepository>(new MastConfigRepository(context));
            ServiceRegistry.Register<IPartyOpStockRepository>(new PartyOpStockRepository(context));
            ServiceRegistry.Register<IBCNAutoStructRepository>(new BCNAutoStructRepository(context));
            ServiceRegistry.Register<IFreezingRepository>(new FreezingRepository(context));
            ServiceRegistry.Register<IBSMastRepository>(new BSMastRepository(context));
            ServiceRegistry.Register<ICloudSyncRepository>(new CloudSyncRepository(context));
            ServiceRegistry.Register<IAILogInfoRepository>(new AILogInfoRepository(context));
            ServiceRegistry.Register<IItemRepository>(new ItemRepository(context));
            ServiceRegistry.Register<IAccountRepository>(new AccountRepository(context));
            ServiceRegistry.Register<ISchemeMastRepository>(new SchemeMastRepository(context));
            ServiceRegistry.Register<ITDSMastRepository>(new TDSMastRepository(context));
            ServiceRegistry.Register<IBranchSyncRepository>(new BranchSyncRepository(context));
            ServiceRegistry.Register<IBankFeedRepository>(new BankFeedRepository(context));
            ServiceRegistry.Register<IShortMasterRepository>(new ShortMasterRepository(context));
            ServiceRegistry.Register<IUserPref1Repository>(new UserPref1Repository(context));
            ServiceRegistry.Register<IMastListingRepository>(new MastListingRepository(context));
            ServiceRegistry.Register<IVchListingRepository>(new VchListingRepository(context));
            ServiceRegistry.Register<Controller.Printing.Barcode_Printing.Interfaces.IBarCodeRepository>(new BarCodeRepository(context));
            ServiceRegistry.Register<ISearchPartyRepository>(new SearchPartyRepository(context));
            ServiceRegistry.Register<ITransporterRepository>(new TransporterRepository(context, ServiceRegistry.IsRegistered<IInvoiceRepository>() ? ServiceRegistry.Resolve<IInvoiceRepository>() : null));
            ServiceRegistry.Register<ITranServicesRepository>(new TranServicesRepository(context));
            ServiceRegistry.Register<IOpeningRefRepository>(new OpeningRefRepository(context));
            ServiceRegistry.Register<IGSTAdvanceRepository>(new GSTAdvanceRepository(context));
            ServiceRegistry.Register<IListingFiltersRepository>(new ListingFiltersRepository(context));
            ServiceRegistry.Register<IDataSyncQueueRepository>(new DataSyncQueueRepository(context));
            ServiceRegistry.Register<IDataSyncBORepository>(new DataSyncBORepository(context));
            ServiceRegistry.Register<IHeadOfficeSyncConfigRepository>(new HeadOfficeSyncConfigRepository(context));
            // The head office sync engine reads the DataSync queue repository above from the registry.
            ServiceRegistry.Register<IDataSyncEngine>(new Controller.Services.HoDataSyncEngine());
            // Likewise DataSyncBOCountRepository.Pending.cs.
            ServiceRegistry.Register<IDataSyncBOCountRepository>(new DataSyncBOCountRepository(context));
            var bankRecoExportRepository = new BankRecoExportRepository(context);
            ServiceRegistry.Register<IBankRecoExportRepository>(bankRecoExportRepository);
            // The clearing dates of bank entries the engine is handed (FrmClrDate) go into this company's data the same way.
            BusyEngine.BM2L.CFixedInterface1.ClearingDateStore = bankRecoExportRepository.updateClearingDate;
            ServiceRegistry.Register<IBankRecoLineRepository>(new BankRecoLineRepository(context));
            ServiceRegistry.Register<ITDSRepository>(new TDSRepository(context));
            ServiceRegistry.Register<ITDSService>(new Controller.Services.TDSService());
            ServiceRegistry.Register<IITCPendingRepository>(new ITCPendingRepository(context));
            ServiceRegistry.Register<IVchSeriesConfigRepository>(new VchSeriesConfigRepository(context, ServiceRegistry.IsRegistered<IMasterServiceRepository>() ? ServiceRegistry.Resolve<IMasterServiceRepository>() : null));
            // Resolves the invoice, branch sync, DataSync queue and voucher numbering repositories above.
            ServiceRegistry.Register<IReceiveDataFromBoServices>(new Controller.Services.ReceiveDataFromBoServices());
        }

        /// <summary>
        /// Hands the engine's stand-in the readers of what the program keeps for this company and its user (the engine
        /// reads them from the open company's data): settings, years, masters, counts, the user's rights, the data sync of
        /// clearing dates, and the company's tables and size.
        /// </summary>
        private static void handEngineProgramData(IMasterDbContext context, MasterServiceRepository masters)
        {
            BusyEngine.ProgramData.CompanySetting = name => name switch
            {
                "IntelliSenseType" => Controller.Constants.CompanyConfig.intelliSenseType,
                "CurDecimal" => Controller.Constants.CompSettings.CurDecimal,
                "QtyDecimal" => Controller.Constants.CompSettings.QtyDecimal,
                "MCAtItemLevel" => (object)Controller.Constants.CompSettings.MCAtItemLevel,
                _ => null
            };
            BusyEngine.ProgramData.FinancialYearExists = ContextFactory.FinancialYearAvailable;
            BusyEngine.ProgramData.OpenFinancialYear = () => ContextFactory.fy;
            BusyEngine.ProgramData.CompanyYears = code => new CompanyRepository().getAllFinYears("", code).Select(int.Parse);
            BusyEngine.ProgramData.MasterNameOrAliasExists = (type, name, code) => masters.nameOrAliasExists(type, name, code);
            BusyEngine.ProgramData.MasterName = masters.getMasterName;
            BusyEngine.ProgramData.MasterCode = masters.getMasterCode;
            BusyEngine.ProgramData.RegenHelp1 = masterType => Infrastructure.Repositories.EF.Helpers.Help1Store.Regen(context, masterType);
            BusyEngine.ProgramData.MastersCount = () => context.Master1Set.LongCount();
            BusyEngine.ProgramData.VouchersCount = () => context.Tran1Set.LongCount();
            BusyEngine.ProgramData.VoucherRight = (vchType, action) => (action == 1 ? VoucherPolicy.canCreate(vchType) : action == 2 ? VoucherPolicy.canModify(vchType)
                : action == 3 ? VoucherPolicy.canDelete(vchType) : VoucherPolicy.canList(vchType))();
            // Master/voucher approval binds only a user who is not one of its approvers while the company keeps approvals.
            BusyEngine.ProgramData.CanChangeFYForApproval = () => !Controller.Constants.CompSettings.EnableAuthorisation || UserPolicy.isSuperUser()()
                || UserPolicy.isNoUserExists()() || masters.isUserAuthorisedForAnyApproval(Controller.Constants.GlobalVars.currUser);
            BusyEngine.ProgramData.CanConfigureGST = () => UserPolicy.isSuperUser()() || UserPolicy.isNoUserExists()()
                || UserSession.userContext?.configs?.get((int)ConfigurationItem.FEATURE_OPTION_GST_VAT).canView == true;
            // A voucher series belongs to the branch its master names; the data sync of clearing dates follows the
            // configuration the branch keeps from its head office (branch 0) or the head office's of the branch.
            BusyEngine.ProgramData.SeriesBranch = code => context.Master1Set.Where(m => m.MasterType == Controller.Constants.MasterConstants.SERIES_MAST && m.Code == code)
                .Select(m => m.BranchCode).FirstOrDefault() ?? 0;
            BusyEngine.ProgramData.BankRecoSynced = branch => branch == 0
                ? ServiceRegistry.Resolve<IReceiveDataFromBoServices>().GetBranchSyncConfig(0)?.BankReconciliation?.UpdateInHO == true
                : new HeadOfficeSyncConfigRepository(context).LoadBranchHOConfig(branch, out var config, out _, out _, out _) && config?.BankReconciliation?.UpdateInBO == true;
            BusyEngine.ProgramData.QueueBankReco = (recType, branch, vchType, series, vchNo, bank)
                => new Controller.Services.DataSyncBulkBankRecoWriter().QueueEntry((SyncRecordType)recType, branch, vchType, series, vchNo, bank);
            BusyEngine.ProgramData.ImagePathShownOnline = () => Controller.Constants.GlobalVars.ImagePathToBeShownInBONL;
            BusyEngine.ProgramData.CompanyTables = MasterDbContext.ModelTables;
            BusyEngine.ProgramData.YearDataSize = new CompanyRepository().getYearDataSizeBytes;
        }
    }
}
