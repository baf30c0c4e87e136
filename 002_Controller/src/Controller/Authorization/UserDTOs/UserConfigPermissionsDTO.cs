/*
 * Config-menu rights for one entity type under a root menu and a sub menu, with separate flags for
 * list, insert and update.
 */
using System.Collections.Generic;
using Domain.Enums;
using Domain.Users.UserPermissions;

namespace Controller.Authorization.UserDTOs
{
    public partial class UserConfigPermissionsDTO
    {
        public bool Update { get; set; }
        public bool List { get; set; }
        public bool Insert { get; set; }
        public int SubMenuId { get; set; }
        public EntityType EntityType { get; set; }
        public int RootMenuId { get; set; }
    }
}
