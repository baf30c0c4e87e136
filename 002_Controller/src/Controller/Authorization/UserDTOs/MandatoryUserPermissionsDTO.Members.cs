using System;
using System.Collections.Generic;

namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// The MandatoryUserPermissionsDTO members the program reads and sets.
    /// </summary>
    public partial class MandatoryUserPermissionsDTO
    {
        public bool allowState { get; set; }
        public bool bindHdd { get; set; }
        public string branchName { get; set; }
        public string departmentName { get; set; }
        public bool disableMasterSeriesGrpFilterOnReports { get; set; }
        public bool disableVchSeriesGrpFilterOnReports { get; set; }
        public string executiveName { get; set; }
        public string hddErrorMessage { get; set; }
        public string hddNo { get; set; }
        public int hierarchyLevel { get; set; }
        public string masterSeriesGrpName { get; set; }
        public bool readCtrlFromOtherUser { get; set; }
        public bool specifyBranch { get; set; }
        public bool specifyExecutive { get; set; }
        public bool specifyMasterSeriesGrp { get; set; }
        public bool specifyVchSeriesGrp { get; set; }
        public string stateName { get; set; }
        public string userNameForCtrl { get; set; }
        public string vchSeriesGrpName { get; set; }
    }
}
