/*
 * Path helpers that turn slashes into backslashes and sanitize file names with a regex.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Heimdall.SubjectNaming.Domain
{
    public static class It
    {
        public static string PathTo(string path)
        {
            return path.Replace("/", @"\");
        }

        public static string IsValidFileName(string stringIn, string replacement = "_")
        {
            var invalid = String.Join("", System.IO.Path.GetInvalidFileNameChars());

            // Each run of forbidden characters, and trailing dots with any forbidden characters
            // before them, becomes one replacement; with "_", "a<>b." becomes "a_b_".
            var r = new Regex(String.Format(@"([{0}]*\.+$)|([{0}]+)", Regex.Escape(invalid)));
            return r.Replace(stringIn, replacement).Trim();
        }
    }
}
