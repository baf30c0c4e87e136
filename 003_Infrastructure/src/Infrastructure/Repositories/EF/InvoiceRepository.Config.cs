using System.Collections.Generic;
using Controller.DTOs;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The last choices of the voucher posting screens, kept as Config rows: the accounts and series of
    /// the advance / RCM / GST summary / interest postings (RECTYPE_ADV_VCH_CONFIG, Code = the screen's
    /// configuration type, Value = the JSON of its AdvanceVchConfigDTOs by the second key the screen
    /// gives, its voucher series group or kind) and the clear-account-balances dialog's
    /// (RECTYPE_CLEAR_ACC_BAL_CONFIG, Code 0).
    /// </summary>
    public partial class InvoiceRepository
    {
        public const short RECTYPE_ADV_VCH_CONFIG = 241;
        public const short RECTYPE_CLEAR_ACC_BAL_CONFIG = 242;

        /// <summary>What the clear-account-balances dialog keeps, in the order it passes it.</summary>
        private sealed class ClearAccBalConfig
        {
            public int SeriesCode, PayableAccCode, ReceivableAccCode;
            public bool ClearBillRefs, SeparateVch;
            public double AmountCutoff;
        }

        /// <summary>The saved choices of the screen's configuration type and key; null when none are saved.</summary>
        public AdvanceVchConfigDTO loadConfigDataForAdvanceVchPosting(int vchType, long accCode)
        {
            var all = configOf<Dictionary<long, AdvanceVchConfigDTO>>(RECTYPE_ADV_VCH_CONFIG, vchType);
            return all != null && all.TryGetValue(accCode, out var config) ? config : null;
        }

        public void saveConfigDataForAdvanceVchPosting(int vchType, long accCode, AdvanceVchConfigDTO config)
        {
            var all = configOf<Dictionary<long, AdvanceVchConfigDTO>>(RECTYPE_ADV_VCH_CONFIG, vchType) ?? new Dictionary<long, AdvanceVchConfigDTO>();
            if (config == null) all.Remove(accCode);
            else all[accCode] = config;
            putConfig(RECTYPE_ADV_VCH_CONFIG, vchType, all);
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// Saves the dialog's series, adjustment accounts, clear-references and separate-voucher choices
        /// and amount limit. It passes only the account of the side it posts (the other 0): a 0 keeps
        /// the other side's saved account.
        /// </summary>
        public void saveClearAccBalConfig(int seriesCode, int payableAccCode, int receivableAccCode, bool clearBillRefs, bool separateVch, double amountCutoff)
        {
            var old = configOf<ClearAccBalConfig>(RECTYPE_CLEAR_ACC_BAL_CONFIG, 0);
            putConfig(RECTYPE_CLEAR_ACC_BAL_CONFIG, 0, new ClearAccBalConfig
            {
                SeriesCode = seriesCode, ClearBillRefs = clearBillRefs, SeparateVch = separateVch, AmountCutoff = amountCutoff,
                PayableAccCode = payableAccCode != 0 ? payableAccCode : old?.PayableAccCode ?? 0,
                ReceivableAccCode = receivableAccCode != 0 ? receivableAccCode : old?.ReceivableAccCode ?? 0
            });
            oDbcontext.SaveChanges();
        }

        public bool loadClearAccBalConfig(out int seriesCode, out int payableAccCode, out int receivableAccCode, out bool clearBillRefs, out bool separateVch, out double amountCutoff)
        {
            var c = configOf<ClearAccBalConfig>(RECTYPE_CLEAR_ACC_BAL_CONFIG, 0) ?? new ClearAccBalConfig();
            seriesCode = c.SeriesCode;
            payableAccCode = c.PayableAccCode;
            receivableAccCode = c.ReceivableAccCode;
            clearBillRefs = c.ClearBillRefs;
            separateVch = c.SeparateVch;
            amountCutoff = c.AmountCutoff;
            return configRow(RECTYPE_CLEAR_ACC_BAL_CONFIG, 0) != null;
        }
    }
}
