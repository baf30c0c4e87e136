using System;
using System.Collections.Generic;

namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// The UserConfigurationDTO members the program reads and sets.
    /// </summary>
    public partial class UserConfigurationDTO
    {
        public Dictionary<int, Dictionary<int, UserBackDateDTO>> backDatePermissions { get; set; }
        public List<UserConfigPermissionsDTO> configPermissions { get; set; }
        public UserGeneralPermissionsDTO generalPermissions { get; set; }
        public List<UserLoginScheduleDTO> loginSchedule { get; set; }
        public Dictionary<int, Dictionary<int, UserMasterControlsDTO>> masterControlPermisssions { get; set; }
        public List<UserMasterPermissionsDTO> masterPermissions { get; set; }
        public List<UserMenuPermissionsDTO> menuPermissions { get; set; }
        public List<UserReportPermissionsDTO> reportPermissions { get; set; }
        public UserProfileDTO userProfile { get; set; }
        public List<UserVchPermissionsDTO> voucherPermissions { get; set; }
    }
}
