using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
    public sealed class MasterPermissions
    {
        /// <summary>
        /// Read-only map from an int id to one master permission.
        /// </summary>
        private readonly IReadOnlyDictionary<int, UserMasterPermission> _permissions;

        public MasterPermissions(IReadOnlyDictionary<int, UserMasterPermission> permissions)
        {
            _permissions = permissions;
        }

        /// <summary>The rights for one master type, or the no-rights default when none is stored.</summary>
        public UserMasterPermission get(int masterType)
        {
            return _permissions != null && _permissions.TryGetValue(masterType, out var p) ? p : UserMasterPermissionDefaults.none;
        }
    }
}
