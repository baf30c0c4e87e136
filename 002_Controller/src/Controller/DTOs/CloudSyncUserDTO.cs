/*
 * Gathers a cloud sync user's configuration and live sync state in one mutable object. It holds
 * connection details, many boolean switches that choose what to sync and how, ids named Last...Id
 * for each kind of synced data, location id lists, interval, batch and retry settings, and flags
 * and a message for a run in progress. The class does not validate or link any of these values.
 * Keeping a switch consistent with its related id is left to the code that fills the object.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class CloudSyncUserDTO
    {
        public string AliasName { get; set; }
        public string ConfigFolder { get; set; }
        public string ConfigXMLFile { get; set; }
        /// <summary>
        /// PushPort is a plain int with no range check, so zero or a negative value is accepted as
        /// is.
        /// </summary>
        public int PushPort { get; set; }
        public bool SyncAllData { get; set; }
        public bool SyncEDomAUsers { get; set; }
        public bool SyncEDomBUsers { get; set; }
        public bool SyncEDomCUsers { get; set; }
        public bool SyncMasters { get; set; }
        public bool SyncMastersForOffline { get; set; }
        public bool SyncMastersForDayEnd { get; set; }
        public bool SyncTransaction { get; set; }
        public bool SyncItemsOfTransaction { get; set; }
        public bool SuccessfullTransaction { get; set; }
        public bool ReplaceLocal { get; set; }
        public bool EntireAccountSyncStatement { get; set; }
        public bool AccountsSync { get; set; }
        public bool BillsOnly { get; set; }
        public bool ItemSetup { get; set; }
        public bool HSNSACMaster { get; set; }
        public bool SyncInventoryMaster { get; set; }
        public bool SyncAccountingMaster { get; set; }
        public bool SyncDayEndMaster { get; set; }
        public bool SyncOtherLedgers { get; set; }
        public bool ItemSetupLocation { get; set; }
        public bool SyncImage { get; set; }
        public bool SyncVoucher { get; set; }
        public bool UploadVoucher { get; set; }
        public bool PendingVoucher { get; set; }
        public int PendingVoucherCount { get; set; }
        public bool PreviousVoucherUpload { get; set; }
        public bool NextVoucherDownload { get; set; }
        public bool SyncDataManually { get; set; }
        public bool DeleteMasters { get; set; }
        public bool SkipMasterDeletes { get; set; }
        public bool AccountBooksSync { get; set; }
        /// <summary>
        /// Most Last...Id fields are long, but LastSyncMasterId, LastSyncTransactionId and
        /// LastSyncAccountId further down are int. Copying a long id into one of those needs an
        /// explicit cast, which wraps above int.MaxValue (2,147,483,647) in an unchecked context.
        /// </summary>
        public long LastSyncApprovalId { get; set; }
        public long LastSyncLedgerItemDetailsId { get; set; }
        public long LastSyncAccountMasterId { get; set; }
        public bool SyncBranchApprovalList { get; set; }
        public bool SyncLedgerItemDetails { get; set; }
        public long MasterSyncAnalysisBillId { get; set; }
        public long MasterSyncAnalysisOfflineId { get; set; }
        public bool EnableStandardMasterSyncAnalysis { get; set; }
        public bool EnablePushSyncAnalysis { get; set; }
        public bool TriggerLedgerItemDetailsSync { get; set; }
        public long LastSyncImageId { get; set; }
        public long LastSyncVoucherId { get; set; }
        public long LastUploadVoucherId { get; set; }
        public long LastDownloadVoucherId { get; set; }
        public int LastSyncMasterId { get; set; }
        public int LastSyncTransactionId { get; set; }
        public int LastSyncAccountId { get; set; }
        /// <summary>
        /// The three location lists have no initializer, so they stay null until assigned; code
        /// that iterates them must check for null first.
        /// </summary>
        public List<long> LocationsToBeSynced { get; set; }
        public List<long> LocationsMasterToBeSynced { get; set; }
        public List<long> AllOfflinelocations { get; set; }
        public bool SaveXMLFileForDownload { get; set; }
        public bool AlwaysSyncAllBillData { get; set; }
        public bool ForciblySyncTable { get; set; }
        public bool ClearIDForTables { get; set; }
        public bool ReCreateTablesLocally { get; set; }
        public bool AppendBillData { get; set; }
        /// <summary>
        /// The interval, BatchSize and RetryCount values default to 0 and have no minimum here, so
        /// any loop or timer built on them must guard against zero.
        /// </summary>
        public int SyncIntervalMinutes { get; set; }
        public int MasterSyncIntervalMinutes { get; set; }
        public int TransactionSyncIntervalMinutes { get; set; }
        public int BatchSize { get; set; }
        public int RetryCount { get; set; }
        public bool DayEndMaster { get; set; }
        public bool AccountingMaster { get; set; }
        public bool OtherLedgerSync { get; set; }
        public bool ClearAndSyncMasters { get; set; }
        public bool SyncItemImages { get; set; }
        public bool SyncTransactionImages { get; set; }
        public bool SyncItemImagesForOffline { get; set; }
        public bool SyncModelData { get; set; }
        public bool SyncTransactionImagesForOffline { get; set; }
        public bool SyncTransactionsToCloud { get; set; }
        public string SyncStatusMessage { get; set; }
        public bool SyncMastersToCloud { get; set; }
        public bool SyncMastersLocally { get; set; }
        public bool SyncTransactionsLocally { get; set; }
        public bool SyncTransactionsNew { get; set; }
        public bool ClearAndSyncItemAccounts { get; set; }
        public bool PassAndSyncItemAccounts { get; set; }
        public bool SyncOnlyItemAccounts { get; set; }
        public bool RefreshBOStatus { get; set; }
        /// <summary>
        /// DoingRefreshBOStatus, IsSyncRunning and DoingUploadAckAsync live on the same instance as
        /// the settings. If one instance is shared, any writer changes what every reader sees, and
        /// the class itself does no locking.
        /// </summary>
        public bool DoingRefreshBOStatus { get; set; }
        public bool SkipDoingRefreshBOStatus { get; set; }
        public long LastSyncItemAccountId { get; set; }
        public long LastSyncModelDataId { get; set; }
        public bool DoingUploadAckAsync { get; set; }
        public bool IsSyncRunning { get; set; }
        public bool SyncCashFlowLedgerWiseMonthBills { get; set; }
        public bool SyncAccountLedgerMonthlyBills { get; set; }
        public long LastSyncCashFlowId { get; set; }
        public long LastSyncAccountLedgerId { get; set; }
    }
}
