using System;

namespace Domain.Entities
{
    /// <summary>
    /// One access-rights row for a report or config window, tied to a branch and a menu.
    /// </summary>
    public class UserReportsNConfigRightsEntity
    {
        public int reportWindowMID { get; set; }
        public int branchID { get; set; }
        /// <summary>
        /// This uses Domain.Enums.EntityType, so an unnamed underlying value can still be stored.
        /// </summary>
        public Domain.Enums.EntityType configType { get; set; }
        public int divSecMID { get; set; }
        public Boolean isAdd { get; set; }
        public Boolean isEdit { get; set; }

        /// <summary>The user these rights belong to.</summary>
        public int UserId { get; set; }
        // The names the report and config mappers read. recordType stands for configType.
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public Domain.Enums.EntityType recordType { get => configType; set => configType = value; }
        public int entityType { get; set; }
        public bool canView { get; set; }
        public bool canPrint { get; set; }
        public int menuID { get; set; }
    }
}
