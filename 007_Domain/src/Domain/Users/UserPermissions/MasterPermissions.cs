using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
    public sealed class MasterPermissions
    {
        /// <summary>
        /// Read-only map from an int id to one master permission.
        /// </summary>
        private readonly IReadOnlyDictionary<int, UserMasterPermission> _permissions;
    }
}
