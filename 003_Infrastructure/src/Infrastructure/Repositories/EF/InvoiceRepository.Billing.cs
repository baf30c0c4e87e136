using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The billing details of vouchers (the customer a voucher is billed to, as the billing details
    /// screen saves them, one voucher or a period's at a time): one BillingDet row per voucher
    /// (VchCode) holding the BillingDetDTO's fields. The billing screen looks a customer up among
    /// them by name, mobile or e-mail.
    /// </summary>
    public partial class InvoiceRepository
    {
        private BillingDetDTO billingDtoOf(BillingDetEntity b) => b == null ? null : new BillingDetDTO
        {
            PartyName = b.PartyName, Address1 = b.Address1, Address2 = b.Address2, Address3 = b.Address3, Address4 = b.Address4,
            MobileNo = b.MobileNo, Email = b.Email, GSTNo = b.GSTNo, STNo = b.STNo, CSTNo = b.CSTNo, ITPAN = b.ITPAN, AdharNo = b.AdharNo,
            StateCode = b.StateCode, tmpStateName = b.StateCode > 0 ? getMasterNameByCode(b.StateCode) : "", DrugLicenceNo1 = b.DrugLicenceNo1,
            DrugLicenceNo2 = b.DrugLicenceNo2, FSSAINo = b.FSSAINo, UdyamNo = b.UdyamNo, MSMEType = b.MSMEType, TypeOfDealer = b.TypeOfDealer,
            GSTRepBasis = b.GSTRepBasis, tmpFound = true
        };

        public BillingDetDTO loadBillingDet(long vchCode)
        {
            int code = (int)vchCode;
            return billingDtoOf(oDbcontext.BillingDetSet.FirstOrDefault(b => b.VchCode == code));
        }

        /// <summary>Sets the billing details of the voucher; false when there is no such voucher or no details.</summary>
        public bool saveBillingDet(long vchCode, BillingDetDTO billingDet)
        {
            int code = (int)vchCode;
            if (billingDet == null || header(code) == null) return false;
            var entity = oDbcontext.BillingDetSet.FirstOrDefault(r => r.VchCode == code);
            if (entity == null) entity = oDbcontext.BillingDetSet.Add(new BillingDetEntity { VchCode = code });
            entity.PartyName = billingDet.PartyName; entity.Address1 = billingDet.Address1; entity.Address2 = billingDet.Address2; entity.Address3 = billingDet.Address3;
            entity.Address4 = billingDet.Address4; entity.MobileNo = billingDet.MobileNo; entity.Email = billingDet.Email; entity.GSTNo = billingDet.GSTNo; entity.STNo = billingDet.STNo;
            entity.CSTNo = billingDet.CSTNo; entity.ITPAN = billingDet.ITPAN; entity.AdharNo = billingDet.AdharNo; entity.StateCode = (int)billingDet.StateCode;
            entity.DrugLicenceNo1 = billingDet.DrugLicenceNo1; entity.DrugLicenceNo2 = billingDet.DrugLicenceNo2; entity.FSSAINo = billingDet.FSSAINo;
            entity.UdyamNo = billingDet.UdyamNo; entity.MSMEType = billingDet.MSMEType; entity.TypeOfDealer = billingDet.TypeOfDealer; entity.GSTRepBasis = billingDet.GSTRepBasis;
            oDbcontext.SaveChanges();
            return true;
        }

        /// <summary>Saves the billing details (BDet) of each voucher; false when one of them could not be saved.</summary>
        public bool saveBulkBillingDet(List<InvoiceDTO> invoices)
        {
            bool all = true;
            foreach (var inv in invoices ?? new List<InvoiceDTO>())
                all &= saveBillingDet(inv.VchCode != 0 ? inv.VchCode : inv.tmpVchCode, inv.BDet ?? new BillingDetDTO());
            return all;
        }

        /// <summary>
        /// The vouchers of the type dated fromDate..toDate (of the series when given) with their billing
        /// details (blank when none are saved): of every party (accRange 0), of the account accCode (1) or
        /// of the parties under the group accCode (2).
        /// </summary>
        public List<InvoiceDTO> loadVouchersForDateWiseBilling(DateTime fromDate, DateTime toDate, int vchType, long seriesCode, int accRange, long accCode)
        {
            DateTime first = fromDate.Date, dayAfter = toDate.Date.AddDays(1);
            return oDbcontext.Tran1Set.Where(t => t.VchType == vchType && t.Date >= first && t.Date < dayAfter && (seriesCode <= 0 || t.VchSeriesCode == seriesCode)).ToList()
                .Where(t => accRange == 0 || accCode <= 0 || (accRange == 1 ? t.MasterCode1 == accCode : underGroup(t.MasterCode1 ?? 0, (int)accCode)))
                .OrderBy(t => t.Date).ThenBy(t => t.VchCode).Select(t =>
                {
                    var dto = dtoOf(t);
                    dto.Date = t.Date ?? DateTime.MinValue;
                    dto.BDet = loadBillingDet(t.VchCode) ?? new BillingDetDTO();
                    return dto;
                }).ToList();
        }

        /// <summary>
        /// The billing details last saved (by voucher date, then code) whose name (keyField 0), mobile
        /// (1) or e-mail (2) is keyValue (trimmed, case ignored), of the party's vouchers when partyCode
        /// is given, other than exclVchCode's; tmpFound false when none. Billing details are kept per
        /// voucher, not per item: itemCode picks nothing.
        /// </summary>
        public BillingDetDTO getDataAccToBillingKeyField(int keyField, string keyValue, long partyCode = 0L, long itemCode = 0L, long exclVchCode = 0L)
        {
            string key = (keyValue ?? "").Trim();
            Func<BillingDetEntity, string> field = keyField == 0 ? b => b.PartyName : keyField == 1 ? (Func<BillingDetEntity, string>)(b => b.MobileNo) : b => b.Email;
            int excl = (int)exclVchCode;
            var rows = oDbcontext.BillingDetSet.Where(b => b.VchCode != excl).ToList()
                .Where(b => key.Length > 0 && keyField >= 0 && keyField <= 2 && string.Equals((field(b) ?? "").Trim(), key, StringComparison.OrdinalIgnoreCase)).ToList();
            var codes = rows.Select(b => b.VchCode).ToList();
            var latest = oDbcontext.Tran1Set.Where(t => codes.Contains(t.VchCode) && (partyCode <= 0 || t.MasterCode1 == partyCode)).ToList()
                .OrderByDescending(t => t.Date).ThenByDescending(t => t.VchCode).FirstOrDefault();
            return billingDtoOf(rows.FirstOrDefault(b => b.VchCode == latest?.VchCode)) ?? new BillingDetDTO();
        }
    }
}
