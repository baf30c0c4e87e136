/*
 * Declares user account storage: profiles, per-area permission lists, login schedules and
 * back-date rights read by user id, and the creation, saving and deletion of users. It also
 * declares existence checks in several overloads and separate handling of mobile users with their
 * settings JSON. Other members list users and voucher series, read group membership, and switch
 * authentication on or off. Many of them report failure through an out error string.
 */
using Controller.Authorization.UserDTOs;
using Domain.Entities;
using System.Collections.Generic;

namespace Controller.Interfaces
{
    public interface IUserRepository
    {
        bool isSuperUser(string paramUserID);
        UserProfileEntity getUserProfileByUserName(string paramUserID, out string ErrMsg);
        UserGeneralRightsEntity getUserGeneralPermissionsByUserId(int userId, out string ErrMsg);
        List<UserReportsNConfigRightsEntity> getUserReportsNConfigPermissionsByUserId(int userId, out string ErrMsg);
        List<UserMastVchPermissionsEntity> getUserMastVchPermissionsByUserId(int userId, out string ErrMsg);
        List<UserLoginScheduleEntity> getUserLoginScheduleByUserId(int userId, out string ErrMsg);
        List<UserBackDateRightsEntity> getUserBackDateRightsByUserId(int userId, out string ErrMsg);
        List<UserMenuPermissionsEntity> getUserMenuPermissionsByUserId(int userId, out string ErrMsg);
        List<UserMasterControlRightsEntity> getUserMasterControlRightsByUserId(int userId, out string ErrMsg);

        bool createUser(UserProfileEntity userProfileEntity, out string errMsg);

        /// <summary>
        /// Returns a UserProfileEntity rather than a bool, so failure must be read from ErrMsg;
        /// commit, the configuration DTO and oldUserNameIfAny are optional and default to true,
        /// null and an empty string.
        /// </summary>
        UserProfileEntity saveUserProfile(UserProfileEntity userProfileEntity, bool asNew, int userId,
                                out string ErrMsg, bool commit = true, UserConfigurationDTO _UserConfigDTO = null,
                                string oldUserNameIfAny = ""); // To save user general properties
        /// <summary>
        /// Takes the profile together with one entity or list per permission area, so every area is
        /// passed in a single call; commit, reUseExistEntity, userType (default 1) and
        /// oldUserNameIfAny are optional, and failure comes back through ErrMsg.
        /// </summary>
        bool saveUserPermissions(UserProfileEntity userProfileEntity, int userId,
                UserGeneralRightsEntity userGeneralRightsEntity,
                List<UserMastVchPermissionsEntity> userMastVchPermissionsEntity,
                List<UserReportsNConfigRightsEntity> userReportsNConfigRightsEntity,
                List<UserMenuPermissionsEntity> userMenuPermissionsEntity,
                List<UserLoginScheduleEntity> userLoginScheduleEntity,
                List<UserBackDateRightsEntity> userBackDateRightsEntity,
                List<UserMasterControlRightsEntity> userMasterControlRightsEntity,
                out string ErrMsg, bool reUseExistEntity = false, UserConfigurationDTO _UserConfigDTO = null, bool commit = true, int userType = 1,
                string oldUserNameIfAny = ""); // To save user permissions for fresh users
        bool saveUserGeneralPermissions(int currUserId, UserGeneralRightsEntity userGeneralRightsEntity, out string ErrMsg);
        void deleteUser(string paramUserID, out string ErrMsg);
        List<string> clearBranchTaggingFromAllUsers(out string ErrMsg);
        List<string> getUserList(bool includeActiveFlag = false, bool defaultFirstRecord = false);
        bool isUserNameExists(string paramUserID);
        bool isCloudSyncUserNameExists(string paramUserID);
        bool isMobileUserNameExists(string username);
        /// <summary>
        /// Mobile app users (MobileUser rows; user type NUSERLEVEL: 0 mobile user, 1 cloud-sync user), by name;
        /// their settings JSON kept beside each row.
        /// </summary>
        System.Collections.Generic.List<(string UserName, int UserType)> getMobileUsers();
        /// <summary>
        /// Returns a bool and passes back password, user type and settings JSON through out
        /// parameters, which must be assigned even when the result is false.
        /// </summary>
        bool getMobileUser(string userName, out string password, out int userType, out string settingsJson);
        /// <summary>
        /// Takes both oldUserName and userName, so a changed name travels in the same call; errors
        /// come back through errMsg.
        /// </summary>
        bool saveMobileUser(string oldUserName, string userName, string password, int userType, string settingsJson, out string errMsg);
        bool deleteMobileUser(string userName, out string errMsg);
        string getPrevMobileUser(string paramUserID, int userType);
        string getNextMobileUser(string paramUserID, int userType);
        bool isBusyUserNameExists(string paramUserID);
        List<string> getVoucherSeriesByVchType(int vchTypeCode);
        /// <summary>
        /// The voucher type, two group numbers and the flags select the master codes;
        /// checkSourceOrgMasterName is optional and defaults to false.
        /// </summary>
        List<int> getMasterCodesUnderGroup(int vchType, short vchGrp1, bool checkSourceBranch, short vchGrp2, bool checkSourceOrgMasterName = false);
        string getHDDSerialNumber(int UserId, out string ErrMsg);
        /// <summary>
        /// One of three checkIfUserExists overloads: no arguments, a name, or an id with a name;
        /// callers pick by the key they hold.
        /// </summary>
        bool checkIfUserExists();
        bool checkIfSuperUserExists();
        bool checkIfUserExists(string paraUserID);
        bool checkIfUserExists(int userId, string paramUserID);
        void updateUserPassword(UserProfileEntity userProfileEntity);
        List<UserProfileEntity> getBusyUsers();

        List<string> getTransactionUserNames();
        /// <summary>
        /// grp1No is ref, so the implementation can hand back a second group number beside the bool
        /// answer.
        /// </summary>
        bool ifGroup(int grp2No, ref int grp1No);
        bool checkIfAuthEnabledInBusy();

        void saveAuthStatusInBusy(bool enable);

        void deleteUserInBusy(string userId);
        string getBusySuperUser();
        bool checkIfUserRightsAreUsedInOtherUser(string p0);
        List<string> getUserIdsWhoHaveRightsOfThisUser(string p0);
    }
}
