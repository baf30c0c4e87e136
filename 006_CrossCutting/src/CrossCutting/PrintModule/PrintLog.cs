/*
 * Appends one error entry per call to App_Errors.log in a BusyLogs folder under the application
 * base directory, creating the folder on first use. Any failure while writing is swallowed, so
 * callers never get an exception from logging.
 */
using System;
using System.IO;
using System.Text;

namespace CrossCutting.PrintModule
{
    /// <summary>
    /// لاگ مخصوص فرآیند چاپ/امضا: خطا در فایل App_Errors.log ثبت می‌شود.
    /// </summary>
    internal static class PrintLog
    {
        public static void AppError(string title, string message)
        {
            try
            {
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                string dir = Path.Combine(baseDir, "BusyLogs");
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                string file = Path.Combine(dir, "App_Errors.log");

                var sb = new StringBuilder();
                // Each entry starts with an 80-character row of '=' to keep appended entries
                // apart, and the time uses the local clock with milliseconds.
                sb.AppendLine(new string('=', 80));
                sb.AppendLine($"Time   : {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}");
                sb.AppendLine("Title  : " + title);
                sb.AppendLine("Message: " + message);
                sb.AppendLine();

                File.AppendAllText(file, sb.ToString());
            }
            catch
            {
                // نذار لاگ‌نویسی خودش استثنا شود
            }
        }
    }
}
