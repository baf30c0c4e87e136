/*
 * Holds the entities that make up one user's rights: a single profile and general-rights entity,
 * plus lists for report and config, voucher and master, login schedule, back-date, menu and
 * master-control rights. A flag records whether they were loaded.
 */
using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Authorization.UserDTOs;
using Domain.Users.UserPermissions;
using Domain.Enums;
using Domain.Entities;

namespace Controller.Authorization.AuthServices
{
    public partial class UserContextEntities
    {
        private UserProfileEntity _profileEntity;
        private UserGeneralRightsEntity _generalEntity;
        private List<UserReportsNConfigRightsEntity> _reportConfigEntities;
        private List<UserMastVchPermissionsEntity> _vchMastEntities;
        private List<UserLoginScheduleEntity> _loginScheduleEntities;
        private List<UserBackDateRightsEntity> _backDateEntities;
        private List<UserMenuPermissionsEntity> _menuPermissionEntities;
        private List<UserMasterControlRightsEntity> _controlRightsEntities;

        private bool _isLoaded;
    }
}
