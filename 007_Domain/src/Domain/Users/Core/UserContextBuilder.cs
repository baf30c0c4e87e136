using System.Collections.Generic;
using Domain.Entities;
using Domain.Users.UserPermissions;
using Mappers = Domain.Users.UserContextBuilder;

namespace Domain.Users.Core
{
    /// <summary>
    /// Builds the user context from the rows stored for one user, through the mappers of
    /// Domain.Users.UserContextBuilder. Every part is set (an empty one when no rows are given), so a
    /// built context always passes the login's completeness check.
    /// </summary>
    public static class UserContextBuilder
    {
        public static UserContext build(
            UserProfileEntity profile,
            UserGeneralRightsEntity general,
            IEnumerable<UserMastVchPermissionsEntity> mastVchRights,
            IEnumerable<UserReportsNConfigRightsEntity> reportConfigRights,
            IEnumerable<UserMasterControlRightsEntity> masterControlRights,
            IEnumerable<UserBackDateRightsEntity> backDateRights,
            IEnumerable<UserLoginScheduleEntity> loginSchedules,
            IEnumerable<UserMenuPermissionsEntity> menus,
            bool userProfileExists = true)
        {
            return new UserContext
            {
                profile = Mappers.UserProfilesMapper.map(profile, userProfileExists),
                general = Mappers.GeneralPermissionsMapper.map(general),
                masters = Mappers.MasterPermissionsMapper.map(mastVchRights),
                vouchers = Mappers.VoucherPermissionsMapper.map(mastVchRights),
                reports = Mappers.ReportPermissionsMapper.map(reportConfigRights),
                configs = Mappers.ConfigPermissionsMapper.map(reportConfigRights),
                masterControls = Mappers.MasterControlPermissionsMapper.map(masterControlRights),
                backDateRules = Mappers.BackDatePermissionsMapper.map(backDateRights),
                loginSchedule = Mappers.LoginScheduleMapper.map(loginSchedules),
                menus = Mappers.MenuPermissionsMapper.map(menus),
            };
        }

        /// <summary>Maps menu rows alone, for the default menu rights loaded after login.</summary>
        public static class MenuPermissionsMapper
        {
            public static MenuPermissions map(IEnumerable<UserMenuPermissionsEntity> entities)
            {
                return Mappers.MenuPermissionsMapper.map(entities);
            }
        }
    }
}
