/*
 * Stores one user's general rights as a single row made of two blocks. The first block is
 * numbered: bool Right01 to Right44 mixed with Text01 to Text12 and a QueryMode. The second block
 * holds rights with readable names, the ones GeneralPermissionsMapper copies out. Both blocks are
 * ordinary mapped properties, each with its own column, and no property reads or writes another. A
 * value set in one block is therefore never seen in the other. UserId links the row to its user,
 * and Id is the key under Entity Framework's naming convention.
 */
using Domain.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    public class UserGeneralRightsEntity
    {
        public int Id { get; set; }

        public int Number1 { get; set; }
        public int Number2 { get; set; }

        /// <summary>
        /// Text01 is limited to one character. StringLength sets only a maximum, so null or an
        /// empty string still passes validation.
        /// </summary>
        [StringLength(1)]
        public string Text01 { get; set; }

        public bool Right01 { get; set; }

        /// <summary>
        /// Text02 and Text03 each take up to 50 characters.
        /// </summary>
        [StringLength(50)]
        public string Text02 { get; set; }

        [StringLength(50)]
        public string Text03 { get; set; }

        public bool Right02 { get; set; }

        public bool Right03 { get; set; }

        public bool Right04 { get; set; }

        public bool Right05 { get; set; }

        public bool Right06 { get; set; }

        public bool Right07 { get; set; }

        /// <summary>
        /// Text04 takes up to 10 characters.
        /// </summary>
        [StringLength(10)]
        public string Text04 { get; set; }

        public bool Right08 { get; set; }

        /// <summary>
        /// Text05 and Text06 take up to 100 characters, the same cap that Text08 to Text12 use
        /// below.
        /// </summary>
        [StringLength(100)]
        public string Text05 { get; set; }

        public bool Right09 { get; set; }

        [StringLength(100)]
        public string Text06 { get; set; }

        public bool Right10 { get; set; }

        public bool Right11 { get; set; }

        /// <summary>
        /// Text07 has no length attribute, so its column length falls to the provider's default for
        /// strings.
        /// </summary>
        public string Text07 { get; set; }


        public bool Right12 { get; set; }

        public bool Right13 { get; set; }

        public bool Right14 { get; set; }

        public bool Right15 { get; set; }

        public bool Right16 { get; set; }

        public bool Right17 { get; set; }

        public bool Right18 { get; set; }

        public bool Right19 { get; set; }

        public bool Right20 { get; set; }

        public bool Right21 { get; set; }

        public bool Right22 { get; set; }

        public bool Right23 { get; set; }

        public bool Right24 { get; set; }

        public bool Right25 { get; set; }

        public bool Right26 { get; set; }

        public bool Right27 { get; set; }

        public bool Right28 { get; set; }

        public bool Right29 { get; set; }

        public bool Right30 { get; set; }

        public bool Right31 { get; set; }
        public bool Right32 { get; set; }
        public bool Right33 { get; set; }

        public bool Right34 { get; set; }

        public bool Right35 { get; set; }

        public bool Right36 { get; set; }
        public bool Right37 { get; set; }

        public bool Right38 { get; set; }


        /// <summary>
        /// SqlQueryMode is an enum, and by default Entity Framework stores an enum property as its
        /// underlying integer value.
        /// </summary>
        public SqlQueryMode QueryMode { get; set; }

        public bool Right39 { get; set; }
        public bool Right40 { get; set; }
        public bool Right41 { get; set; }
        public bool Right42 { get; set; }

        [StringLength(100)]
        public string Text08 { get; set; }

        [StringLength(100)]
        public string Text09 { get; set; }

        public bool Right43 { get; set; }

        [StringLength(100)]
        public string Text10 { get; set; }

        public bool Right44 { get; set; }

        [StringLength(100)]
        public string Text11 { get; set; }

        [StringLength(100)]
        public string Text12 { get; set; }

        /// <summary>The user these rights belong to.</summary>
        public int UserId { get; set; }
        // Named rights, as GeneralPermissionsMapper copies them into GeneralPermissions.
        public bool bindHdd { get; set; }
        /// <summary>
        /// hddNo, hddErrorMessage and every other string in this named block have no length
        /// attribute, so none of them is capped here. All the capped text columns sit in the
        /// numbered block above.
        /// </summary>
        public string hddNo { get; set; }
        public string hddErrorMessage { get; set; }
        public bool maintainAuditTrail { get; set; }
        public bool maintainUserActivity { get; set; }
        public bool approveEntriesAtStartup { get; set; }
        public bool sendEmailSmsNotOfflineMode { get; set; }
        public bool askForDataSync { get; set; }
        /// <summary>
        /// The name strings beside the specify flags, such as executiveName and branchName, are
        /// separate columns. Nothing in the entity requires a name to be filled in, or clears it,
        /// according to its flag.
        /// </summary>
        public bool specifyExecutive { get; set; }
        public string executiveName { get; set; }
        public bool specifyBranch { get; set; }
        public string branchName { get; set; }
        public bool specifyVchSeriesGrp { get; set; }
        public string vchSeriesGrpName { get; set; }
        public bool disableVchSeriesGrpFilterOnReports { get; set; }
        public bool specifyMasterSeriesGrp { get; set; }
        public string masterSeriesGrpName { get; set; }
        public bool disableMasterSeriesGrpFilterOnReports { get; set; }
        public bool bindExecutiveWithUser { get; set; }
        public bool readCtrlFromOtherUser { get; set; }
        public string userNameForCtrl { get; set; }
        public bool allowCompModification { get; set; }
        public bool allowPrintingOfDocs { get; set; }
        public bool allowRePrintingOfDocs { get; set; }
        public bool allowPrintingOfVch { get; set; }
        public bool allowCreateVchWithAI { get; set; }
        public bool allowEmail { get; set; }
        public bool allowSms { get; set; }
        public bool allowNotification { get; set; }
        public bool allowExport { get; set; }
        public bool allowDataBackup { get; set; }
        public bool hideValOfItemsInVch { get; set; }
        public bool hideValOfItemsInReports { get; set; }
        public bool showLastTranForSales { get; set; }
        public bool showLastTranForPurchase { get; set; }
        public bool allowModOfDataFromCaptions { get; set; }
        public bool restrictBackDateEntries { get; set; }
        public bool allowFYCreation { get; set; }
        public bool allowOverwriteOfDataDuringBackup { get; set; }
        public bool allowF9Deletion { get; set; }
        public bool allowReportCustomization { get; set; }
        public bool allowDigitalSignature { get; set; }
        public bool allowEwayBillGen { get; set; }
        public bool allowEInvGen { get; set; }
        public bool setLoginSchedule { get; set; }
        /// <summary>
        /// queryMode is its own SqlQueryMode property, distinct from QueryMode above. The two are
        /// not kept in step, so code that reads one does not see a value written to the other.
        /// </summary>
        public SqlQueryMode queryMode { get; set; }
        public bool canReularizePdc { get; set; }
        public bool canReularizeLedger { get; set; }
        public bool showLastTranForPurWithCtrlH { get; set; }
        public bool showLastTranForSalesWithCtrlH { get; set; }
        /// <summary>
        /// hierarchyLevel is a plain int with no range check and starts at 0 on a new object.
        /// </summary>
        public int hierarchyLevel { get; set; }
        public string departmentName { get; set; }
        public string priceCategoryForSales { get; set; }
        public string priceCategoryForPurchase { get; set; }
        public string stateName { get; set; }
        public bool allowState { get; set; }
        public bool canPrintEInvoice { get; set; }
        public string reportNotes { get; set; }
    }
    
}
