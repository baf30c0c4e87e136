/*
 * Immutable book record whose values are fixed at construction; library, published year and copy
 * count are optional.
 */
using System;
using System.Linq;

namespace Domain.Entities
{
    public class Book
    {
        public Book(
            Guid bookId,
            string title,
            string author,
            string isbn,
            string category,
            Guid? libraryId = null,
            int? publishedYear = null,
            int availableCopies = 1
            )
        {
            BookId = bookId;
            Title = title;
            Author = author;
            ISBN = isbn;
            Category = category;
            LibraryId = libraryId;
            PublishedYear = publishedYear;
            // Copy count is clamped to at least one, so 0 or -3 becomes 1 and 5 stays 5; no value
            // below 1 can be stored.
            AvailableCopies = Math.Max(1, availableCopies); // At least 1 copy
        }
        public Guid BookId { get; }
        public string Title { get;}
        public string Author { get; }
        public string ISBN { get; }
        public string Category { get; }
        public Guid? LibraryId { get; }
        public int? PublishedYear { get;}
        public int AvailableCopies { get; }
    }
}
