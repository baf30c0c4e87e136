using System;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;

namespace CrossCutting.PrintModule.Services
{
    /// <summary>
    /// Digital signature certificates (DSC) for signing printed documents: lists the signing
    /// certificates of the user's certificate store and checks a token's PIN by signing with it.
    /// </summary>
    public class DSCServices
    {
        /// <summary>
        /// The certificates of the current user's personal store that carry a private key, as
        /// &lt;Certificates&gt;&lt;Certificate&gt;&lt;Name/&gt;&lt;Thumbprint/&gt;&lt;ValidTo/&gt;&lt;/Certificate&gt;...
        /// </summary>
        public string LoadCertificatesFromBUSY()
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                var root = new XElement("Certificates",
                    store.Certificates.Cast<X509Certificate2>().Where(c => c.HasPrivateKey).Select(c =>
                        new XElement("Certificate",
                            new XElement("Name", c.GetNameInfo(X509NameType.SimpleName, false)),
                            new XElement("Thumbprint", c.Thumbprint),
                            new XElement("ValidTo", c.NotAfter.ToString("yyyy-MM-dd")))));
                return root.ToString(SaveOptions.DisableFormatting);
            }
        }

        /// <summary>
        /// True when <paramref name="pin"/> unlocks the private key of the certificate named
        /// <paramref name="dscName"/>: a test value is signed through the key's CSP with the PIN and
        /// no prompt. On failure the reason is put in <paramref name="errorMsg"/>.
        /// </summary>
        public bool CheckPINOfDSCOfVendor(int vendor, string dscName, string pin, ref string errorMsg)
        {
            try
            {
                X509Certificate2 cert;
                using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
                {
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                    cert = store.Certificates.Cast<X509Certificate2>().FirstOrDefault(c =>
                        c.HasPrivateKey && string.Equals(c.GetNameInfo(X509NameType.SimpleName, false), dscName, StringComparison.OrdinalIgnoreCase));
                }
                if (cert == null)
                {
                    errorMsg = "Certificate '" + dscName + "' was not found.";
                    return false;
                }

                var info = ((ICspAsymmetricAlgorithm)cert.PrivateKey).CspKeyContainerInfo;
                var password = new SecureString();
                foreach (char ch in pin ?? string.Empty) password.AppendChar(ch);
                var csp = new CspParameters(info.ProviderType, info.ProviderName, info.KeyContainerName)
                {
                    KeyPassword = password,
                    Flags = CspProviderFlags.NoPrompt | CspProviderFlags.UseExistingKey,
                };
                using (var rsa = new RSACryptoServiceProvider(csp))
                {
                    rsa.SignData(Encoding.UTF8.GetBytes(dscName), CryptoConfig.MapNameToOID("SHA256"));
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                return false;
            }
        }
    }
}
