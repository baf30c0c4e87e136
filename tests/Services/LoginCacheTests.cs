using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controller.Authorization.UserDTOs;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF;
using Presentation.Authorization;
using Tests.Vouchers;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// The login cache an open applies over the settings (CompLoginServices, as MainWindowViewModel's open runs
    /// it: loadFromCache, then the background setup's cache saves and stale refresh) gives the settings saved
    /// since the first login, and the saves made while a company is open (Edit Company, the inventory
    /// settings) come back at the next open.
    /// </summary>
    [Collection("ContextFactory")]
    public class LoginCacheTests : VoucherTestData
    {
        private const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
        private readonly string savedCompCode = GlobalVars.compCode, savedName = CompanyConfig.companyName, savedSettingsName = CompSettings.CompanyName, savedAddress1 = CompSettings.Address1;
        private readonly int savedFy = GlobalVars.curFy;
        private readonly CompanyAddress savedAddress = CompanyConfig.companyAddress;
        private readonly bool savedSPFromPP = CompSettings.ShowSPFromPPAtVchSaving;
        private readonly string[] savedSNDesc = CompSettings.ItemSNDesc;

        public LoginCacheTests()
        {
            ContextFactory.SetThreadDbContext(db);
            register<ICompanyRepository>(new CompanyRepository());
            register<IUserRepository>(new UserRepository(db));   // the refresh's LoginService
            GlobalVars.compCode = "C1";
            GlobalVars.curFy = 2025;
            GlobalVars.userLoggedOut = false;
            typeof(CompLoginServices).GetField("_firstTimLogin", hidden).SetValue(null, false);   // a new process
        }

        public override void Dispose()
        {
            CompanyService.CompSettingsSaved -= (Action)Delegate.CreateDelegate(typeof(Action), typeof(CompLoginServices).GetMethod("saveCompSettingsCacheOnSave", hidden));
            CompSettings.EnableVchAudit = false;
            CompanyConfig.companyName = savedName; CompanyConfig.companyAddress = savedAddress;
            CompSettings.CompanyName = savedSettingsName; CompSettings.Address1 = savedAddress1;
            CompSettings.ShowSPFromPPAtVchSaving = savedSPFromPP; CompSettings.ItemSNDesc = savedSNDesc;
            GlobalVars.compCode = savedCompCode;
            GlobalVars.curFy = savedFy;
            ContextFactory.SetThreadDbContext(null);
            base.Dispose();
        }

        private static bool open() => CompLoginServices.loadFromCache("User", false, new List<UserProfileDTO>());

        /// <summary>The first open misses the cache and loads the database; its background setup then keeps both caches.</summary>
        private void firstOpen()
        {
            Assert.False(open());
            var company = new CompanyService();
            CacheServices.saveCompanyConfigCache("C1", 2025, company.getCompanyConfigXml());
            CacheServices.saveCompSettingsCache("C1", 2025, company.getCompSettingsXml(), company.getConfigOverlayData());
            typeof(CompLoginServices).GetField("_firstTimLogin", hidden).SetValue(null, false);
            Assert.False(CompSettings.EnableVchAudit);
        }

        private const string auditRows = "[{\"VoucherType\":\"Sale\",\"VoucherSeries\":\"Main\",\"UsersWhoCanAudit\":\"Admin\"}]";

        [Fact]
        public void VoucherAuditSwitchedOnAfterTheFirstLogin_IsOnAtTheNextOpen()
        {
            firstOpen();
            string err = "";
            Assert.True(new CompanyService().saveVchAuditConfig(new[] { new VchAuditConfigDTO { VoucherType = "Sale", VoucherSeries = "Main", UsersWhoCanAudit = "Admin" } }, ref err), err);

            CompSettings.EnableVchAudit = false;   // logged out
            Assert.True(open());                   // from the cache
            Assert.True(CompSettings.EnableVchAudit);
        }

        [Fact]
        public void ACacheAWeekOld_IsRefreshedFromTheDatabase()
        {
            firstOpen();
            string err = "";
            Assert.True(new CompanyRepository().saveVchAuditConfig(auditRows, ref err), err);   // stored apart from this open
            foreach (var row in db.CacheStoreSet.ToList()) row.createdon = DateTime.Now.AddDays(-7);

            typeof(CompLoginServices).GetMethod("refreshStaleCacheIfNeeded", hidden).Invoke(null, new object[] { "C1", 2025, false });
            CompSettings.EnableVchAudit = false;
            Assert.True(open());
            Assert.True(CompSettings.EnableVchAudit);
        }

        private static CompanyDTO details(string name, string address)
            => new CompanyDTO { CompanyName = name, PrintName = name, Address = address, Country = "India", BooksStart = new DateTime(2025, 4, 1), DateType = 1 };

        private static void saveSettings()
        {
            string msg = "";
            Assert.True(new CompanyService().saveCompSettings(ref msg), msg);
        }

        [Fact]
        public void EditCompany_TheNextCachedOpenHasTheNewNameAndAddress()
        {
            string msg = "";
            Assert.True(new CompanyRepository().modifyCompany(details("Old Co", "1 Old Street"), ref msg, false), msg);
            firstOpen();
            Assert.Equal("Old Co", CompanyConfig.companyName);

            Assert.True(new CompanyService().modifyCompany(details("New Co", "7 New Road"), ref msg, false), msg);
            CompanyConfig.companyName = CompSettings.CompanyName = CompSettings.Address1 = "";   // logged out
            Assert.True(open());
            Assert.Equal(("New Co", "7 New Road", "New Co", "7 New Road"),
                (CompanyConfig.companyName, CompanyConfig.companyAddress.companyAddress1, CompSettings.CompanyName, CompSettings.Address1));
        }

        [Fact]
        public void SalePriceFromPurchasePriceSavedOn_IsOnAtTheNextCachedOpen()
        {
            firstOpen();
            CompSettings.ShowSPFromPPAtVchSaving = true;
            saveSettings();

            CompSettings.ShowSPFromPPAtVchSaving = false;
            Assert.True(open());
            Assert.True(CompSettings.ShowSPFromPPAtVchSaving);
        }

        [Fact]
        public void SerialNoCaption_IsKeptByACachedOpenAndAnotherPagesSave()
        {
            firstOpen();
            CompSettings.ItemSNDesc = new[] { "IMEI" };
            saveSettings();

            CompSettings.ItemSNDesc = null;
            Assert.True(open());
            Assert.Equal(new[] { "IMEI" }, CompSettings.ItemSNDesc);

            saveSettings();   // another page's save writes the settings as they are
            CompSettings.ItemSNDesc = null;
            new CompanyService().loadCompSettings();
            Assert.Equal(new[] { "IMEI" }, CompSettings.ItemSNDesc);
        }
    }
}
