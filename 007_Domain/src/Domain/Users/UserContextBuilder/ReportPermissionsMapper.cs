/*
 * Builds ReportPermissions from the rows whose recordType is REPORT, keeping each entityType's
 * view and print flags. A null input gives an empty map.
 */
using System.Collections.Generic;
using System.Linq;
using Domain._utils;
using Domain.Entities;
using Domain.Enums;
using Domain.Users.UserPermissions;

namespace Domain.Users.UserContextBuilder;

internal static class ReportPermissionsMapper
{
    internal static ReportPermissions map(IEnumerable<UserReportsNConfigRightsEntity> entities)
    {
        if (entities == null)
        {
            return new(new Dictionary<int, UserReportPermission>());
        }

        Dictionary<int, UserReportPermission> entityTypes = [];
        // The same row type also carries CONFIGURATION rows, which ConfigPermissionsMapper reads.
        // Here they are filtered out.
        foreach(var permission in entities.Where(e => e.recordType == EntityType.REPORT))
        {
            if(permission.recordType == EntityType.REPORT)
            {
                // A repeated REPORT entityType throws InvalidOperationException instead of letting
                // the later row win, so the input must hold at most one report row per type.
                if(entityTypes.ContainsKey(permission.entityType))
                {
                    throw new System.InvalidOperationException($"Duplicate report permission detected for reportType {permission.entityType}");
                }

                entityTypes[permission.entityType] = new()
                {
                    canView = permission.canView,
                    canPrint = permission.canPrint,
                };
            }
 
        }

        return new(entityTypes);
    }
}
