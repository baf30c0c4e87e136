/*
 * Validation attribute that accepts a value only when its text form has exactly the configured
 * number of characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.DTOs.Attributes
{
    public class ExactLengthAttribute : ValidationAttribute
    {
        private int _length;
        public ExactLengthAttribute(int length) : base("{0} value should be of exact {1} characters")
        {
            _length = length;
        }
        public override string FormatErrorMessage(string name)
        {
            // Fills {0} with the display name and {1} with the length, so ISBN with 10 gives 'ISBN
            // value should be of exact 10 characters'.
            return string.Format(ErrorMessageString, name, _length);
        }
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var message = FormatErrorMessage(validationContext.DisplayName);
            return value.ToString().Length == _length ? ValidationResult.Success : new ValidationResult(message);

        }
    }
}
