/*
 * Holds a compiled check for padded Base64 text and the two GIF header signatures.
 */
using System.Text.RegularExpressions;

namespace Controller.Helpers
{
    public static partial class ImageHelper
    {
        /// <summary>
        /// Allows no whitespace, and an empty string matches.
        /// </summary>
        private static readonly Regex B64 =
            new Regex(@"^(?:[A-Za-z0-9+/]{4})*(?:[A-Za-z0-9+/]{2}==|[A-Za-z0-9+/]{3}=)?$", RegexOptions.Compiled);

        private static readonly string[] GifMagic = { "GIF87a", "GIF89a" };
    }
}
