/*
 * Data sync queries: pick candidate masters and vouchers to send, plus unapproved, deleted, bank
 * reconciliation and cancellation rows. Sent masters and vouchers are marked synced, or re-armed
 * for another send by code, type or date range. Approval details, approval history and config
 * guard flags can also be read.
 */
using Controller.DTOs;
using System.Collections.Generic;
using System.Data.Entity;

namespace Controller.Interfaces
{
    public interface IDataSyncBOCountRepository
    {
        List<short> GetSendMasterCandidateTypes();
        List<long> GetSendMasterCodes(short msType);

        /// <summary>
        /// Send candidates and deleted rows are both limited to one bank account code.
        /// </summary>
        List<SendVchRowDTO> GetSendVoucherCandidates(int bankAccountCode);

        List<SendVchRowDTO> GetUnApprovedVouchers(int vsGrpCode);

        List<DeletedVchRowDTO> GetDeletedVoucherRows(int bankAccountCode);

        void PurgeDataSyncRow(long vchCode);
        int CountDataSync(int fromVSCode, int toVSCode);
        /// <summary>
        /// Both mark calls take read-only collections of codes, masters by msCode and vouchers by
        /// vchCode.
        /// </summary>
        void MarkMastersSynced(IReadOnlyCollection<long> msCodes);
        void MarkVouchersSynced(IReadOnlyCollection<long> vchCodes);

        DataSyncApprovalDTO GetApprovalDetails(int vsCode, long vchCode);
        short GetVoucherApprovalStatus(long vchCode);
        List<BankRecoSendRowDTO> GetBankRecoSendRows();
        /// <summary>
        /// Clear rows are limited to one bank account and a date range, while
        /// GetVchCodesWithBankLeg returns a set of voucher codes for the account.
        /// </summary>
        List<BankRecoClearRowDTO> GetBankRecoClearRows(long bankAccountCode, System.DateTime fromDate, System.DateTime toDate);
        HashSet<long> GetVchCodesWithBankLeg(long bankAccountCode);

        List<CancelRefSendRowDTO> GetCancelSendRows(int vsGrpCode);

        void ReArmMasterSync(int tranSyncBOMaxCode, string mastersMasterCodeFrom);

        void ReArmVoucherSync(long vchCode);
        int ReArmMastersByType(int tranSyncBOMaxCode, long msType);
        /// <summary>
        /// Re-arms vouchers of the listed series dated from dateFrom to dateTo, starting from
        /// tranSyncBOMaxCode, and returns an int.
        /// </summary>
        int ReArmVouchersByType(int tranSyncBOMaxCode, IList<long> vchseriesCodes, System.DateTime dateFrom, System.DateTime dateTo);

        bool AnyUnnumberedVch(int tranSyncBOMaxCode, IList<long> vchseriesCodes);
        void UpdateUnadjustedReferences();

        System.DateTime? GetMaxUnsyncedVchDate();

        List<ApprovalHistDTO> GetApprovalHistory(int vsCode, long vchCode);

        ConfigGuardFlagsDTO GetConfigChangeGuardFlags();
    }
}
