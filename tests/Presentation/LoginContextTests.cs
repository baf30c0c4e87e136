// The start path's sign-in step below the screens: after FrmCheckUser/SelectCompany the user's rights are read
// into the session (LoginService.loadUserContext), and the login cache keeps the company configuration.
using System.Collections.Generic;
using Controller.Authorization.AuthServices;
using Controller.Constants;
using Controller.Services;
using Domain.Entities;
using Domain.Users.Core;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Presentation
{
    public class LoginContextTests
    {
        [Fact]
        public void LoadUserContext_StoredUserGetsTheirRights_UnknownNameGetsNone_NoUsersGetsTheNoUserContext()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new UserRepository(db);
            var login = new LoginService(repo);

            // No user stored yet: the company runs with the no-user context even when sign-in is on.
            login.loadUserContext("User", true);
            Assert.True(UserSession.userContext.profile.noUserExists);

            Assert.True(repo.saveUserPermissions(new UserProfileEntity { userName = "clerk", password = "x" }, 0,
                new UserGeneralRightsEntity(), null, null,
                new List<UserMenuPermissionsEntity> { new UserMenuPermissionsEntity { Text1 = "M01", Allowed = true } },
                null, null, null, out string err), err);

            login.loadUserContext("Clerk", true);
            Assert.Equal("clerk", UserSession.userContext.profile.userName);
            Assert.False(UserSession.userContext.profile.noUserExists);
            Assert.True(global::Domain.Users.Policies.MenuPolicy.isNodeEnabled("M01").Invoke());

            // A name the company's users do not include is not treated as "no user" (which acts as super user).
            login.loadUserContext("ghost", true);
            Assert.False(UserSession.userContext.profile.noUserExists);
            Assert.False(UserSession.userContext.profile.isSuperUser);
            Assert.False(global::Domain.Users.Policies.MenuPolicy.isNodeEnabled("M01").Invoke());
            UserSession.clear();
        }

        [Fact]
        public void CompanyConfigXml_RoundTrips_AndBrokenCacheTextThrows()
        {
            var service = new CompanyService();
            CompanyConfig.companyName = "Acme Traders";
            CompanyConfig.currencyDecPlaces = 3;
            CompanyConfig.applicableGSTIndia = true;
            CompanyConfig.companyAddress = new CompanyAddress { companyAddress1 = "12 Main Rd" };
            string xml = service.getCompanyConfigXml();

            CompanyConfig.companyName = "";
            CompanyConfig.currencyDecPlaces = 0;
            CompanyConfig.applicableGSTIndia = false;
            CompanyConfig.companyAddress = null;
            service.loadCompanyConfigFromXml(xml);

            Assert.Equal("Acme Traders", CompanyConfig.companyName);
            Assert.Equal(3, CompanyConfig.currencyDecPlaces);
            Assert.True(CompanyConfig.applicableGSTIndia);
            Assert.Equal("12 Main Rd", CompanyConfig.companyAddress.companyAddress1);
            // The login falls back to the database when the cached text does not read back.
            Assert.ThrowsAny<System.Xml.XmlException>(() => service.loadCompanyConfigFromXml("<CompanyConfig><companyName>"));
        }
    }
}
