using System.Linq;
using System.Text.RegularExpressions;

namespace Heimdall.Licensing
{
    /// <summary>
    /// Checks and masks the mobile number and e-mail typed on the activation screens.
    /// </summary>
    public static class ActivationInputValidator
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// Ten digits, nothing else.
        /// </summary>
        public static bool IsValidMobile(string mobile)
        {
            string m = (mobile ?? "").Trim();
            return m.Length == 10 && m.All(char.IsDigit);
        }

        public static bool IsValidEmail(string email)
        {
            return EmailPattern.IsMatch((email ?? "").Trim());
        }

        /// <summary>
        /// Keeps the last four digits, e.g. "9876543210" gives "******3210".
        /// </summary>
        public static string MaskMobile(string mobile)
        {
            if (string.IsNullOrWhiteSpace(mobile))
                return mobile;
            string m = mobile.Trim();
            if (m.Length <= 4)
                return m;
            return new string('*', m.Length - 4) + m.Substring(m.Length - 4);
        }

        /// <summary>
        /// Keeps the first two characters of the name and the whole domain, masking the rest one
        /// star per character, e.g. "john.doe@mail.com" gives "jo******@mail.com".
        /// </summary>
        public static string MaskEmail(string email)
        {
            return mask(email, compact: false);
        }

        /// <summary>
        /// Like MaskEmail, but with three stars whatever the name's length, e.g. "jo***@mail.com".
        /// </summary>
        public static string MaskEmailCompact(string email)
        {
            return mask(email, compact: true);
        }

        private static string mask(string email, bool compact)
        {
            if (string.IsNullOrWhiteSpace(email))
                return email;
            string e = email.Trim();
            int at = e.IndexOf('@');
            if (at <= 0)
                return e;
            string name = e.Substring(0, at);
            int keep = name.Length <= 2 ? 1 : 2;
            string hidden = compact ? "***" : new string('*', name.Length - keep);
            return name.Substring(0, keep) + hidden + e.Substring(at);
        }
    }
}
