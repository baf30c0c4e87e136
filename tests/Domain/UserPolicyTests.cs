using System;
using System.Collections.Generic;
using Domain._utils;
using Domain.Entities;
using Domain.Enums;
using Domain.Users.Core;
using Domain.Users.Execution;
using Domain.Users.Policies;
using Domain.Users.UserPermissions;
using Xunit;

namespace Tests.Domain
{
    // UserSession is process-wide, so every test that sets it runs in this one collection.
    [CollectionDefinition("UserSession", DisableParallelization = true)]
    public class UserSessionCollection { }

    [Collection("UserSession")]
    public class UserPolicyTests : IDisposable
    {
        public void Dispose()
        {
            UserSession.clear();
            MasterPolicy.hoBoAddGate = null;
        }

        private static UserMastVchPermissionsEntity row(EntityType kind, int type, bool create, bool modify = false)
            => new() { recordType = kind, entityType = type, canCreate = create, canModify = modify };

        private static void login(bool superUser = false, bool noUsers = false,
            UserGeneralRightsEntity general = null,
            List<UserMastVchPermissionsEntity> mastVch = null,
            List<UserReportsNConfigRightsEntity> repConfig = null,
            List<UserMasterControlRightsEntity> controls = null,
            List<UserBackDateRightsEntity> backDates = null,
            List<UserMenuPermissionsEntity> menus = null)
        {
            var profile = new UserProfileEntity { userId = 7, userName = "CLERK", isSuperUser = superUser };
            UserSession.initialize(UserContextBuilder.build(profile, general, mastVch, repConfig, controls, backDates, null, menus, !noUsers));
        }

        [Fact]
        public void BuiltContextIsCompleteAndSplitsRowsByKind()
        {
            var ctx = UserContextBuilder.build(null, null, null, null, null, null, null, null);
            Assert.NotNull(ctx.profile); Assert.NotNull(ctx.general); Assert.NotNull(ctx.masters); Assert.NotNull(ctx.vouchers);
            Assert.NotNull(ctx.reports); Assert.NotNull(ctx.configs); Assert.NotNull(ctx.loginSchedule);
            Assert.NotNull(ctx.backDateRules); Assert.NotNull(ctx.masterControls); Assert.NotNull(ctx.menus);

            login(mastVch: new() { row(EntityType.MASTER, 6, true), row(EntityType.VOUCHER, 9, false, modify: true) },
                  repConfig: new() { new() { recordType = EntityType.REPORT, entityType = 40, canPrint = true },
                                     new() { recordType = EntityType.CONFIGURATION, entityType = 40, canView = true } });
            Assert.True(MasterPolicy.canCreate(6)());
            Assert.False(VoucherPolicy.canCreate(6)());
            Assert.False(VoucherPolicy.canCreate(9)());
            Assert.True(VoucherPolicy.canModify(9)());
            Assert.True(ReportPolicy.canPrint(40)());
            Assert.False(ReportPolicy.canPrint(41)());
            Assert.True(UserSession.userContext.configs.get(40).canView);
            Assert.Equal("CLERK", UserSession.userContext.profile.userName);
        }

        [Fact]
        public void DuplicateMasterRowsAreRejected()
        {
            Assert.Throws<InvalidOperationException>(() => UserContextBuilder.build(null, null,
                new[] { row(EntityType.MASTER, 2, true), row(EntityType.MASTER, 2, false) }, null, null, null, null, null));
        }

        [Fact]
        public void SuperUserAndCompanyWithoutUsersHoldEveryRightButNoSessionHoldsNone()
        {
            Assert.False(MasterPolicy.canDelete(2)());
            Assert.False(UserPolicy.isSuperUser()());

            login(superUser: true);
            Assert.True(MasterPolicy.canDelete(2)());
            Assert.True(MenuPolicy.isNodeEnabled("0101-01")());
            Assert.True(GeneralPermissionPolicy.allowExport()());

            login(noUsers: true);
            Assert.True(UserPolicy.isNoUserExists()());
            Assert.True(VoucherPolicy.canDelete(VchType.Invoice)());

            UserSession.clear();
            Assert.False(UserSession.isInitialized);
            Assert.False(VoucherPolicy.canDelete(1)());
        }

        [Fact]
        public void RestrictionsBindOnlyUsersWithoutAllRights()
        {
            var general = new UserGeneralRightsEntity { specifyBranch = true, branchName = "NORTH", allowExport = false, vchSeriesGrpName = "GRP" };
            login(general: general);
            Assert.True(GeneralPermissionPolicy.isBranchTagged()());
            Assert.Equal("GRP", GeneralPermissionPolicy.vchSeriesGrpName()());
            Assert.False(GeneralPermissionPolicy.allowExport()());

            login(superUser: true, general: general);
            Assert.False(GeneralPermissionPolicy.specifyBranch()());
            Assert.Null(GeneralPermissionPolicy.vchSeriesGrpName()());
        }

        [Fact]
        public void CreatingAMasterAlsoPassesTheHeadOfficeGate()
        {
            login(superUser: true);
            MasterPolicy.hoBoAddGate = type => type != 6;
            Assert.False(MasterPolicy.canCreate(6)());
            Assert.True(MasterPolicy.canCreate(2)());
            Assert.True(MasterPolicy.canModify(6)());
        }

