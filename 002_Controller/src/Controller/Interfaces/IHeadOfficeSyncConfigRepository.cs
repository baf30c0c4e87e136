namespace Controller.Interfaces;

using System.Collections.Generic;
using Controller.DTOs;

/// <summary>
/// The head office's data-sync configuration of each branch (head office config screen): the
/// sync switches and flags, the master and voucher-series grid rows, and a stamp that grows on
/// every save.
/// </summary>
public interface IHeadOfficeSyncConfigRepository
{
    /// <summary>
    /// The saved configuration of the branch; false (config null, lists empty, stamp 0) when the
    /// branch has none yet.
    /// </summary>
    bool LoadBranchHOConfig(long branchCode, out HoBoSyncConfigDTO config, out List<MasterSyncGridRow> masters,
        out List<VoucherSyncGridRow> vouchers, out long stamp);

    /// <summary>
    /// Saves the branch's configuration when its stored stamp still equals expectedStamp (else
    /// false with the reason in error: someone saved in between); newStamp gets the stored stamp.
    /// </summary>
    bool SaveBranchHOConfig(long branchCode, HoBoSyncConfigDTO config, List<MasterSyncGridRow> masters,
        List<VoucherSyncGridRow> vouchers, long expectedStamp, out long newStamp, out string error);

    /// <summary>Tags the branch master with the voucher series group (what getVchSeriesGrpCodeForBranch reads back).</summary>
    void TagBranchVchSeriesGrp(long branchCode, long vchSeriesGrpCode);
}
