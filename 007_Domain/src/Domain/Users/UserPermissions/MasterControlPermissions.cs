using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
    public sealed class MasterControlPermissions
    {
        /// <summary>
        /// Outer key and inner key are both ints, so a lookup needs two ids.
        /// </summary>
        private readonly IReadOnlyDictionary<int, IReadOnlyDictionary<int, UserMasterControlPermission>> _permissions;
    }
}
