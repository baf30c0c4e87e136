using System;
using System.Text;

namespace CrossCutting.ByteOps
{
    public static partial class ByteOps
    {
        /// <summary>UTF-8 bytes of the text; null gives an empty array.</summary>
        public static byte[] ToUtf8Bytes(this string value)
            => value is null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(value);

        /// <summary>The bytes read as UTF-8 text; null gives an empty string.</summary>
        public static string ToUtf8(this byte[] value)
            => value is null ? string.Empty : Encoding.UTF8.GetString(value);
    }
}
