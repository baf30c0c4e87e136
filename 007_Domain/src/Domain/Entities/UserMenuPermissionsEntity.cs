/*
 * Holds one menu node's permission for a user. Text1 to Text3 carry the node code, name and parent
 * code, with an Allowed flag, an ordering Number, and an EntityType and EntityId. NotMapped
 * aliases expose these under tree names without extra columns.
 */
using Domain.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    public class UserMenuPermissionsEntity
    {
        public int Id { get; set; }

        public int UserId { get; set; } 

        public string Text1 { get; set; }


        public string Text2 { get; set; }

        public bool Allowed { get; set; }
        public int Number { get; set; }

        /// <summary>
        /// Text3 is a plain string with no foreign key declared, so nothing here ties a parent code
        /// to another row's Text1.
        /// </summary>
        public string Text3 { get; set; }

        // The names MenuPermissionsMapper and the user screens' menu-rights tree read; they stand for the columns above.
        [NotMapped] public string nodeCode { get => Text1; set => Text1 = value; }
        [NotMapped] public bool isEnabled { get => Allowed; set => Allowed = value; }
        [NotMapped] public string nodeName { get => Text2; set => Text2 = value; }
        [NotMapped] public string parentNodeCode { get => Text3; set => Text3 = value; }
        [NotMapped] public int orderOfEntity { get => Number; set => Number = value; }


        public EntityType EntityType { get; set; }

        public int EntityId { get; set; }
    }
}
