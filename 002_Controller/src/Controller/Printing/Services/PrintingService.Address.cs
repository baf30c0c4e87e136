using System.Linq;

namespace Controller.Printing.Services
{
    public partial class PrintingService
    {
        /// <summary>
        /// The four company address lines as the two the print formats have room for: lines 1-2 and
        /// lines 3-4 each joined with ", ", blank lines skipped.
        /// </summary>
        public static void makeAddressIn2Lines(string address1, string address2, string address3, string address4,
            out string line1, out string line2)
        {
            line1 = join(address1, address2);
            line2 = join(address3, address4);
        }

        private static string join(params string[] parts)
        {
            return string.Join(", ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }
    }
}
