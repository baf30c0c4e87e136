using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Authorization.UserDTOs;
using Controller.Constants;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Users of the company database: profiles and their rights rows (one general-rights row and
    /// lists of voucher/master, report/config, menu, login-schedule, back-date and master-control
    /// rows, each tagged with the user's id), the mobile users, and the users of the accounting
    /// engine (USER_MAST masters).
    /// </summary>
    public class UserRepository : IUserRepository
    {
        /// <summary>
        /// Config.RecType of the engine's "authentication enabled" flag.
        /// </summary>
        public const short RECTYPE_AUTH_STATUS = 103;

        private readonly IMasterDbContext oDbcontext;

        public UserRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private static bool sameName(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        private UserProfileEntity profileByName(string name)
            => oDbcontext.UserProfileSet.ToList().FirstOrDefault(u => sameName(u.userName, name));

        public bool isSuperUser(string paramUserID) => profileByName(paramUserID)?.isSuperUser ?? false;

        public UserProfileEntity getUserProfileByUserName(string paramUserID, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            var user = profileByName(paramUserID);
            if (user == null) ErrMsg = "User '" + paramUserID + "' not found.";
            return user;
        }

        public UserGeneralRightsEntity getUserGeneralPermissionsByUserId(int userId, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            var rights = oDbcontext.UserGeneralRightsSet.FirstOrDefault(r => r.UserId == userId);
            if (rights == null) ErrMsg = "No general rights saved for the user.";
            return rights;
        }

        public List<UserReportsNConfigRightsEntity> getUserReportsNConfigPermissionsByUserId(int userId, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            return oDbcontext.UserReportsNConfigRightsSet.Where(r => r.UserId == userId).ToList();
        }

        public List<UserMastVchPermissionsEntity> getUserMastVchPermissionsByUserId(int userId, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            return oDbcontext.UserMastVchPermissionsSet.Where(r => r.UserId == userId).ToList();
        }

        public List<UserLoginScheduleEntity> getUserLoginScheduleByUserId(int userId, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            return oDbcontext.UserLoginScheduleSet.Where(r => r.UserId == userId).ToList();
        }

        /// <summary>The user's back-date rights, each with its series' name (vchSeriesName) from the series code.</summary>
        public List<UserBackDateRightsEntity> getUserBackDateRightsByUserId(int userId, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            var rows = oDbcontext.UserBackDateRightsSet.Where(r => r.UserId == userId).ToList();
            var codes = rows.Select(r => r.vchSeriesCode).ToList();
            short seriesType = MasterConstants.SERIES_MAST;
            var names = oDbcontext.Master1Set.Where(m => m.MasterType == seriesType && codes.Contains(m.Code)).ToList().GroupBy(m => m.Code).ToDictionary(g => g.Key, g => g.First().Name);
            foreach (var r in rows)
                if (names.TryGetValue(r.vchSeriesCode, out string name)) r.vchSeriesName = Controller.Helpers.MasterHelper.MasterName2Series(name);
            return rows;
        }

        public List<UserMenuPermissionsEntity> getUserMenuPermissionsByUserId(int userId, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            return oDbcontext.UserMenuPermissionsSet.Where(r => r.UserId == userId).ToList();
        }

        public List<UserMasterControlRightsEntity> getUserMasterControlRightsByUserId(int userId, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            return oDbcontext.UserMasterControlRightsSet.Where(r => r.UserId == userId).ToList();
        }

        public bool createUser(UserProfileEntity userProfileEntity, out string errMsg)
        {
            errMsg = string.Empty;
            if (userProfileEntity == null || string.IsNullOrWhiteSpace(userProfileEntity.userName))
            {
                errMsg = "User name cannot be blank.";
                return false;
            }
            if (profileByName(userProfileEntity.userName) != null)
            {
                errMsg = "User '" + userProfileEntity.userName + "' already exists.";
                return false;
            }
            try
            {
                userProfileEntity.userName = userProfileEntity.userName.Trim();
                userProfileEntity.userId = nextUserId();
                oDbcontext.UserProfileSet.Add(userProfileEntity);
                oDbcontext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }

        private int nextUserId() => (oDbcontext.UserProfileSet.Select(u => (int?)u.userId).Max() ?? 0) + 1;

        /// <summary>
        /// Adds the profile (asNew) or updates the one with userId; a name already used by another
        /// user is refused. commit false leaves the change to be saved by a later SaveChanges.
        /// </summary>
        public UserProfileEntity saveUserProfile(UserProfileEntity userProfileEntity, bool asNew, int userId, out string ErrMsg, bool commit = true, UserConfigurationDTO _UserConfigDTO = null, string oldUserNameIfAny = "")
        {
            ErrMsg = string.Empty;
            if (userProfileEntity == null || string.IsNullOrWhiteSpace(userProfileEntity.userName))
            {
                ErrMsg = "User name cannot be blank.";
                return null;
            }
            try
            {
                var clash = profileByName(userProfileEntity.userName);
                UserProfileEntity saved;
                if (asNew)
                {
                    if (clash != null)
                    {
                        ErrMsg = "User '" + userProfileEntity.userName + "' already exists.";
                        return null;
                    }
                    userProfileEntity.userName = userProfileEntity.userName.Trim();
                    userProfileEntity.userId = userId > 0 && !oDbcontext.UserProfileSet.Any(u => u.userId == userId) ? userId : nextUserId();
                    oDbcontext.UserProfileSet.Add(userProfileEntity);
                    saved = userProfileEntity;
                }
                else
                {
                    saved = oDbcontext.UserProfileSet.FirstOrDefault(u => u.userId == userId)
                            ?? (!string.IsNullOrEmpty(oldUserNameIfAny) ? profileByName(oldUserNameIfAny) : null);
                    if (saved == null)
                    {
                        ErrMsg = "User not found.";
                        return null;
                    }
                    if (clash != null && clash.userId != saved.userId)
                    {
                        ErrMsg = "User '" + userProfileEntity.userName + "' already exists.";
                        return null;
                    }
                    saved.userName = userProfileEntity.userName.Trim();
                    saved.password = userProfileEntity.password;
                    saved.FullName = userProfileEntity.FullName;
                    saved.isSuperUser = userProfileEntity.isSuperUser;
                    saved.branchID = userProfileEntity.branchID;
                    saved.isCrossUser = userProfileEntity.isCrossUser;
                    saved.ProfilePath = userProfileEntity.ProfilePath;
                    saved.loginDetRequired = userProfileEntity.loginDetRequired;
                }
                if (commit) oDbcontext.SaveChanges();
                return saved;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Saves the profile and replaces every rights row of the user with the given ones.
        /// </summary>
        public bool saveUserPermissions(UserProfileEntity userProfileEntity, int userId, UserGeneralRightsEntity userGeneralRightsEntity, List<UserMastVchPermissionsEntity> userMastVchPermissionsEntity, List<UserReportsNConfigRightsEntity> userReportsNConfigRightsEntity, List<UserMenuPermissionsEntity> userMenuPermissionsEntity, List<UserLoginScheduleEntity> userLoginScheduleEntity, List<UserBackDateRightsEntity> userBackDateRightsEntity, List<UserMasterControlRightsEntity> userMasterControlRightsEntity, out string ErrMsg, bool reUseExistEntity = false, UserConfigurationDTO _UserConfigDTO = null, bool commit = true, int userType = 1, string oldUserNameIfAny = "")
        {
            ErrMsg = string.Empty;
            try
            {
                if (userProfileEntity != null)
                {
                    bool asNew = !reUseExistEntity && !oDbcontext.UserProfileSet.Any(u => u.userId == userId);
                    var profile = saveUserProfile(userProfileEntity, asNew, userId, out ErrMsg, false, _UserConfigDTO, oldUserNameIfAny);
                    if (profile == null) return false;
                    userId = profile.userId;
                }
                if (userGeneralRightsEntity != null)
                    replaceRows(oDbcontext.UserGeneralRightsSet, r => r.UserId == userId, new List<UserGeneralRightsEntity> { userGeneralRightsEntity }, r => r.UserId = userId);
                replaceRows(oDbcontext.UserMastVchPermissionsSet, r => r.UserId == userId, userMastVchPermissionsEntity, r => r.UserId = userId);
                replaceRows(oDbcontext.UserReportsNConfigRightsSet, r => r.UserId == userId, userReportsNConfigRightsEntity, r => r.UserId = userId);
                replaceRows(oDbcontext.UserMenuPermissionsSet, r => r.UserId == userId, userMenuPermissionsEntity, r => r.UserId = userId);
                replaceRows(oDbcontext.UserLoginScheduleSet, r => r.UserId == userId, userLoginScheduleEntity, r => r.UserId = userId);
                replaceRows(oDbcontext.UserBackDateRightsSet, r => r.UserId == userId, userBackDateRightsEntity, r => r.UserId = userId);
                replaceRows(oDbcontext.UserMasterControlRightsSet, r => r.UserId == userId, userMasterControlRightsEntity, r => r.UserId = userId);
                if (commit) oDbcontext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Removes the user's rows of a set and adds the given ones (null leaves the set as it is).
        /// </summary>
        private static void replaceRows<T>(System.Data.Entity.DbSet<T> set, System.Linq.Expressions.Expression<Func<T, bool>> ofUser, List<T> rows, Action<T> tag) where T : class
        {
            if (rows == null) return;
            foreach (var old in set.Where(ofUser).ToList())
                if (!rows.Contains(old)) set.Remove(old);
            var kept = set.Where(ofUser).ToList();
            foreach (var row in rows)
            {
                tag(row);
                if (!kept.Contains(row)) set.Add(row);
            }
        }

        public bool saveUserGeneralPermissions(int currUserId, UserGeneralRightsEntity userGeneralRightsEntity, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            if (userGeneralRightsEntity == null)
            {
                ErrMsg = "No rights to save.";
                return false;
            }
            try
            {
                replaceRows(oDbcontext.UserGeneralRightsSet, r => r.UserId == currUserId, new List<UserGeneralRightsEntity> { userGeneralRightsEntity }, r => r.UserId = currUserId);
                oDbcontext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }

        public void deleteUser(string paramUserID, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            var user = profileByName(paramUserID);
            if (user == null)
            {
                ErrMsg = "User '" + paramUserID + "' not found.";
                return;
            }
            try
            {
                int id = user.userId;
                foreach (var r in oDbcontext.UserGeneralRightsSet.Where(r => r.UserId == id).ToList()) oDbcontext.UserGeneralRightsSet.Remove(r);
                foreach (var r in oDbcontext.UserMastVchPermissionsSet.Where(r => r.UserId == id).ToList()) oDbcontext.UserMastVchPermissionsSet.Remove(r);
                foreach (var r in oDbcontext.UserReportsNConfigRightsSet.Where(r => r.UserId == id).ToList()) oDbcontext.UserReportsNConfigRightsSet.Remove(r);
                foreach (var r in oDbcontext.UserMenuPermissionsSet.Where(r => r.UserId == id).ToList()) oDbcontext.UserMenuPermissionsSet.Remove(r);
                foreach (var r in oDbcontext.UserLoginScheduleSet.Where(r => r.UserId == id).ToList()) oDbcontext.UserLoginScheduleSet.Remove(r);
                foreach (var r in oDbcontext.UserBackDateRightsSet.Where(r => r.UserId == id).ToList()) oDbcontext.UserBackDateRightsSet.Remove(r);
                foreach (var r in oDbcontext.UserMasterControlRightsSet.Where(r => r.UserId == id).ToList()) oDbcontext.UserMasterControlRightsSet.Remove(r);
                oDbcontext.UserProfileSet.Remove(user);
                oDbcontext.SaveChanges();
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
            }
        }

        /// <summary>
        /// Untags every user from its branch; returns the names of the users that were tagged.
        /// </summary>
        public List<string> clearBranchTaggingFromAllUsers(out string ErrMsg)
        {
            ErrMsg = string.Empty;
            var changed = new List<string>();
            try
            {
                foreach (var user in oDbcontext.UserProfileSet.Where(u => u.branchID != 0).ToList())
                {
                    user.branchID = 0;
                    changed.Add(user.userName);
                }
                if (changed.Count > 0) oDbcontext.SaveChanges();
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
            }
            return changed;
        }

        /// <summary>
        /// User names by name; includeActiveFlag marks the logged-in user with " *", defaultFirstRecord
        /// puts the super user first.
        /// </summary>
        public List<string> getUserList(bool includeActiveFlag = false, bool defaultFirstRecord = false)
        {
            var users = oDbcontext.UserProfileSet.ToList().OrderBy(u => u.userName, StringComparer.OrdinalIgnoreCase).ToList();
            if (defaultFirstRecord)
                users = users.Where(u => u.isSuperUser).Concat(users.Where(u => !u.isSuperUser)).ToList();
            return users.Select(u => includeActiveFlag && sameName(u.userName, GlobalVars.currUser) ? u.userName + " *" : u.userName).ToList();
        }

        public bool isUserNameExists(string paramUserID) => profileByName(paramUserID) != null;

        /// <summary>
        /// Cloud-sync logins are the mobile users.
        /// </summary>
        public bool isCloudSyncUserNameExists(string paramUserID) => isMobileUserNameExists(paramUserID);

        public bool isMobileUserNameExists(string username)
            => oDbcontext.MobileUserSet.ToList().Any(m => sameName(m.CUSERNAME, username));

        /// <summary>
        /// Config RecType of a mobile user's settings JSON (Code = its CUSERID).
        /// </summary>
        public const short RECTYPE_MOBILE_USER_SETTINGS = 168;

        private MobileUserEntity mobileUser(string userName) => oDbcontext.MobileUserSet.ToList().FirstOrDefault(m => sameName(m.CUSERNAME, userName));

        private ConfigEntity mobileSettings(int userId) => oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_MOBILE_USER_SETTINGS && c.Code == userId);

        public List<(string UserName, int UserType)> getMobileUsers()
            => oDbcontext.MobileUserSet.ToList().OrderBy(m => m.CUSERNAME, StringComparer.OrdinalIgnoreCase)
                .Select(m => (m.CUSERNAME, m.NUSERLEVEL ?? 0)).ToList();

        public bool getMobileUser(string userName, out string password, out int userType, out string settingsJson)
        {
            var m = mobileUser(userName);
            password = m?.CPASSWORD;
            userType = m?.NUSERLEVEL ?? 0;
            settingsJson = m == null ? null : mobileSettings(m.CUSERID)?.Value;
            return m != null;
        }

        /// <summary>
        /// Updates (renaming) the user oldUserName when it exists, else adds one under the next CUSERID;
        /// refused when the name is blank or another user has it. settingsJson null keeps no settings.
        /// </summary>
        public bool saveMobileUser(string oldUserName, string userName, string password, int userType, string settingsJson, out string errMsg)
        {
            errMsg = "";
            if (string.IsNullOrWhiteSpace(userName))
            {
                errMsg = "User name cannot be blank.";
                return false;
            }
            var m = string.IsNullOrWhiteSpace(oldUserName) ? null : mobileUser(oldUserName);
            var other = mobileUser(userName);
            if (other != null && other != m)
            {
                errMsg = "User '" + userName.Trim() + "' already exists.";
                return false;
            }
            if (m == null)
            {
                m = new MobileUserEntity { CUSERID = (oDbcontext.MobileUserSet.Select(u => (int?)u.CUSERID).Max() ?? 0) + 1 };
                oDbcontext.MobileUserSet.Add(m);
            }
            m.CUSERNAME = userName.Trim();
            m.CPASSWORD = password;
            m.NUSERLEVEL = userType;
            var row = mobileSettings(m.CUSERID);
            if (settingsJson == null) { if (row != null) oDbcontext.ConfigSet.Remove(row); }
            else if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_MOBILE_USER_SETTINGS, Code = m.CUSERID, Value = settingsJson });
            else row.Value = settingsJson;
            oDbcontext.SaveChanges();
            return true;
        }

        public bool deleteMobileUser(string userName, out string errMsg)
        {
            errMsg = "";
            var m = mobileUser(userName);
            if (m == null)
            {
                errMsg = "User '" + userName + "' not found.";
                return false;
            }
            var row = mobileSettings(m.CUSERID);
            if (row != null) oDbcontext.ConfigSet.Remove(row);
            oDbcontext.MobileUserSet.Remove(m);
            oDbcontext.SaveChanges();
            return true;
        }

        private List<string> mobileUsersOfType(int userType)
            => oDbcontext.MobileUserSet.ToList().Where(m => (m.NUSERLEVEL ?? 0) == userType).Select(m => m.CUSERNAME)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();

        public string getPrevMobileUser(string paramUserID, int userType)
            => mobileUsersOfType(userType).LastOrDefault(n => string.Compare(n, paramUserID ?? "", StringComparison.OrdinalIgnoreCase) < 0);

        public string getNextMobileUser(string paramUserID, int userType)
            => mobileUsersOfType(userType).FirstOrDefault(n => string.Compare(n, paramUserID ?? "", StringComparison.OrdinalIgnoreCase) > 0);

        private IQueryable<Master1Entity> busyUsers
        {
            get { short t = MasterConstants.USER_MAST; return oDbcontext.Master1Set.Where(m => m.MasterType == t); }
        }

        public bool isBusyUserNameExists(string paramUserID) => busyUsers.ToList().Any(m => sameName(m.Name, paramUserID));

        public List<string> getVoucherSeriesByVchType(int vchTypeCode)
        {
            short t = MasterConstants.SERIES_MAST;
            return oDbcontext.Master1Set.Where(m => m.MasterType == t && m.ParentGroupCode == vchTypeCode)
                .OrderBy(m => m.Name).Select(m => m.Name).ToList();
        }

        /// <summary>
        /// Codes of the masters of type vchGrp1 under the group vchType, through its subgroups of type vchGrp2.
        /// </summary>
        public List<int> getMasterCodesUnderGroup(int vchType, short vchGrp1, bool checkSourceBranch, short vchGrp2, bool checkSourceOrgMasterName = false)
        {
            var rows = oDbcontext.Master1Set.Where(m => m.MasterType == vchGrp1 || m.MasterType == vchGrp2)
                .Select(m => new { m.Code, m.MasterType, m.ParentGroupCode }).ToList();
            var byParent = rows.Where(r => r.ParentGroupCode.HasValue).ToLookup(r => r.ParentGroupCode.Value);
            var result = new List<int>();
            var seen = new HashSet<int> { vchType };
            var pending = new Queue<int>();
            pending.Enqueue(vchType);
            while (pending.Count > 0)
            {
                foreach (var child in byParent[pending.Dequeue()])
                {
                    if (child.MasterType == vchGrp1) result.Add(child.Code);
                    if (child.MasterType == vchGrp2 && seen.Add(child.Code)) pending.Enqueue(child.Code);
                }
            }
            return result;
        }

        public string getHDDSerialNumber(int UserId, out string ErrMsg)
        {
            var rights = getUserGeneralPermissionsByUserId(UserId, out ErrMsg);
            return rights?.hddNo ?? string.Empty;
        }

        public bool checkIfUserExists() => oDbcontext.UserProfileSet.Any();

        public bool checkIfSuperUserExists() => oDbcontext.UserProfileSet.Any(u => u.isSuperUser);

        public bool checkIfUserExists(string paraUserID) => isUserNameExists(paraUserID);

        /// <summary>
        /// True when another user than userId has the name.
        /// </summary>
        public bool checkIfUserExists(int userId, string paramUserID)
        {
            var user = profileByName(paramUserID);
            return user != null && user.userId != userId;
        }

        public void updateUserPassword(UserProfileEntity userProfileEntity)
        {
            var user = oDbcontext.UserProfileSet.FirstOrDefault(u => u.userId == userProfileEntity.userId) ?? profileByName(userProfileEntity.userName);
            if (user == null) return;
            user.password = userProfileEntity.password;
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// The engine's users (USER_MAST masters) as profiles.
        /// </summary>
        public List<UserProfileEntity> getBusyUsers()
            => busyUsers.OrderBy(m => m.Name).ToList().Select(m => new UserProfileEntity { userId = m.Code, userName = m.Name, FullName = m.PrintName }).ToList();

        /// <summary>
        /// Names of the users found in the activity log.
        /// </summary>
        public List<string> getTransactionUserNames()
            => oDbcontext.BusyUserLogSet.Select(l => l.usrname).Where(n => n != null && n != "").Distinct().OrderBy(n => n).ToList();

        public bool ifGroup(int grp2No, ref int grp1No)
        {
            short grp = MasterConstants.AGRP_MAST;
            var row = oDbcontext.Master1Set.FirstOrDefault(m => m.Code == grp2No && m.MasterType == grp);
            if (row == null) return false;
            grp1No = row.ParentGroupCode ?? 0;
            return true;
        }

        public bool checkIfAuthEnabledInBusy()
            => oDbcontext.ConfigSet.Any(c => c.RecType == RECTYPE_AUTH_STATUS && c.Code == 1 && c.Value == "1");

        public void saveAuthStatusInBusy(bool enable)
        {
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_AUTH_STATUS && c.Code == 1);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_AUTH_STATUS, Code = 1, Value = enable ? "1" : "0" });
            else row.Value = enable ? "1" : "0";
            oDbcontext.SaveChanges();
        }

        public void deleteUserInBusy(string userId)
        {
            foreach (var m in busyUsers.ToList().Where(m => sameName(m.Name, userId)))
                oDbcontext.Master1Set.Remove(m);
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// The engine user that is also a super user of this company, else the first engine user.
        /// </summary>
        public string getBusySuperUser()
        {
            var engineUsers = busyUsers.OrderBy(m => m.Code).Select(m => m.Name).ToList();
            var supers = oDbcontext.UserProfileSet.Where(u => u.isSuperUser).Select(u => u.userName).ToList();
            return engineUsers.FirstOrDefault(n => supers.Any(s => sameName(s, n))) ?? engineUsers.FirstOrDefault();
        }

        public bool checkIfUserRightsAreUsedInOtherUser(string p0) => getUserIdsWhoHaveRightsOfThisUser(p0).Count > 0;

        /// <summary>
        /// Users whose general rights read their controls from user p0 (readCtrlFromOtherUser, with
        /// the other user's name in userNameForCtrl).
        /// </summary>
        public List<string> getUserIdsWhoHaveRightsOfThisUser(string p0)
        {
            var ids = oDbcontext.UserGeneralRightsSet.Where(r => r.readCtrlFromOtherUser).ToList()
                .Where(r => sameName(r.userNameForCtrl, p0)).Select(r => r.UserId).ToList();
            return oDbcontext.UserProfileSet.Where(u => ids.Contains(u.userId)).Select(u => u.userName).ToList();
        }
    }
}
