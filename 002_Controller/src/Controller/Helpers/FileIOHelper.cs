using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Controller.Helpers
{
    /// <summary>Appending text to log / detail files the sync screens write.</summary>
    public static class FileIOHelper
    {
        /// <summary>
        /// Appends text to the file (created when missing, with its folder): in the system's single-byte code page
        /// when singleByte, else in Unicode (UTF-16). With wait, a file another process holds open is retried for up
        /// to 5 seconds before the IOException is let through; without it the first failure is thrown.
        /// </summary>
        public static void AppendStringToFile(string filePath, string text, bool singleByte, bool wait)
        {
            string folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            Encoding encoding = singleByte ? Encoding.Default : Encoding.Unicode;
            DateTime giveUp = DateTime.UtcNow.AddSeconds(5);
            while (true)
            {
                try
                {
                    using (var fs = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read))
                    using (var w = new StreamWriter(fs, encoding))
                        w.Write(text ?? "");
                    return;
                }
                catch (IOException) when (wait && DateTime.UtcNow < giveUp)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
