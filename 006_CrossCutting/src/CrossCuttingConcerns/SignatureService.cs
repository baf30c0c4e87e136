/*
 * Signs text with an RSA private key read from a PEM file. The UTF-8 bytes are signed using
 * SHA-256 with PKCS#1 v1.5 padding, and the signature is returned as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CrossCuttingConcerns
{
    public class SignatureService
    {
        public string SignWithPrivateKeyAndVerificationToken(string input, string privateKeyPath)
        {
            try
            {
                string privateKeyPem = File.ReadAllText(privateKeyPath);

                using (var rsa = RSA.Create())
                {
                    rsa.ImportFromPem(privateKeyPem);

                    byte[] inputBytes = Encoding.UTF8.GetBytes(input);

                    byte[] signedBytes = rsa.SignData(inputBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

                    return Convert.ToBase64String(signedBytes);
                }
            } 
            catch (Exception ex)
            {
                // Any failure, including an unreadable file or invalid PEM, is written to the
                // console and rethrown unchanged.
                Console.WriteLine($"Error signing the payload: {ex.Message}");
                throw;
            }
        }
    }
}
