// The engine's answers the program's own flows rest on, worked out from what the program keeps for the company and
// its user (handed to the engine by InfrastructureInitializer), called as the screens call them.
using System;
using System.Collections.Generic;
using System.IO;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Domain.Enums;
using Domain.Users.Core;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Initializer;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Controller
{
    [Collection("ContextFactory")]
    public class EngineAnswersFromProgramDataTests : IDisposable
    {
        private readonly InMemoryMasterDbContext db = new InMemoryMasterDbContext();
        private readonly bool savedAuthorisation = CompSettings.EnableAuthorisation;
        private readonly string savedUser = GlobalVars.currUser;

        public EngineAnswersFromProgramDataTests()
        {
            db.Master1Set.Add(new Master1Entity { Code = 201, MasterType = 11, Name = "Main Store" });
            db.Master1Set.Add(new Master1Entity { Code = 301, MasterType = 24, Name = "Delhi Branch", Alias = "DLB" });
            db.Master1Set.Add(new Master1Entity { Code = 401, MasterType = 24, Name = "Flat 10%" });
            InfrastructureInitializer.RegisterRepositories(db);
        }

        public void Dispose()
        {
            UserSession.clear();
            CompSettings.EnableAuthorisation = savedAuthorisation;
            GlobalVars.currUser = savedUser;
            DbContextLifecycle.OpenFormLoadScopeFactory = null;
            DbContextLifecycle.OpenFinancialYearScopeFactory = null;
            DbContextLifecycle.FinancialYearAvailableCheck = null;
        }

        [Fact]
        public void NewBranchName_Taken_ExistingNameOrAlias_Refused()
        {
            // As frmVchSeriesViewModel.validBranchName asks before a branch is saved.
            string err = "";
            Assert.True((bool)BusyObj.ms.ValidMasterName(24, "Pune Branch", "", 1, 0, ref err), err);
            Assert.False((bool)BusyObj.ms.ValidMasterName(24, "delhi branch", "", 1, 0, ref err));
            Assert.Contains("already exists", err);
            Assert.False((bool)BusyObj.ms.ValidMasterName(24, "DLB", "", 1, 0, ref err));
            Assert.False((bool)BusyObj.ms.ValidMasterName(24, " ", "", 1, 0, ref err));
            // Modifying the branch itself keeps its name.
            Assert.True((bool)BusyObj.ms.ValidMasterName(24, "Delhi Branch", "", 2, 301, ref err), err);
        }

        [Fact]
        public void MasterRanges_NameAndNumber_RoundTrip()
        {
            var names = new HashSet<string>();
            for (int range = 1; range <= 4; range++)
            {
                string name = OtherServices.masterRange2Name(range);
                Assert.True(names.Add(name) && name.Length > 0);
                Assert.Equal(range, OtherServices.name2MasterRange(name));
            }
            Assert.Equal(0, OtherServices.name2MasterRange(""));
        }

        [Fact]
        public void ChangeFY_NewYearDates_ExistingYears_AndCounts()
        {
            // As ChangeFYViewModel and TopBarViewModel work out the new year's dates.
            DateTime start = DateTime.MinValue, end = DateTime.MinValue;
            BusyObj.cl.GetStartDateEndDateFromYearMonth((short)2026, (short)4, ref start, ref end, (short)1);
            Assert.Equal((new DateTime(2026, 4, 1), new DateTime(2027, 3, 31)), (start, end));

            string dataPath = Path.Combine(Path.GetTempPath(), "fy-" + Guid.NewGuid().ToString("N"));
            var savedOpen = ContextFactory.openAccessFile;
            int savedProvider = GlobalVars.provider;
            string savedDataPath = GlobalVars.dataPath;
            try
            {
                GlobalVars.provider = Provider.access;
                GlobalVars.dataPath = dataPath;
                ContextFactory.openAccessFile = path => db;
                InfrastructureInitializer.Initialize(false, false, "0001", 2025, dataPath, false);
                Directory.CreateDirectory(ContextFactory.GetAccessCompanyFolder(dataPath, "0001"));
                File.WriteAllText(ContextFactory.GetAccessFilePath("0001", 2025), "");

                Assert.False((bool)BusyObj.os.FinYrExist((short)2026));
                Assert.False((bool)BusyObj.dataManager.NextYearExist);
                File.WriteAllText(ContextFactory.GetAccessFilePath("0001", 2026), "");
                Assert.Equal(ContextFactory.FinancialYearAvailable(2026), (bool)BusyObj.os.FinYrExist((short)2026));
                Assert.True((bool)BusyObj.dataManager.NextYearExist);
                Assert.False((bool)BusyObj.fi1.FinYrExist(2024));

                // SelectCompanyViewModel.reindexCompany reads the years 1..Count.
                dynamic years = BusyObj.fi1.GetAllFinYearsOfSpecificCompCode("0001");
                Assert.Equal(2, (int)years.Count);
                Assert.Equal(new[] { 2025, 2026 }, new[] { (int)years[1], (int)years[2] });

                // FrmUploadMobileDataViewModel's counts of what the company holds.
                Assert.Equal(3L, (long)BusyObj.cPWE.GetTotalMastersCount());
                Assert.Equal(0L, (long)BusyObj.cPWE.GetTotalVchCount());
            }
            finally
            {
                ContextFactory.openAccessFile = savedOpen;
                GlobalVars.provider = savedProvider;
                GlobalVars.dataPath = savedDataPath;
                Directory.Delete(dataPath, true);
            }
        }

        [Fact]
        public void SingleGodownImport_FindsTheMainStoreByCode()
        {
            // ImportWarehouseOpStockViewModel: rows go to the main store (201) when there is one godown.
            Assert.Equal("Main Store", (string)new CommonServices().getBusyObjFI().MasterCode2Name(201, (short)11));
            Assert.Equal("", (string)new CommonServices().getBusyObjFI().MasterCode2Name(999, (short)11));
        }

        [Fact]
        public void UserRights_VoucherTypeChange_FYForApproval_GSTConfiguration()
        {
            var profile = new UserProfileEntity { userId = 7, userName = "CLERK" };
            var vouchers = new List<UserMastVchPermissionsEntity>
            {
                new UserMastVchPermissionsEntity { recordType = EntityType.VOUCHER, entityType = 9, canCreate = true, canList = true },
                new UserMastVchPermissionsEntity { recordType = EntityType.VOUCHER, entityType = 2, canList = true }
            };
            UserSession.initialize(UserContextBuilder.build(profile, null, vouchers, null, null, null, null, null, true));
            GlobalVars.currUser = "CLERK";

            // FrmGetVchType1ViewModel offers a type only when the user may add and reach it.
            Assert.True((bool)BusyObj.cl.UserHaveAccess2VoucherAction(9, (short)1) && (bool)BusyObj.cl.UserHaveAccess2Voucher(9));
            Assert.False((bool)BusyObj.cl.UserHaveAccess2VoucherAction(2, (short)1));
            Assert.True((bool)BusyObj.cl.UserHaveAccess2Voucher(2));

            // TopBarViewModel: with approvals kept, only an approver may change the year.
            Assert.True((bool)BusyObj.os.CanUserChangeFYForApproval());
            CompSettings.EnableAuthorisation = true;
            Assert.False((bool)BusyObj.os.CanUserChangeFYForApproval());
            ServiceRegistry.Resolve<IMasterServiceRepository>().saveAuthorisationData(
                new List<AuthorisationRowDTO> { new AuthorisationRowDTO { Type = 9, Users = new List<string> { "clerk" } } }, 1);
            Assert.True((bool)BusyObj.os.CanUserChangeFYForApproval());

            // SaveGSTR2AViewModel: "Configure GST now?" opens the page for a user with the GST/VAT configuration right.
            Assert.False((bool)BusyObj.fi1.ChkUserRightsForGSTConfiguration);
            var configs = new List<UserReportsNConfigRightsEntity>
            {
                new UserReportsNConfigRightsEntity { recordType = EntityType.CONFIGURATION, entityType = (int)ConfigurationItem.FEATURE_OPTION_GST_VAT, canView = true }
            };
            UserSession.initialize(UserContextBuilder.build(profile, null, vouchers, configs, null, null, null, null, true));
            Assert.True((bool)BusyObj.fi1.ChkUserRightsForGSTConfiguration);
        }

        [Fact]
        public void ClearingDate_SyncedFromHeadOfficeToTheSeriesBranch_AndFromBranchToHeadOffice()
        {
            // A receipt of series 501 (Delhi Branch's) with an entry of bank 14, cleared as FrmClrDateViewModel.okExecute does.
            DateTime day = new DateTime(2025, 6, 10);
            db.Master1Set.Add(new Master1Entity { Code = 501, MasterType = MasterConstants.SERIES_MAST, Name = "Delhi", BranchCode = 301 });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 1, VchType = 14, VchSeriesCode = 501, VchNo = "R-1", Date = day });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 1, RecType = VoucherConstants.T2_ACC_DATA, SrNo = 1, MasterCode1 = 14, Date = day });
            dynamic fi = BusyObj.fi1;
            fi.UpdateClearingDate(day.AddDays(3), 1, 14, 1, (short)14, 14, false, 0, "R-1");
            var queue = ServiceRegistry.Resolve<IDataSyncQueueRepository>();

            // Head office: the series' branch takes the date once its configuration says so.
            int brCode = (int)(long)fi.GetBranchForVSCode(501);
            Assert.Equal(301, brCode);
            Assert.False((bool)BusyObj.ms.GetBranchMastData(brCode).UpdateBankRecoInBO);
            var config = new HoBoSyncConfigDTO();
            config.BankReconciliation.UpdateInBO = true;
            ServiceRegistry.Resolve<IHeadOfficeSyncConfigRepository>().SaveBranchHOConfig(301, config, null, null, 0, out _, out _);
            dynamic boObj = BusyObj.ms.GetBranchMastData(brCode);
            Assert.True((bool)boObj.UpdateBankRecoInBO);
            Assert.True((bool)fi.SendBankRecoEntries2BO((short)7, (short)14, (short)14, 501, day, "R-1", 1, 14, 14, false, day.AddDays(3), (int)(long)boObj.TmpCode));
            var sent = queue.GetDataSyncDetail(301, SyncEntityKind.Voucher, 1, SyncRecordType.HoToBoBankReco);
            Assert.Equal(day.AddDays(3), Newtonsoft.Json.JsonConvert.DeserializeObject<BankRecoSendRowDTO>(sent[0].Payload).BalPaidInDate);

            // Branch 301: sent to its head office (queued under 0, as the bulk re-queue does) when the configuration it keeps says so.
            Assert.False((bool)fi.CheckFromBOControlsForBankRecoInHOFlag);
            config.BankReconciliation.UpdateInHO = true;
            DataSyncBOConfigService.SaveSilentHOOfflineConfig(true, BOOfflineConfigCodec.Serialize(config));
            DataSyncBOConfigService.SaveCentralServerConfig(new CentralServerConfigDTO { BranchCode = "Delhi Branch" });
            Assert.True((bool)fi.CheckFromBOControlsForBankRecoInHOFlag);
            Assert.True((bool)fi.SaveBankRecoEntriesInDataSync((short)8, (short)14, (short)14, 501, day, "R-1", 1, 14, 14, false, day.AddDays(3)));
            Assert.Single(queue.GetDataSyncDetail(0, SyncEntityKind.Voucher, 1, SyncRecordType.BoToHoBankReco));

            // An entry taken off, or of an account the voucher has none of, is not sent.
            fi.UpdateClearingDate(0d, 1, 14, 1, (short)14, 14, false, 0, "R-1");
            Assert.False((bool)fi.SaveBankRecoEntriesInDataSync((short)8, (short)14, (short)14, 501, day, "R-1", 1, 14, 14, false, 0d));
            Assert.False((bool)fi.SendBankRecoEntries2BO((short)7, (short)14, (short)14, 501, day, "R-1", 1, 10, 14, false, day, 301));
        }

        [Fact]
        public void UploadMobileData_TablesAndSizeOfTheYear_OnlineLogoPath()
        {
            // FrmUploadMobileDataViewModel.SetInputControls: the tables to dump and the open year's data size.
            dynamic os1 = BusyObj.createObject("BMExt.COtherServices1");
            Assert.Equal(MasterDbContext.ModelTables().Count, (int)os1.GetTableColForBulkTableDump().Count);
            Assert.Contains("Master1", (IEnumerable<object>)System.Linq.Enumerable.Cast<object>(os1.GetTableColForBulkTableDump()));
            string dataPath = Path.Combine(Path.GetTempPath(), "size-" + Guid.NewGuid().ToString("N"));
            var savedOpen = ContextFactory.openAccessFile;
            int savedProvider = GlobalVars.provider;
            try
            {
                GlobalVars.provider = Provider.access;
                ContextFactory.openAccessFile = path => db;
                InfrastructureInitializer.Initialize(false, false, "0001", 2025, dataPath, false);
                Directory.CreateDirectory(ContextFactory.GetAccessCompanyFolder(dataPath, "0001"));
                File.WriteAllBytes(ContextFactory.GetAccessFilePath("0001", 2025), new byte[3 << 20]);
                File.WriteAllBytes(ContextFactory.GetAccessFilePath("0001", 2024), new byte[5 << 20]);
                Assert.Equal(3.0, (double)os1.GetCompanySizeforCurYr("0001") / 1048576);
            }
            finally
            {
                ContextFactory.openAccessFile = savedOpen;
                GlobalVars.provider = savedProvider;
                Directory.Delete(dataPath, true);
            }

            // frmBDEPChangeForCSViewModel (online mode): the logo shown under the start path is the file under the program's folder.
            bool savedOnline = GlobalVars.BusyOnline;
            string savedShown = GlobalVars.ImagePathToBeShownInBONL;
            try
            {
                GlobalVars.BusyOnline = true;
                GlobalVars.ImagePathToBeShownInBONL = "/BusyOnline";
                string shown = Path.Combine((string)BusyObj.fi1.GetImagePathToBeShownInBONL(), "logo.png");
                Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logo.png"), CommonFnc.GetActualImageFileNameBONL(shown));
            }
            finally
            {
                GlobalVars.BusyOnline = savedOnline;
                GlobalVars.ImagePathToBeShownInBONL = savedShown;
            }
        }

        [Fact]
        public void EngineOwnWork_EWayBillAndEInvoiceJSON_PIRDataSync_ImportFieldLists_SayTheEngineIsNotAvailable()
        {
            // frmGetTransportDetViewModel logs it; frmPIRXMLViewModel and the import screens show or skip it.
            dynamic ts = BusyObj.createObject("BMExt.CTranServices");
            dynamic sync = BusyObj.createObject("BM2L.CDataSyncNew");
            object pr = null;
            Assert.True(BusyObj.initCom(ref pr, "BM2L.CPRScripts"));
            bool found = false;
            string err = "";
            var calls = new List<Action>
            {
                () => ts.GetEWayBillJSON(1, "EWB-1", DateTime.Today),
                () => ts.GetEInvJSON(1, "IRN", "ACK", DateTime.Today, "", "", "EWB-1", DateTime.Today, false),
                () => { sync.SyncStart = false; sync.Connect2Server(); },
                () => { sync.RecType = 51; sync.ExportPIRData2XML(1, 9, 0L, false, ref found); },
                () => sync.GetSyncPIRXMLColFromHO(9, 51, ref err),
                () => ((dynamic)pr).GetPRFieldNamesForImport(206, 2, true),
                () => ((dynamic)pr).GenPRFieldsArr(259, 2)
            };
            foreach (var call in calls)
                Assert.Equal("The accounting engine is not available.", Assert.Throws<System.Runtime.InteropServices.COMException>(call).Message);
        }

        [Fact]
        public void CompanyReload_AfterSync_BindsAndReturnsNoMessage()
        {
            // frmDataSyncBOViewModel / frmConfigDataSyncBOViewModel reload the company after a sync.
            string loadErr = null;
            BusyObj.comp.load(out loadErr);
            Assert.Equal("", loadErr);
        }
    }
}
