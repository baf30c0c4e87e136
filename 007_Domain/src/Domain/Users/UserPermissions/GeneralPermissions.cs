/*
 * Holds one user's general settings as a flat, mutable set of flags, names and numbers with no
 * logic of its own: callers read and write each public property directly, and nothing here checks
 * a value or links one property to another. UserContext carries an instance of it as general,
 * beside the other permission groups.
 */
using Domain.Enums;

namespace Domain.Users.UserPermissions
{
    /// <summary>
    /// Only the implicit parameterless constructor exists, so a new instance starts with every bool
    /// false, every string null, hierarchyLevel at 0 and queryMode at the SqlQueryMode value
    /// numbered 0.
    /// </summary>
    public sealed class GeneralPermissions
    {
        /// <summary>
        /// These private fields are stores separate from the public auto-properties below; for
        /// example, _queryMode and queryMode are distinct, so setting queryMode leaves _queryMode
        /// unchanged.
        /// </summary>
        private bool _hideStatementPreview;
        private string _companySelection;
        private string _divisionSelection;
        private int _name;
        private string _debtorsMapping;
        private bool _isActive;
        private bool _supportsMultiCompany;
        private bool _supportsReportBackDate;
        private bool _procAccInventory;
        private bool _supportsContraSelection;
        private bool _supportsItemSelection;
        private string _userGroup;
        private bool _canMarkVoucherSuspicious;
        private string _userGroupMapping;
        private bool _canSetSerialNo;
        private string _userMapping;
        private bool _canEditBackDateCheque;
        private bool _procAccOnlineAlerts;
        private string _customer;
        private bool _supportsReportFavourites;
        private bool _supportsManualProductCode;
        private bool _isModerator;
        private bool _suspendVchOnTax;
        private bool _supportsSerialNo;
        private bool _noLoginRestriction;
        private bool _useOldRptPrintPageForChqPrint;
        private bool _useOldRptPrintPageForLedgerExport;
        private bool _canUseMasterMultiCreate;
        private bool _canEmailEachStatementInMultiReport;
        private bool _allowOldLedgerStatement;
        private bool _noEmailSync;
        private bool _canEmailReports;
        private bool _digitalConfirmation;
        private bool _noOnlineConfirmationPermission;
        private bool _isUSIssue;
        private bool _useLegacyTallyConnect;
        private bool _isValid;
        private bool _submitInvJSON;
        private bool _isClosingBalBalancedOnDate;
        private bool _isStockBalAlignedWithLedgerBalance;
        private bool _isExecuteCollectionAsVoucher;
        private bool _useFifoForReportStockLedger;
        private bool _shouldUpdateOnlyExistingRecordOnMasterSync;
        private bool _doNotSendTxnMasterSyncRequest;
        private bool _doNotLinkProductCodeForItemDesc;
        private bool _canCreateMasterForMultipleLedger;
        private SqlQueryMode _queryMode;
        private bool _usePreviousCoverForMaster;
        private bool _hideVoucherBackDate;
        private bool _hideNotificationReceived;
        private bool _hideCalendarIcon;
        private bool _hideInputFromGodown;
        private bool _usesMultipleAssetLiabilityRecord;
        private string _cashInHandLedger;
        private string _defaultAssetLiabilityName;
        private string _syncStatusConfirmationText;
        private bool _manualDataShow;
        private bool _showSpecialReport;
        private string _notes;

        /// <summary>
        /// bindHdd, hddNo and hddErrorMessage are set independently; nothing requires hddNo or
        /// hddErrorMessage to be non-null when bindHdd is true.
        /// </summary>
        public bool bindHdd { get; set; }
        public string hddNo { get; set; }
        public string hddErrorMessage { get; set; }
        public bool maintainAuditTrail { get; set; }
        public bool maintainUserActivity { get; set; }
        public bool approveEntriesAtStartup { get; set; }
        public bool sendEmailSmsNotOfflineMode { get; set; }
        public bool askForDataSync { get; set; }
        /// <summary>
        /// Each specify flag and its name, such as specifyExecutive with executiveName or
        /// specifyBranch with branchName, is set separately. A caller may therefore see the flag
        /// false with a name present, or true with the name null, and must check both.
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
        public bool allowCompModification { get; set; }
        /// <summary>
        /// The allow and hide flags all start false, so an instance built without setting them
        /// reads false for every allow flag and every hide flag.
        /// </summary>
        public bool allowPrintingOfDocs { get; set; }
        public bool allowRePrintingOfDocs { get; set; }
        public bool allowPrintingOfVch { get; set; }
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
        /// <summary>
        /// This is only a flag; the rule list itself lives in LoginSchedules, which UserContext
        /// holds as loginSchedule, and nothing here checks that the two agree.
        /// </summary>
        public bool setLoginSchedule { get; set; }
        public SqlQueryMode queryMode { get; set; }
        public bool canReularizePdc { get; set; }
        public bool canReularizeLedger { get; set; }
        public bool showLastTranForPurWithCtrlH { get; set; }
        public bool showLastTranForSalesWithCtrlH { get; set; }
        /// <summary>
        /// No range is enforced: any int is accepted, including negatives, and 0 is the starting
        /// value.
        /// </summary>
        public int hierarchyLevel { get; set; }
        public string departmentName { get; set; }
        /// <summary>
        /// The price category names are plain strings that are null until set, with no check that
        /// they match any stored category.
        /// </summary>
        public string priceCategoryForSales { get; set; }
        public string priceCategoryForPurchase { get; set; }
        public string stateName { get; set; }
        public bool allowState { get; set; }
        public bool canPrintEInvoice { get; set; }
        /// <summary>
        /// Free text with no length limit here; it stays null until a caller sets it.
        /// </summary>
        public string reportNotes { get; set; }
    }
}
