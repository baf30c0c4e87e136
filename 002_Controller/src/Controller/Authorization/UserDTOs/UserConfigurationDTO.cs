/*
 * Gathers everything loaded for one user's configuration: profile, general permissions, lists of
 * menu, voucher, master, report and config permissions, login schedules, and the module permission
 * codes.
 */
using Domain.DTOs;
using Domain.Enums;
using System.Collections.Generic;

namespace Controller.Authorization.UserDTOs
{
    public partial class UserConfigurationDTO
    {
        public UserProfileDTO UserProfile { get; set; }
        public UserGeneralPermissionsDTO GeneralPermissions { get; set; }
        public List<UserMenuPermissionsDTO> MenuPermissions { get; set; }
        public List<UserVchPermissionsDTO> VchPermissions { get; set; }
        public List<UserMasterPermissionsDTO> MasterPermissions { get; set; }
        public List<UserReportPermissionsDTO> ReportPermissions { get; set; }
        public List<UserConfigPermissionsDTO> ConfigPermissions { get; set; }
        /// <summary>
        /// Both rights maps nest two int keys, so an entry is reached by an outer code and then an
        /// inner code.
        /// </summary>
        public Dictionary<int, Dictionary<int, UserBackDateDTO>> BackDateDic { get; set; }
        public Dictionary<int, Dictionary<int, UserMasterControlsDTO>> MasterControlsDic { get; set; }
        public List<UserLoginScheduleDTO> LoginSchedules { get; set; }
        public bool LoadedFromFile { get; set; }
        public string ModulePermissionCodes { get; set; }
    }
}
