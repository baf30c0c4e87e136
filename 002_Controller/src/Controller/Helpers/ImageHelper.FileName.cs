using System.Text.RegularExpressions;

namespace Controller.Helpers
{
    public static partial class ImageHelper
    {
        private static readonly Regex NotImageNameChar = new Regex(@"[^A-Za-z0-9 _\-]", RegexOptions.Compiled);

        /// <summary>
        /// The text with every character other than letters, digits, spaces, '-' and '_' removed, for
        /// use as (part of) an image file name.
        /// </summary>
        public static string removeSpecialCharsForImage(string text)
            => string.IsNullOrEmpty(text) ? string.Empty : NotImageNameChar.Replace(text, string.Empty);
    }
}
