/*
 * Builds MasterPermissions from the rows whose recordType is MASTER: one UserMasterPermission per
 * entityType, holding its create, modify, delete, view and list flags. Other rows are skipped, and
 * a null input gives an empty map.
 */
using System.Collections.Generic;
using Domain.Entities;
using Domain.Users.UserPermissions;

namespace Domain.Users.UserContextBuilder;

internal static class MasterPermissionsMapper
{
    internal static MasterPermissions map(IEnumerable<UserMastVchPermissionsEntity> entities)
    {
        if(entities == null)
        {
            return new MasterPermissions(new Dictionary<int, UserMasterPermission>());
        }

        Dictionary<int, UserMasterPermission> permissions = [];
        foreach(var permission in entities)
        {
            if(permission.recordType == Enums.EntityType.MASTER)
            {
                // A second MASTER row for the same entityType throws InvalidOperationException, so
                // the input must hold at most one row per master kind.
                if(permissions.ContainsKey(permission.entityType))
                {
                    throw new System.InvalidOperationException($"Duplicate master permission detected for masterType: {permission.entityType}");
                }

                permissions[permission.entityType] = new()
                {
                    canCreate = permission.canCreate,
                    canModify = permission.canModify,
                    canDelete = permission.canDelete,
                    canView = permission.canView,
                    canList = permission.canList,
                };
            }
        }

        return new(permissions);
    }
}
