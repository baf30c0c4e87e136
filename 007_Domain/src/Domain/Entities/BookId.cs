/*
 * Pairs a book's Guid with the optional library it belongs to, as a borrowing uses it.
 */
using System;

namespace Domain.Entities
{
    public class BookId
    {
        public BookId(Guid bookId, Guid? libraryId)
        {
            Id = bookId;
            LibraryId = libraryId;
        }
        public Guid Id { get; }
        public Guid? LibraryId { get; }
    }
}
