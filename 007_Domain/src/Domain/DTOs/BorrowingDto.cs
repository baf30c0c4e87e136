/*
 * Input shape for recording that a user borrowed a book, carrying both ids, the borrowed and due
 * dates, and a library id that has no validation attribute.
 */
using Domain.DTOs.Attributes;
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.DTOs
{
    public class BorrowingDto
    {
        [Required(ErrorMessage = "Book id is required")]
        public Guid BookId { get; set; }

        [Required(ErrorMessage = "User id is required")]
        public Guid UserId { get; set; }

        [Required(ErrorMessage = "Borrowed date is required")]
        public DateTime BorrowedDate { get; set; }

        [Required(ErrorMessage = "Due date is required")]
        public DateTime DueDate { get; set; }

        public Guid LibraryId { get; set; }
    }
}
