using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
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
    /// are those GSTRepository keeps. Voucher numbers compare trimmed and case-insensitively.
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
        /// The names of the voucher type's series, by code.
        /// </summary>
        public List<string> loadVchSeries(int VchType)
            => oDbcontext.Master1Set.Where(m => m.MasterType == MC.SERIES_MAST && m.Option1 == VchType).OrderBy(m => m.Code).Select(m => m.Name).ToList();

        /// <summary>
        /// The account's balance up to balDate (its Folio1 opening, Amount1, plus its account lines),
        /// voucher exclVchCode left out; with doZero a balance within ZERO_VAL of 0 is 0.
        /// </summary>
        public double getAccountBalance(long accCode, DateTime balDate, long exclVchCode = 0L, bool doZero = false)
        {
            int acc = (int)accCode, excl = (int)exclVchCode;
            DateTime dayAfter = balDate.Date.AddDays(1);
            double opening = oDbcontext.Folio1Set.Where(f => f.Number == acc).Select(f => f.Amount1).FirstOrDefault() ?? 0;
            double lines = oDbcontext.Tran2Set.Where(t => t.RecType == VC.T2_ACC_DATA && t.MasterCode1 == acc && t.Date < dayAfter && t.VchCode != excl)
                .Select(t => (double?)t.Value1).Sum() ?? 0;
            double bal = opening + lines;
            return doZero && Math.Abs(bal) < VC.ZERO_VAL ? 0 : bal;
        }

        private InvoiceDTO dtoOf(Tran1Entity t)
        {
            if (t == null) return null;
            string series = t.VchSeriesCode.HasValue ? oDbcontext.Master1Set.Where(m => m.Code == t.VchSeriesCode.Value).Select(m => m.Name).FirstOrDefault() : null;
            return new InvoiceDTO
            {
                VchCode = t.VchCode, tmpVchCode = t.VchCode, VchNo = t.VchNo, VchType = t.VchType ?? 0, tmpVchSeriesCode = t.VchSeriesCode ?? 0,
                VchSeriesName = series ?? "", tmpPartyCode = t.MasterCode1 ?? 0, PartyName = t.MasterCode1.HasValue ? getMasterNameByCode(t.MasterCode1.Value) : "",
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
        /// The bill references of the voucher for the account (all accounts when 0; only refCode when given).
        /// </summary>
        public List<ReferenceDTO> getVoucherAccRefs(long vchCode, long accCode, long refCode)
        {
            int vch = (int)vchCode, acc = (int)accCode, rc = (int)refCode;
            return oDbcontext.Tran3Set.Where(t => t.VchCode == vch && (acc == 0 || t.MasterCode1 == acc) && (rc == 0 || t.RefCode == rc)).ToList()
                .Select(t => new ReferenceDTO
                {
                    tmpRefCode = t.RefCode, Method = t.Method, Date = t.Date, DueDate = t.DueDate ?? t.Date, Value1 = t.Value1, Value2 = t.Value2,
                    VchType = t.VchType, No = t.No.ToString(), tmpMasterCode1 = t.MasterCode1, ApprovalStatus = t.ApprovalStatus, TranType = t.TranType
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
    }
}
