using System.IO;

namespace Controller.Helpers
{
    /// <summary>
    /// The image file of a master kept in the company's master image folder: accounts (master
    /// type 2) in CompSettings.AccMastImageFolderPath, other masters in ItemMastImageFolderPath.
    /// The file is named after the master's name, else its alias, cleaned as
    /// removeSpecialCharsForImage cleans it, with any image extension.
    /// </summary>
    public static partial class ImageHelper
    {
        private static readonly string[] MasterImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };

        /// <summary>The full path of the master's image, or "" when there is none.</summary>
        public static string getMasterImagePath(int inputCode, string txt1, string txt2)
        {
            string folder = inputCode == Controller.Constants.MasterConstants.ACC_MAST ? Controller.Constants.CompSettings.AccMastImageFolderPath : Controller.Constants.CompSettings.ItemMastImageFolderPath;
            if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder)) return "";
            foreach (string text in new[] { txt1, txt2 })
            {
                string stem = removeSpecialCharsForImage(text ?? "").Trim();
                if (stem.Length == 0) continue;
                foreach (string ext in MasterImageExtensions)
                {
                    string path = Path.Combine(folder, stem + ext);
                    if (File.Exists(path)) return path;
                }
            }
            return "";
        }
    }
}
