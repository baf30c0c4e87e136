using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;

namespace Controller.Services
{
    /// <summary>
    /// Builds and saves the journal vouchers that the report-driven posting screens generate
    /// (clear account balances, interest, depreciation). A row of the report data names its
    /// account by code in L1 or, when L1 is 0, by name in S1; D1 holds its signed amount
    /// (positive = debit balance / receivable, negative = credit balance / payable).
    /// The voucher is saved through InvoiceService.createInvoice (the engine's JSON save).
    /// </summary>
    internal static class AutoJournalVch
    {
        internal const int DR = 1, CR = 2;

        /// <summary>Account code of a report row (L1, else the master named S1).</summary>
        internal static long rowAccCode(GeneralDTO row)
            => row.L1 != 0 ? row.L1 : MasterHelper.MasterName2CodeIfExist((row.S1 ?? "").Trim(), (int)MasterType.Account);

        /// <summary>Account name of a report row (S1, else the name of the master L1).</summary>
        internal static string rowAccName(GeneralDTO row)
            => !string.IsNullOrWhiteSpace(row.S1) ? row.S1.Trim() : MasterHelper.masterCode2NameIfExist(row.L1);

        /// <summary>A journal voucher of the series and date with the given (account, Dr/Cr, amount) lines.</summary>
        internal static InvoiceDTO journal(string seriesName, DateTime date, string narration, params (string acc, int drCr, double amt)[] lines)
        {
            var dto = new InvoiceDTO
            {
                VchType = VoucherConstants.JOURNAL,
                VchSeriesName = seriesName,
                tmpVchSeriesCode = MasterHelper.MasterName2CodeIfExist(seriesName ?? "", (int)MasterType.Series),
                Date = date,
                Narration = narration,
            };
            int sr = 0;
            foreach (var l in lines.Where(l => Math.Round(l.amt, 2) != 0))
                dto.AccEntries.Add(new AccDetail { SrNo = ++sr, AccountName = l.acc, AmountType = l.drCr, AmtMainCur = Math.Round(l.amt, 2), Date = date, ShortNar = narration });
            dto.Amount = dto.AccEntries.Where(a => a.AmountType == DR).Sum(a => a.AmtMainCur);
            return dto;
        }

        /// <summary>
        /// Whether to save the row's voucher. When a voucher of the type, series and date between the two accounts
        /// was already made, the user's answer (resolveDuplicate, or the "all" answer kept in always) decides: skip
        /// it (false) or save over it (true, with modify set and vchCode that voucher's code); no answer skips.
        /// </summary>
        internal static bool saveOverExisting(IInvoiceRepository repo, DateTime date, int vchType, int seriesCode, long accCode,
            long rowAccCode, string name, Func<string, InterestVoucherService.DuplicateChoice> resolveDuplicate,
            ref InterestVoucherService.DuplicateChoice? always, out long vchCode, out bool modify)
        {
            vchCode = 0;
            modify = false;
            if (repo == null || !repo.interestVchExist(ref vchCode, date, vchType, seriesCode, accCode, rowAccCode)) return true;
            var choice = always ?? (resolveDuplicate != null ? resolveDuplicate(name) : InterestVoucherService.DuplicateChoice.Skip);
            if (choice == InterestVoucherService.DuplicateChoice.OverwriteAll || choice == InterestVoucherService.DuplicateChoice.SkipAll) always = choice;
            if (choice == InterestVoucherService.DuplicateChoice.Skip || choice == InterestVoucherService.DuplicateChoice.SkipAll) return false;
            modify = true;
            return true;
        }
    }
}
