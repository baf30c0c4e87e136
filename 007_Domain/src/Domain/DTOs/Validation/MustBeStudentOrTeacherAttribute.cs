/*
 * Accepts a role only when, lower-cased, it is 'student' or 'librarian', so 'Student' passes while
 * a null or any other role fails with a fixed message.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.DTOs.Validation
{
    public class MustBeStudentOrTeacherAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // value is the user role 
            string role = value?.ToString()?.ToLower();
            if (role != "student" &&  role != "librarian")
            {
                return new ValidationResult("Role must be either 'student' or 'librarian'");
            }
            return ValidationResult.Success;
        }
    }
}
