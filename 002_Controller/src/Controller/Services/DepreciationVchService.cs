using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Posts the depreciation of the fixed assets listed by the depreciation report: one journal
    /// voucher per asset, debiting the depreciation account and crediting the asset.
    /// </summary>
    public class DepreciationVchService
    {
        /// <summary>
        /// dataCol rows: the asset account (L1 / S1) and its depreciation in D1. header: S1 series,
        /// S2 depreciation account, S8 narration, Date1 voucher date. A voucher already generated
        /// for the asset on that date is overwritten or skipped as resolveDuplicate answers.
        /// posted counts saved vouchers, posMaster the last asset handled.
        /// </summary>
        public void postDepVch(List<GeneralDTO> dataCol, GeneralDTO header,
            Func<string, InterestVoucherService.DuplicateChoice> resolveDuplicate, Action<string, string> onError,
            Action<int, int, string> onProgress, Func<bool> isAborted, out int posted, out string posMaster)
        {
            posted = 0;
            posMaster = "";
            if (dataCol == null || header == null) return;
            var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
            int seriesCode = MasterHelper.MasterName2CodeIfExist(header.S1 ?? "", (int)MasterType.Series);
            long depAccCode = MasterHelper.MasterName2CodeIfExist(header.S2 ?? "", (int)MasterType.Account);
            InterestVoucherService.DuplicateChoice? always = null;
            var invoiceService = new InvoiceService();
            for (int i = 0; i < dataCol.Count; i++)
            {
                if (isAborted != null && isAborted()) return;
                GeneralDTO row = dataCol[i];
                double amt = Math.Round(Math.Abs(row.D1), 2);
                string asset = AutoJournalVch.rowAccName(row);
                onProgress?.Invoke(i + 1, dataCol.Count, asset);
                if (amt == 0 || string.IsNullOrEmpty(asset)) continue;
                posMaster = asset;
                if (!AutoJournalVch.saveOverExisting(repo, header.Date1, VoucherConstants.JOURNAL, seriesCode, depAccCode, AutoJournalVch.rowAccCode(row), asset, resolveDuplicate, ref always,
                    out long vchCode, out bool modify)) continue;
                InvoiceDTO vch = AutoJournalVch.journal(header.S1, header.Date1, header.S8,
                    (header.S2, AutoJournalVch.DR, amt), (asset, AutoJournalVch.CR, amt));
                string err = "";
                if (!invoiceService.createInvoice(vch, ref err, modify, modify ? 1 : 0, ref vchCode))
                {
                    onError?.Invoke(asset + ": " + err, "Depreciation Voucher");
                    continue;
                }
                posted++;
            }
        }
    }
}
