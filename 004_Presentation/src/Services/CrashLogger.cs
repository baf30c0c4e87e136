/*
 * Writes forced-logout exception reports to one encrypted file per local calendar day, reads a
 * day's file back as text, and counts today's entries. A static constructor derives a single AES
 * key and IV once per process, and every write and read of any day's file uses them. Each write,
 * under a lock, decrypts the whole existing file, appends a new entry, then re-encrypts and
 * rewrites the whole file. Entry counting relies on every entry being wrapped by exactly two
 * separator lines. All three public methods swallow their exceptions.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Diagnostics;
using Controller.Constants;

namespace Presentation.Services
{
    public static class CrashLogger
    {
        /// <summary>
        /// Only logForcedLogout takes this lock, so concurrent writes cannot both read the old
        /// content and overwrite each other's entry; the readers do not take it.
        /// </summary>
        private static readonly object _lock = new object();

        // AES Key & IV
        private static readonly byte[] _encKey;
        private static readonly byte[] _encIV;

        /// <summary>
        /// Consecutive GetBytes calls on the same PBKDF2 instance return successive bytes, so the
        /// key is the first 32 derived bytes and the IV the next 16. The inputs are fixed, so files
        /// written in one run decrypt in any later run.
        /// </summary>
        static CrashLogger()
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes("<LOG_ENCRYPTION_PASSPHRASE>", Encoding.UTF8.GetBytes("<LOG_ENCRYPTION_SALT>"), 1000))
            {
                _encKey = pbkdf2.GetBytes(32);
                _encIV = pbkdf2.GetBytes(16);
            }
        }

        private static string getLogFolderPath()
        {
            // Under a debugger this climbs two levels from the output folder, for example from
            // C:\App\bin\Debug\ to C:\App\; otherwise the folder sits beside the executable.
            string baseDir = Debugger.IsAttached 
                ? System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\..\\")) 
                : AppDomain.CurrentDomain.BaseDirectory;
            string folder = Path.Combine(baseDir, "BusyLogs");
            // Runs on every call, so each caller gets a folder that exists.
            Controller.Helpers.CommonFnc.ensureHiddenDirectoryExists(folder);
            return folder;
        }

        private static string encrypt(string plainText)
        {
            // Empty input yields "" with no ciphertext, which mirrors decrypt's empty-input case.
            if (string.IsNullOrEmpty(plainText)) return "";

            using (Aes aes = Aes.Create())
            {
                aes.Key = _encKey;
                aes.IV = _encIV;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                    byte[] cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                    // Base64 keeps the file plain text, so it can be written with WriteAllText and
                    // read back with ReadAllText.
                    return Convert.ToBase64String(cipherBytes);
                }
            }
        }

        private static string decrypt(string cipherBase64)
        {
            if (string.IsNullOrEmpty(cipherBase64)) return "";

            using (Aes aes = Aes.Create())
            {
                aes.Key = _encKey;
                aes.IV = _encIV;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] cipherBytes = Convert.FromBase64String(cipherBase64);
                    // Corrupt Base64 or bad padding throws here; each caller catches it.
                    byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                    return Encoding.UTF8.GetString(plainBytes);
                }
            }
        }

        public static void logForcedLogout(string phase, Exception ex)
        {
            try
            {
                lock (_lock)
                {
                    string fileName = string.Format("forced_logout_{0:yyyy-MM-dd}.dat", DateTime.Now);
                    string logFilePath = Path.Combine(getLogFolderPath(), fileName);

                    // Null session globals are logged as "Unknown" instead of blank fields.
                    string user = GlobalVars.currUser ?? "Unknown";
                    string companyCode = GlobalVars.compCode ?? "Unknown";
                    int finYear = GlobalVars.curFy;

                    // The opening separator here and the closing one appended below give each
                    // entry exactly two separators, which getTodayCrashCount divides by.
                    string logEntry = 
                        $"========================================\r\n" +
                        $"Time       : {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\r\n" +
                        $"User       : {user}\r\n" +
                        $"Company    : {companyCode}\r\n" +
                        $"FinYear    : {finYear}\r\n" +
                        $"Phase      : {phase}\r\n" +
                        $"Error      : {ex?.Message}\r\n" +
                        $"Type       : {ex?.GetType().FullName}\r\n" +
                        $"StackTrace : {ex?.StackTrace}\r\n";

                    // Only one level of inner exception is recorded.
                    if (ex?.InnerException != null)
                    {
                        logEntry += 
                            $"Inner Error: {ex.InnerException.Message}\r\n" +
                            $"Inner Stack: {ex.InnerException.StackTrace}\r\n";
                    }
                    logEntry += "========================================\r\n\r\n";

                    string existingContent = "";
                    if (File.Exists(logFilePath))
                    {
                        // If the existing file cannot be decrypted, its content is dropped and the
                        // file is rewritten with only the new entry.
                        try 
                        {
                            existingContent = decrypt(File.ReadAllText(logFilePath));
                        }
                        catch { /* ignore */ }
                    }

                    // The whole day's text is encrypted as a single blob, so each write costs time
                    // in proportion to everything logged that day.
                    string encryptedContent = encrypt(existingContent + logEntry);
                    File.WriteAllText(logFilePath, encryptedContent);
                }
            }
            catch { /* Fail safe */ }
        }

        public static string readLog(DateTime date)
        {
            try
            {
                string fileName = string.Format("forced_logout_{0:yyyy-MM-dd}.dat", date);
                string logFilePath = Path.Combine(getLogFolderPath(), fileName);
                // A missing file, or any failure caught below, gives "", so callers cannot tell
                // "no log" from "unreadable log".
                if (!File.Exists(logFilePath)) return "";

                return decrypt(File.ReadAllText(logFilePath));
            }
            catch { return ""; }
        }

        public static int getTodayCrashCount()
        {
            try
            {
                string fileName = string.Format("forced_logout_{0:yyyy-MM-dd}.dat", DateTime.Now);
                string folder = getLogFolderPath();
                string logFilePath = Path.Combine(folder, fileName);
                if (!Directory.Exists(folder) || !File.Exists(logFilePath)) return 0;

                string fileContent = File.ReadAllText(logFilePath);
                if (string.IsNullOrWhiteSpace(fileContent)) return 0;

                string decryptedContent = decrypt(fileContent);
                int count = 0;
                int index = 0;
                string pattern = "========================================";
                // Counts every separator occurrence, stepping past each match so it is not counted
                // twice.
                while ((index = decryptedContent.IndexOf(pattern, index)) >= 0)
                {
                    count++;
                    index += pattern.Length;
                }
                // For example, three entries contain six separators, and 6 / 2 gives 3.
                return count / 2;
            }
            catch { return 0; }
        }
    }
}
