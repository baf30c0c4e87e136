// Sign-in as FrmCheckUser and SelectCompany run it below the screens: the engine's users (USER_MAST masters)
// through UserService.mapUsers with the typed password, the company's own users through LoginService.authenticate;
// and the user screens' saves that sign-in depends on (rename, change password, master controls from the menu).
using System.Collections.Generic;
using System.Linq;
using Controller.Authorization.AuthServices;
using Controller.Authorization.UserDTOs;
using Controller.Constants;
using Controller.Registry;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Users.Core;
using Domain.Users.Policies;
using Infrastructure.Initializer;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    [Collection("UserSession")]
    public class LoginTests
    {
        private static UserMapDTO loginAsEngineUser(UserService users, string name, string typed)
        {
            UserProfileDTO user = users.setupExistingUsers().Single(u => u.userName == name);
            return users.mapUsers(new List<UserProfileDTO> { new UserProfileDTO { userId = user.userId, userName = user.userName, password = typed } }, true);
        }

        [Fact]
        public void BothKindsOfUser_RightPasswordIn_WrongOut_FirstLoginIncluded()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new UserRepository(db);
            var users = new UserService(repo);
            var login = new LoginService(repo);
            db.Master1Set.Add(new Master1Entity { Code = 5, MasterType = MasterConstants.USER_MAST, Name = "CLERK" });
            db.Master1Set.Add(new Master1Entity { Code = 6, MasterType = MasterConstants.USER_MAST, Name = "ANNA" });
            db.SaveChanges();

            // Sync path: the engine's users are mapped before anyone signs in; the engine gives no passwords.
            users.mapUsers(users.setupExistingUsers());
            Assert.False(login.authenticate("CLERK", "ANY", out _));

            // First login of a mapped engine user: the typed password becomes its password, stored as its hash only.
            UserMapDTO first = loginAsEngineUser(users, "CLERK", "Secret1");
            Assert.False(first.authFailed);
            Assert.Equal("CLERK", first.userContext.profile.userName);
            string stored = repo.getUserProfileByUserName("CLERK", out _).password;
            Assert.NotEqual("SECRET1", stored);
            Assert.True(new PasswordService().verifyPassword("SECRET1", stored));

            UserMapDTO wrong = loginAsEngineUser(users, "CLERK", "guess");
            Assert.True(wrong.authFailed);
            Assert.Equal("Invalid Password.", wrong.errorMessage);
            Assert.False(loginAsEngineUser(users, "CLERK", "secret1").authFailed);
            Assert.True(login.authenticate("CLERK", "SECRET1", out _));
            Assert.False(login.authenticate("CLERK", "GUESS", out string msg));
            Assert.Equal("Invalid password.", msg);

            // First login of an engine user not mapped yet (normal path) creates it with the typed password.
            Assert.False(loginAsEngineUser(users, "ANNA", "pw-anna").authFailed);
            Assert.True(loginAsEngineUser(users, "ANNA", "pw-bob").authFailed);

            // The company's own user, made on the super-user screen.
            string reply = "";
            Assert.True(users.createSuperUser(new UserConfigurationDTO { userProfile = new UserProfileDTO { userName = "ADMIN", password = "ADMINPW" } },
                1, true, "ADMINPW", true, ref reply), reply);
            Assert.True(login.authenticate("ADMIN", "ADMINPW", out _));
            Assert.False(login.authenticate("ADMIN", "ADMINPX", out _));
            Assert.False(login.authenticate("NOBODY", "ADMINPW", out _));
        }

        [Fact]
        public void RenamedUserKeepsItsPassword_ChangedPasswordIsReportedAndUsed()
        {
            var repo = new UserRepository(new InMemoryMasterDbContext());
            var users = new UserService(repo);
            var login = new LoginService(repo);
            string reply = "";
            Assert.True(users.createSuperUser(new UserConfigurationDTO { userProfile = new UserProfileDTO { userName = "ADMIN", password = "ADMINPW" } },
                1, true, "ADMINPW", true, ref reply), reply);
            int id = repo.getUserProfileByUserName("ADMIN", out _).userId;

            // Modify mode keeps the screen's placeholder in the password boxes: no new password.
            const string placeholder = "#123GH@RTRHT3";
            Assert.True(users.createSuperUser(new UserConfigurationDTO { userProfile = new UserProfileDTO { userId = id, userName = "BOSS", password = placeholder } },
                2, false, placeholder, true, ref reply), reply);
            Assert.Null(repo.getUserProfileByUserName("ADMIN", out _));
            Assert.True(login.authenticate("BOSS", "ADMINPW", out _));
            Assert.False(login.authenticate("BOSS", placeholder, out _));

            string message = "";
            Assert.True(users.updatePassword("BOSS", "NEWPW", ref message));
            Assert.False(string.IsNullOrEmpty(message));
            Assert.True(login.authenticate("BOSS", "NEWPW", out _));
            Assert.False(users.updatePassword("ADMIN", "NEWPW", ref message));
        }

        [Fact]
        public void MasterControlsSavedFromTheMenu_AreWhatTheSignedInUsersPolicyReads()
        {
            var repo = new UserRepository(new InMemoryMasterDbContext());
            var users = new UserService(repo);
            Assert.True(repo.saveUserPermissions(new UserProfileEntity { userName = "clerk", password = "x" }, 0, new UserGeneralRightsEntity(),
                null, null, null, null, null, null, out string err), err);
            var controls = new Dictionary<int, Dictionary<int, UserMasterControlsDTO>>
            {
                [9] = new Dictionary<int, UserMasterControlsDTO>
                {
                    [0] = new UserMasterControlsDTO { vchtype = 9, item = new MasterControl { applyControlsOnMasters = true, masterAllowed = MasterControlType.ALLOWED, masterCode = 42, masterType = 6 } }
                }
            };

            Assert.True(users.saveUserMasterControls("clerk", controls, out err), err);
            Assert.False(users.saveUserMasterControls("ghost", controls, out err));

            new LoginService(repo).loadUserContext("clerk", true);
            Assert.True(MasterControlPolicy.canUseMaster(6, 42, 9, 0, false, 0).Invoke());
            Assert.False(MasterControlPolicy.canUseMaster(6, 43, 9, 0, false, 0).Invoke());
            UserSession.clear();
        }

        [Fact]
        public void LoginRegistersTheUsersProfile_SuperUser_AndTheBranchABranchBoundUserIsLockedTo()
        {
            // The import screen lets only a super user make masters; the price-list screen locks a branch-bound user's branch.
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 301, MasterType = MasterConstants.BRANCH_MAST, Name = "North" });
            db.SaveChanges();
            InfrastructureInitializer.RegisterRepositories(db);
            var repo = new UserRepository(db);
            Assert.True(repo.saveUserPermissions(new UserProfileEntity { userName = "ADMIN", password = "x", isSuperUser = true }, 0,
                new UserGeneralRightsEntity(), null, null, null, null, null, null, out string err), err);
            Assert.True(repo.saveUserPermissions(new UserProfileEntity { userName = "CLERK", password = "x" }, 0,
                new UserGeneralRightsEntity { specifyBranch = true, branchName = "North" }, null, null, null, null, null, null, out err), err);
            var login = new LoginService();

            login.loadUserContext("CLERK", true);
            BusyUserProfileDTO clerk = ServiceRegistry.Resolve<BusyUserProfileDTO>();
            Assert.Equal(("CLERK", false, 301L), (clerk.USerName, clerk.SuperUser, clerk.BranchCode));

            // The login from the user-context cache replaces it.
            login.initializeUserSessionFromCache(login.loadUserContextWithEntities("ADMIN", true, false));
            BusyUserProfileDTO admin = ServiceRegistry.Resolve<BusyUserProfileDTO>();
            Assert.Equal(("ADMIN", true, 0L), (admin.USerName, admin.SuperUser, admin.BranchCode));
            UserSession.clear();
        }
    }
}
