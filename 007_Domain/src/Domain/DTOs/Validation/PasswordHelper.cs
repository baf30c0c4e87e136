/*
 * Character-class and equality checks for password strings, used by the password validation
 * attributes.
 */
using System;
using System.Linq;

namespace Domain.DTOs.Validation
{
    public static class PasswordHelper
    {
        public static bool IsPasswordContainsUpperCase(string password)
        {
            return password.Any(ch => Char.IsUpper(ch));
        }
        public static bool IsPasswordContainsLowerCase(string password)
        {
            return password.Any(ch => Char.IsLower(ch));
        }
        public static bool IsPasswordContainsDigit(string password)
        {
            return password.Any(ch => Char.IsDigit(ch));
        }
        public static bool IsPasswordValid(string password)
        {
            // Null, empty or whitespace-only passwords fail here, so the character scans never see
            // null.
            if (string.IsNullOrWhiteSpace(password))
                return false;
            // 'Library2024x' passes, with 12 characters, upper, lower and digit, while
            // 'library2024x' fails for lacking an uppercase letter.
            return IsPasswordContainsUpperCase(password) &&
                    IsPasswordContainsLowerCase(password) &&
                    IsPasswordContainsDigit(password) &&
                    password.Length >= 12;
        }
        public static bool ArePasswordsEqual(string password, string password2)
        {
            // Either side null is a mismatch, so two nulls are unequal; otherwise the ordinal
            // comparison is case-sensitive.
            if (password == null || password2 == null)
            {
                return false;
            }
            return password.Equals(password2, StringComparison.Ordinal);
        }
    }
}
