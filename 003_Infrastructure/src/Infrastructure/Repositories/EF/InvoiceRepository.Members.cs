using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Domain.Entities;
using Newtonsoft.Json;
using VC = Controller.Constants.VoucherConstants;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The voucher lookups of IInvoiceRepository as LINQ over the voucher tables: headers are Tran1
    /// (VchNo, VchType, Date, VchSeriesCode, party MasterCode1, amount VchAmtBaseCur), account lines
    /// Tran2 RecType T2_ACC_DATA (account MasterCode1, amount Value1, debit positive), bill references
    /// Tran3 (RefCode, Method new ref / adjustment, amount Value1); the transport details of a voucher
    /// are those GSTRepository keeps (the whole layout: InvoiceRepository.Vouchers.cs). Voucher numbers
    /// compare trimmed and case-insensitively.
    /// </summary>
    public partial class InvoiceRepository
    {
        private static string vchKey(string vchNo) => (vchNo ?? "").Trim().ToUpperInvariant();

        private Tran1Entity header(long vchCode)
        {
            int code = (int)vchCode;
            return oDbcontext.Tran1Set.FirstOrDefault(t => t.VchCode == code);
        }

        public bool vchCodeExist(long vchCode) => header(vchCode) != null;

        public string getVchNoFromVchCode(long vchCode) => header(vchCode)?.VchNo ?? "";

        public long getVchSeriesCodeFromVchCode(long vchCode, int fyCode = 0) => header(vchCode)?.VchSeriesCode ?? 0;

        public string getMasterNameByCode(long masterCode)
        {
            int code = (int)masterCode;
            return oDbcontext.Master1Set.Where(m => m.Code == code).Select(m => m.Name).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// The names of the voucher type's series (MasterName2Series of their masters' names), by code.
        /// </summary>
        public List<string> loadVchSeries(int VchType)
            => oDbcontext.Master1Set.Where(m => m.MasterType == MC.SERIES_MAST && m.Option1 == VchType).OrderBy(m => m.Code).Select(m => m.Name).ToList()
                .Select(Controller.Helpers.MasterHelper.MasterName2Series).ToList();

        /// <summary>
        /// The account's balance up to balDate, credit positive (negative = debit) as the voucher screens
        /// show it: its opening (Folio1 Amount1, the account master's OPBal) less its account lines
        /// (debit positive), voucher exclVchCode left out; with doZero a balance within ZERO_VAL of 0 is 0.
        /// </summary>
        public double getAccountBalance(long accCode, DateTime balDate, long exclVchCode = 0L, bool doZero = false)
        {
            int acc = (int)accCode, excl = (int)exclVchCode;
            DateTime dayAfter = balDate.Date.AddDays(1);
            double opening = oDbcontext.Folio1Set.Where(f => f.Number == acc).Select(f => f.Amount1).FirstOrDefault() ?? 0;
            double lines = oDbcontext.Tran2Set.Where(t => t.RecType == VC.T2_ACC_DATA && t.MasterCode1 == acc && t.Date < dayAfter && t.VchCode != excl)
                .Select(t => (double?)t.Value1).Sum() ?? 0;
            double bal = opening - lines;
            return doZero && Math.Abs(bal) < VC.ZERO_VAL ? 0 : bal;
        }

        private InvoiceDTO dtoOf(Tran1Entity t)
        {
            if (t == null) return null;
            string series = t.VchSeriesCode.HasValue ? oDbcontext.Master1Set.Where(m => m.Code == t.VchSeriesCode.Value).Select(m => m.Name).FirstOrDefault() : null;
            return new InvoiceDTO
            {
                VchCode = t.VchCode, tmpVchCode = t.VchCode, VchNo = t.VchNo, VchType = t.VchType ?? 0, tmpVchSeriesCode = t.VchSeriesCode ?? 0,
                VchSeriesName = Controller.Helpers.MasterHelper.MasterName2Series(series), tmpPartyCode = t.MasterCode1 ?? 0, PartyName = t.MasterCode1.HasValue ? getMasterNameByCode(t.MasterCode1.Value) : "",
                MasterName1 = t.MasterCode1.HasValue ? getMasterNameByCode(t.MasterCode1.Value) : "",
                Amount = t.VchAmtBaseCur ?? 0
            };
        }

        /// <summary>
        /// The latest voucher (by date, then code) of the candidates. The voucher tables do not mark a
        /// bill as cash or credit, so both flags take every bill.
        /// </summary>
        private InvoiceDTO last(IQueryable<Tran1Entity> candidates)
            => dtoOf(candidates.OrderByDescending(t => t.Date).ThenByDescending(t => t.VchCode).FirstOrDefault());

        public InvoiceDTO getLastVch(short vchType, bool includeCashBills, bool includeCreditBills)
            => last(oDbcontext.Tran1Set.Where(t => t.VchType == vchType));

        public InvoiceDTO getLastVchInSeries(int seriesCode, bool includeCashBills, bool includeCreditBills)
            => last(oDbcontext.Tran1Set.Where(t => t.VchSeriesCode == seriesCode));

        public InvoiceDTO getLastVchInSeriesForBillingUpdate(int seriesCode) => getLastVchInSeries(seriesCode, true, true);

        public InvoiceDTO getLastVchForFixSeriesCol(List<long> seriesCodes, bool includeCashBills, bool includeCreditBills)
        {
            var codes = (seriesCodes ?? new List<long>()).Select(c => (int)c).ToList();
            return last(oDbcontext.Tran1Set.Where(t => t.VchSeriesCode.HasValue && codes.Contains(t.VchSeriesCode.Value)));
        }

        /// <summary>
        /// A voucher of the series other than exclVchCode has the number; its date, code and type come back
        /// (refCode 0: the voucher tables keep no reference per voucher number).
        /// </summary>
        public bool vchNoExistInSeries(long seriesCode, string vchNo, out DateTime vchDate, out long vchCode, out long refCode, long exclVchCode, long exclRefCode, out int vchType)
        {
            int series = (int)seriesCode;
            string key = vchKey(vchNo);
            var hit = oDbcontext.Tran1Set.Where(t => t.VchSeriesCode == series && t.VchCode != exclVchCode).ToList().FirstOrDefault(t => vchKey(t.VchNo) == key);
            vchDate = hit?.Date ?? DateTime.MinValue;
            vchCode = hit?.VchCode ?? 0;
            vchType = hit?.VchType ?? 0;
            refCode = 0;
            return hit != null;
        }

        /// <summary>
        /// False with the reason when the number is blank or another voucher of the type and series has it.
        /// </summary>
        public bool check4BlankDuplicateVchNo(int vchType, int seriesCode, string vchNo, ref string errorMessage, string seriesName, long exclVchCode)
        {
            if (string.IsNullOrWhiteSpace(vchNo))
            {
                errorMessage = "Voucher No. cannot be blank.";
                return false;
            }
            string key = vchKey(vchNo);
            bool used = oDbcontext.Tran1Set.Where(t => t.VchType == vchType && t.VchSeriesCode == seriesCode && t.VchCode != exclVchCode).ToList()
                .Any(t => vchKey(t.VchNo) == key);
            if (used)
            {
                errorMessage = "Voucher No. '" + vchNo.Trim() + "' already exists in series '" + seriesName + "'.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// The bill references of the voucher for the account (all accounts when 0; only refCode when given),
        /// amounts in ReferenceDTO's sign (debit negative), as the bill-by-bill popup sets them against its balances.
        /// </summary>
        public List<ReferenceDTO> getVoucherAccRefs(long vchCode, long accCode, long refCode)
        {
            int vch = (int)vchCode, acc = (int)accCode, rc = (int)refCode;
            return oDbcontext.Tran3Set.Where(t => t.VchCode == vch && (acc == 0 || t.MasterCode1 == acc) && (rc == 0 || t.RefCode == rc)).ToList()
                .Select(t => new ReferenceDTO
                {
                    tmpRefCode = t.RefCode, Method = t.Method, Date = t.Date, DueDate = t.DueDate ?? t.Date, Value1 = -t.Value1, Value2 = -t.Value2,
                    VchType = t.VchType, No = t.RefNo ?? t.No.ToString(), tmpMasterCode1 = t.MasterCode1, ApprovalStatus = t.ApprovalStatus, TranType = t.TranType
                }).ToList();
        }

        /// <summary>
        /// The sale / purchase vouchers of the type dated fromDate..toDate (of the number, series, party,
        /// transport and station when given) with their transport details; with pendingOnly only those
        /// without an e-way bill.
        /// </summary>
        public List<EWayBillVchDTO> getVouchersForTransportDet(int vchType, DateTime fromDate, DateTime toDate, string vchNo = "", int seriesCode = 0, long partyCode = 0L, bool pendingOnly = true, string transport = "", string station = "")
        {
            var gst = new GSTRepository(oDbcontext);
            string key = vchKey(vchNo);
            var result = new List<EWayBillVchDTO>();
            foreach (var t in oDbcontext.Tran1Set.Where(t => t.VchType == vchType && t.Date >= fromDate && t.Date <= toDate).ToList().OrderBy(t => t.Date).ThenBy(t => t.VchCode))
            {
                if (key.Length > 0 && vchKey(t.VchNo) != key) continue;
                if (seriesCode > 0 && t.VchSeriesCode != seriesCode) continue;
                if (partyCode > 0 && t.MasterCode1 != partyCode) continue;
                var info = gst.loadVchOtherInfo(t.VchCode);
                string tpt = info.TransportName ?? info.Transport ?? "";
                if (!string.IsNullOrWhiteSpace(transport) && !string.Equals(tpt.Trim(), transport.Trim(), StringComparison.OrdinalIgnoreCase)) continue;
                if (!string.IsNullOrWhiteSpace(station) && !string.Equals((info.Station ?? "").Trim(), station.Trim(), StringComparison.OrdinalIgnoreCase)) continue;
                if (pendingOnly && !string.IsNullOrWhiteSpace(info.EWayBillNo)) continue;
                result.Add(new EWayBillVchDTO
                {
                    VchCode = t.VchCode, VchNo = t.VchNo, VchDate = t.Date ?? DateTime.MinValue, VchTypeCode = t.VchType ?? 0,
                    PartyName = t.MasterCode1.HasValue ? getMasterNameByCode(t.MasterCode1.Value) : "", Amount = t.VchAmtBaseCur ?? 0,
                    TransportName = tpt, GRRRNo = info.GRNo, Station = info.Station, EInvAckNo = info.EInvoiceAckNo, EInvIRN = info.EInvoiceIrn,
                    MCCode = t.MasterCode2, ApprovalStatus = t.ApprovalStatus
                });
            }
            return result;
        }

        /// <summary>
        /// The transport details of the party's latest voucher before vchDate other than exclVchCode
        /// that has a transport; null when none.
        /// </summary>
        public VchOtherInfoDTO getLastTransportDetOfPartyMaster(long partyCode, long exclVchCode, DateTime vchDate)
        {
            var gst = new GSTRepository(oDbcontext);
            int party = (int)partyCode, excl = (int)exclVchCode;
            foreach (var t in oDbcontext.Tran1Set.Where(t => t.MasterCode1 == party && t.VchCode != excl && t.Date <= vchDate).ToList()
                         .OrderByDescending(t => t.Date).ThenByDescending(t => t.VchCode))
            {
                var info = gst.loadVchOtherInfo(t.VchCode);
                if (!string.IsNullOrWhiteSpace(info.TransportName ?? info.Transport)) return info;
            }
            return null;
        }

        /// <summary>
        /// A voucher of the type with the number, date, party (when given) and series (when given).
        /// </summary>
        public bool isVchExistForImport(int vchType, string vchNo, DateTime vchDate, long partyCode, int seriesCode, out long vchCode)
        {
            string key = vchKey(vchNo);
            DateTime day = vchDate.Date, next = day.AddDays(1);
            var hit = oDbcontext.Tran1Set.Where(t => t.VchType == vchType && t.Date >= day && t.Date < next).ToList()
                .FirstOrDefault(t => vchKey(t.VchNo) == key && (partyCode <= 0 || t.MasterCode1 == partyCode) && (seriesCode <= 0 || t.VchSeriesCode == seriesCode));
            vchCode = hit?.VchCode ?? 0;
            return hit != null;
        }

        public long getAccountCode(string accountName)
            => Helpers.ShortMasterStore.FindByName(oDbcontext, MC.ACC_MAST, accountName)?.Code ?? 0;

        /// <summary>
        /// A cancelled voucher keeps its lines under the cancelled record types.
        /// </summary>
        public bool isVchCancelled(long vchCode)
        {
            int code = (int)vchCode;
            return oDbcontext.Tran2Set.Any(t => t.VchCode == code && (t.RecType == VC.T2_ACC_DATA_CANCELLED || t.RecType == VC.T2_ITEM_DATA_CANCELLED
                || t.RecType == VC.T2_BS_DATA_CANCELLED || t.RecType == VC.T2_ITEM_ORDER_CANCELLED));
        }

        /// <summary>
        /// The voucher of the series just before (after) the given one, in date and code order; null
        /// when it is the first (last).
        /// </summary>
        public long? getPrevVch(long vchCode, long seriesCode, DateTime vchDate, string vchNo)
            => neighbour(vchCode, seriesCode, vchDate, false);

        public long? getNextVch(long vchCode, long seriesCode, DateTime vchDate, string vchNo)
            => neighbour(vchCode, seriesCode, vchDate, true);

        private long? neighbour(long vchCode, long seriesCode, DateTime vchDate, bool next)
        {
            int series = (int)seriesCode;
            var list = oDbcontext.Tran1Set.Where(t => t.VchSeriesCode == series && t.VchCode != vchCode).ToList()
                .Select(t => new { t.VchCode, Date = t.Date ?? DateTime.MinValue }).ToList();
            var hit = next
                ? list.Where(t => t.Date > vchDate || (t.Date == vchDate && t.VchCode > vchCode)).OrderBy(t => t.Date).ThenBy(t => t.VchCode).FirstOrDefault()
                : list.Where(t => t.Date < vchDate || (t.Date == vchDate && t.VchCode < vchCode)).OrderByDescending(t => t.Date).ThenByDescending(t => t.VchCode).FirstOrDefault();
            return hit == null ? (long?)null : hit.VchCode;
        }

        /// <summary>
        /// The voucher of the type, number (trimmed, case ignored) and series; vchCode its code (0 when none).
        /// </summary>
        public bool checkIfVchExist4CSData(short vchType, string vchNo, int seriesCode, out long vchCode)
        {
            string key = vchKey(vchNo);
            var hit = oDbcontext.Tran1Set.Where(t => t.VchType == vchType && t.VchSeriesCode == seriesCode).ToList().FirstOrDefault(t => vchKey(t.VchNo) == key);
            vchCode = hit?.VchCode ?? 0;
            return hit != null;
        }

        /// <summary>
        /// The voucher may go when it exists (of the type given) and no other voucher adjusts a bill
        /// reference it created.
        /// </summary>
        public bool canBeDeleted(long vchCode, int vchType, ref string errorMessage)
        {
            var vch = header(vchCode);
            if (vch == null || (vchType != 0 && vch.VchType != vchType))
            {
                errorMessage = "Voucher not found.";
                return false;
            }
            int code = vch.VchCode;
            var created = oDbcontext.Tran3Set.Where(t => t.VchCode == code && t.Method == VC.METHOD_NEWREF).Select(t => t.RefCode).ToList();
            if (created.Count > 0 && oDbcontext.Tran3Set.Any(t => t.VchCode != code && created.Contains(t.RefCode)))
            {
                errorMessage = "References of this voucher are adjusted in other vouchers.";
                return false;
            }
            // Deleting an automatically numbered voucher is allowed but leaves a gap in the numbering:
            // the screens ask before deleting when they get this answer.
            if (vch.AutoVchNo > 0 && vch.VchSeriesCode > 0
                && new VoucherNumberingRepository(oDbcontext).GetVchNumberingType(vch.VchSeriesCode.Value) == (int)enuNumType.Automatic)
            {
                errorMessage = AUTO_VCH_NUM_WARN_DELETE;
                return false;
            }
            return true;
        }

        /// <summary>canBeDeleted's answer for a voucher that may be deleted but is automatically numbered.</summary>
        public const string AUTO_VCH_NUM_WARN_DELETE = "__AUTO_VCH_NUM_WARN_DELETE__";

        /// <summary>
        /// Deletes the voucher with its lines, bill references, serial numbers, parameter rows, other
        /// info, kept details (its GST advance lines among them) and billing details (see canBeDeleted);
        /// what it took of orders, quotations and challans is pending again.
        /// </summary>
        public bool delete(long vchCode, int vchType, ref string errorMessage)
        {
            if (!canBeDeleted(vchCode, vchType, ref errorMessage) && errorMessage != AUTO_VCH_NUM_WARN_DELETE) return false;
            errorMessage = "";
            int code = (int)vchCode;
            var taken = itemRefsOf(code).Select(t => t.RefCode).ToList();
            foreach (var t in oDbcontext.Tran2Set.Where(t => t.VchCode == code).ToList()) oDbcontext.Tran2Set.Remove(t);
            foreach (var t in oDbcontext.Tran3Set.Where(t => t.VchCode == code).ToList()) oDbcontext.Tran3Set.Remove(t);
            removeItemStockDetails(code);
            foreach (var v in oDbcontext.VchOtherInfoSet.Where(v => v.IntValue1 == code).ToList()) oDbcontext.VchOtherInfoSet.Remove(v);
            var kept = new[] { GSTRepository.RECTYPE_VCH_OTHER_INFO, GSTRepository.RECTYPE_VCH_OTHER_INFO_SIGNED, GSTRepository.RECTYPE_GST_JV, RECTYPE_VCH_GST_SUM, MasterServiceRepository.RECTYPE_APPROVAL_VOUCHER, GSTRepository.RECTYPE_VCH_ITC_TAG,
                GSTAdvanceRepository.RECTYPE_GST_ADVANCE, GSTAdvanceRepository.RECTYPE_VAT_ADVANCE };
            foreach (var c in oDbcontext.ConfigSet.Where(c => c.Code == code && kept.Contains(c.RecType)).ToList()) oDbcontext.ConfigSet.Remove(c);
            foreach (var b in oDbcontext.BillingDetSet.Where(b => b.VchCode == code).ToList()) oDbcontext.BillingDetSet.Remove(b);
            new TDSRepository(oDbcontext).deleteVchTDSDets(code);
            oDbcontext.Tran1Set.Remove(header(code));
            oDbcontext.SaveChanges();
            syncPendingQty(taken);
            return true;
        }

        /// <summary>
        /// The latest voucher of the series and type dated on or before vchDate (by date, then automatic
        /// number, then code); false when none.
        /// </summary>
        public bool getLastVchInSeries4AutomaticNum(long seriesCode, int vchType, DateTime vchDate, out long vchCode)
        {
            int series = (int)seriesCode;
            var hit = oDbcontext.Tran1Set.Where(t => t.VchSeriesCode == series && t.VchType == vchType && t.Date <= vchDate)
                .OrderByDescending(t => t.Date).ThenByDescending(t => t.AutoVchNo).ThenByDescending(t => t.VchCode).FirstOrDefault();
            vchCode = hit?.VchCode ?? 0;
            return hit != null;
        }

        public bool checkIfInvoiceExists(string invoiceNo)
        {
            string key = vchKey(invoiceNo);
            return key.Length > 0 && oDbcontext.Tran1Set.Select(t => t.VchNo).ToList().Any(n => vchKey(n) == key);
        }

        public List<int> loadVchSeriesCodes(int vchType)
            => oDbcontext.Master1Set.Where(m => m.MasterType == MC.SERIES_MAST && m.Option1 == vchType).OrderBy(m => m.Code).Select(m => m.Code).ToList();

        /// <summary>
        /// Another voucher of the type (eventName names the caller's action only) has the number.
        /// </summary>
        public bool checkDuplicateVoucher(string eventName, string vchNo, int vchType, long exclVchCode = 0L)
        {
            string key = vchKey(vchNo);
            return oDbcontext.Tran1Set.Where(t => t.VchType == vchType && t.VchCode != exclVchCode).ToList().Any(t => vchKey(t.VchNo) == key);
        }

        public bool checkDuplicateVoucherBySeriesCode(int seriesCode, string vchNo, int vchType, long exclVchCode = 0L)
        {
            string key = vchKey(vchNo);
            return oDbcontext.Tran1Set.Where(t => t.VchType == vchType && t.VchSeriesCode == seriesCode && t.VchCode != exclVchCode).ToList()
                .Any(t => vchKey(t.VchNo) == key);
        }

        public InvoiceDTO getLastVchInSeriesCol(List<long> seriesCodes, bool includeCashBills) => getLastVchForFixSeriesCol(seriesCodes, includeCashBills, true);

        /// <summary>
        /// The date of the latest voucher; DateTime.MinValue when there is none.
        /// </summary>
        public DateTime GetLastVchDate() => oDbcontext.Tran1Set.Select(t => t.Date).Max() ?? DateTime.MinValue;

        /// <summary>
        /// Another voucher adjusts a bill reference the voucher created (of the party when given, of the
        /// reference no. when given, trimmed and case ignored).
        /// </summary>
        public bool checkIfVchRefsAdjustmentExist(int vchType, long vchCode, string refNo, long partyCode)
        {
            int code = (int)vchCode, party = (int)partyCode;
            string no = vchKey(refNo);
            var created = oDbcontext.Tran3Set.Where(t => t.VchCode == code && t.Method == VC.METHOD_NEWREF && (party == 0 || t.MasterCode1 == party)).ToList()
                .Where(t => no.Length == 0 || vchKey(t.RefNo) == no).Select(t => t.RefCode).ToList();
            return created.Count > 0 && oDbcontext.Tran3Set.Any(t => t.VchCode != code && created.Contains(t.RefCode));
        }

        private Tran3Entity newRef(long refCode)
        {
            int rc = (int)refCode;
            return oDbcontext.Tran3Set.FirstOrDefault(t => t.RefCode == rc && t.Method == VC.METHOD_NEWREF);
        }

        /// <summary>
        /// The new reference's amount on its side (Value1, debit positive); both 0 when there is none.
        /// </summary>
        public void GetNewRefValuesFromRefcode(long refCode, out double debit, out double credit)
        {
            double v = newRef(refCode)?.Value1 ?? 0;
            debit = v > 0 ? v : 0;
            credit = v < 0 ? -v : 0;
        }

        /// <summary>
        /// The new reference's due date, else its date; DateTime.MinValue when there is none.
        /// </summary>
        public DateTime GetNewRefDueDate(long refCode)
        {
            var r = newRef(refCode);
            return r == null ? DateTime.MinValue : r.DueDate ?? r.Date;
        }

        /// <summary>
        /// The voucher of the type and series with the number (on vchDate when one is given).
        /// </summary>
        public (long vchCode, DateTime vchDate, long seriesCode)? lookupVchByVchNo(string vchNo, int vchType, long seriesCode, DateTime vchDate)
        {
            string key = vchKey(vchNo);
            int series = (int)seriesCode;
            var hit = oDbcontext.Tran1Set.Where(t => t.VchType == vchType && (series == 0 || t.VchSeriesCode == series)).ToList()
                .Where(t => vchKey(t.VchNo) == key && (vchDate == DateTime.MinValue || (t.Date.HasValue && t.Date.Value.Date == vchDate.Date)))
                .OrderBy(t => t.VchCode).FirstOrDefault();
            return hit == null ? ((long, DateTime, long)?)null : (hit.VchCode, hit.Date ?? DateTime.MinValue, (long)(hit.VchSeriesCode ?? 0));
        }

        /// <summary>
        /// The vouchers with their automatic numbers, highest number first.
        /// </summary>
        public List<(long order, long vchCode)> orderByAutoVchNoDesc(List<long> vchCodes)
        {
            var codes = (vchCodes ?? new List<long>()).Select(c => (int)c).ToList();
            return oDbcontext.Tran1Set.Where(t => codes.Contains(t.VchCode)).Select(t => new { t.AutoVchNo, t.VchCode }).ToList()
                .OrderByDescending(t => t.AutoVchNo).ThenByDescending(t => t.VchCode).Select(t => ((long)t.AutoVchNo, (long)t.VchCode)).ToList();
        }

        public void updateVchOtherInfoForEWayBill(long vchCode, string eWayBillNo, DateTime eWayBillDate, DateTime validUpto, bool generatedByIrn)
        {
            var gst = new GSTRepository(oDbcontext);
            var info = gst.loadVchOtherInfo(vchCode);
            gst.saveVchOtherInfo(vchCode, info.TransportName ?? info.Transport, info.GRNo, info.GrDate, info.TransportModeCode, info.Distance,
                info.VehicleNo, info.Station, eWayBillNo, info.PortCode, eWayBillDate, info.CombinedEwayBillEInvoice, generatedByIrn);
            var saved = gst.loadVchOtherInfo(vchCode);
            saved.EWayBillValidDate = validUpto;
            var row = oDbcontext.ConfigSet.First(c => c.RecType == GSTRepository.RECTYPE_VCH_OTHER_INFO && c.Code == (int)vchCode);
            row.Value = Newtonsoft.Json.JsonConvert.SerializeObject(saved);
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// Another purchase voucher (not exclVchCode) of the series (any when 0) and party (any when 0)
        /// carries the supplier's bill no. (the PurchaseBillNo its other info keeps; trimmed, case
        /// ignored); billDate its bill date (else the voucher date), refCode 0.
        /// </summary>
        public bool purcBillNoExistInSeries(long seriesCode, string billNo, out DateTime billDate, out long vchCode, out long refCode, long exclVchCode = 0L, long partyCode = 0L)
        {
            billDate = DateTime.MinValue;
            vchCode = 0;
            refCode = 0;
            string key = vchKey(billNo);
            if (key.Length == 0) return false;
            var gst = new GSTRepository(oDbcontext);
            foreach (var t in oDbcontext.Tran1Set.Where(t => t.VchType == VC.PURCHASE && t.VchCode != exclVchCode).ToList().OrderBy(t => t.VchCode))
            {
                if (seriesCode > 0 && t.VchSeriesCode != seriesCode) continue;
                if (partyCode > 0 && t.MasterCode1 != partyCode) continue;
                var info = gst.loadVchOtherInfo(t.VchCode);
                if (vchKey(info.PurchaseBillNo) != key) continue;
                billDate = DateTime.TryParseExact(info.PurchaseBillDate ?? "", "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime d) ? d : t.Date ?? DateTime.MinValue;
                vchCode = t.VchCode;
                return true;
            }
            return false;
        }

        /// <summary>
        /// (code, number) of the vouchers of the type in the series (all series when 0), by code.
        /// </summary>
        public List<(long vchCode, string vchNo)> getVchCodesByTypeAndSeriesForBulkImage(int vchType, long seriesCode)
        {
            int series = (int)seriesCode;
            return oDbcontext.Tran1Set.Where(t => t.VchType == vchType && (series == 0 || t.VchSeriesCode == series)).OrderBy(t => t.VchCode)
                .Select(t => new { t.VchCode, t.VchNo }).ToList().Select(t => ((long)t.VchCode, t.VchNo)).ToList();
        }
    }
}
