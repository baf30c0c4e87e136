/*
 * Hashes and checks passwords with PBKDF2. hashPassword stores a fresh random salt plus the
 * derived key as one Base64 string. verifyPassword splits that string, derives the key again from
 * the same salt and iteration count, and compares the two keys.
 */
using System.Security.Cryptography;

namespace Controller.Authorization.AuthServices
{
    public class PasswordService
    {
        /// <summary>
        /// Salt and key sizes fix the stored layout: 16 + 32 = 48 bytes, which Base64 turns into 64
        /// characters.
        /// </summary>
        private const int SaltSize = 16; // 128 / 8
        private const int KeySize = 32; // 256 / 8
        private const int Iterations = 10000;
        private const int IterForTwoStepVerf = 100000;

        /// <summary>
        /// PBKDF2 (HMAC-SHA1) hash of a password: Base64 of a random salt followed by the
        /// derived key.
        /// </summary>
        public string hashPassword(string password)
        {
            byte[] salt = new byte[SaltSize];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);
            byte[] key;
            // A null password is hashed as the empty string, so null and "" produce matching keys.
            using (var kdf = new Rfc2898DeriveBytes(password ?? string.Empty, salt, Iterations))
                key = kdf.GetBytes(KeySize);
            byte[] stored = new byte[SaltSize + KeySize];
            System.Buffer.BlockCopy(salt, 0, stored, 0, SaltSize);
            System.Buffer.BlockCopy(key, 0, stored, SaltSize, KeySize);
            return System.Convert.ToBase64String(stored);
        }

        /// <summary>
        /// Whether a password matches a hash made by hashPassword; a value that is no such hash
        /// never matches.
        /// </summary>
        public bool verifyPassword(string password, string storedHash)
        {
            byte[] stored;
            try
            {
                stored = System.Convert.FromBase64String(storedHash ?? string.Empty);
            }
            catch (System.FormatException)
            {
                return false;
            }
            // A value that does not decode to exactly 48 bytes cannot come from hashPassword.
            if (stored.Length != SaltSize + KeySize) return false;
            byte[] salt = new byte[SaltSize];
            System.Buffer.BlockCopy(stored, 0, salt, 0, SaltSize);
            byte[] key;
            using (var kdf = new Rfc2898DeriveBytes(password ?? string.Empty, salt, Iterations))
                key = kdf.GetBytes(KeySize);
            // All 32 key bytes are compared with no early exit. Any differing byte leaves bits set
            // after XOR, so a single mismatch keeps diff nonzero.
            int diff = 0;
            for (int i = 0; i < KeySize; i++)
                diff |= key[i] ^ stored[SaltSize + i];
            return diff == 0;
        }
    }
}
