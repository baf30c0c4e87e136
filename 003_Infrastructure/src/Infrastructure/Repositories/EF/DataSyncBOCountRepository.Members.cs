using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using Domain.Enums;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
using VC = Controller.Constants.VoucherConstants;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// What a branch office still has to send to the head office: masters and vouchers not marked
    /// synced in the synced sets DataSyncBORepository keeps (Config RECTYPE_SYNCED_MASTER /
    /// RECTYPE_SYNCED_VCH, one row per code), and the DataSync queue (DataSyncStore).
    /// </summary>
    public partial class DataSyncBOCountRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public DataSyncBOCountRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private HashSet<int> synced(short recType) => new HashSet<int>(oDbcontext.ConfigSet.Where(c => c.RecType == recType).Select(c => c.Code).ToList());

        private void mark(short recType, IEnumerable<long> codes, Func<int, string> valueOf = null)
        {
            var done = synced(recType);
            foreach (int code in (codes ?? new long[0]).Select(c => (int)c).Distinct())
                if (done.Add(code)) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = code, Value = valueOf?.Invoke(code) ?? "" });
            oDbcontext.SaveChanges();
        }

        private int unmark(short recType, IEnumerable<int> codes)
        {
            var wanted = new HashSet<int>(codes);
            var rows = oDbcontext.ConfigSet.Where(c => c.RecType == recType).ToList().Where(c => wanted.Contains(c.Code)).ToList();
            foreach (var r in rows) oDbcontext.ConfigSet.Remove(r);
            oDbcontext.SaveChanges();
            return rows.Count;
        }

        private List<Tran1Entity> unsyncedVouchers()
        {
            var done = synced(DataSyncBORepository.RECTYPE_SYNCED_VCH);
            return oDbcontext.Tran1Set.ToList().Where(t => !done.Contains(t.VchCode)).ToList();
        }

        /// <summary>
        /// The master types that have masters not yet sent.
        /// </summary>
        public List<short> GetSendMasterCandidateTypes()
        {
            var done = synced(DataSyncBORepository.RECTYPE_SYNCED_MASTER);
            return oDbcontext.Master1Set.Select(m => new { m.Code, m.MasterType }).ToList().Where(m => !done.Contains(m.Code))
                .Select(m => m.MasterType).Distinct().OrderBy(t => t).ToList();
        }

        public List<long> GetSendMasterCodes(short msType)
        {
            var done = synced(DataSyncBORepository.RECTYPE_SYNCED_MASTER);
            return oDbcontext.Master1Set.Where(m => m.MasterType == msType).Select(m => m.Code).ToList().Where(c => !done.Contains(c))
                .OrderBy(c => c).Select(c => (long)c).ToList();
        }

        /// <summary>
        /// The vouchers not yet sent (those with a line of the account when bankAccountCode is given),
        /// by date.
        /// </summary>
        public List<SendVchRowDTO> GetSendVoucherCandidates(int bankAccountCode)
        {
            var withLeg = bankAccountCode > 0 ? GetVchCodesWithBankLeg(bankAccountCode) : null;
            var names = oDbcontext.Master1Set.Select(m => new { m.Code, m.Name }).ToList().ToDictionary(m => m.Code, m => m.Name);
            string nameOf(int? code) => code.HasValue && names.TryGetValue(code.Value, out var n) ? n : "";
            return unsyncedVouchers().Where(t => withLeg == null || withLeg.Contains(t.VchCode)).OrderBy(t => t.Date).ThenBy(t => t.VchCode)
                .Select(t => new SendVchRowDTO
                {
                    VchCode = t.VchCode, VchID = t.VchCode, VchType = t.VchType ?? 0, VoucherNo = t.VchNo, VchDate = t.Date,
                    SeriesName = nameOf(t.VchSeriesCode), PartyName = nameOf(t.MasterCode1), McName = nameOf(t.MasterCode2)
                }).ToList();
        }

        /// <summary>
        /// Drops the queued entries of the voucher.
        /// </summary>
        public void PurgeDataSyncRow(long vchCode)
        {
            DataSyncStore.Remove(oDbcontext, DataSyncStore.Rows(oDbcontext).Where(r => r.Row.Record.Kind == SyncEntityKind.Voucher && r.Row.Record.I_Objectid == vchCode));
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// The queued voucher entries of series fromVSCode..toVSCode.
        /// </summary>
        public int CountDataSync(int fromVSCode, int toVSCode)
            => DataSyncStore.Rows(oDbcontext).Count(r => r.Row.Record.Kind == SyncEntityKind.Voucher && r.Row.Record.VchSrCode >= fromVSCode && r.Row.Record.VchSrCode <= toVSCode);

        public void MarkMastersSynced(IReadOnlyCollection<long> msCodes) => mark(DataSyncBORepository.RECTYPE_SYNCED_MASTER, msCodes);

        /// <summary>
        /// Each mark keeps the voucher's code, type and date (the JSON of a DeletedVchRowDTO): a voucher deleted
        /// after it was sent goes to the head office as a deletion (GetDeletedVoucherRows).
        /// </summary>
        public void MarkVouchersSynced(IReadOnlyCollection<long> vchCodes)
        {
            var codes = (vchCodes ?? new long[0]).Select(c => (int)c).ToList();
            var heads = oDbcontext.Tran1Set.Where(t => codes.Contains(t.VchCode)).ToList().ToDictionary(t => t.VchCode);
            mark(DataSyncBORepository.RECTYPE_SYNCED_VCH, vchCodes, code => heads.TryGetValue(code, out var t)
                ? Newtonsoft.Json.JsonConvert.SerializeObject(new DeletedVchRowDTO { DELRECORDID = code, DELVOUCHERTYPE = (short)(t.VchType ?? 0), DELVOUCHERDATE = t.Date })
                : "");
        }

        public short GetVoucherApprovalStatus(long vchCode)
        {
            int code = (int)vchCode;
            return oDbcontext.Tran1Set.Where(t => t.VchCode == code).Select(t => (short?)t.ApprovalStatus).FirstOrDefault() ?? 0;
        }

        /// <summary>
        /// The vouchers with an account line of the bank account.
        /// </summary>
        public HashSet<long> GetVchCodesWithBankLeg(long bankAccountCode)
        {
            int bank = (int)bankAccountCode;
            return new HashSet<long>(oDbcontext.Tran2Set.Where(t => t.RecType == VC.T2_ACC_DATA && t.MasterCode1 == bank).Select(t => t.VchCode).ToList().Select(c => (long)c));
        }

        public void ReArmVoucherSync(long vchCode) => unmark(DataSyncBORepository.RECTYPE_SYNCED_VCH, new[] { (int)vchCode });

        /// <summary>
        /// Marks the masters of the type as not sent; returns how many were marked sent before.
        /// </summary>
        public int ReArmMastersByType(int tranSyncBOMaxCode, long msType)
            => unmark(DataSyncBORepository.RECTYPE_SYNCED_MASTER, oDbcontext.Master1Set.Where(m => m.MasterType == msType).Select(m => m.Code).ToList());

        /// <summary>
        /// Marks the vouchers of the series (all when none given) dated dateFrom..dateTo as not sent.
        /// </summary>
        public int ReArmVouchersByType(int tranSyncBOMaxCode, IList<long> vchseriesCodes, DateTime dateFrom, DateTime dateTo)
        {
            var series = (vchseriesCodes ?? new List<long>()).Select(c => (int)c).ToList();
            var codes = oDbcontext.Tran1Set.Where(t => t.Date >= dateFrom && t.Date <= dateTo).ToList()
                .Where(t => series.Count == 0 || (t.VchSeriesCode.HasValue && series.Contains(t.VchSeriesCode.Value))).Select(t => t.VchCode);
            return unmark(DataSyncBORepository.RECTYPE_SYNCED_VCH, codes);
        }

        /// <summary>
        /// A voucher of the series (all when none given) without a number.
        /// </summary>
        public bool AnyUnnumberedVch(int tranSyncBOMaxCode, IList<long> vchseriesCodes)
        {
            var series = (vchseriesCodes ?? new List<long>()).Select(c => (int)c).ToList();
            return oDbcontext.Tran1Set.ToList().Any(t => string.IsNullOrWhiteSpace(t.VchNo)
                && (series.Count == 0 || (t.VchSeriesCode.HasValue && series.Contains(t.VchSeriesCode.Value))));
        }

        public DateTime? GetMaxUnsyncedVchDate() => unsyncedVouchers().Select(t => t.Date).Max();

        /// <summary>
        /// Marks the masters named in mastersMasterCodeFrom (comma-separated codes) as not sent.
        /// </summary>
        public void ReArmMasterSync(int tranSyncBOMaxCode, string mastersMasterCodeFrom)
            => unmark(DataSyncBORepository.RECTYPE_SYNCED_MASTER, (mastersMasterCodeFrom ?? "").Split(',')
                .Select(x => int.TryParse(x.Trim(), out int c) ? c : 0).Where(c => c > 0));
    }
}
