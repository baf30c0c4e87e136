using System;
using System.Collections.Generic;

namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// The UserGeneralPermissionsDTO members the program reads and sets.
    /// </summary>
    public partial class UserGeneralPermissionsDTO
    {
        public bool allowCompModification { get; set; }
        public bool allowCreateVchWithAI { get; set; }
        public bool allowDataBackup { get; set; }
        public bool allowDigitalSignature { get; set; }
        public bool allowEInvGen { get; set; }
        public bool allowEmail { get; set; }
        public bool allowEwayBillGen { get; set; }
        public bool allowExport { get; set; }
        public bool allowF9Deletion { get; set; }
        public bool allowFYCreation { get; set; }
        public bool allowModOfDataFromCaptions { get; set; }
        public bool allowNotification { get; set; }
        public bool allowOverwriteOfDataDuringBackup { get; set; }
        public bool allowPrintingOfDocs { get; set; }
        public bool allowPrintingOfVch { get; set; }
        public bool allowRePrintingOfDocs { get; set; }
        public bool allowReportCustomization { get; set; }
        public bool allowSms { get; set; }
        public bool allowState { get; set; }
        public bool approveEntriesAtStartup { get; set; }
        public bool askForDataSync { get; set; }
        public bool bindExecutiveWithUser { get; set; }
        public bool bindHdd { get; set; }
        public string branchName { get; set; }
        public bool canPrintEInvoice { get; set; }
        public bool canReularizeLedger { get; set; }
        public bool canReularizePdc { get; set; }
        public string departmentName { get; set; }
        public bool disableMasterSeriesGrpFilterOnReports { get; set; }
        public bool disableVchSeriesGrpFilterOnReports { get; set; }
        public string executiveName { get; set; }
        public string hddErrorMessage { get; set; }
        public string hddNo { get; set; }
        public bool hideValOfItemsInReports { get; set; }
        public bool hideValOfItemsInVch { get; set; }
        public int hierarchyLevel { get; set; }
        public bool maintainAuditTrail { get; set; }
        public bool maintainUserActivity { get; set; }
        public string masterSeriesGrpName { get; set; }
        public string priceCategoryForPurchase { get; set; }
        public string priceCategoryForSales { get; set; }
        public Domain.Enums.SqlQueryMode queryMode { get; set; }
        public bool readCtrlFromOtherUser { get; set; }
        public string reportNotes { get; set; }
        public bool restrictBackDateEntries { get; set; }
        public bool sendEmailSmsNotOfflineMode { get; set; }
        public bool setLoginSchedule { get; set; }
        public bool showLastTranForPurWithCtrlH { get; set; }
        public bool showLastTranForPurchase { get; set; }
        public bool showLastTranForSales { get; set; }
        public bool showLastTranForSalesWithCtrlH { get; set; }
        public bool specifyBranch { get; set; }
        public bool specifyExecutive { get; set; }
        public bool specifyMasterSeriesGrp { get; set; }
        public bool specifyVchSeriesGrp { get; set; }
        public string stateName { get; set; }
        public string userNameForCtrl { get; set; }
        public string vchSeriesGrpName { get; set; }
    }
}
