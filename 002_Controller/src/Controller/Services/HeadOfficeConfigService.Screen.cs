using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// The head office's data-sync configuration of a branch (frmConfigDataSyncHO): branches,
    /// the branch's saved configuration, the checks run before saving and the save itself.
    /// </summary>
    public partial class HeadOfficeConfigService
    {
        /// <summary>A branch as the branch box lists it.</summary>
        public class BranchEntry
        {
            public long Code { get; set; }
            public string Name { get; set; }
            public string Alias { get; set; }
        }

        private static T repo<T>() where T : class
            => ServiceRegistry.IsRegistered<T>() ? ServiceRegistry.Resolve<T>() : throw new InvalidOperationException(typeof(T).Name + " is not registered.");

        public List<BranchEntry> LoadBranches()
            => repo<IBranchRepository>().getBranchList()
                .Select(b => new BranchEntry { Code = b.Code, Name = b.Name, Alias = b.Alias }).ToList();

        /// <summary>The branch's saved configuration (sync off and empty grids when none is saved).</summary>
        public HeadOfficeConfigLoadResult LoadForBranch(long branchCode)
        {
            BranchSyncLoadDTO branch = repo<IBranchSyncRepository>().Load(branchCode)
                ?? throw new InvalidOperationException("No branch has the code " + branchCode + ".");
            bool saved = repo<IHeadOfficeSyncConfigRepository>().LoadBranchHOConfig(branchCode, out HoBoSyncConfigDTO config,
                out List<MasterSyncGridRow> masters, out List<VoucherSyncGridRow> vouchers, out long stamp);
            config = config ?? new HoBoSyncConfigDTO();
            return new HeadOfficeConfigLoadResult
            {
                Success = true,
                BranchRefId = branchCode,
                BranchCode = branchCode.ToString(),
                BranchName = branch.BranchName,
                DataSaved = saved,
                Stamp = stamp,
                FullConfig = config,
                EnableDataSync = config.EnableDataSync,
                VchSeriesGrpCode = (int)MasterHelper.getVchSeriesGrpCodeForBranch(branchCode),
                Masters = masters ?? new List<MasterSyncGridRow>(),
                Vouchers = vouchers ?? new List<VoucherSyncGridRow>(),
            };
        }

        public HeadOfficeConfigLoadResult LoadForBranch(string branchCode) => LoadForBranch(long.Parse(branchCode));

        public bool IsBranchTaggedInAnyUser(string branchCode)
            => repo<IBranchSyncRepository>().IsBranchTaggedInAnyUser(long.Parse(branchCode));

        /// <summary>
        /// Tags the branch with the voucher series group the series creation screen just made,
        /// under the group name given there; the error text, or null when tagged.
        /// </summary>
        public string TagBranchWithSeriesGroup(string branchName, string groupName, out long newGroupCode)
        {
            newGroupCode = MasterHelper.MasterName2CodeIfExist((groupName ?? "").Trim(), MasterConstants.VCH_SERIES_GRP_MAST);
            if (newGroupCode == 0) return "Voucher series group '" + groupName + "' does not exist.";
            long branchCode = MasterHelper.MasterName2CodeIfExist((branchName ?? "").Trim(), MasterConstants.BRANCH_MAST);
            if (branchCode == 0) return "Branch '" + branchName + "' does not exist.";
            repo<IHeadOfficeSyncConfigRepository>().TagBranchVchSeriesGrp(branchCode, newGroupCode);
            return null;
        }

        public string ValidateSeriesGroupTagged(int vchSeriesGrpCode)
            => vchSeriesGrpCode == 0 ? "Voucher series group must to be tagged with Branch for offline data synchronization." : null;

        /// <summary>Every configured voucher series must belong to the branch's series group.</summary>
        public string ValidateSeriesMembership(int vchSeriesGrpCode, List<VoucherSyncGridRow> rows)
        {
            string grpName = "";
            VchSeriesGrpConfigDTO grp = repo<IMasterServiceRepository>().loadVchSeriesGrpConfig(vchSeriesGrpCode, ref grpName);
            var members = new HashSet<long>((grp?.VchSeriesCodeCol ?? new List<object>()).Select(c => Convert.ToInt64(c)));
            foreach (VoucherSyncGridRow row in rows ?? new List<VoucherSyncGridRow>())
                if (row.SeriesCode != 0 && !members.Contains(row.SeriesCode))
                    return "Voucher series '" + row.SeriesName + "' is not in the voucher series group '" + grpName + "' of this branch.";
            return null;
        }

        /// <summary>The configured series whose numbering type is 'Not Required'.</summary>
        public List<long> GetNotRequiredSeries(List<VoucherSyncGridRow> rows)
        {
            var numbering = repo<IVoucherNumberingRepository>();
            return (rows ?? new List<VoucherSyncGridRow>()).Select(r => r.SeriesCode).Where(c => c != 0).Distinct()
                .Where(c => numbering.GetVchNumberingType(c) == (int)enuNumType.NotRequired).ToList();
        }

        /// <summary>Switches the series' numbering to manual; false with the reason in err at the first refusal.</summary>
        public bool SetSeriesToManual(List<long> seriesCodes, ref string err)
        {
            var numbering = repo<IVoucherNumberingRepository>();
            foreach (long code in seriesCodes)
            {
                VoucherNumberingDTO dto = numbering.load((int)code);
                if (dto == null) { err = "Voucher numbering of series " + MasterHelper.masterCode2NameIfExist(code) + " not found."; return false; }
                dto.NumberingType = (int)enuNumType.Manual;
                if (!numbering.modify(dto, ref err)) return false;
            }
            return true;
        }

        /// <summary>A configured series may not belong to another branch.</summary>
        public string ValidateCrossBranch(string branchCode, List<VoucherSyncGridRow> rows)
        {
            long own = long.Parse(branchCode);
            var sync = repo<IBranchSyncRepository>();
            foreach (BranchListItemDTO other in sync.ListBranches().Where(b => b.Bid != own))
            {
                var theirs = new HashSet<long>(sync.LoadGroupSeriesCodes(other.Bid));
                VoucherSyncGridRow clash = (rows ?? new List<VoucherSyncGridRow>()).FirstOrDefault(r => theirs.Contains(r.SeriesCode));
                if (clash != null)
                    return "Voucher series '" + clash.SeriesName + "' belongs to branch '" + other.BranchName + "'.";
            }
            return null;
        }

        public HeadOfficeConfigSaveResult Save(HeadOfficeConfigSaveRequest request)
        {
            HoBoSyncConfigDTO config = request.LoadedConfig ?? new HoBoSyncConfigDTO();
            config.EnableDataSync = request.EnableDataSync;
            config.AccountOpeningBalance = new DirectionalFlagDTO { UpdateInHO = request.AccOpBalHO, UpdateInBO = request.AccOpBalBO };
            config.ItemOpeningBalance = new DirectionalFlagDTO { UpdateInHO = request.ItemOpBalHO, UpdateInBO = request.ItemOpBalBO };
            config.CostCentreOpeningBalance = new DirectionalFlagDTO { UpdateInHO = request.CCOpBalHO, UpdateInBO = request.CCOpBalBO };
            config.BankReconciliation = new DirectionalFlagDTO { UpdateInHO = request.BankRecoHO, UpdateInBO = request.BankRecoBO };
            bool saved = repo<IHeadOfficeSyncConfigRepository>().SaveBranchHOConfig(long.Parse(request.BranchCode), config,
                request.VisibleMasters ?? new List<MasterSyncGridRow>(), request.VisibleVouchers ?? new List<VoucherSyncGridRow>(),
                request.Stamp, out long newStamp, out string error);
            if (saved) request.Stamp = newStamp;
            return new HeadOfficeConfigSaveResult { Success = saved, Error = error };
        }
    }
}
