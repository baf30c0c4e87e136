using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class InterestVoucherService
    {
        /// <summary>
        /// Posts one journal voucher of interest per party row of dataCol (D1: interest, positive
        /// = receivable from the party, negative = payable to it). header: S1 series, S2 interest
        /// received account, S3 interest paid account, S8 / S9 payable / receivable narration,
        /// Date1 voucher date; with B2 (TDS) D5 % of payable interest is credited to S10.
        /// A voucher already generated for the party on that date (interestVchExist) is
        /// overwritten or skipped as resolveDuplicate answers. posted counts saved vouchers,
        /// posMaster the last party handled.
        /// </summary>
        public void postInterestVch(List<GeneralDTO> dataCol, GeneralDTO header, RepOptionsDTO repOptions,
            Func<string, DuplicateChoice> resolveDuplicate, Action<string, string> onError,
            Action<int, int, string> onProgress, Func<bool> isAborted, out int posted, out string posMaster)
        {
            posted = 0;
            posMaster = "";
            if (dataCol == null || header == null) return;
            var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
            int seriesCode = MasterHelper.MasterName2CodeIfExist(header.S1 ?? "", (int)MasterType.Series);
            DuplicateChoice? always = null;
            var invoiceService = new InvoiceService();
            for (int i = 0; i < dataCol.Count; i++)
            {
                if (isAborted != null && isAborted()) return;
                GeneralDTO row = dataCol[i];
                double amt = Math.Round(row.D1, 2);
                string party = AutoJournalVch.rowAccName(row);
                onProgress?.Invoke(i + 1, dataCol.Count, party);
                if (amt == 0 || string.IsNullOrEmpty(party)) continue;
                posMaster = party;
                bool receivable = amt > 0;
                string intAcc = receivable ? header.S2 : header.S3;
                long intAccCode = MasterHelper.MasterName2CodeIfExist(intAcc ?? "", (int)MasterType.Account);
                if (!AutoJournalVch.saveOverExisting(repo, header.Date1, VoucherConstants.JOURNAL, seriesCode, intAccCode, AutoJournalVch.rowAccCode(row), party, resolveDuplicate, ref always,
                    out long vchCode, out bool modify)) continue;
                amt = Math.Abs(amt);
                InvoiceDTO vch;
                if (receivable)
                    vch = AutoJournalVch.journal(header.S1, header.Date1, header.S9,
                        (party, AutoJournalVch.DR, amt), (intAcc, AutoJournalVch.CR, amt));
                else
                {
                    double tds = header.B2 && !string.IsNullOrWhiteSpace(header.S10) ? Math.Round(amt * header.D5 / 100, 2) : 0;
                    vch = AutoJournalVch.journal(header.S1, header.Date1, header.S8,
                        (intAcc, AutoJournalVch.DR, amt), (party, AutoJournalVch.CR, amt - tds), (header.S10, AutoJournalVch.CR, tds));
                }
                string err = "";
                if (!invoiceService.createInvoice(vch, ref err, modify, modify ? 1 : 0, ref vchCode))
                {
                    onError?.Invoke(party + ": " + err, "Interest Voucher");
                    continue;
                }
                posted++;
            }
        }
    }
}
