/*
 * Pairs a user's Guid with the optional home library, as a borrowing uses it.
 */
using System;

namespace Domain.Entities
{
    public class UserId
    {
        public UserId(Guid id, Guid? homeLibraryId)
        {
            Id = id;
            HomeLibraryId = homeLibraryId;
        }
        public Guid Id { get; }
        public Guid? HomeLibraryId { get; }
    }
}
