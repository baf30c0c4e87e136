using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The IDataSyncBOCountRepository members not written yet: deleted-voucher rows, bank
    /// reconciliation and cancelled-reference sends, approval details and history, configuration
    /// guards and unadjusted references read data the company model does not hold yet, so each refuses
    /// with NotSupportedException instead of giving an answer.
    /// </summary>
    public partial class DataSyncBOCountRepository
    {
        private static string notInModel(string member) => "IDataSyncBOCountRepository." + member + " is not written yet: the company model does not hold its data.";

        public List<SendVchRowDTO> GetUnApprovedVouchers(int vsGrpCode)
            => throw new NotSupportedException(notInModel(nameof(GetUnApprovedVouchers)));

        public DataSyncApprovalDTO GetApprovalDetails(int vsCode, long vchCode)
            => throw new NotSupportedException(notInModel(nameof(GetApprovalDetails)));

        public List<BankRecoClearRowDTO> GetBankRecoClearRows(long bankAccountCode, System.DateTime fromDate, System.DateTime toDate)
            => throw new NotSupportedException(notInModel(nameof(GetBankRecoClearRows)));

        public List<CancelRefSendRowDTO> GetCancelSendRows(int vsGrpCode)
            => throw new NotSupportedException(notInModel(nameof(GetCancelSendRows)));

        public void UpdateUnadjustedReferences()
            => throw new NotSupportedException(notInModel(nameof(UpdateUnadjustedReferences)));

        public List<ApprovalHistDTO> GetApprovalHistory(int vsCode, long vchCode)
            => throw new NotSupportedException(notInModel(nameof(GetApprovalHistory)));

        public ConfigGuardFlagsDTO GetConfigChangeGuardFlags()
            => throw new NotSupportedException(notInModel(nameof(GetConfigChangeGuardFlags)));
    }
}
