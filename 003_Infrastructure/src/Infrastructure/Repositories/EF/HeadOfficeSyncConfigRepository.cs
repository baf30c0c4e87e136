using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The head office's data-sync configuration of each branch: one Config row per branch
    /// (RECTYPE_HO_BRANCH_CONFIG, Code = the branch code, Value = the JSON of a Stored: the switches and
    /// flags, the master and voucher-series grid rows and the save stamp); the voucher series group a
    /// branch is tagged with is a Config row RECTYPE_BRANCH_VCH_SERIES_GRP (Code = branch, Value = group code).
    /// </summary>
    public class HeadOfficeSyncConfigRepository : IHeadOfficeSyncConfigRepository
    {
        public const short RECTYPE_HO_BRANCH_CONFIG = 171;
        public const short RECTYPE_BRANCH_VCH_SERIES_GRP = 172;

        private readonly IMasterDbContext oDbcontext;

        public HeadOfficeSyncConfigRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private sealed class Stored
        {
            public HoBoSyncConfigDTO Config;
            public List<MasterSyncGridRow> Masters = new List<MasterSyncGridRow>();
            public List<VoucherSyncGridRow> Vouchers = new List<VoucherSyncGridRow>();
            public long Stamp;
        }

        private ConfigEntity row(short recType, long branchCode)
        {
            int code = (int)branchCode;
            return oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);
        }

        public bool LoadBranchHOConfig(long branchCode, out HoBoSyncConfigDTO config, out List<MasterSyncGridRow> masters, out List<VoucherSyncGridRow> vouchers, out long stamp)
        {
            var r = row(RECTYPE_HO_BRANCH_CONFIG, branchCode);
            var stored = r == null || string.IsNullOrEmpty(r.Value) ? null : JsonConvert.DeserializeObject<Stored>(r.Value);
            config = stored?.Config;
            masters = stored?.Masters ?? new List<MasterSyncGridRow>();
            vouchers = stored?.Vouchers ?? new List<VoucherSyncGridRow>();
            stamp = stored?.Stamp ?? 0;
            return stored != null;
        }

        public bool SaveBranchHOConfig(long branchCode, HoBoSyncConfigDTO config, List<MasterSyncGridRow> masters, List<VoucherSyncGridRow> vouchers, long expectedStamp, out long newStamp, out string error)
        {
            error = "";
            var r = row(RECTYPE_HO_BRANCH_CONFIG, branchCode);
            var stored = r == null || string.IsNullOrEmpty(r.Value) ? new Stored() : JsonConvert.DeserializeObject<Stored>(r.Value) ?? new Stored();
            if (stored.Stamp != expectedStamp)
            {
                newStamp = stored.Stamp;
                error = "The configuration of this branch was saved by someone else in between. Please reload it.";
                return false;
            }
            stored.Config = config;
            stored.Masters = masters ?? new List<MasterSyncGridRow>();
            stored.Vouchers = vouchers ?? new List<VoucherSyncGridRow>();
            stored.Stamp = expectedStamp + 1;
            string json = JsonConvert.SerializeObject(stored);
            if (r == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_HO_BRANCH_CONFIG, Code = (int)branchCode, Value = json });
            else r.Value = json;
            oDbcontext.SaveChanges();
            newStamp = stored.Stamp;
            return true;
        }

        public void TagBranchVchSeriesGrp(long branchCode, long vchSeriesGrpCode)
        {
            var r = row(RECTYPE_BRANCH_VCH_SERIES_GRP, branchCode);
            if (r == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BRANCH_VCH_SERIES_GRP, Code = (int)branchCode, Value = vchSeriesGrpCode.ToString() });
            else r.Value = vchSeriesGrpCode.ToString();
            oDbcontext.SaveChanges();
        }
    }
}