        [Fact]
        public void MenuRightsComeFromStoredNodesAndCanBeReplaced()
        {
            login(menus: new() { new() { nodeCode = "0101-01", isEnabled = true }, new() { nodeCode = "0102-01", isEnabled = false } });
            Assert.True(MenuPolicy.isNodeEnabled("0101-01")());
            Assert.False(MenuPolicy.isNodeEnabled("0102-01")());
            Assert.False(MenuPolicy.isNodeEnabled("0103-01")());

            UserSession.updateMenus(UserContextBuilder.MenuPermissionsMapper.map(new[] { new UserMenuPermissionsEntity { nodeCode = "0103-01", isEnabled = true } }));
            Assert.True(MenuPolicy.isNodeEnabled("0103-01")());
            Assert.False(MenuPolicy.isNodeEnabled("0101-01")());
        }

        [Fact]
        public void BackDateRulesFollowSeriesDaysAndReferenceDate()
        {
            var last = new DateTime(2026, 4, 20);
            var backDates = new List<UserBackDateRightsEntity>
            {
                new() { vchtype = 9, vchSeriesCode = 0, allowBackDateEntry = true, maxBackDateDays = 5 },
                new() { vchtype = 9, vchSeriesCode = 3, allowBackDateEntry = false },
                new() { vchtype = 2, vchSeriesCode = 0, allowBackDateEntry = true, financialYear = 2024 },
            };

            login(general: new UserGeneralRightsEntity { restrictBackDateEntries = false }, backDates: backDates);
            Assert.True(BackDatePolicy.canCreateBackDateVch(9, 3, last.AddDays(-30), last, 2026)().Item1);

            login(general: new UserGeneralRightsEntity { restrictBackDateEntries = true }, backDates: backDates);
            Assert.True(BackDatePolicy.canCreateBackDateVch(9, 3, last, last, 2026)().Item1);
            Assert.False(BackDatePolicy.canCreateBackDateVch(9, 3, last.AddDays(-1), last, 2026)().Item1);
            Assert.True(BackDatePolicy.canCreateBackDateVch(9, 1, last.AddDays(-5), last, 2026)().Item1);
            var tooOld = BackDatePolicy.canCreateBackDateVch(9, 1, last.AddDays(-6), last, 2026)();
            Assert.False(tooOld.Item1);
            Assert.Contains("5 day", tooOld.Item2);
            Assert.False(BackDatePolicy.canCreateBackDateVch(2, 0, last.AddDays(-1), last, 2026)().Item1);
            Assert.False(BackDatePolicy.canCreateBackDateVch(12, 0, last.AddDays(-1), last, 2026)().Item1);
        }

        [Fact]
        public void MasterControlsAllowOrBarTheNamedMasterOrGroup()
        {
            var controls = new List<UserMasterControlRightsEntity>
            {
                // voucher type 9, series 1: only account 500 on the debit side; credit side bars group 30
                new() { vchtype = 9, vchSeriesCode = 1, mastertype = MasterType.ACCOUNT, applyControlsOnMaster = true, masterAllowed = MasterControlType.ALLOWED, masterCode = 500 },
                new() { vchtype = 9, vchSeriesCode = 1, mastertype = MasterType.ACCOUNT_GROUP, applyControlsOnMaster = true, masterGroupAllowed = MasterControlType.DISALLOWED, masterGrpCode = 30 },
                new() { vchtype = 14, vchSeriesCode = 0, mastertype = MasterType.STOCK_ITEM, applyControlsOnMaster = true, masterAllowed = MasterControlType.DISALLOWED, masterCode = 77 },
            };
            login(controls: controls);
            Assert.True(MasterControlPolicy.canUseMaster(2, 500, 9, 1, false, 0)());
            Assert.False(MasterControlPolicy.canUseMaster(2, 501, 9, 1, false, 0)());
            Assert.False(MasterControlPolicy.canUseMaster(2, 501, 9, 1, true, 30)());
            Assert.True(MasterControlPolicy.canUseMaster(2, 501, 9, 1, true, 31)());
            Assert.False(MasterControlPolicy.canUseMaster(6, 77, 14, 4, false, 0)());
            Assert.True(MasterControlPolicy.canUseMaster(6, 78, 14, 4, false, 0)());
            Assert.True(MasterControlPolicy.canUseMaster(2, 999, 3, 0, false, 0)());
        }

        [Fact]
        public void GuardRunsActionsOnlyWhenEveryPolicyAllows()
        {
            var ran = new List<int>();
            ExecutionGuard.run(new Func<bool>[] { () => true, () => true }, new Action[] { () => ran.Add(1), () => ran.Add(2) });
            Assert.Equal(new[] { 1, 2 }, ran);

            login();
            var refused = Assert.Throws<UnauthorizedAccessException>(() =>
                ExecutionGuard.run(new Func<(bool allowed, string reason)>[] { () => (true, ""), () => (false, "day limit") }, () => ran.Add(3)));
            Assert.Equal("day limit", refused.Message);
            Assert.Throws<UnauthorizedAccessException>(() => ExecutionGuard.run(MasterPolicy.canDelete(2), () => 5));
            Assert.Equal(2, ran.Count);
        }
    }
}
