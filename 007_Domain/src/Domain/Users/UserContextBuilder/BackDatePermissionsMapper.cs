/*
 * Turns back-date rights rows into a BackDatePermissions lookup keyed first by vchtype and then by
 * vchSeriesCode. Rows are walked by index and grouped into runs of equal vchtype: tranBasis holds
 * the vchtype of the current run and subTypes holds that run's inner dictionary. A null input
 * gives an empty lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Domain.Users.UserPermissions;

namespace Domain.Users.UserContextBuilder;

internal static class BackDatePermissionsMapper
{
    internal static BackDatePermissions map(IEnumerable<UserBackDateRightsEntity> entities)
    {
        if(entities == null)
        {
            return new BackDatePermissions(new Dictionary<int, IReadOnlyDictionary<int, UserVchBackDatePermission>>());
        }

        Dictionary<int, Dictionary<int, UserVchBackDatePermission>> backDatePermissions = [];
        int tranBasis = 0;
        Dictionary<int, UserVchBackDatePermission> subTypes = [];

        // When a row's vchtype differs from tranBasis, the else branch starts a new run and steps
        // i back, so the same row is read again as the first row of that run. Example: vchtypes 9,
        // 9, 12 give {9: two series, 12: one series}.
        for(int i = 0; i < entities.Count(); i++)
        {
            if(tranBasis == 0)
            {
                tranBasis = entities.ElementAt(i).vchtype;
                backDatePermissions[tranBasis] = subTypes;
            }

            if(tranBasis == entities.ElementAt(i).vchtype)
            {
                UserVchBackDatePermission bdp = new()
                {
                    vchType = entities.ElementAt(i).vchtype,
                    vchSeriesCode = entities.ElementAt(i).vchSeriesCode,
                    allowBackDateEntry = entities.ElementAt(i).allowBackDateEntry,
                    maxBackDateDays = entities.ElementAt(i).maxBackDateDays,
                    checkWithSystemDate = entities.ElementAt(i).checkWithSystemDate,
                    financialYear = entities.ElementAt(i).financialYear,
                };

                // A repeated vchSeriesCode within one run replaces the earlier entry.
                subTypes[entities.ElementAt(i).vchSeriesCode] = bdp;
                backDatePermissions[tranBasis] = subTypes;
            }
            else
            {
                tranBasis = entities.ElementAt(i).vchtype;
                subTypes = [];

                i--;
            }
        }

        // A Dictionary with Dictionary values cannot be used where IReadOnlyDictionary values are
        // expected. Each inner dictionary is therefore re-added under that type without being
        // copied.
        Dictionary<int, IReadOnlyDictionary<int, UserVchBackDatePermission>> permissions = [];
        foreach(var kv in backDatePermissions)
        {
            permissions[kv.Key] = kv.Value;
        }

        return new(permissions);
    }
}
