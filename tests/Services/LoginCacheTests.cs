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
    /// since the first login (issue 88).
    /// </summary>
    [Collection("ContextFactory")]
    public class LoginCacheTests : VoucherTestData
    {
        private const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
        private readonly string savedCompCode = GlobalVars.compCode;
        private readonly int savedFy = GlobalVars.curFy;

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
    }
}
