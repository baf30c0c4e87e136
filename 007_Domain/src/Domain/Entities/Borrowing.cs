/*
 * Immutable borrowing record linking a book and user with its dates; overdue and returned states
 * are computed from those dates.
 */
using System;

namespace Domain.Entities
{
    public class Borrowing
    {
        public Borrowing(
            Guid borrowingId,
            BookId bookId,
            UserId userId,
            DateTime borrowedDate,
            DateTime dueDate,
            DateTime? returnedDate = null,
            Guid? libraryId = null)
        {
            BorrowingId = borrowingId;
            BookId = bookId;
            UserId = userId;
            BorrowedDate = borrowedDate;
            DueDate = dueDate;
            ReturnedDate = returnedDate;
            // Falls back from the explicit library to the book's library, then to Guid.Empty when
            // both are null.
            LibraryId = libraryId ?? bookId.LibraryId ?? Guid.Empty;
        }

        public Guid BorrowingId { get; }
        public BookId BookId { get; }
        public UserId UserId { get; }
        public DateTime BorrowedDate { get; }
        public DateTime DueDate { get; }
        public DateTime? ReturnedDate { get; }
        public Guid LibraryId { get; } // Location where borrowing occurred

        /// <summary>
        /// Compares local calendar dates, so a loan due today is not overdue until tomorrow.
        /// </summary>
        public bool IsOverdue => ReturnedDate == null && DateTime.Now.Date > DueDate.Date;
        public bool IsReturned => ReturnedDate != null;
    }
}
