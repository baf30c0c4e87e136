/*
 * Looks up master control settings in a two-level map, first by voucher type and then by series.
 * It returns null instead of throwing when the map, the type key or the series key is missing.
 */
using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
    public sealed class MasterControlPermissions
    {
        private readonly IReadOnlyDictionary<int, IReadOnlyDictionary<int, UserMasterControlPermission>> _permissions;

        public MasterControlPermissions(IReadOnlyDictionary<int, IReadOnlyDictionary<int, UserMasterControlPermission>> permissions)
        {
            _permissions = permissions;
        }

        /// <summary>The controls of one voucher type and series, or null when none are set.</summary>
        public UserMasterControlPermission get(int vchType, int series)
        {
            if (_permissions == null || !_permissions.TryGetValue(vchType, out var bySeries))
            {
                return null;
            }
            // For example, with only type 5 stored and holding series 1, both get(5, 2) and get(6,
            // 1) return null.
            return bySeries.TryGetValue(series, out var p) ? p : null;
        }
    }
}
