using System.Text;

namespace Controller.Services
{
    // Local checks of the text the BDEP screens send to the BDEP service.
    public partial class BDEPService
    {
        /// <summary>
        /// True when a BDEP ID holds only letters, digits, '_', '-' and '.'; otherwise
        /// <paramref name="specialChar"/> is the first other character.
        /// </summary>
        public bool CheckSpecialCharForBDEPName(string name, out string specialChar)
        {
            specialChar = "";
            foreach (char c in name ?? "")
            {
                if (char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.') continue;
                specialChar = c.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the text is digits only (and, with <paramref name="noLeadingZero"/>, does not
        /// start with 0 - a phone number given with its country code).
        /// </summary>
        public bool CheckNumericInStr(string text, bool noLeadingZero)
        {
            if (string.IsNullOrEmpty(text)) return false;
            foreach (char c in text)
                if (c < '0' || c > '9') return false;
            return !(noLeadingZero && text[0] == '0');
        }

        /// <summary>The file name with every character other than letters, digits, '.', '_' and '-' made '_'.</summary>
        public string CheckSpecialForImageName(string fileName)
        {
            var sb = new StringBuilder(fileName?.Length ?? 0);
            foreach (char c in fileName ?? "")
                sb.Append(char.IsLetterOrDigit(c) || c == '.' || c == '_' || c == '-' ? c : '_');
            return sb.ToString();
        }
    }
}
