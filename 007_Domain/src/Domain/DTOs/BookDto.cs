/*
 * Input shape for a book, checked by data annotations: title 2 to 50 and author 3 to 20
 * characters, and ISBN exactly 10.
 */
using Domain.DTOs.Attributes;
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.DTOs
{
    public class BookDto
    {
        [Required(ErrorMessage = "Book Title is required")]
        [StringLength(50, MinimumLength = 2)]
        public string Title { get; set; }

        [Required(ErrorMessage = "Book Author is required")]
        [StringLength(20, MinimumLength = 3)]
        public string Author { get; set; }

        [Required(ErrorMessage = "ISBN is required")]
        [ExactLength(10)]
        public string ISBN { get; set; }

        /// <summary>
        /// An empty Category, the default, passes because the pattern check skips empty values;
        /// otherwise it needs 3 to 10 characters, so 'Art' passes and 'AI' fails.
        /// </summary>
        [StringLength(10)]
        [RegularExpression(@"^[\s\S]{3,}$", ErrorMessage = "Category must be at least 3 characters when provided")]
        public string Category { get; set; } = string.Empty;

        public Guid? LibraryId { get; set; }
    }
}
