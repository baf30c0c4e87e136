/*
 * Builds VoucherPermissions from the rows whose recordType is VOUCHER, keyed by entityType. Each
 * entry copies the create, modify, delete, view, list and cancel flags plus the price, discount
 * and markup change flags. Other rows are skipped, and a null input gives an empty map.
 */
using System.Collections.Generic;
using Domain.Entities;
using Domain.Users.UserPermissions;

namespace Domain.Users.UserContextBuilder;

internal static class VoucherPermissionsMapper
{
    internal static VoucherPermissions map(IEnumerable<UserMastVchPermissionsEntity> entities)
    {
        if (entities == null)
        {
            return new VoucherPermissions(new Dictionary<int, UserVoucherPermission>());
        }

        Dictionary<int, UserVoucherPermission> vchTypes = [];
        foreach(var permission in entities)
        {
            if(permission.recordType == Enums.EntityType.VOUCHER)
            {
                int vchType = permission.entityType;
                // Unlike the master mapper, a repeated entityType does not throw: the later row
                // replaces the earlier one.
                vchTypes[vchType] = new() 
                {
                    canCreate = permission.canCreate,
                    canModify = permission.canModify,
                    canDelete = permission.canDelete,
                    canView = permission.canView,
                    canList = permission.canList,
                    canCancel = permission.canCancel,
                    allowPriceChange = permission.allowPriceChange,
                    allowDiscChange = permission.allowDiscChange,
                    allowMarkupChange = permission.allowMarkupChange,
                };
            }

        }

        return new(vchTypes);
    }
}
