/*
 * Encrypts and decrypts strings with AES-256-GCM through BouncyCastle. The output is Base64 of a
 * 12-byte random nonce followed by the ciphertext and a 16-byte tag. Both methods read one 32-byte
 * key, which is loaded lazily on first use and then shared. Decrypt expects the exact layout that
 * Encrypt produces.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace CrossCutting.Security.Cryptography
{
    /// <summary>
    /// AES-256-GCM encryption for field-level data protection
    /// </summary>
    public static class AesGcmCrypto
    {
        private const string DefaultKeyBase64 = "PLACEHOLDER_AES_GCM_KEY_BASE64";
        private const int NonceSize = 12;
        private const int TagSize = 16;
        /// <summary>
        /// Lazy&lt;T&gt; runs LoadKey once, on the first Encrypt or Decrypt. If LoadKey throws, the
        /// same exception is cached and rethrown on every later call.
        /// </summary>
        private static readonly Lazy<byte[]> CachedKey = new Lazy<byte[]>(LoadKey);

        /// <summary>
        /// Loads encryption key from environment variable or uses default (dev only)
        /// </summary>
        private static byte[] LoadKey()
        {
            // The constant is used only when the environment variable is unset. Invalid Base64
            // throws FormatException before the length check runs.
            var keyEnvironment = Environment.GetEnvironmentVariable("APP_AES_GCM_KEY") ?? DefaultKeyBase64;
            var keyBytes = Convert.FromBase64String(keyEnvironment);
            if (keyBytes.Length != 32)
                throw new InvalidOperationException(
                    $"AES-GCM key must be exactly 32 bytes, got {keyBytes.Length}");
            return keyBytes;
        }

        /// <summary>
        /// Encrypts plain text using AES-256-GCM with authentication tag
        /// </summary>
        /// <returns>Base64(IV || Ciphertext || Tag)</returns>
        public static string Encrypt(string plainText)
        {
            // Null maps to null. An empty string still encrypts, giving 12 + 16 = 28 bytes, which
            // is 40 Base64 characters.
            if (plainText == null) return null;

            byte[] key = CachedKey.Value;

            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);

            // A fresh random nonce on every call makes equal plaintexts encrypt differently under
            // the shared key.
            byte[] nonce = new byte[NonceSize];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(nonce);
            }

            var aesGcm = new GcmBlockCipher(new AesEngine());
            // AeadParameters takes the tag length in bits, so 16 * 8 = 128.
            aesGcm.Init(true, new AeadParameters(new KeyParameter(key), TagSize * 8, nonce));

            // When encrypting, the output size is the plaintext length plus 16. For example, 5
            // UTF-8 bytes give 21 bytes, and 33 bytes once combined with the nonce.
            byte[] cipherAndTag = new byte[aesGcm.GetOutputSize(plainBytes.Length)];
            int length = aesGcm.ProcessBytes(plainBytes, 0, plainBytes.Length, cipherAndTag, 0);
            aesGcm.DoFinal(cipherAndTag, length);

            byte[] combined = new byte[nonce.Length + cipherAndTag.Length];
            Buffer.BlockCopy(nonce, 0, combined, 0, nonce.Length);
            Buffer.BlockCopy(cipherAndTag, 0, combined, nonce.Length, cipherAndTag.Length);

            return Convert.ToBase64String(combined);
        }

        /// <summary>
        /// Decrypts ciphertext using AES-256-GCM with tag validation
        /// </summary>
        /// <param name="cipherTextBase64">Base64(IV || Ciphertext || Tag)</param>
        /// <returns>Plain text</returns>
        public static string Decrypt(string cipherTextBase64)
        {
            if (cipherTextBase64 == null) return null;

            byte[] key = CachedKey.Value;
            byte[] combined = Convert.FromBase64String(cipherTextBase64);

            // Anything shorter than 28 bytes is rejected before GCM sees it.
            const int minAcceptedLength = NonceSize + TagSize;
            if (combined.Length < minAcceptedLength)
                throw new CryptographicException(
                    $"malformed AES-GCM ciphertext: length={combined.Length}, expected at least {minAcceptedLength} bytes");

            byte[] nonce = new byte[NonceSize]; // IV
            byte[] cipherAndTag = new byte[combined.Length - nonce.Length]; // Ciphertext || Tag (128-bit)

            Buffer.BlockCopy(combined, 0, nonce, 0, nonce.Length);
            Buffer.BlockCopy(combined, nonce.Length, cipherAndTag, 0, cipherAndTag.Length);

            var aesGcm = new GcmBlockCipher(new AesEngine());
            aesGcm.Init(false, new AeadParameters(new KeyParameter(key), TagSize * 8, nonce));

            // When decrypting, the output size excludes the 16-byte tag held back for checking.
            byte[] plainBytes = new byte[aesGcm.GetOutputSize(cipherAndTag.Length)];

            try
            {
                int length = aesGcm.ProcessBytes(cipherAndTag, 0, cipherAndTag.Length, plainBytes, 0);
                // DoFinal checks the tag and throws InvalidCipherTextException on a mismatch. The
                // returned count limits the bytes that are decoded.
                length += aesGcm.DoFinal(plainBytes, length);
                return Encoding.UTF8.GetString(plainBytes, 0, length);
            }
            catch (InvalidCipherTextException ex)
            {
                // Wrapping the exception gives callers the same CryptographicException type as the
                // short-input check. Base64 FormatException is not wrapped.
                throw new CryptographicException("Failed to decrypt data: tag validation failed or key mismatch", ex);
            }
        }
    }
}
