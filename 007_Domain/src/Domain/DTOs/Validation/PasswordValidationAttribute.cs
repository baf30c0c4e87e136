/*
 * Validation attribute for password strength with a configurable minimum length and
 * character-class flags, layered on top of the fixed rule in the password helper.
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.DTOs.Validation
{
    public class PasswordValidationAttribute : ValidationAttribute
    {
        private readonly bool _checkForUpperCase;
        private readonly bool _checkForLowerCase;
        private readonly bool _checkForDigit;
        private readonly int _minLength;

        public PasswordValidationAttribute(int minLength = 12,
            bool checkForUpperCase = true,
            bool checkForLowerCase = true,
            bool checkForDigit = true)
        {
            _minLength = minLength;
            _checkForUpperCase = checkForUpperCase;
            _checkForLowerCase = checkForLowerCase;
            _checkForDigit = checkForDigit;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var password = value.ToString();
            // The helper check runs first and already demands upper, lower, digit and 12
            // characters, so the options can only add rules: minLength 16 rejects a 14-character
            // password the helper accepts, while minLength 8 or false flags relax nothing.
            if (!PasswordHelper.IsPasswordValid(password) ||
                (_minLength > 0 && password.Length < _minLength) ||
                (_checkForUpperCase && !PasswordHelper.IsPasswordContainsUpperCase(password)) ||
                (_checkForLowerCase && !PasswordHelper.IsPasswordContainsLowerCase(password)) ||
                (_checkForDigit && !PasswordHelper.IsPasswordContainsDigit(password)))
            {
                string messgae = FormatErrorMessage(validationContext.DisplayName);
                return new ValidationResult(messgae);
            }
            return ValidationResult.Success;
        }
    }
}
