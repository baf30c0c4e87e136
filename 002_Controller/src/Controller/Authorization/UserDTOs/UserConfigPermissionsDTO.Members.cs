using System;
using System.Collections.Generic;

namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// The UserConfigPermissionsDTO members the program reads and sets.
    /// </summary>
    public partial class UserConfigPermissionsDTO
    {
        public bool canView { get; set; }
        public int entityType { get; set; }
        public object orderOfEntity { get; set; }
        public Domain.Enums.EntityType recordType { get; set; }
    }
}
