using System.Collections.Generic;
using Domain.Entities;
using Domain.Users.UserPermissions;

namespace Domain.Users.UserContextBuilder;

/// <summary>
/// Maps menu rows into menu rights keyed by node code. The program maps the default menu
/// rights with it after login (through Core.UserContextBuilder). A later row for the same code wins.
/// </summary>
internal static class MenuPermissionsMapper
{
    internal static MenuPermissions map(IEnumerable<UserMenuPermissionsEntity> entities)
    {
        Dictionary<string, MenuNodePermission> nodes = [];
        if (entities != null)
        {
            foreach (var entity in entities)
            {
                if (string.IsNullOrEmpty(entity.nodeCode))
                {
                    continue;
                }
                nodes[entity.nodeCode] = new()
                {
                    nodeCode = entity.nodeCode,
                    isEnabled = entity.isEnabled,
                };
            }
        }
        return new(nodes);
    }
}
