/*
 * Holds one note on a report for a company: its id, type, user, text, creation time and author,
 * active flag, last-modified time and financial year, with alternate property names layered over
 * the same values. Only the aliases are marked NotMapped, so a mapper that honors the attribute
 * sees one column per stored member.
 */
using System;

namespace Domain.Entities
{
    public class ReportNotesEntity
    {
        /// <summary>
        /// NoteId and its alias NoteID differ only in letter case, so a case-insensitive reflection
        /// or binding lookup would match both names.
        /// </summary>
        public int NoteId
        {
            get;
            set;
        }
        
        public short CompanyId
        {
            get;
            set;
        }
        
        public short ReportId
        {
            get;
            set;
        }
        
        public short NoteType
        {
            get;
            set;
        }
        
        public int UserId
        {
            get;
            set;
        }
        
        public string NoteText
        {
            get;
            set;
        }
        
        /// <summary>
        /// CreatedOn, ModifiedOn and FinYear are non-nullable, so an unset one reads
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CreatedOn
        {
            get;
            set;
        }
        
        public string CreatedBy
        {
            get;
            set;
        }
        
        public bool IsActive
        {
            get;
            set;
        }
        
        public DateTime ModifiedOn
        {
            get;
            set;
        }

        // The names the report-notes screen reads; all but FinYear stand for the columns above.
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public int NoteID { get => NoteId; set => NoteId = value; }
        /// <summary>
        /// The aliases have no storage of their own: setting UserName = "x" changes CreatedBy, so
        /// each alias and its column always read alike.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public DateTime Date { get => CreatedOn; set => CreatedOn = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string UserName { get => CreatedBy; set => CreatedBy = value; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public string Description { get => NoteText; set => NoteText = value; }
        /// <summary>Start date of the financial year the note belongs to.</summary>
        public DateTime FinYear { get; set; }
    }
}
