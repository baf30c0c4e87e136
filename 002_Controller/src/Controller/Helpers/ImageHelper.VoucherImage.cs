using System.IO;

namespace Controller.Helpers
{
    public static partial class ImageHelper
    {
        /// <summary>
        /// Whether an image file exists for the path without extension (folder\stem) under any of the
        /// image extensions; the first match is returned in resolvedPath ("" when none).
        /// </summary>
        public static bool imageExist(string pathWithoutExtension, out string resolvedPath)
        {
            resolvedPath = "";
            if (string.IsNullOrWhiteSpace(pathWithoutExtension)) return false;
            foreach (string ext in MasterImageExtensions)
            {
                string path = pathWithoutExtension + ext;
                if (File.Exists(path))
                {
                    resolvedPath = path;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The full path of a voucher's image in the folder: the file named after the voucher number, cleaned
        /// as removeSpecialCharsForImage cleans it, with any image extension; "" when there is none.
        /// </summary>
        public static string getVoucherImagePath(string folder, string vchNo)
        {
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder)) return "";
            string stem = removeSpecialCharsForImage(vchNo ?? "").Trim();
            if (stem.Length == 0) return "";
            return imageExist(Path.Combine(folder, stem), out string path) ? path : "";
        }
    }
}
