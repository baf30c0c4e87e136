using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
    public sealed class MenuPermissions
    {
        /// <summary>
        /// Keyed by string, so lookups follow the comparer the dictionary was built with.
        /// </summary>
        private IReadOnlyDictionary<string, MenuNodePermission> _nodes;
    }
}
