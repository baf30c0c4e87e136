using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
    public sealed class MenuPermissions
    {
        /// <summary>
        /// Keyed by string, so lookups follow the comparer the dictionary was built with.
        /// </summary>
        private IReadOnlyDictionary<string, MenuNodePermission> _nodes;

        public MenuPermissions(IReadOnlyDictionary<string, MenuNodePermission> nodes)
        {
            _nodes = nodes;
        }

        /// <summary>The node stored under a menu code, or null when the code is not stored.</summary>
        public MenuNodePermission get(string nodeCode)
        {
            return nodeCode != null && _nodes != null && _nodes.TryGetValue(nodeCode, out var n) ? n : null;
        }
    }
}
