using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MC = Controller.Constants.MasterConstants;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The TDS references of vouchers: one TDSEntity row per line of the TDS details a voucher is saved
    /// with (InvoiceDTO.TDSDets; createInvoice hands them to saveVchTDSDets): VoucherNo = the voucher code,
    /// VoucherType = its type (as text), LineNo = the line's place, CompanyId 0; Method 1 a new reference
    /// (RefCode its own code: the highest + 1, kept while the voucher is modified) or 2 an adjustment of
    /// one (RefCode the reference it adjusts); RefNo; SectionId = the TDS category, PartyId = the
    /// deductee's account; GrossAmount the amount, TdsRate/TdsAmount, SurchargeRate/SurchargeAmount,
    /// CessRate/CessAmount, EducationCessAmount the SHE cess, TotalTaxAmount their sum; VoucherDate;
    /// DeductionDate the line's deduction date; Details the line as the screen gave it (JSON). A reference's
    /// balance is its amounts less those of its adjustments.
    /// </summary>
    public partial class TDSRepository
    {
        private static List<TDSInfoDTO> tdsLines(object tdsDets)
            => tdsDets == null ? new List<TDSInfoDTO>() : JToken.FromObject(tdsDets).ToObject<List<TDSInfoDTO>>() ?? new List<TDSInfoDTO>();

        private static TDSInfoDTO dtoOf(TDSEntity t)
        {
            var d = (string.IsNullOrEmpty(t.Details) ? null : JsonConvert.DeserializeObject<TDSInfoDTO>(t.Details)) ?? new TDSInfoDTO();
            d.TmpRefCode = t.RefCode;
            d.VchCode = t.VoucherNo;
            d.Method = t.Method;
            return d;
        }

        private TDSEntity newRef(long refCode)
        {
            int code = (int)refCode;
            return refCode <= 0 ? null : oDbcontext.TDSSet.FirstOrDefault(t => t.RefCode == code && t.Method == VC.METHOD_NEWREF);
        }

        private List<TDSEntity> adjustments(long refCode, int exceptVchCode = 0)
        {
            int code = (int)refCode;
            return oDbcontext.TDSSet.Where(t => t.RefCode == code && t.Method == VC.METHOD_ADJUSTMENT && t.VoucherNo != exceptVchCode).ToList();
        }

        private static double taxOf(TDSRefBalanceDTO b) => b.TdsAmt + b.SurchargeAmt + b.CessAmt + b.SHECessAmt;

        private TDSRefBalanceDTO balance(TDSEntity r, bool original, int exceptVchCode = 0)
        {
            var result = new TDSRefBalanceDTO { VchAmt = Math.Abs(r.GrossAmount), TdsAmt = Math.Abs(r.TdsAmount), SurchargeAmt = Math.Abs(r.SurchargeAmount), CessAmt = Math.Abs(r.CessAmount), SHECessAmt = Math.Abs(r.EducationCessAmount) };
            if (original) return result;
            foreach (var a in adjustments(r.RefCode, exceptVchCode))
            {
                result.VchAmt -= Math.Abs(a.GrossAmount);
                result.TdsAmt -= Math.Abs(a.TdsAmount);
                result.SurchargeAmt -= Math.Abs(a.SurchargeAmount);
                result.CessAmt -= Math.Abs(a.CessAmount);
                result.SHECessAmt -= Math.Abs(a.EducationCessAmount);
            }
            return result;
        }

        /// <summary>
        /// Keeps the voucher's TDS lines in place of those it had (an empty list: none); null keeps them as
        /// they are (the screens without TDS details give none; the accounting vouchers always give a list).
        /// </summary>
        public void saveVchTDSDets(int vchCode, int vchType, DateTime vchDate, object tdsDets)
        {
            if (tdsDets == null) return;
            var old = oDbcontext.TDSSet.Where(t => t.VoucherNo == vchCode).ToList();
            var ownRefs = new HashSet<int>(old.Where(t => t.Method == VC.METHOD_NEWREF).Select(t => t.RefCode));
            int next = (oDbcontext.TDSSet.Select(t => (int?)t.RefCode).Max() ?? 0) + 1;
            foreach (var t in old) oDbcontext.TDSSet.Remove(t);
            oDbcontext.SaveChanges();
            short lineNo = 0;
            foreach (var d in tdsLines(tdsDets).Where(d => d != null))
            {
                int refCode = (int)d.TmpRefCode;
                if (d.Method == VC.METHOD_NEWREF && !ownRefs.Contains(refCode)) refCode = next++;
                d.TmpRefCode = refCode;
                d.VchCode = vchCode;
                if (d.TmpCategoryCode <= 0) d.TmpCategoryCode = ShortMasterStore.FindByName(oDbcontext, MC.TDS_MAST, d.TDSCategory)?.Code ?? 0;
                if (d.TmpAccCode <= 0) d.TmpAccCode = ShortMasterStore.FindByName(oDbcontext, MC.ACC_MAST, d.AccName)?.Code ?? 0;
                oDbcontext.TDSSet.Add(new TDSEntity
                {
                    VoucherType = vchType.ToString(), VoucherNo = vchCode, LineNo = ++lineNo, RefCode = refCode, Method = (short)d.Method, RefNo = (d.RefNo ?? "").Trim(),
                    SectionId = (short)d.TmpCategoryCode, PartyId = (int)d.TmpAccCode, GrossAmount = d.VchAmt, TdsRate = d.TDSRate, TdsAmount = d.TdsAmt,
                    SurchargeRate = d.SurchargeRate, SurchargeAmount = d.SurchargeAmt, CessRate = d.CessRate, CessAmount = d.CessAmt, EducationCessAmount = d.SHECessAmt,
                    TotalTaxAmount = d.TdsAmt + d.SurchargeAmt + d.CessAmt + d.SHECessAmt, VoucherDate = vchDate,
                    DeductionDate = d.EntryDate == DateTime.MinValue ? vchDate : d.EntryDate, CertificateNo = d.CertificateNo, Quarter = d.Quarter,
                    Details = JsonConvert.SerializeObject(d)
                });
            }
            oDbcontext.SaveChanges();
        }

        /// <summary>Removes the deleted voucher's TDS lines.</summary>
        public void deleteVchTDSDets(int vchCode)
        {
            foreach (var t in oDbcontext.TDSSet.Where(t => t.VoucherNo == vchCode).ToList()) oDbcontext.TDSSet.Remove(t);
            oDbcontext.SaveChanges();
        }

        /// <summary>The TDS lines the voucher (vchCode) was saved with, in their order.</summary>
        public List<TDSInfoDTO> loadTDSDetForVoucher(long vchCode)
            => oDbcontext.TDSSet.Where(t => t.VoucherNo == vchCode).OrderBy(t => t.LineNo).ToList().Select(dtoOf).ToList();

        /// <summary>The voucher's (vchCode) adjustments of TDS references.</summary>
        public List<TDSInfoDTO> loadTDSAdjustmentsForVoucher(long vchCode)
            => loadTDSDetForVoucher(vchCode).Where(d => d.Method == VC.METHOD_ADJUSTMENT).ToList();

        public int getTDSCountForVoucher(long vchCode) => oDbcontext.TDSSet.Count(t => t.VoucherNo == vchCode);

        /// <summary>
        /// The new TDS references of the category (catCode; all when 0) and the deductee (accCode; all when
        /// 0) made on or before vchDate (any date when none), each with the balance left to adjust.
        /// </summary>
        public List<TDSInfoDTO> getTDSPendingRef(long catCode, long accCode, DateTime? vchDate = null)
        {
            var refs = oDbcontext.TDSSet.Where(t => t.Method == VC.METHOD_NEWREF).ToList()
                .Where(t => (catCode == 0 || t.SectionId == catCode) && (accCode == 0 || t.PartyId == accCode) && (vchDate == null || t.VoucherDate.Date <= vchDate.Value.Date))
                .OrderBy(t => t.VoucherDate).ThenBy(t => t.RefNo, StringComparer.OrdinalIgnoreCase).ToList();
            var result = new List<TDSInfoDTO>();
            foreach (var r in refs)
            {
                var d = dtoOf(r);
                var pendingBal = balance(r, false);
                d.VchAmt = pendingBal.VchAmt;
                d.TdsAmt = pendingBal.TdsAmt;
                d.SurchargeAmt = pendingBal.SurchargeAmt;
                d.CessAmt = pendingBal.CessAmt;
                d.SHECessAmt = pendingBal.SHECessAmt;
                result.Add(d);
            }
            return result;
        }

        /// <summary>The reference's amounts as made (getOriginalBal), else less its adjustments; all 0 when there is no such reference.</summary>
        public TDSRefBalanceDTO getTDSRefBalanceAmount(long tdsRefCode, bool getOriginalBal = false)
        {
            var r = newRef(tdsRefCode);
            return r == null ? new TDSRefBalanceDTO() : balance(r, getOriginalBal);
        }

        /// <summary>True when the reference's tax (as made with getOriginalBalance, else what is left of it) is nil.</summary>
        public bool ifNewTDSRefHasZeroBalance(long refCode, bool getOriginalBalance)
            => Math.Abs(taxOf(getTDSRefBalanceAmount(refCode, getOriginalBalance))) < 0.005;

        /// <summary>True when a voucher adjusts the reference (refCode).</summary>
        public bool ifNewTDSRefAdjudted(long refCode) => refCode > 0 && adjustments(refCode).Count > 0;

        /// <summary>The deductee of the reference (its account code); 0 when there is no such reference.</summary>
        public long getExpCodeFromRefCodeOfTDS(long tdsRefCode) => newRef(tdsRefCode)?.PartyId ?? 0;

        /// <summary>
        /// A new reference's number: not blank, and no other voucher's new reference of the category
        /// (catCode; any when 0) has it.
        /// </summary>
        public bool isValidNewTDSRef(string refNo, long catCode, long vchCode, out string errMsg)
        {
            errMsg = "";
            string key = (refNo ?? "").Trim();
            if (key.Length == 0)
            {
                errMsg = "Invalid Ref. No.";
                return false;
            }
            bool taken = oDbcontext.TDSSet.Where(t => t.Method == VC.METHOD_NEWREF && t.VoucherNo != vchCode).ToList()
                .Any(t => (catCode == 0 || t.SectionId == catCode) && string.Equals((t.RefNo ?? "").Trim(), key, StringComparison.OrdinalIgnoreCase));
            if (taken) errMsg = "Ref. No. '" + key + "' already exists.";
            return !taken;
        }

        private bool refOfCategory(long refCode, long catCode, out TDSEntity r, out string errMsg)
        {
            r = newRef(refCode);
            errMsg = r == null ? "Invalid Ref. No."
                : catCode > 0 && r.SectionId != catCode ? "Ref. No. '" + r.RefNo + "' is of another TDS category." : "";
            return errMsg.Length == 0;
        }

        /// <summary>
        /// An adjustment by the voucher (vchCode) of the reference (refCode): it is a new reference of the
        /// category (catCode; any when 0) with a balance left after the other vouchers' adjustments.
        /// </summary>
        public bool validateTDSAdjRef(long refCode, long catCode, short inputMode, long vchCode, out string errMsg)
        {
            if (!refOfCategory(refCode, catCode, out var r, out errMsg)) return false;
            if (Math.Abs(taxOf(balance(r, false, (int)vchCode))) < 0.005)
            {
                errMsg = "Ref. No. '" + r.RefNo + "' is already adjusted in full.";
                return false;
            }
            return true;
        }

        /// <summary>A reference taken on by the voucher: not saved yet (refCode 0), or a new reference of the category (catCode; any when 0).</summary>
        public bool validateTDSAddRef(long refCode, long catCode, short inputMode, long vchCode, out string errMsg)
        {
            errMsg = "";
            return refCode <= 0 || refOfCategory(refCode, catCode, out _, out errMsg);
        }

        /// <summary>The section code saved with the TDS category (TDSMastRepository's record); "" when none.</summary>
        public string getTDSSectionCode(long catCode)
        {
            int code = (int)catCode;
            string json = oDbcontext.ConfigSet.Where(c => c.RecType == TDSMastRepository.RECTYPE_TDS_CAT_DTO && c.Code == code).Select(c => c.Value).FirstOrDefault();
            return string.IsNullOrEmpty(json) ? "" : (string)JObject.Parse(json)["Header"]?["TDSSecCode"] ?? "";
        }
    }
}
