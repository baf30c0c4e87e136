using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;

namespace Infrastructure.Repositories.EF;

public partial class MasterServiceRepository
{
    /// <summary>
    /// The vouchers still waiting to be reconciled: those saved with a temporary number of a
    /// same-series series (as loadVchsToReview lists them): VchRef its code, VchRefNo its number,
    /// AutoVoucher its automatic number, Account its party, VchAmt its amount.
    /// </summary>
    public List<VchReconcileDTO> loadReconcileVouchers(out string errorMsg)
    {
        errorMsg = "";
        var temp = tempVchCodes();
        return oDbcontext.Tran1Set.ToList().Where(t => temp.Contains(t.VchCode)).OrderBy(t => t.VchCode).Select(t => new VchReconcileDTO
        {
            VchRef = t.VchCode.ToString(), VchRefNo = t.VchNo, VchType = t.VchType ?? 0, AutoVoucher = t.AutoVchNo,
            Account = t.MasterCode1 ?? 0, VchAmt = (decimal)(t.VchAmtBaseCur ?? 0)
        }).ToList();
    }
}
