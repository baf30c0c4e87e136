using System.Collections.Generic;
using System.Linq;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The voucher series a user may use: the series masters of the voucher type (SERIES_MAST,
/// Option1 = voucher type), only those of the user's voucher series group when the user's general
/// rights name one (as DashboardRepository reads the same rights).
/// </summary>
public partial class MasterServiceRepository
{
    public List<int> getAllVchSeriesCodes(int vchType, string userName)
    {
        var codes = series.Where(m => m.Option1 == vchType).OrderBy(m => m.Code).Select(m => m.Code).ToList();
        var users = new UserRepository(oDbcontext);
        var user = string.IsNullOrWhiteSpace(userName) ? null : users.getUserProfileByUserName(userName, out _);
        var rights = user == null ? null : users.getUserGeneralPermissionsByUserId(user.userId, out _);
        if (rights == null || !rights.specifyVchSeriesGrp) return codes;
        int group = Helpers.ShortMasterStore.FindByName(oDbcontext, MC.VCH_SERIES_GRP_MAST, rights.vchSeriesGrpName)?.Code ?? 0;
        var allowed = new HashSet<int>(getVchSeriesCodesInGroup(group));
        return codes.Where(allowed.Contains).ToList();
    }
}
