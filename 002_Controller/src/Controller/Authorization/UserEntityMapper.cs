using System.Collections.Generic;
using Controller.Authorization.UserDTOs;
using Domain.Entities;

namespace Controller.Authorization
{
    /// <summary>
    /// Maps user-rights DTOs to the entities the user context is built from (UserContextBuilder mappers).
    /// </summary>
    public static class UserEntityMapper
    {
        public static class UserMenuPermissionMapper
        {
            /// <summary>
            /// One entity per menu row: node code, caption, parent node code, order, allowed flag, record type and entity type.
            /// </summary>
            public static List<UserMenuPermissionsEntity> toEntitites(List<UserMenuPermissionsDTO> permissions)
            {
                var entities = new List<UserMenuPermissionsEntity>();
                if (permissions == null) return entities;
                foreach (var p in permissions)
                {
                    entities.Add(new UserMenuPermissionsEntity
                    {
                        nodeCode = p.nodeCode,
                        nodeName = p.nodeName,
                        parentNodeCode = p.parentNodeCode,
                        orderOfEntity = p.orderOfEntity,
                        isEnabled = p.isAllowed,
                        EntityType = p.recordType,
                        EntityId = p.entityType
                    });
                }
                return entities;
            }
        }
    }
}
