using System.Security.Cryptography;
using System.Text;

namespace Controller.Helpers
{
    /// <summary>
    /// Helpers for reading protected file headers.
    /// </summary>
    public static class SecurityFileHelper
    {
        /// <summary>
        /// Upper limit on the number of header bytes read.
        /// </summary>
        private const int MaxHeaderBytes = 256;
        private const char ZipPasswordChar = 'ÿ';
        /// <summary>
        /// Code page 1252 keeps a fixed one-byte-per-character mapping no matter which culture is
        /// active.
        /// </summary>
        private static readonly System.Text.Encoding AnsiCodePage = System.Text.Encoding.GetEncoding(1252);

        /// <summary>
        /// Layout of the files this class writes: one header line in code page 1252,
        /// "BMSECURITY|kind|mode" (kind SQL or DATAPATH, mode 1 when a password protects the
        /// file, 0 when not), then the settings as Base64 of AES-256 (CBC) data: a 16-byte IV
        /// followed by the encrypted UTF-8 text "BMSEC" + one field per line. The key is the
        /// SHA-256 of the password; an unprotected file uses a single space as its password.
        /// </summary>
        private const string HEADER_TAG = "BMSECURITY";
        private const string KIND_SQL = "SQL";
        private const string KIND_DATAPATH = "DATAPATH";
        private const string CHECK_VALUE = "BMSEC";
        private const string NO_PASSWORD = " ";
        private const string INVALID_PASSWORD = "Password is invalid.";

        /// <summary>
        /// The data-path file keeps its company codes behind this two-character prefix; readers
        /// strip the first two characters.
        /// </summary>
        private const string DATAPATH_CODE_PREFIX = "DP";

        /// <summary>
        /// 1 for a password-protected file, 0 for one without a password, -1 when the file is
        /// missing or is no security file.
        /// </summary>
        public static int getPasswordMode(string path)
        {
            string[] header = readHeader(path);
            if (header == null) return -1;
            return int.TryParse(header[2], out int mode) ? mode : -1;
        }

        public static bool generateSecurityFile(string path, string dbType, string serverName, string userId, string sqlPassword,
            string companies, int mode, string filePassword, out string error)
        {
            return writeFile(path, KIND_SQL, mode, filePassword,
                new[] { dbType ?? "", serverName ?? "", userId ?? "", sqlPassword ?? "", companies ?? "" }, out error);
        }

        public static bool generateDataPathFile(string path, string dataPath, string companies, int mode, string filePassword, out string error)
        {
            return writeFile(path, KIND_DATAPATH, mode, filePassword,
                new[] { dataPath ?? "", DATAPATH_CODE_PREFIX + (companies ?? "") }, out error);
        }

        /// <summary>
        /// Reads a SQL security file: database type, server, login, SQL password and the company
        /// codes it allows; fileMode is the file's password mode. A wrong password gives the
        /// error "Password is invalid.".
        /// </summary>
        public static bool readSecurityFile(string path, string password, out string dbType, out string serverName, out string userId,
            out string sqlPassword, out string companies, out int fileMode, out string error)
        {
            dbType = serverName = userId = sqlPassword = companies = string.Empty;
            string[] fields = readFile(path, KIND_SQL, password, 5, out fileMode, out error);
            if (fields == null) return false;
            dbType = fields[0];
            serverName = fields[1];
            userId = fields[2];
            sqlPassword = fields[3];
            companies = fields[4];
            return true;
        }

        /// <summary>
        /// Reads a data-path file: the data folder and the company code string (with its
        /// two-character prefix); fileMode is the file's password mode.
        /// </summary>
        public static bool readDataPathFile(string path, string password, out string dataPath, out string code, out int fileMode, out string error)
        {
            dataPath = code = string.Empty;
            string[] fields = readFile(path, KIND_DATAPATH, password, 2, out fileMode, out error);
            if (fields == null) return false;
            dataPath = fields[0];
            code = fields[1];
            return true;
        }

        /// <summary>
        /// Company codes are separated by commas; each must be letters and digits only.
        /// </summary>
        public static bool validateCompanyCodes(string codes, out string error)
        {
            error = string.Empty;
            foreach (string part in (codes ?? string.Empty).Split(','))
            {
                string c = part.Trim();
                if (c.Length == 0 || !CommonFnc.IsAlphaNumeric(c))
                {
                    error = "Invalid company code '" + c + "'. Separate company codes with commas.";
                    return false;
                }
            }
            return true;
        }

