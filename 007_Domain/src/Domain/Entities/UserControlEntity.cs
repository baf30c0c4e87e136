/*
 * Holds one user's control record as a flat set of columns: a user code and numeric id, an image
 * column, a name, description and short code, fifteen boolean options, four short and four int
 * values, and an optional date. It has no methods, so any meaning given to the options and values
 * comes from the code that reads them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    public class UserControlEntity
    {
        /// <summary>
        /// StringLength(10) caps UserCode at 10 characters, both for DataAnnotations validation and
        /// as the column's maximum length under Entity Framework; null still passes validation.
        /// </summary>
        [StringLength(10)]
        public string UserCode { get; set; }


        public short UserId { get; set; }

        /// <summary>
        /// Column(TypeName = "image") names the database column type directly, so this mapping
        /// relies on a provider that knows that type.
        /// </summary>
        [Column(TypeName = "image")]
        public string UserImage { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        [StringLength(3)]
        public string ShortCode { get; set; }

        public bool Option01 { get; set; }

        public bool Option02 { get; set; }

        public bool Option03 { get; set; }

        public bool Option04 { get; set; }

        public bool Option05 { get; set; }

        public bool Option06 { get; set; }

        public bool Option07 { get; set; }


        public bool Option08 { get; set; }

        public bool Option09 { get; set; }

        public bool Option10 { get; set; }


        public bool Option11 { get; set; }


        public bool Option12 { get; set; }

        public bool Option13 { get; set; }

        public bool Option14 { get; set; }


        public bool Option15 { get; set; }


        public short Value1 { get; set; }

        public short Value2 { get; set; }

        public short Value3 { get; set; }

        public short Value4 { get; set; }

        public int Number1 { get; set; }
        public int Number2 { get; set; }
        public int Number3 { get; set; }
        public int Number4 { get; set; }

        /// <summary>
        /// The only nullable field here, so a row can hold no date; every other value field starts
        /// at 0 or false.
        /// </summary>
        public DateTime? DateValue { get; set; } 
    }
    
}
