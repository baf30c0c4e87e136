using CrossCutting.ByteOps;
using CrossCutting.Cryptography.Hashes.Interfaces;
using Domain.Interfaces.Operations;
using static CrossCutting.ByteOps.ByteOps;

namespace CrossCutting
{
    public class Base64OperationsService
    {
        /// <summary>
        /// ToUtf8Bytes and ToUtf8 are not shown, so a null plainText is not covered by the null
        /// check in ToBase64.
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
