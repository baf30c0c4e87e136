/*
 * Builds ConfigPermissions from the rows whose recordType is CONFIGURATION, keyed by entityType.
 * Other rows are skipped, and a null input gives an empty map.
 */
using System.Collections.Generic;
using Domain._utils;
using Domain.Entities;
using Domain.Enums;
using Domain.Users.UserPermissions;

namespace Domain.Users.UserContextBuilder;

internal static class ConfigPermissionsMapper
{
    internal static ConfigPermissions map(IEnumerable<UserReportsNConfigRightsEntity> entities)
    {
        if (entities == null)
        {
            return new(new Dictionary<int, UserConfigPermission>());
        }

        Dictionary<int, UserConfigPermission> entityType = [];
        foreach(var permisssion in entities)
        {
            if(permisssion.recordType == EntityType.CONFIGURATION)
            {
                // Two configuration rows with the same entityType stop the build with
                // InvalidOperationException rather than one overwriting the other.
                if(entityType.ContainsKey(permisssion.entityType))
                {
                    throw new System.InvalidOperationException($"Duplicate config permission for configType {permisssion.entityType}");
                }
                // canExecute is taken from the row's canPrint value.
                entityType[permisssion.entityType] = new()
                {
                    canView = permisssion.canView,
                    canExecute = permisssion.canPrint
                };
            }
        }

        return new(entityType);
    }
}
