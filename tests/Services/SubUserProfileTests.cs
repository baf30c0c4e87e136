// A sub-user as the user profile screen (FrmUserProfileViewModel) saves and reopens it through UserService: the
// menu-rights tree is flattened into rows (buildMenuRights), saved with createSubUser, read back by
// loadSubUserConfiguration and turned into the tree again (convertUserMenuPermissionListToJson) for the next save;
// a user that reads its rights from another keeps that user's name.
using System.Collections.Generic;
using System.Linq;
using Controller.Authorization.AuthServices;
using Controller.Authorization.UserDTOs;
using Infrastructure.Repositories.EF;
using Newtonsoft.Json.Linq;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    [Collection("UserSession")]
    public class SubUserProfileTests
    {
        private const string Tree = @"[
          { ""title"": ""Vouchers"", ""checked"": true, ""nodeCode"": ""M02"", ""children"": [
              { ""title"": ""Sales"", ""checked"": true, ""nodeCode"": ""M02-01"", ""recordType"": 2, ""entitytype"": 9, ""children"": [
                  { ""title"": ""Create"", ""checked"": true, ""nodeCode"": ""M02-01-01"" },
                  { ""title"": ""Delete"", ""checked"": false, ""nodeCode"": ""M02-01-05"" } ] } ] },
          { ""title"": ""Reports"", ""checked"": false, ""nodeCode"": ""M05"" } ]";

        private static bool save(UserService users, UserProfileDTO profile, UserConfigurationDTO cfg, int mode, ref string msg)
            => users.createSubUser(profile, cfg.generalPermissions, cfg.voucherPermissions, cfg.masterPermissions, cfg.reportPermissions,
                cfg.configPermissions, cfg.menuPermissions, cfg.loginSchedule, cfg.backDatePermissions, cfg.masterControlPermisssions,
                mode == 1, mode, cfg, "pw", true, ref msg);

        private static UserConfigurationDTO reopen(UserService users, string name)
        {
            string password = null;
            return users.loadSubUserConfiguration(name, ref password);
        }

        [Fact]
        public void SavedSubUser_ReopensWithTheTreesCaptions_AndSavesAgain()
        {
            var users = new UserService(new UserRepository(new InMemoryMasterDbContext()));
            string msg = "";
            var created = new UserConfigurationDTO { generalPermissions = new UserGeneralPermissionsDTO(), menuPermissions = users.convertJsonToUserMenuPermissionList(Tree, 1) };
            Assert.True(save(users, new UserProfileDTO { userName = "CLERK" }, created, 1, ref msg), msg);

            UserConfigurationDTO opened = reopen(users, "CLERK");
            string tree = users.convertUserMenuPermissionListToJson(opened.menuPermissions);
            Assert.True(JToken.DeepEquals(JToken.Parse(Tree), JToken.Parse(tree)), tree);

            // Modify: the screen flattens the tree it shows again; every row keeps its caption.
            opened.menuPermissions = users.convertJsonToUserMenuPermissionList(tree, 1);
            Assert.DoesNotContain(opened.menuPermissions, r => r.nodeName == null);
            Assert.True(save(users, new UserProfileDTO { userId = opened.userProfile.userId, userName = "CLERK" }, opened, 2, ref msg), msg);
            Assert.Equal("User modified successfully.", msg);
            Assert.True(JToken.DeepEquals(JToken.Parse(Tree), JToken.Parse(users.convertUserMenuPermissionListToJson(reopen(users, "CLERK").menuPermissions))));
        }

        [Fact]
        public void ReadRightsFromANamedUser_AndTheAIToggle_SurviveSaveAndReopen()
        {
            var users = new UserService(new UserRepository(new InMemoryMasterDbContext()));
            string msg = "";
            Assert.True(save(users, new UserProfileDTO { userName = "CLERK" }, new UserConfigurationDTO
            {
                generalPermissions = new UserGeneralPermissionsDTO { allowCreateVchWithAI = true, allowEmail = true },
                menuPermissions = users.convertJsonToUserMenuPermissionList(Tree, 1)
            }, 1, ref msg), msg);
            Assert.True(reopen(users, "CLERK").generalPermissions.allowCreateVchWithAI);

            // The copy path: every right from CLERK, the form's own fields (the user read from among them) over them.
            UserConfigurationDTO source = reopen(users, "CLERK");
            source.generalPermissions = UserGeneralPermissionMapper.mapToCompleteDTO(
                new MandatoryUserPermissionsDTO { readCtrlFromOtherUser = true, userNameForCtrl = "CLERK", departmentName = "Sales" }, source.generalPermissions);
            Assert.True(save(users, new UserProfileDTO { userName = "ANNA" }, source, 1, ref msg), msg);

            UserGeneralPermissionsDTO opened = reopen(users, "ANNA").generalPermissions;
            Assert.True(opened.readCtrlFromOtherUser);
            Assert.Equal("CLERK", opened.userNameForCtrl);
            Assert.True(opened.allowCreateVchWithAI);
            Assert.Equal("Sales", opened.departmentName);
            // What Save checks before it saves the reopened user again.
            Assert.True(users.checkIfUserExists(opened.userNameForCtrl));
            Assert.Equal(new[] { "Vouchers", "Sales", "Create", "Delete", "Reports" }, reopen(users, "ANNA").menuPermissions.Select(r => r.nodeName));
        }

        [Fact]
        public void MasterControlsKeepTheirSlots_BackDateRightsTheirSeriesName()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new global::Domain.Entities.Master1Entity { Code = 77, MasterType = 21, Name = "09Main", Option1 = 9 });
            var users = new UserService(new UserRepository(db));
            string msg = "";
            // As the master-control screen fills a series' credit account and target material centre only.
            var cfg = new UserConfigurationDTO
            {
                generalPermissions = new UserGeneralPermissionsDTO(),
                masterControlPermisssions = new Dictionary<int, Dictionary<int, UserMasterControlsDTO>> { [9] = new Dictionary<int, UserMasterControlsDTO> {
                    [77] = new UserMasterControlsDTO { accountCr = new MasterControl { masterType = 2, masterCode = 11 }, targetMaterialCenter = new MasterControl { masterType = 11, masterCode = 31 } } } },
                backDatePermissions = new Dictionary<int, Dictionary<int, UserBackDateDTO>> { [9] = new Dictionary<int, UserBackDateDTO> { [77] = new UserBackDateDTO { vchSeriesName = "Main", maxBackDateDays = 5 } } }
            };
            Assert.True(save(users, new UserProfileDTO { userName = "CLERK" }, cfg, 1, ref msg), msg);

            UserConfigurationDTO opened = reopen(users, "CLERK");
            UserMasterControlsDTO ctl = opened.masterControlPermisssions[9][77];
            Assert.Null(ctl.account);
            Assert.Null(ctl.materialCenter);
            Assert.Equal((11, 31), (ctl.accountCr.masterCode, ctl.targetMaterialCenter.masterCode));
            // The signed-in user's session places them alike.
            var session = new LoginService(new UserRepository(db)).loadUserContextWithEntities("CLERK", true, false).toUserContext().masterControls.get(9, 77);
            Assert.Null(session.account);
            Assert.Equal((11, 31), (session.accountCr.masterCode, session.targetMC.masterCode));
            Assert.Equal(("Main", 5), (opened.backDatePermissions[9][77].vchSeriesName, opened.backDatePermissions[9][77].maxBackDateDays));
        }
    }
}
