using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
    public sealed class VoucherPermissions
    {
        /// <summary>
        /// Read-only map from an int voucher type id to its permission.
        /// </summary>
        private readonly IReadOnlyDictionary<int, UserVoucherPermission> _permissions;
    }
}
