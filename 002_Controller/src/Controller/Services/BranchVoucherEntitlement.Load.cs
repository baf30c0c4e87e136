using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// What a branch office may receive from the head office: the voucher series tagged to the branch
    /// (IBranchSyncRepository.LoadGroupSeriesCodes) and whether it takes masters (BranchSyncLoadDTO.IsSyncRequired).
    /// </summary>
    public sealed partial class BranchVoucherEntitlement
    {
        public long BranchCode { get; private set; }
        public string BranchName { get; private set; }
        /// <summary>True when the branch takes masters from the head office.</summary>
        public bool SyncMasters { get; private set; }
        private HashSet<long> groupSeries = new HashSet<long>();

        /// <summary>The entitlements of the given branches, by branch code.</summary>
        public static Dictionary<long, BranchVoucherEntitlement> LoadFor(List<long> branchCodes)
        {
            var repo = ServiceRegistry.Resolve<IBranchSyncRepository>();
            var result = new Dictionary<long, BranchVoucherEntitlement>();
            foreach (long code in (branchCodes ?? new List<long>()).Distinct())
            {
                var load = repo.Load(code);
                result[code] = new BranchVoucherEntitlement
                {
                    BranchCode = code,
                    BranchName = load?.BranchName,
                    SyncMasters = load != null && load.IsSyncRequired,
                    groupSeries = new HashSet<long>(repo.LoadGroupSeriesCodes(code) ?? new List<long>())
                };
            }
            return result;
        }

        /// <summary>The series of the voucher type the branch may receive (those tagged to it).</summary>
        public IEnumerable<long> AllowedSeries(int vchType)
            => (new MasterService().loadAllVchSeries(false, vchType) ?? new List<Controller.DTOs.VchSeriesIDDTO>())
                .Select(s => (long)s.TmpCode).Where(groupSeries.Contains).Distinct();

        /// <summary>True when the branch may receive vouchers of the series.</summary>
        public bool MayReceive(long seriesCode) => groupSeries.Contains(seriesCode);
    }
}
