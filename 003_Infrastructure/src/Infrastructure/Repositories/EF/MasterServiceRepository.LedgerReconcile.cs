using System;
using System.Linq;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The ledger reconciliation (F4 in a ledger) is kept on the voucher's lines (Tran2 Reconciled,
/// ReconRemarks, ReconDate).
/// </summary>
public partial class MasterServiceRepository
{
    /// <summary>
    /// Marks the voucher's lines of the kind ledType (a Tran2 RecType; the account lines when the
    /// voucher has none of it) reconciled or not, with the remarks; a reconciled line keeps the date
    /// it is reconciled on (revDate when given, else the date it has, else today). Both report tables
    /// (tableNo) are these lines.
    /// Throws when the voucher has no such line.
    /// </summary>
    public void updateReconStatusInLedger(bool reconciled, string remarks, long vchCode, int ledType, int tableNo, DateTime revDate)
    {
        int code = (int)vchCode;
        var lines = oDbcontext.Tran2Set.Where(t => t.VchCode == code && t.RecType == ledType).ToList();
        if (lines.Count == 0) lines = oDbcontext.Tran2Set.Where(t => t.VchCode == code && (t.RecType == VC.T2_ACC_DATA || t.RecType == VC.T2_ACC_DATA_PDC)).ToList();
        if (lines.Count == 0) throw new InvalidOperationException("The voucher (code " + vchCode + ") has no ledger line to reconcile.");
        foreach (var l in lines)
        {
            l.Reconciled = reconciled;
            l.ReconRemarks = remarks ?? "";
            l.ReconDate = !reconciled ? (DateTime?)null : revDate != DateTime.MinValue ? revDate.Date : l.ReconDate ?? DateTime.Today;
        }
        oDbcontext.SaveChanges();
    }
}
