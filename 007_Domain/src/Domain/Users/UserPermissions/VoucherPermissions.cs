using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
    public sealed class VoucherPermissions
    {
        /// <summary>
        /// Read-only map from an int voucher type id to its permission.
        /// </summary>
        private readonly IReadOnlyDictionary<int, UserVoucherPermission> _permissions;

        public VoucherPermissions(IReadOnlyDictionary<int, UserVoucherPermission> permissions)
        {
            _permissions = permissions;
        }

        /// <summary>The rights for one voucher type, or the no-rights default when none is stored.</summary>
        public UserVoucherPermission get(int vchType)
        {
            return _permissions != null && _permissions.TryGetValue(vchType, out var p) ? p : UserVchPermissionDefaults.none;
        }
    }
}
