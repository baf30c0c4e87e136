/*
 * Immutable library record holding its id, name and creation date, all set once by the
 * constructor.
 */
using System;

namespace Domain.Entities
{
    public class Library
    {
        public Library(Guid libraryId, string name, DateTime createdDate)
        {
            LibraryId = libraryId;
            Name = name;
            CreatedDate = createdDate;
        }
        public Guid LibraryId { get; }
        public string Name { get; }
        public DateTime CreatedDate { get; }
    }
}
