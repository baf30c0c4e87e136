using System.Linq;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// True when the text (a voucher number or its prefix/suffix) holds no symbol other than '/'
        /// and '-': letters, digits and those two only, as GST India allows in invoice numbers.
        /// </summary>
        public static bool CheckForSymBolsInVchNo(string text)
            => (text ?? string.Empty).All(c => char.IsLetterOrDigit(c) || c == '/' || c == '-');
    }
}
