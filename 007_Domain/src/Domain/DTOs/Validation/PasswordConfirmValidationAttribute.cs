using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Domain.DTOs.Validation
{
    /// <summary>
    /// Compares the decorated value with another property named in the constructor.
    /// </summary>
    public class PasswordConfirmValidationAttribute : ValidationAttribute
    {
        private readonly string _compareProperty;
        public PasswordConfirmValidationAttribute(string compareProperty)
        {
            _compareProperty = compareProperty;
        }
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // GetProperty returns null for an unknown name, and the next line would then throw
            // rather than report a validation error.
            var compareTheElement = validationContext.ObjectType.GetProperty(_compareProperty);  // compareProperty is password, getting it from the validationContext
            var valueCompareWith = compareTheElement.GetValue(validationContext.ObjectInstance); // Value of above Password

            // check passed value with above value
            if (!PasswordHelper.ArePasswordsEqual(value?.ToString(), valueCompareWith?.ToString()))
            {
                // return with error message
                var errorMsg = FormatErrorMessage(validationContext.DisplayName);
                return new ValidationResult(errorMsg);
            }
            return ValidationResult.Success;
        }
    }
}
