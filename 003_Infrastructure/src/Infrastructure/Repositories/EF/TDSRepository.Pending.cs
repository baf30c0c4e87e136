using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.Entities;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The ITDSRepository members not written yet: they read the payments to a payee, the TDS account
    /// of a category and the TDS bill sundries, none of which the company model holds yet, so each
    /// refuses with NotSupportedException instead of giving an answer.
    /// </summary>
    public partial class TDSRepository
    {
        private static string notInModel(string member) => "ITDSRepository." + member + " is not written yet: the company model does not hold its data.";

        public string getTDSAccountFromTDSCatCode(long TDSCatCode)
            => throw new NotSupportedException(notInModel(nameof(getTDSAccountFromTDSCatCode)));

        public List<string> getTDSNonSalaryAccounts()
            => throw new NotSupportedException(notInModel(nameof(getTDSNonSalaryAccounts)));

        public string selectTDSBS()
            => throw new NotSupportedException(notInModel(nameof(selectTDSBS)));

        public List<string> getTDSApplicableBSList()
            => throw new NotSupportedException(notInModel(nameof(getTDSApplicableBSList)));

        public double checkPayeeTansactions(long expCode, long mCode, DateTime txnDate, long vchCode, long payeeCode)
            => throw new NotSupportedException(notInModel(nameof(checkPayeeTansactions)));

        public List<GeneralDTO> getAllPrevPaymentVchToCalTDS(long expCode, long mCode, DateTime txnDate, long vchCode, string itPAN, out bool tdsApplicable, out double tdsThresholdAmt)
            => throw new NotSupportedException(notInModel(nameof(getAllPrevPaymentVchToCalTDS)));
    }
}
