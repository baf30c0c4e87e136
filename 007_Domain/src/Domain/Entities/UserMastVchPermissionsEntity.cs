using Domain.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Permissions of one user on one master or voucher. EntityId identifies the item only together
    /// with EntityType, so rows should be looked up by the pair.
    /// </summary>
    public class UserMastVchPermissionsEntity
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public EntityType EntityType { get; set; } 

        public int EntityId { get; set; }

        public bool Permission1 { get; set; }

        public bool Permission2 { get; set; }

        public bool Permission3 { get; set; }

        public bool Permission4 { get; set; }

        public bool Permission5 { get; set; }


        public bool Permission6 { get; set; }

        public bool Permission7 { get; set; }

        public bool Permission8 { get; set; }


        public bool Permission9 { get; set; }

        /// <summary>
        /// A plain int that reads as zero when unset, so zero cannot be told apart from a value
        /// never given.
        /// </summary>
        public int Value { get; set; }
    }
}
