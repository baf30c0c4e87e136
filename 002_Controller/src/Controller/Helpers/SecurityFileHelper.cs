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
    }
}
