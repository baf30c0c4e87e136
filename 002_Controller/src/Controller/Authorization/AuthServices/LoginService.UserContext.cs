using System;
using Controller.Helpers;
using Controller.Registry;
using Domain.DTOs;
using Domain.Entities;
using Domain.Users.Core;
using Domain.Users.UserPermissions;

namespace Controller.Authorization.AuthServices
{
    public partial class LoginService
    {
        /// <summary>
        /// Reads every rights record stored for the user. With sign-in not enabled, or no user stored in
        /// the company, the records are empty and marked as belonging to no stored user; a name the
        /// company's users do not include gets empty records (no rights). With initializeSession the
        /// user session is started with the context built from them.
        /// </summary>
        public UserContextEntities loadUserContextWithEntities(string userName, bool authEnabled, bool initializeSession = true)
        {
            var entities = new UserContextEntities();
            UserProfileEntity profile = null;
            if (authEnabled && !string.IsNullOrEmpty(userName))
            {
                profile = _userRepository.getUserProfileByUserName(userName, out _);
            }
            entities.UserProfileExists = authEnabled && (profile != null || _userRepository.checkIfUserExists());
            if (profile != null)
            {
                int id = profile.userId;
                entities.UserProfile = profile;
                entities.GeneralRights = _userRepository.getUserGeneralPermissionsByUserId(id, out _);
                entities.ReportConfigRights = _userRepository.getUserReportsNConfigPermissionsByUserId(id, out _);
                entities.MastVchRights = _userRepository.getUserMastVchPermissionsByUserId(id, out _);
                entities.LoginSchedules = _userRepository.getUserLoginScheduleByUserId(id, out _);
                entities.BackDateRights = _userRepository.getUserBackDateRightsByUserId(id, out _);
                entities.MenuPermissions = _userRepository.getUserMenuPermissionsByUserId(id, out _);
                entities.MasterControlRights = _userRepository.getUserMasterControlRightsByUserId(id, out _);
            }
            else
            {
                entities.UserProfile = new UserProfileEntity { userName = userName };
            }
            entities.IsLoaded = true;
            if (initializeSession)
            {
                UserSession.initialize(entities.toUserContext());
                registerUserProfile();
            }
            return entities;
        }

        /// <summary>
        /// Loads the user's rights and starts the user session with them.
        /// </summary>
        public UserContext loadUserContext(string userName, bool authEnabled = true)
        {
            loadUserContextWithEntities(userName, authEnabled, true);
            return UserSession.userContext;
        }

        /// <summary>
        /// Starts the user session from records read back from the login cache; throws when they hold
        /// no profile, so the caller reloads from the database.
        /// </summary>
        public void initializeUserSessionFromCache(UserContextEntities cached)
        {
            if (cached?.UserProfile == null)
                throw new InvalidOperationException("The cached user context holds no user profile.");
            UserSession.initialize(cached.toUserContext());
            registerUserProfile();
        }

        /// <summary>
        /// Registers the signed-in user's profile (BusyUserProfileDTO), which screens ask the registry
        /// for, from the user session just started: a super user (or anyone in a company without users,
        /// who holds every right) and the branch the user is bound to (user rights: specify branch).
        /// Called wherever a login starts the user session.
        /// </summary>
        public static void registerUserProfile()
        {
            UserProfile profile = UserSession.userContext?.profile;
            ServiceRegistry.Register(profile == null ? null : new BusyUserProfileDTO
            {
                USerName = profile.userName,
                SuperUser = profile.isSuperUser || profile.noUserExists,
                BranchCode = MasterHelper.getBranchCodeForCurUser()
            });
        }
    }
}
