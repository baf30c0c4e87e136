using System.IO;
using System.Linq;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// The text without the characters a file name may not hold (the screens build PDF and
        /// upload file names from voucher names and numbers).
        /// </summary>
        public static string CheckSpecialCharacters(string text)
        {
            if (string.IsNullOrEmpty(text)) return text ?? "";
            var invalid = Path.GetInvalidFileNameChars();
            return new string(text.Where(c => !invalid.Contains(c)).ToArray());
        }
    }
}
