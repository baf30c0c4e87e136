using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// What a branch sends its head office besides new masters and vouchers: the vouchers deleted after they
    /// were sent, and the bank reconciliation entries.
    /// </summary>
    public partial class DataSyncBOCountRepository
    {
        /// <summary>
        /// The vouchers sent to the head office and deleted since: their synced mark is left while the voucher
        /// is gone; the mark gives the code, type and date (MarkVouchersSynced; a voucher only marked, never
        /// sent, has an empty mark). A deleted voucher has no lines left, so bankAccountCode can not narrow them.
        /// </summary>
        public List<DeletedVchRowDTO> GetDeletedVoucherRows(int bankAccountCode)
        {
            var live = new HashSet<int>(oDbcontext.Tran1Set.Select(t => t.VchCode).ToList());
            return oDbcontext.ConfigSet.Where(c => c.RecType == DataSyncBORepository.RECTYPE_SYNCED_VCH).OrderBy(c => c.Code).ToList()
                .Where(c => !live.Contains(c.Code) && !string.IsNullOrEmpty(c.Value))
                .Select(c => JsonConvert.DeserializeObject<DeletedVchRowDTO>(c.Value)).ToList();
        }

        /// <summary>
        /// The reconciled bank entries: each voucher's clearing date for a bank account
        /// (BankRecoExportRepository.RECTYPE_BANK_CLEARING), as a row with BalID the voucher code, BalType its
        /// type, BalRef its number, BalDate its date, BalBillNo the bank account, BalPaidInDate the clearing date
        /// and BaPaidStatus 1 (reconciled).
        /// </summary>
        public List<BankRecoSendRowDTO> GetBankRecoSendRows()
        {
            var heads = oDbcontext.Tran1Set.ToList().ToDictionary(t => t.VchCode);
            var rows = new List<BankRecoSendRowDTO>();
            foreach (var c in oDbcontext.ConfigSet.Where(c => c.RecType == BankRecoExportRepository.RECTYPE_BANK_CLEARING).OrderBy(c => c.Code).ToList())
            {
                if (!heads.TryGetValue(c.Code, out var t)) continue;
                foreach (var bank in JsonConvert.DeserializeObject<Dictionary<int, DateTime>>(c.Value ?? "{}") ?? new Dictionary<int, DateTime>())
                    rows.Add(new BankRecoSendRowDTO
                    {
                        BalID = t.VchCode, BalType = (short)(t.VchType ?? 0), BalRef = t.VchNo, BalDate = t.Date,
                        BalBillNo = bank.Key, BalPaidInDate = bank.Value, BaPaidStatus = 1
                    });
            }
            return rows;
        }
    }
}
