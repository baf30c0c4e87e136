using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Newtonsoft.Json;

namespace Controller.Helpers
{
    /// <summary>
    /// The mobile app users (FrmMobileUser, FrmMobileUserListing), kept through the user repository: plain mobile
    /// users (user type 0: name and password, GeneralDTO S1/S2/I5) and cloud-sync users (user type 1, RecType 1:
    /// name, password and every setting of CloudSyncUserDTO). Each call reports a failure through errMsg.
    /// </summary>
    public static class MobileUserHelper
    {
        private const int USER_TYPE_MOBILE = 0;
        private const int USER_TYPE_CLOUD_SYNC = 1;

        private static IUserRepository repo() => ServiceRegistry.Resolve<IUserRepository>();

        /// <summary>All mobile users by name; RecType 1 = cloud-sync user.</summary>
        public static List<MobileUserListItemDTO> GetAllMobileUsers(ref string errMsg)
        {
            try
            {
                return repo().getMobileUsers().Select(u => new MobileUserListItemDTO
                {
                    UserName = u.UserName,
                    RecType = u.UserType,
                    RecTypeDisplay = u.UserType == USER_TYPE_CLOUD_SYNC ? "Cloud Sync User" : "Mobile User"
                }).ToList();
            }
            catch (System.Exception ex)
            {
                errMsg = ex.Message;
                return new List<MobileUserListItemDTO>();
            }
        }

        public static bool ChkMobileUserExist(string userName, ref string errMsg)
            => exists(repo().isMobileUserNameExists(userName), userName, ref errMsg);

        public static bool ChkCloudSyncUserExist(string userName, ref string errMsg)
            => exists(repo().isCloudSyncUserNameExists(userName), userName, ref errMsg);

        /// <summary>A mobile user may not take the name of a user of the program.</summary>
        public static bool ChkBusyUserExist(string userName, ref string errMsg)
        {
            if (!repo().isBusyUserNameExists(userName)) return false;
            errMsg = "User '" + userName + "' already exists as a user of the company.";
            return true;
        }

        private static bool exists(bool found, string userName, ref string errMsg)
        {
            if (found) errMsg = "User '" + userName + "' already exists.";
            return found;
        }

        /// <summary>The plain mobile user: S1 name, S2 password, I5 user type; an empty one with errMsg set when none.</summary>
        public static GeneralDTO LoadMobileUser(string userName, ref string errMsg)
        {
            if (!repo().getMobileUser(userName, out string password, out int userType, out _))
            {
                errMsg = "User '" + userName + "' not found.";
                return new GeneralDTO();
            }
            return new GeneralDTO { S1 = userName.Trim(), S2 = password ?? "", I5 = (short)userType };
        }

        /// <summary>The cloud-sync user with all its settings; an empty one with errMsg set when none.</summary>
        public static CloudSyncUserDTO LoadCloudSyncUser(string userName, ref string errMsg)
        {
            if (!repo().getMobileUser(userName, out string password, out _, out string settingsJson))
            {
                errMsg = "User '" + userName + "' not found.";
                return new CloudSyncUserDTO();
            }
            var dto = string.IsNullOrWhiteSpace(settingsJson) ? new CloudSyncUserDTO() : JsonConvert.DeserializeObject<CloudSyncUserDTO>(settingsJson);
            dto.UserName = userName.Trim();
            dto.Password = password ?? "";
            dto.Rectype = USER_TYPE_CLOUD_SYNC;
            return dto;
        }

        /// <summary>Saves over oldUserName when modifying (inputMode 2), else adds the plain mobile user of data (S1, S2).</summary>
        public static bool SaveMobileUser(int inputMode, string oldUserName, GeneralDTO data, ref string errMsg)
        {
            bool ok = repo().saveMobileUser(inputMode == 2 ? oldUserName : null, data.S1, data.S2, USER_TYPE_MOBILE, null, out string err);
            if (!ok) errMsg = err;
            return ok;
        }

        /// <summary>Saves over oldUserName when modifying (inputMode 2), else adds the cloud-sync user with all its settings.</summary>
        public static bool SaveCloudSyncUser(int inputMode, string oldUserName, CloudSyncUserDTO data, ref string errMsg)
        {
            bool ok = repo().saveMobileUser(inputMode == 2 ? oldUserName : null, data.UserName, data.Password, USER_TYPE_CLOUD_SYNC,
                JsonConvert.SerializeObject(data), out string err);
            if (!ok) errMsg = err;
            return ok;
        }

        public static bool DeleteMobileUser(string userName, ref string errMsg) => delete(userName, ref errMsg);

        public static bool DeleteCloudSyncUser(string userName, ref string errMsg) => delete(userName, ref errMsg);

        private static bool delete(string userName, ref string errMsg)
        {
            bool ok = repo().deleteMobileUser(userName, out string err);
            if (!ok) errMsg = err;
            return ok;
        }

        /// <summary>The user before userName among the users of its type (by name); "" when it is the first.</summary>
        public static string GetPrevMobileUser(string userName) => repo().getPrevMobileUser(userName, typeOf(userName)) ?? "";

        /// <summary>The user after userName among the users of its type (by name); "" when it is the last.</summary>
        public static string GetNextMobileUser(string userName) => repo().getNextMobileUser(userName, typeOf(userName)) ?? "";

        private static int typeOf(string userName)
            => repo().getMobileUser(userName ?? "", out _, out int userType, out _) ? userType : USER_TYPE_MOBILE;
    }
}
