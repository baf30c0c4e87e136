using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CrossCuttingConcerns
{
    /// <summary>
    /// Decrypts an RSA-wrapped key with a private key read from a PEM file on every call; nothing
    /// is cached between calls.
    /// </summary>
    public class SecurityService
    {
        public string DecryptKey(string encryptedKey, string privateKeyPath)
        {
            try
            {
                // Read private key from file
                string privateKeyPem = File.ReadAllText(privateKeyPath);

                // Parse RSA private key
                using (var rsa = RSA.Create())
                {
                    // ImportFromPem accepts the first supported PEM block, so the file may hold an
                    // RSA PRIVATE KEY or a PKCS#8 PRIVATE KEY block.
                    rsa.ImportFromPem(privateKeyPem);

                    // Decode Base64-encoded ciphertext
                    byte[] encryptedBytes = Convert.FromBase64String(encryptedKey);

                    // Decrypt the key using RSA PKCS1 padding
                    byte[] decryptedBytes = rsa.Decrypt(encryptedBytes, RSAEncryptionPadding.Pkcs1);

                    // Convert decrypted bytes to a string key
                    return Encoding.UTF8.GetString(decryptedBytes);
                }
            }
            catch (Exception ex)
            {
                // The error is only written to the console and then rethrown unchanged, so callers
                // still receive the original exception and stack.
                Console.WriteLine($"Error decrypting the key: {ex.Message}");
                throw;
            }
        }
    }
}