        public static bool validateFilePath(string path, out string error)
        {
            error = string.Empty;
            if (CommonFnc.BlankStr(path) || path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0
                || System.IO.Path.GetFileName(path).IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0
                || CommonFnc.BlankStr(System.IO.Path.GetFileName(path)))
            {
                error = "Invalid file name '" + path + "'.";
                return false;
            }
            return true;
        }

        private static string[] readHeader(string path)
        {
            if (CommonFnc.BlankStr(path) || !System.IO.File.Exists(path)) return null;
            byte[] head = new byte[MaxHeaderBytes];
            int n;
            using (var fs = System.IO.File.OpenRead(path))
                n = fs.Read(head, 0, head.Length);
            string text = AnsiCodePage.GetString(head, 0, n);
            int eol = text.IndexOf('\n');
            if (eol < 0) return null;
            string[] parts = text.Substring(0, eol).TrimEnd('\r').Split('|');
            return parts.Length == 3 && parts[0] == HEADER_TAG ? parts : null;
        }

        private static byte[] keyOf(string password)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(password) ? NO_PASSWORD : password));
        }

        private static bool writeFile(string path, string kind, int mode, string password, string[] fields, out string error)
        {
            error = string.Empty;
            try
            {
                string plain = CHECK_VALUE + "\n" + string.Join("\n", fields);
                byte[] cipher;
                using (var aes = Aes.Create())
                {
                    aes.Key = keyOf(mode == 1 ? password : NO_PASSWORD);
                    aes.GenerateIV();
                    using (var enc = aes.CreateEncryptor())
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plain);
                        byte[] body = enc.TransformFinalBlock(data, 0, data.Length);
                        cipher = new byte[aes.IV.Length + body.Length];
                        aes.IV.CopyTo(cipher, 0);
                        body.CopyTo(cipher, aes.IV.Length);
                    }
                }
                string text = HEADER_TAG + "|" + kind + "|" + (mode == 1 ? 1 : 0) + "\r\n" + System.Convert.ToBase64String(cipher) + "\r\n";
                System.IO.File.WriteAllBytes(path, AnsiCodePage.GetBytes(text));
                return true;
            }
            catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.UnauthorizedAccessException || ex is System.ArgumentException)
            {
                error = ex.Message;
                return false;
            }
        }

        private static string[] readFile(string path, string kind, string password, int fieldCount, out int mode, out string error)
        {
            mode = -1;
            error = string.Empty;
            string[] header = readHeader(path);
            if (header == null || header[1] != kind)
            {
                error = "Invalid Security File.";
                return null;
            }
            mode = int.TryParse(header[2], out int m) ? m : -1;
            string text = AnsiCodePage.GetString(System.IO.File.ReadAllBytes(path));
            string[] lines = text.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            try
            {
                byte[] cipher = System.Convert.FromBase64String(lines.Length > 1 ? lines[1] : string.Empty);
                using (var aes = Aes.Create())
                {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    System.Array.Copy(cipher, iv, iv.Length);
                    aes.Key = keyOf(mode == 1 ? password : NO_PASSWORD);
                    aes.IV = iv;
                    using (var dec = aes.CreateDecryptor())
                    {
                        byte[] plain = dec.TransformFinalBlock(cipher, iv.Length, cipher.Length - iv.Length);
                        string[] fields = Encoding.UTF8.GetString(plain).Split('\n');
                        if (fields.Length != fieldCount + 1 || fields[0] != CHECK_VALUE)
                        {
                            error = INVALID_PASSWORD;
                            return null;
                        }
                        string[] result = new string[fieldCount];
                        System.Array.Copy(fields, 1, result, 0, fieldCount);
                        return result;
                    }
                }
            }
            catch (CryptographicException)
            {
                error = INVALID_PASSWORD;
                return null;
            }
            catch (System.FormatException)
            {
                error = "Invalid Security File.";
                return null;
            }
            catch (System.ArgumentException)
            {
                error = "Invalid Security File.";
                return null;
            }
        }
    }
}
