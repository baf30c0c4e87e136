/*
 * Records one user's permissions on one entity. UserId picks the user, EntityType and EntityId
 * pick the target, and Permission1 to Permission9 hold the stored flags. NotMapped aliases give
 * the mappers readable names without adding columns. Each alias reads and writes its backing
 * property directly, so both names always show the same value.
 */
using Domain.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    public class UserMastVchPermissionsEntity
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public EntityType EntityType { get; set; } 

        public int EntityId { get; set; }

        /// <summary>
        /// Permission1 to Permission9 are non-nullable bools, so each one is false on a new object
        /// until it is set.
        /// </summary>
        public bool Permission1 { get; set; }

        public bool Permission2 { get; set; }

        public bool Permission3 { get; set; }

        public bool Permission4 { get; set; }

        public bool Permission5 { get; set; }


        public bool Permission6 { get; set; }

        public bool Permission7 { get; set; }

        public bool Permission8 { get; set; }


        public bool Permission9 { get; set; }

        // The names the permission mappers read; they stand for the columns above.
        [NotMapped] public EntityType recordType { get => EntityType; set => EntityType = value; }
        /// <summary>
        /// entityType reads and writes EntityId, which is an int, not the EntityType enum. The enum
        /// is reached through recordType.
        /// </summary>
        [NotMapped] public int entityType { get => EntityId; set => EntityId = value; }
        [NotMapped] public bool canCreate { get => Permission1; set => Permission1 = value; }
        [NotMapped] public bool canModify { get => Permission2; set => Permission2 = value; }
        [NotMapped] public bool canDelete { get => Permission3; set => Permission3 = value; }
        [NotMapped] public bool canView { get => Permission4; set => Permission4 = value; }
        [NotMapped] public bool canList { get => Permission5; set => Permission5 = value; }
        [NotMapped] public bool canCancel { get => Permission6; set => Permission6 = value; }
        [NotMapped] public bool allowPriceChange { get => Permission7; set => Permission7 = value; }
        [NotMapped] public bool allowDiscChange { get => Permission8; set => Permission8 = value; }
        [NotMapped] public bool allowMarkupChange { get => Permission9; set => Permission9 = value; }

        /// <summary>
        /// Value is an ordinary mapped int column with no alias and starts at 0.
        /// </summary>
        public int Value { get; set; }
    }
}
