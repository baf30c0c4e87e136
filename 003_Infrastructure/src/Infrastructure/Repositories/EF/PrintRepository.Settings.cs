using System.Linq;
using Domain.Entities;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The landscape mode of a print report: Config RECTYPE_LANDSCAPE_MODE, Code = the report id, Value "1"
/// landscape, "0" portrait; no row when none is saved (or after a reset).
/// </summary>
public partial class PrintRepository
{
    public const short RECTYPE_LANDSCAPE_MODE = 251;

    /// <summary>
    /// True when a mode is saved for the report (repId); isLandscape gets it.
    /// </summary>
    public bool getLandscapeMode(int vchCode, ref bool isLandscape)
    {
        var row = config(RECTYPE_LANDSCAPE_MODE, vchCode);
        if (row == null) return false;
        isLandscape = row.Value == "1";
        return true;
    }

    /// <summary>
    /// Keeps the report's mode; isReset removes it, so the report has none saved. A new configuration
    /// set (isNewConfigSet) keeps its mode the same way.
    /// </summary>
    public void saveLandscapeMode(bool isLandscape, int repId, bool isNewConfigSet = false, bool isReset = false)
    {
        if (!isReset)
        {
            upsert(RECTYPE_LANDSCAPE_MODE, repId, isLandscape ? "1" : "0");
            return;
        }
        foreach (var row in oDbcontext.ConfigSet.Where(c => c.RecType == RECTYPE_LANDSCAPE_MODE && c.Code == repId).ToList()) oDbcontext.ConfigSet.Remove(row);
        oDbcontext.SaveChanges();
    }
}
