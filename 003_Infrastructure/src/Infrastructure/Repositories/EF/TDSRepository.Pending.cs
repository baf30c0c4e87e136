using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.Entities;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The ITDSRepository members not written yet: they read the TDS references of vouchers (new
    /// references, adjustments, balances, payments to a payee), the section code and TDS account of a
    /// category and the TDS bill sundries, none of which the company model holds yet, so each refuses
    /// with NotSupportedException instead of giving an answer.
    /// </summary>
    public partial class TDSRepository
    {
        private static string notInModel(string member) => "ITDSRepository." + member + " is not written yet: the company model does not hold its data.";

        public bool ifNewTDSRefAdjudted(long expCode)
            => throw new NotSupportedException(notInModel(nameof(ifNewTDSRefAdjudted)));

        public List<TDSInfoDTO> getTDSPendingRef(long payeeCode, long TDSCatCode, DateTime? vchDate = null)
            => throw new NotSupportedException(notInModel(nameof(getTDSPendingRef)));

        public TDSRefBalanceDTO getTDSRefBalanceAmount(long tdsRefCode, bool getOriginalBal = false)
            => throw new NotSupportedException(notInModel(nameof(getTDSRefBalanceAmount)));

        public string getTDSSectionCode(long cateCode)
            => throw new NotSupportedException(notInModel(nameof(getTDSSectionCode)));

        public bool ifNewTDSRefHasZeroBalance(long refCode, bool getOriginalBalance)
            => throw new NotSupportedException(notInModel(nameof(ifNewTDSRefHasZeroBalance)));

        public int getTDSCountForVoucher(long vchCode)
            => throw new NotSupportedException(notInModel(nameof(getTDSCountForVoucher)));

        public List<TDSInfoDTO> loadTDSDetForVoucher(long expCode)
            => throw new NotSupportedException(notInModel(nameof(loadTDSDetForVoucher)));

        public List<TDSInfoDTO> loadTDSAdjustmentsForVoucher(long payeeCode)
            => throw new NotSupportedException(notInModel(nameof(loadTDSAdjustmentsForVoucher)));

        public bool isValidNewTDSRef(string TDSRefName, long payeeCode, long expCode, out string errMsg)
            => throw new NotSupportedException(notInModel(nameof(isValidNewTDSRef)));

        public long getExpCodeFromRefCodeOfTDS(long tdsRefCode)
            => throw new NotSupportedException(notInModel(nameof(getExpCodeFromRefCodeOfTDS)));

        public bool validateTDSAdjRef(long expCode, long TDSPayeeCode, short txnType, long refCode, out string errMsg)
            => throw new NotSupportedException(notInModel(nameof(validateTDSAdjRef)));

        public bool validateTDSAddRef(long expCode, long TDSPayeeCode, short txnType, long refCode, out string errMsg)
            => throw new NotSupportedException(notInModel(nameof(validateTDSAddRef)));
    }
}
