/*
 * Converts bytes to Base64 text held as UTF-8 bytes and back, reading decoded bytes as a UTF-8
 * string.
 */
using System;
using System.Text;

namespace CrossCutting.ByteOps
{
    public static partial class ByteOps
    {
        /// <summary>
        /// Null and empty input both give an empty array.
        /// </summary>
        public static byte[] ToBase64(byte[] value)
            => value is null ? Array.Empty<byte>() : value.Length == 0 ? Array.Empty<byte>() : Convert.ToBase64String(value).ToUtf8Bytes();

        public static string FromBase64(byte[] base64)
        {
            if (base64 is null) return string.Empty;
            if (base64.Length == 0) return string.Empty;
            try
            {
                var raw = Encoding.UTF8.GetString(base64);
                var bytes = Convert.FromBase64String(raw);
                return Encoding.UTF8.GetString(bytes);
            }
            catch
            {
                // Input that isn't valid Base64, such as "abc" with a length not a multiple of
                // four, comes back as its own UTF-8 text.
                try { return Encoding.UTF8.GetString(base64); }
                catch { return string.Empty; }
            }
        }
    }
}
