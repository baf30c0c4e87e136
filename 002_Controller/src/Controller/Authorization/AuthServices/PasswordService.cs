using System.Security.Cryptography;

namespace Controller.Authorization.AuthServices
{
    public class PasswordService
    {
        /// <summary>
        /// Salt length in bytes, 16 bytes being 128 bits.
        /// </summary>
        private const int SaltSize = 16; // 128 / 8
        /// <summary>
        /// Derived key length in bytes, 32 bytes being 256 bits.
        /// </summary>
        private const int KeySize = 32; // 256 / 8
        private const int Iterations = 10000;
        /// <summary>
        /// A tenfold higher iteration count, used where two-step verification applies.
        /// </summary>
        private const int IterForTwoStepVerf = 100000;
    }
}
