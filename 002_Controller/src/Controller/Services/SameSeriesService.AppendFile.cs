using System.IO;

namespace Controller.Services
{
    public partial class SameSeriesService
    {
        /// <summary>
        /// Appends text to the file: with createFolder the file's folder is created when missing, with newLine the
        /// text goes in as a line of its own.
        /// </summary>
        public static void AppendStringToFile(string filePath, string text, bool createFolder, bool newLine)
        {
            string folder = Path.GetDirectoryName(filePath);
            if (createFolder && !string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            File.AppendAllText(filePath, newLine ? (text ?? "") + System.Environment.NewLine : text ?? "");
        }
    }
}
