using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Posts the TDS / TCS vouchers the "Generate TCS/TDS Vouchers" screen generates from the deduction rows of
    /// the interest form, saved like the other auto-generated journals through InvoiceService.createInvoice.
    /// </summary>
    public class TdsVchService
    {
        /// <summary>
        /// One voucher per row of dataCol (party by L1 / S1, D1 the TDS/TCS amount: positive debits the party
        /// and credits the TDS/TCS account, negative the other way round). args: S1 series, S2 TDS/TCS account,
        /// S8 narration, I2 voucher type (16 Journal, 17 Dr. Note), Date1 voucher date. A voucher already
        /// generated for the party on that date is overwritten or skipped as resolveDuplicate answers.
        /// Returns true when at least one voucher was saved; totalGenerated counts them.
        /// </summary>
        public bool postTdsVch(List<GeneralDTO> dataCol, GeneralDTO args,
            Func<string, InterestVoucherService.DuplicateChoice> resolveDuplicate, Action<string, string> onError,
            Action<int, int, string> onProgress, Func<bool> isAborted, out int totalGenerated, out string errorMsg)
        {
            totalGenerated = 0;
            errorMsg = "";
            if (dataCol == null || dataCol.Count == 0 || args == null) { errorMsg = "No voucher found for saving."; return false; }
            if (string.IsNullOrWhiteSpace(args.S2)) { errorMsg = "Please specify TDS/TCS Account."; return false; }
            var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
            int vchType = args.I2 != 0 ? args.I2 : VoucherConstants.JOURNAL;
            int seriesCode = MasterHelper.MasterName2CodeIfExist(args.S1 ?? "", (int)MasterType.Series);
            long accCode = MasterHelper.MasterName2CodeIfExist(args.S2, (int)MasterType.Account);
            InterestVoucherService.DuplicateChoice? always = null;
            var invoiceService = new InvoiceService();
            for (int i = 0; i < dataCol.Count; i++)
            {
                if (isAborted != null && isAborted()) break;
                GeneralDTO row = dataCol[i];
                double amt = Math.Round(row.D1, 2);
                string party = AutoJournalVch.rowAccName(row);
                onProgress?.Invoke(i + 1, dataCol.Count, party);
                if (amt == 0 || string.IsNullOrEmpty(party)) continue;
                if (!AutoJournalVch.saveOverExisting(repo, args.Date1, vchType, seriesCode, accCode, AutoJournalVch.rowAccCode(row), party, resolveDuplicate, ref always,
                    out long vchCode, out bool modify)) continue;
                bool partyDr = amt > 0;
                amt = Math.Abs(amt);
                InvoiceDTO vch = AutoJournalVch.journal(args.S1, args.Date1, args.S8,
                    (party, partyDr ? AutoJournalVch.DR : AutoJournalVch.CR, amt),
                    (args.S2, partyDr ? AutoJournalVch.CR : AutoJournalVch.DR, amt));
                vch.VchType = vchType;
                string err = "";
                if (!invoiceService.createInvoice(vch, ref err, modify, modify ? 1 : 0, ref vchCode))
                {
                    onError?.Invoke(party + ": " + err, "TDS/TCS Voucher");
                    if (string.IsNullOrEmpty(errorMsg)) errorMsg = err;
                    continue;
                }
                totalGenerated++;
            }
            return totalGenerated > 0;
        }

        /// <summary>
        /// The rows the screen posts for the period from..to: the TDS on purchases of goods (the TDS category of
        /// section 194Q), per supplier (an account under Sundry Creditors) the category's rate on its purchases of
        /// the period beyond the category's threshold for the year, the purchases of all the accounts with its PAN
        /// counted together (TranServices PAN totals, each PAN once). L1 the supplier, S1 its name, D1 the TDS
        /// (positive: the supplier is debited, the TDS account credited). None when no category has section 194Q.
        /// </summary>
        public List<GeneralDTO> getTDSOnPurchaseRows(DateTime from, DateTime to)
        {
            var rows = new List<GeneralDTO>();
            var tds = ServiceRegistry.Resolve<ITDSRepository>();
            var cats = ServiceRegistry.Resolve<ITDSMastRepository>();
            string cat = tds.getTDSMasterList().FirstOrDefault(n => (cats.getTDSCatMastDTO(MasterConstants.TDS_MAST, n, to)?.TDSSecCode ?? "").Trim() == "194Q");
            if (cat == null) return rows;
            long catCode = MasterHelper.MasterName2CodeIfExist(cat, MasterConstants.TDS_MAST);
            var tran = new TranServices();
            var rounding = ServiceRegistry.IsRegistered<ITDSService>() ? ServiceRegistry.Resolve<ITDSService>() : null;
            var pans = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (long party in OtherServices.getAllChildsFromDataBase(MasterHelper.GRP_SUNDRY_CREDITORS, false, MasterConstants.ACC_MAST))
            {
                string pan = (tds.getITPANForMastercode(party) ?? "").Trim();
                var det = tds.getPayeeTDSCategroyDetails(party, catCode, to);
                if (det == null || (pan.Length > 0 && !pans.Add(pan))) continue;
                double upTo = 0, before = 0;
                bool prevYr = false;
                tran.getTotalPurcAndPymtDependingUponPAN(party, pan, 0, to, ref upTo, ref prevYr, false);
                tran.getTotalPurcAndPymtDependingUponPAN(party, pan, 0, from.AddDays(-1), ref before, ref prevYr, false);
                double rate = pan.Length == 0 && det.TDSNormalRateWithoutPAN > 0 ? det.TDSNormalRateWithoutPAN : det.TDSNormalRate;
                double amt = Math.Round(Math.Max(0, upTo - Math.Max(det.ThresholdLimit, before)) * rate / 100, 2);
                if (rounding != null) amt = rounding.getTDSAmtRoundedOff(amt, 1);
                if (amt > 0) rows.Add(new GeneralDTO { L1 = (int)party, S1 = MasterHelper.masterCode2NameIfExist(party), D1 = amt });
            }
            return rows;
        }
    }
}
