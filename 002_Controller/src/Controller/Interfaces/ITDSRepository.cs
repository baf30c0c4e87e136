 /*
  * Declares TDS lookups keyed by master, expense, payee, category and reference codes. They cover
  * PAN and return-filing checks, pending references and their balances, category and section
  * details, and previous payments for threshold checks. Per-voucher TDS details and validation of
  * new and adjusted references are also declared. Validation methods answer with a bool and
  * explain through an out errMsg.
  */
 using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.Entities;
using Domain.Enums;

namespace Controller.Interfaces
{
    public interface ITDSRepository
    {
        string getITPANForMastercode(long masterCode);
        bool checkIfITReturnNotFiled(long masterCode);
        bool ifNewTDSRefAdjudted(long expCode);
        /// <summary>
        /// vchDate defaults to null, so callers may leave out the date entirely.
        /// </summary>
        List<TDSInfoDTO> getTDSPendingRef(long payeeCode, long TDSCatCode, DateTime? vchDate = null);
        /// <summary>
        /// getOriginalBal defaults to false, so a plain call does not ask for the original balance.
        /// </summary>
        TDSRefBalanceDTO getTDSRefBalanceAmount(long tdsRefCode, bool getOriginalBal = false);
        long getExpTDSCategoryCode(long expCode);
        string getTDSSectionCode(long cateCode);
        bool checkforTDSTaxType(long expCode);

        long getTDSCatCode(long expCode);
        string getTDSAccountFromTDSCatCode(long TDSCatCode);

        bool ifNewTDSRefHasZeroBalance(long refCode, bool getOriginalBalance);

        List<string> getTDSNonSalaryAccounts();
        string selectTDSBS();

        List<string> getTDSApplicableBSList();
        double checkPayeeTansactions(long expCode, long mCode, DateTime txnDate, long vchCode, long payeeCode);

        TDSCatDetDTO getPayeeTDSCategroyDetails(long payeeCode, long expCode, DateTime? txnDate = null);

        int getTDSCountForVoucher(long vchCode);
        /// <summary>
        /// Besides the list, passes back through out parameters whether TDS applies and the
        /// threshold amount; C# requires both to be assigned on every return.
        /// </summary>
        List<GeneralDTO> getAllPrevPaymentVchToCalTDS(long expCode, long mCode, DateTime txnDate, long vchCode, string itPAN, out bool tdsApplicable,
        out double tdsThresholdAmt);
        List<TDSInfoDTO> loadTDSDetForVoucher(long expCode);
        List<TDSInfoDTO> loadTDSAdjustmentsForVoucher(long payeeCode);

        bool isValidNewTDSRef(string TDSRefName, long payeeCode, long expCode, out string errMsg);

        List<string> getTDSMasterList();
        long getExpCodeFromRefCodeOfTDS(long tdsRefCode);
        int getTDSPayeeCategory(long tdsPayeeCat);

        bool validateTDSAdjRef(long expCode, long TDSPayeeCode, short txnType, long refCode, out string errMsg);
        bool validateTDSAddRef(long expCode, long TDSPayeeCode, short txnType, long refCode, out string errMsg);
    }
}
