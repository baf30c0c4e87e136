using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Interfaces
{
    /// <summary>
    /// Repository interface for exporting DETAILED Bank Reconciliation data.
    /// </summary>
    public interface IBankRecoExportRepository
    {
        /// <summary>
        /// Every query and change here is scoped to one bank account, given by its int code.
        /// </summary>
        List<UnreconciledEntryDTO> GetUnclearedBankEntries(int bankAccountCode);
        /// <summary>
        /// Lists the cleared entries, the counterpart of GetUnclearedBankEntries.
        /// </summary>
        List<UnreconciledEntryDTO> GetClearedBankEntries(int bankAccountCode);

        /// <summary>
        /// Clearing takes a clearing date for each voucher code, while UnclearBankEntries takes
        /// voucher codes alone; both return an int and pass dates back through clearedDates.
        /// </summary>
        int ClearBankEntries(List<(long VchCode, DateTime ChqClearingDate)> entries, int bankAccountCode, out List<string> clearedDates);

        /// <summary> Overload that also returns cleared VchCodes. </summary>
        int ClearBankEntries(List<(long VchCode, DateTime ChqClearingDate)> entries, int bankAccountCode,
            out List<string> clearedDates, out List<long> clearedVchCodes);

        int UnclearBankEntries(List<long> vchCodes, int bankAccountCode, out List<string> clearedDates);
        string GetBankAccountNumber(int bankAccountCode);

        /// <summary>
        /// Takes any sequence of voucher codes and returns a set of codes for the account.
        /// </summary>
        HashSet<long> GetExistingVchCodes(IEnumerable<long> vchCodes, int bankAccountCode);

        /// <summary>
        /// Gives the account's current entries for the given codes as a map keyed by voucher code.
        /// </summary>
        Dictionary<long, UnreconciledEntryDTO> GetCurrentBankEntries(IEnumerable<long> vchCodes, int bankAccountCode);
    }
}
