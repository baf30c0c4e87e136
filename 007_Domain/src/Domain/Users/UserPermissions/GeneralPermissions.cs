using Domain.Enums;

namespace Domain.Users.UserPermissions
{
    /// <summary>
    /// Flat set of per-user feature switches and mapping strings. Every bool field starts false and
    /// every string field starts null until something assigns it, so a switch reads as off until it
    /// is loaded.
    /// </summary>
    public sealed class GeneralPermissions
    {
        private bool _hideStatementPreview;
        private string _companySelection;
        private string _divisionSelection;
        /// <summary>
        /// Holds an int even though the name suggests text, so anything loading it has to supply a
        /// number.
        /// </summary>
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
        /// <summary>
        /// Holds an enum value, so it starts as that enum's zero value rather than as unset.
        /// </summary>
        private SqlQueryMode _queryMode;
        private bool _usePreviousCoverForMaster;
        private bool _hideVoucherBackDate;
        private bool _hideNotificationReceived;
        private bool _hideCalendarIcon;
        private bool _hideInputFromGodown;
        private bool _usesMultipleAssetLiabilityRecord;
        /// <summary>
        /// This and the two strings below start null until assigned, so readers must allow for a
        /// missing name.
        /// </summary>
        private string _cashInHandLedger;
        private string _defaultAssetLiabilityName;
        private string _syncStatusConfirmationText;
        private bool _manualDataShow;
        private bool _showSpecialReport;
        private string _notes;
    }
}
