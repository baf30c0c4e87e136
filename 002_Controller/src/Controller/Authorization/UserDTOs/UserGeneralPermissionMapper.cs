namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// Puts the settings the user form always takes from its own fields (MandatoryUserPermissionsDTO) onto the
    /// general permissions copied from another user, as the user form's copy-rights path does.
    /// </summary>
    public static class UserGeneralPermissionMapper
    {
        /// <summary>
        /// The general permissions with the mandatory fields of this form over them; a new DTO when none
        /// was copied. Null mandatory permissions leave the general ones as they are.
        /// </summary>
        public static UserGeneralPermissionsDTO mapToCompleteDTO(MandatoryUserPermissionsDTO mandatory, UserGeneralPermissionsDTO general)
        {
            general = general ?? new UserGeneralPermissionsDTO();
            if (mandatory == null)
                return general;
            general.allowState = mandatory.allowState;
            general.stateName = mandatory.stateName;
            general.bindHdd = mandatory.bindHdd;
            general.hddNo = mandatory.hddNo;
            general.hddErrorMessage = mandatory.hddErrorMessage;
            general.specifyBranch = mandatory.specifyBranch;
            general.branchName = mandatory.branchName;
            general.departmentName = mandatory.departmentName;
            general.hierarchyLevel = mandatory.hierarchyLevel;
            general.specifyExecutive = mandatory.specifyExecutive;
            general.executiveName = mandatory.executiveName;
            general.specifyVchSeriesGrp = mandatory.specifyVchSeriesGrp;
            general.vchSeriesGrpName = mandatory.vchSeriesGrpName;
            general.disableVchSeriesGrpFilterOnReports = mandatory.disableVchSeriesGrpFilterOnReports;
            general.specifyMasterSeriesGrp = mandatory.specifyMasterSeriesGrp;
            general.masterSeriesGrpName = mandatory.masterSeriesGrpName;
            general.disableMasterSeriesGrpFilterOnReports = mandatory.disableMasterSeriesGrpFilterOnReports;
            general.readCtrlFromOtherUser = mandatory.readCtrlFromOtherUser;
            general.userNameForCtrl = mandatory.userNameForCtrl;
            return general;
        }
    }
}
