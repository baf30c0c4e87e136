using System.Collections.Generic;
using Domain.Entities;
using Domain.Users.Core;
using Domain.Users.UserPermissions;

namespace Controller.Authorization.AuthServices
{
    public partial class UserContextEntities
    {
        public UserProfileEntity UserProfile { get => _profileEntity; set => _profileEntity = value; }
        public UserGeneralRightsEntity GeneralRights { get => _generalEntity; set => _generalEntity = value; }
        public List<UserReportsNConfigRightsEntity> ReportConfigRights { get => _reportConfigEntities; set => _reportConfigEntities = value; }
        public List<UserMastVchPermissionsEntity> MastVchRights { get => _vchMastEntities; set => _vchMastEntities = value; }
        public List<UserLoginScheduleEntity> LoginSchedules { get => _loginScheduleEntities; set => _loginScheduleEntities = value; }
        public List<UserBackDateRightsEntity> BackDateRights { get => _backDateEntities; set => _backDateEntities = value; }
        public List<UserMenuPermissionsEntity> MenuPermissions { get => _menuPermissionEntities; set => _menuPermissionEntities = value; }
        public List<UserMasterControlRightsEntity> MasterControlRights { get => _controlRightsEntities; set => _controlRightsEntities = value; }
        public bool IsLoaded { get => _isLoaded; set => _isLoaded = value; }

        /// <summary>
        /// False when the records belong to no stored user (sign-in not enabled, or no user stored in
        /// the company); the session then has the no-user context.
        /// </summary>
        public bool UserProfileExists { get; set; } = true;

        /// <summary>
        /// Builds the user context from these records (Domain's UserContextBuilder).
        /// </summary>
        public UserContext toUserContext()
        {
            return UserContextBuilder.build(_profileEntity, _generalEntity, _vchMastEntities, _reportConfigEntities,
                _controlRightsEntities, _backDateEntities, _loginScheduleEntities, _menuPermissionEntities, UserProfileExists);
        }
    }
}
