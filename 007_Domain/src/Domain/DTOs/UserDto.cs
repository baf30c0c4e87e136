/*
 * Registration input for a user, where some checks read other properties: ConfirmPassword is
 * compared with Password, and HomeLibraryId is judged against Role, required for students and
 * rejected otherwise.
 */
using Domain.DTOs.Attributes;
using Domain.DTOs.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.DTOs
{
    public class UserDto
    {
        [Required(ErrorMessage = "Username is required")]
        [StringLength(50, MinimumLength = 2)]
        public string Name { get; set; }

        [Required(ErrorMessage = "Email is required")]
        [StringLength(50)]
        public string Email { get; set; }

        [Required(ErrorMessage = "Password is required")]
        [PasswordValidation]
        public string Password { get; set; }

        /// <summary>
        /// nameof keeps the compared property name in step if Password is renamed; the comparison
        /// is exact and case-sensitive.
        /// </summary>
        [PasswordConfirmValidation(nameof(Password), ErrorMessage = "Passwords don't match")]
        public string ConfirmPassword { get; set; }

        [Required(ErrorMessage = "Role is required")]
        [MustBeStudentOrTeacher]
        public string Role { get; set; }

        // Home library is required for students only 
        [RequiredForStudents]
        public Guid? HomeLibraryId { get; set; }
    }
}
