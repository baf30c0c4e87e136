using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using MH = Controller.Helpers.MasterHelper;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The vouchers' documents on Google Drive (the bulk upload screen and the voucher screens' upload
    /// after saving): the link and file name are kept on the voucher header (Tran1.DocLink, DocName);
    /// whether a series uploads its documents and in which print format is its voucher configuration's
    /// SaveInvOnGd and DocFormatName.
    /// </summary>
    public partial class InvoiceRepository
    {
        /// <summary>
        /// The vouchers of the type (all when 0) and series (all when 0) dated fromDate..toDate, with
        /// filter "Pending" only those not uploaded, "Uploaded" only those uploaded: I1 type, L1 code,
        /// L2 series, L3 party, Date1 date, S1 number, S2 document link, S3 document name.
        /// </summary>
        public List<GeneralDTO> loadLV(DateTime fromDate, DateTime toDate, int vchType, long seriesCode, string filter)
        {
            DateTime first = fromDate.Date, dayAfter = toDate.Date.AddDays(1);
            return oDbcontext.Tran1Set.Where(t => t.Date >= first && t.Date < dayAfter && (vchType == 0 || t.VchType == vchType) && (seriesCode <= 0 || t.VchSeriesCode == seriesCode))
                .ToList().Where(t => filter == "Pending" ? string.IsNullOrEmpty(t.DocLink) : filter != "Uploaded" || !string.IsNullOrEmpty(t.DocLink))
                .OrderBy(t => t.Date).ThenBy(t => t.VchCode).Select(t => new GeneralDTO
                {
                    I1 = (short)(t.VchType ?? 0), L1 = t.VchCode, L2 = t.VchSeriesCode ?? 0, L3 = t.MasterCode1 ?? 0, Date1 = t.Date ?? DateTime.MinValue,
                    S1 = t.VchNo ?? "", S2 = t.DocLink ?? "", S3 = t.DocName ?? ""
                }).ToList();
        }

        /// <summary>The party of an accounting voucher: its first account line that is no cash or bank account, else its header's account.</summary>
        public string getParty(long vchCode)
        {
            int code = (int)vchCode;
            var party = oDbcontext.Tran2Set.Where(l => l.VchCode == code && l.RecType == VC.T2_ACC_DATA).OrderBy(l => l.SrNo).Select(l => l.MasterCode1 ?? 0).ToList()
                .FirstOrDefault(a => !underGroup(a, MH.GRP_CASH) && !underGroup(a, MH.GRP_BANK) && !underGroup(a, MH.GRP_BANK_OD));
            return getMasterNameByCode(party != 0 ? party : header(code)?.MasterCode1 ?? 0);
        }

        public bool docEnabled(long docCode) => new VchSeriesConfigRepository(oDbcontext).loadConfig((int)docCode).SaveInvOnGd;

        public string formatName(long masterCode) => new VchSeriesConfigRepository(oDbcontext).loadConfig((int)masterCode).DocFormatName ?? "";

        public void updateGoogleDriveDocLink(long vchCode, string docLink) => setDoc(vchCode, t => t.DocLink = docLink ?? "");

        public void updateGoogleDriveDocName(long vchCode, string docName) => setDoc(vchCode, t => t.DocName = docName ?? "");

        private void setDoc(long vchCode, Action<Domain.Entities.Tran1Entity> set)
        {
            var t = header(vchCode);
            if (t == null) return;
            set(t);
            oDbcontext.SaveChanges();
        }
    }
}
