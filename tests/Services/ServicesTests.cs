using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using CrossCutting.Configuration;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Newtonsoft.Json;
using Tests.Infrastructure;
using Xunit;
using static Tests.Services.LoopbackHttp;

namespace Tests.Services
{
    /// <summary>
    /// A repository interface answered by the test: each named method returns what its function gives
    /// for the call's arguments; every call is recorded as "name(arg, arg)".
    /// </summary>
    internal sealed class RepoDouble<T> : RealProxy
    {
        private readonly Dictionary<string, Func<object[], object>> answers = new Dictionary<string, Func<object[], object>>();
        public readonly List<string> Calls = new List<string>();

        public RepoDouble() : base(typeof(T)) { }

        public RepoDouble<T> On(string method, Func<object[], object> answer) { answers[method] = answer; return this; }

        public T Instance => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Calls.Add(call.MethodName + "(" + string.Join(", ", call.Args) + ")");
            if (!answers.TryGetValue(call.MethodName, out var answer))
                throw new NotSupportedException(call.MethodName);
            return new ReturnMessage(answer(call.Args), null, 0, call.LogicalCallContext, call);
        }
    }

    public class MasterAndGstinServiceTests
    {
        [Fact]
        public void ScreenArgumentOrderReachesTheRepositoryInItsOwnOrder()
        {
            var repo = new RepoDouble<IMasterServiceRepository>()
                .On("masterNameExists", a => (int)a[0] == 30 && (string)a[1] == "Festive")
                .On("getMasterName", a => "Branch " + a[0]);
            var service = new MasterService(repo.Instance);

            Assert.True(service.masterNameExists("Festive", 30));
            Assert.Equal("Branch 7", service.MasterCode2Name(7));
            Assert.Equal(new[] { "masterNameExists(30, Festive)", "getMasterName(7)" }, repo.Calls);
        }

        [Fact]
        public void SeriesListedWithUserRightsAreOnlyThoseTheUserMayUse()
        {
            var all = new List<VchSeriesIDDTO>
            {
                new VchSeriesIDDTO { TmpCode = 1, VchType = 9, SeriesName = "Main" },
                new VchSeriesIDDTO { TmpCode = 2, VchType = 9, SeriesName = "Branch" },
                new VchSeriesIDDTO { TmpCode = 3, VchType = 11, SeriesName = "Main" },
            };
            var repo = new RepoDouble<IMasterServiceRepository>()
                .On("loadAllVchSeries", a => a[0] == null ? all : all.FindAll(s => s.VchType == (int)a[0]))
                .On("getAllVchSeriesCodes", a => (int)a[0] == 9 ? new List<int> { 2 } : new List<int> { 3 });
            var service = new MasterService(repo.Instance);

            Assert.Equal(new[] { 2, 3 }, service.loadAllVchSeries(true, 0).Select(s => s.TmpCode));
            Assert.Equal(new[] { 1, 2 }, service.loadAllVchSeries(false, 9).Select(s => s.TmpCode));
        }

        [Fact]
        public void GstinIsActiveUnlessItsSavedStatusSaysOtherwiseOnTheDate()
        {
            var saved = new Dictionary<string, GSTStatusDetDTO>
            {
                ["27AAAAA0000A1Z5"] = new GSTStatusDetDTO { Status = "Active" },
                ["27BBBBB0000B1Z5"] = new GSTStatusDetDTO { Status = "Cancelled", CancellationDate_Dt = new DateTime(2025, 6, 1) },
            };
            var repo = new RepoDouble<IMasterServiceRepository>()
                .On("getGSTStatusDet", a => saved.TryGetValue((string)a[0], out var d) ? d : null);
            var service = new GSTINValidationService(repo.Instance);

            Assert.True(service.Check4ActiveGSTIN("27AAAAA0000A1Z5", false, new DateTime(2025, 7, 1), out string status));
            Assert.True(service.Check4ActiveGSTIN("29CCCCC0000C1Z5", false, new DateTime(2025, 7, 1), out status));
            Assert.True(service.Check4ActiveGSTIN("27BBBBB0000B1Z5", false, new DateTime(2025, 5, 31), out status));
            Assert.Equal("", status);
            Assert.False(service.Check4ActiveGSTIN("27BBBBB0000B1Z5", false, new DateTime(2025, 6, 1), out status));
            Assert.Equal("Cancelled", status);
        }
    }

    public class MasterValidatorServiceTests
    {
        [Fact]
        public void NameMustBeFreeUnlessItIsTheModifiedMastersOwn()
        {
            var repo = new RepoDouble<IMasterServiceRepository>()
                .On("nameOrAliasExists", a => (string)a[1] == "Ram");
            var validator = new MasterValidatorService(repo.Instance);

            Assert.True(validator.validateMasterName(19, "ram ", "Ram", 2, 0, out string msg, "Salesman Name"));
            Assert.Empty(repo.Calls);
            Assert.False(validator.validateMasterName(19, "Ram", "", 1, 0, out msg, "Salesman Name"));
            Assert.Equal("Salesman Name 'Ram' already exists.", msg);
            Assert.False(validator.validateMasterName(19, "  ", "", 1, 0, out msg, "Alias"));
            Assert.Equal("Alias can not be blank.", msg);
            Assert.True(validator.validateMasterName(19, "Shyam", "Ram", 2, 0, out msg));
        }

        [Fact]
        public void GstinNeedsItsFormatAndCheckCharacter()
        {
            var validator = new MasterValidatorService(null);
            Assert.True(validator.validateGstin("27AAPFU0939F1ZV", out _));
            Assert.True(validator.validateGstin("29aagcb7383j1z4", out _));
            Assert.False(validator.validateGstin("27AAPFU0939F1ZA", out string msg));
            Assert.Equal("Invalid GSTIN check digit.", msg);
            Assert.False(validator.validateGstin("27AAPFU0939F1Z", out msg));
            Assert.Equal("Invalid GSTIN format.", msg);
        }
    }

    public class MastConfigServiceTests
    {
        [Fact]
        public void ConfigScreenNamesMapToMasterTypesAndBack()
        {
            var service = new MastConfigService();
            Assert.Equal(11, service.MasterName2Type("warehouse"));
            Assert.Equal(0, service.MasterName2Type("Voucher"));
            Assert.Equal("Contact", service.MasterType2Name(service.MasterName2Type("Contact")));
            Assert.Equal("", service.MasterType2Name(999));
        }
    }

    [Collection("ApiBaseUrl")]
    public class GwsServiceTests
    {
        [Fact]
        public async Task GstinDetailsAreAskedOfGwsAndReadFromItsAnswer()
        {
            var listener = listen(out string url);
            string seen = null;
            var server = answer(listener, (req, sent) =>
            {
                seen = req.Url.PathAndQuery;
                return "{\"lgnm\":\"Legal " + req.QueryString["GSTIN"] + "\",\"tradeNam\":\"Trade\"}";
            });
            try
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", url);
                ApiConfig.initialize();
                var det = await new GWSService().GetGSTINDetailsForActivationAsync("07ABCDE1234F1Z5");
                await server;
                Assert.Equal("/GWSServices.ashx?SC=GSTINDET&GSTIN=07ABCDE1234F1Z5", seen);
                Assert.Equal("Legal 07ABCDE1234F1Z5", det.Lgnm);
                Assert.Equal("Trade", det.TradeNam);
            }
            finally
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", null);
                ApiConfig.initialize();
                listener.Close();
            }
        }
    }

    [Collection("ApiBaseUrl")]
    public class BwsServiceTests
    {
        [Fact]
        public async Task InternetIsAvailableOnlyWhenTheUtilityServiceAnswers()
        {
            var listener = listen(out string url);
            var server = answer(listener, (req, sent) => req.Url.AbsolutePath == "/GetMyIP.aspx" ? req.RemoteEndPoint.Address.ToString() : "");
            try
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", url);
                ApiConfig.initialize();
                Assert.True(await new BWSService().isInternetAvailable());
                await server;
                listener.Close();
                Assert.False(await BWSService.Instance.isInternetAvailable());
            }
            finally
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", null);
                ApiConfig.initialize();
                listener.Close();
            }
        }
    }

    public class CompanyServiceTests
    {
        [Fact]
        public void SavedCompanySettingsLoadBackIntoCompSettings()
        {
            string stored = null;
            var repo = new RepoDouble<ICompanyRepository>()
                .On("saveCompSettings", a => { stored = (string)a[0]; return true; })
                .On("loadCompSettings", a => stored)
                .On("loadVchAuditConfig", a => "");
            var service = new CompanyService(repo.Instance);
            int qty = CompSettings.QtyDecimal; bool alt = CompSettings.AlternateUnit; string addr = CompSettings.Address1;
            try
            {
                CompSettings.QtyDecimal = 3; CompSettings.AlternateUnit = true; CompSettings.Address1 = "Plot 4 & <Main> Rd";
                string msg = "";
                int raised = 0;
                Action onSaved = () => raised++;
                CompanyService.CompSettingsSaved += onSaved;
                try { Assert.True(service.saveCompSettings(ref msg)); }
                finally { CompanyService.CompSettingsSaved -= onSaved; }
                Assert.Equal(1, raised);
                CompSettings.QtyDecimal = 0; CompSettings.AlternateUnit = false; CompSettings.Address1 = "";
                service.loadCompSettings(false);
                Assert.Equal((3, true, "Plot 4 & <Main> Rd"), (CompSettings.QtyDecimal, CompSettings.AlternateUnit, CompSettings.Address1));
            }
            finally { CompSettings.QtyDecimal = qty; CompSettings.AlternateUnit = alt; CompSettings.Address1 = addr; }
        }
    }

    public class ShortMasterAndEWayBillTests
    {
        [Fact]
        public void FaqGroupNameMustBeFreeInItsMasterTypeUnlessUnchanged()
        {
            var repo = new RepoDouble<IFAQGroupRepository>()
                .On("faqGroupName2Code", a => (string)a[0] == "Billing" && (short)a[1] == 62 ? 7 : 0);
            var service = new FAQGroupService(repo.Instance);
            string err = "";
            Assert.False(service.validateFAQGroup(new FAQGroupDTO { Name = "Billing", MasterType = 62 }, 1, "", ref err));
            Assert.Equal("Name 'Billing' already exists.", err);
            Assert.True(service.validateFAQGroup(new FAQGroupDTO { Name = "billing", MasterType = 62 }, 2, "Billing", ref err));
            Assert.True(service.validateFAQGroup(new FAQGroupDTO { Name = "Billing", MasterType = 63 }, 1, "", ref err));
            Assert.False(service.validateFAQGroup(new FAQGroupDTO { Name = " ", MasterType = 62 }, 1, "", ref err));
        }

        [Fact]
        public void EWayBillCancellingNeedsGstIndiaEWayBillsAndARegularDealer()
        {
            bool gst = CompSettings.ApplicableGSTIndia, ewb = CompSettings.EWayBillReqd; int dealer = CompSettings.TypeOfDealer;
            try
            {
                CompSettings.ApplicableGSTIndia = true; CompSettings.EWayBillReqd = true; CompSettings.TypeOfDealer = 0;
                Assert.True(EWayBillCancelService.isFeatureEnabledForCompany());
                CompSettings.TypeOfDealer = 1;
                Assert.False(EWayBillCancelService.isFeatureEnabledForCompany());
                Assert.False(EWayBillCancelService.isFeatureAvailable());
            }
            finally { CompSettings.ApplicableGSTIndia = gst; CompSettings.EWayBillReqd = ewb; CompSettings.TypeOfDealer = dealer; }
            Assert.Equal("123456789012", EWayBillCancelService.normalizeEWayBillNo(" 1234 5678-9012 "));
        }
    }

    public class PrintingServiceTests
    {
        [Fact]
        public void FourAddressLinesPrintAsTwoSkippingBlanks()
        {
            global::Controller.Printing.Services.PrintingService.makeAddressIn2Lines(" 12 MG Road ", "", "Pune", "411001", out string l1, out string l2);
            Assert.Equal(("12 MG Road", "Pune, 411001"), (l1, l2));
        }
    }

    public class BackupRestoreServiceTests
    {
        [Fact]
        public void SqlServerFactsComeFromServerProperties()
        {
            var repo = new RepoDouble<ICommonRepository>().On("getDataTable", a =>
            {
                var t = new System.Data.DataTable();
                t.Columns.Add("v", typeof(string));
                string property = (string)((object[])a[1])[0];
                t.Rows.Add(property == "ProductVersion" ? "15.0.2000.5" : Environment.MachineName.ToLowerInvariant());
                return t;
            });
            var service = new BackupRestoreService(repo.Instance);
            Assert.Equal(15, service.GetSqlMajorVersion(service.GetInstalledSqlVersion()));
            Assert.True(service.IsWorkingOnServer());
            Assert.Equal(0, service.GetSqlMajorVersion("unknown"));
        }
    }

    public class NumberingServiceTests
    {
        [Fact]
        public void ChoiceTextsRoundTripToTheNumbersTheScreensCompare()
        {
            var service = new VoucherNumberingService(null);
            Assert.Equal("Not Required", service.numTypeNum2Str(3));
            Assert.Equal(1, service.numTypeStr2Num(service.numTypeNum2Str((int)enuNumType.Automatic)));
            Assert.Equal(2, service.frequencyStr2Num("monthly"));
            Assert.Equal(0, service.embedDateStr2Num(service.embedDateNum2Str(0)));
            Assert.Equal((int)enuEmbedFormatType.JanNumeric, service.embedFormatStr2Num("Jan Numeric"));
            Assert.Equal(0, service.blankActionStr2Num("Sometimes"));
            Assert.Equal("", service.duplicateActionNum2Str(9));
        }

        [Fact]
        public void NextSerialRaisesTheLastNumberKeepingItsWidth()
        {
            var service = new ItemSerialNoService();
            Assert.Equal("SN-0100-A", service.GetIncrementedSerialNo("SN-0099-A"));
            Assert.Equal("A100", service.GetIncrementedSerialNo("A99"));
            Assert.Equal("B7-010", service.GetIncrementedSerialNo("B7-009"));
            Assert.Equal("", service.GetIncrementedSerialNo("ABC"));
        }
    }

    [Collection("ContextFactory")]
    public class RepositoryBackedServiceTests
    {
        [Fact]
        public void FavouritesAreSavedAndListedForTheSignedInUserOnly()
        {
            var db = new InMemoryMasterDbContext();
            var service = new UserControlService(new UserControlRepository(db));
            string saved = GlobalVars.currUser;
            try
            {
                Assert.True(service.AddToFavorites(new UserControlDTO { UserName = "ANIL", NodeKey = "M02-04-01", NodeCaption = "Data Freezing", Rectype = 2 }, out _));
                Assert.True(service.AddToFavorites(new UserControlDTO { UserName = "RITA", NodeKey = "M03-01", NodeCaption = "Ledger" }, out _));
                Assert.False(service.AddToFavorites(new UserControlDTO { UserName = "ANIL", NodeKey = "M02-04-01" }, out string dup));
                Assert.NotEqual("", dup);
                Assert.True(service.UpdateFavoriteCaption("M02-04-01", "Freeze", out _));

                GlobalVars.currUser = "anil";
                var mine = service.GetFavorites().Single();
                Assert.Equal(("M02-04-01", "Freeze", (short)2), (mine.NodeKey, mine.NodeCaption, mine.Rectype));

                Assert.True(service.RemoveFromFavorites("M02-04-01", out _));
                Assert.Empty(service.GetFavorites());
            }
            finally { GlobalVars.currUser = saved; }
        }

        [Fact]
        public void BrokerServiceUsesTheRegisteredRepository()
        {
            var db = new InMemoryMasterDbContext();
            ServiceRegistry.Register<IBrokerMastRepository>(new BrokerMastRepository(db));
            var service = new BrokerMastService();
            string msg = "";
            Assert.True(service.createBroker("{\"Name\":\"Ravi\",\"Alias\":\"R\"}", ref msg));
            var ravi = service.getBrokerByName("RAVI");
            Assert.Equal("R", ravi.Alias);
            Assert.True(service.modifyBroker("{\"Code\":" + db.Master1Set.Single().Code + ",\"Name\":\"Ravi K\"}", "Name", ref msg));
            Assert.Equal("Ravi K", db.Master1Set.Single().Name);
        }
    }
}
