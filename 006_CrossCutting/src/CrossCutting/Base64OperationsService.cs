using CrossCutting.ByteOps;
using static CrossCutting.ByteOps.ByteOps;

namespace CrossCutting
{
    public class Base64OperationsService
    {
        /// <summary>
        /// A null plainText becomes no bytes in ToUtf8Bytes, so it encodes to an empty string.
        /// </summary>
        public string Encode(string plainText)
            => ToBase64(plainText.ToUtf8Bytes()).ToUtf8();

        /// <summary>
        /// Text that is not Base64 is returned unchanged.
        /// </summary>
        public string Decode(string encodedBase64)
            => FromBase64(encodedBase64.ToUtf8Bytes());
    }
}
