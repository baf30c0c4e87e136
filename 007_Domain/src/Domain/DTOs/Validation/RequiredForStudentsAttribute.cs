using System;
using System.ComponentModel.DataAnnotations;

namespace Domain.DTOs.Validation
{
    /// <summary>
    /// Cross-field check: HomeLibraryId must be set for students and left null for every other
    /// role.
    /// </summary>
    public class RequiredForStudentsAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // get the Role property care about the (role it is librarian or student) => because the HomeLibrary should be validate only for students 
            //for this reason 
            // AT THIS TIME WE ARE VALIDATING THE HomeLibrary
            var roleProperty = validationContext.ObjectType.GetProperty(nameof(UserDto.Role));
            // get the value of user role 
            var roleValue = roleProperty?.GetValue(validationContext.ObjectInstance)?.ToString()?.ToLower();

            // if the voilination occurrred in HomeLibary because we are dealing with HomeLibrary (because this is the property of HomeLibrary which we have put attribute)

            // check if the role is student and the value is null, meaning there's been error
            if (roleValue == "student" && value == null)
            {
                var message = FormatErrorMessage(validationContext.DisplayName);
                // Appends " for student" to the formatted message, e.g. "The HomeLibraryId field
                // is invalid. for student".
                return new ValidationResult(message + " for student");
            }
            // first valaating successfull then checking the role it should be only for student
            if (roleValue != "student" && value != null)
            {
                return new ValidationResult("Home Libary should be null for librarians");
            }
            return ValidationResult.Success;
        }
    }
}
