using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Heimdall.Licensing
{
    /// <summary>
    /// The licence file in the program folder: the serial number and the machine it was activated
    /// on, sealed with the machine's data-protection key so that it is valid on this computer only.
    /// </summary>
    internal static class LicenseFile
    {
        internal const string FileName = "Heimdall.lic";

        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Heimdall.Licensing.LicenseFile");

        internal sealed class Content
        {
            public string SerialNo { get; set; }
            public string MachineId { get; set; }
        }

        /// <summary>
        /// The file's content, or null when it is missing, cannot be unsealed here, or names
        /// another machine.
        /// </summary>
        internal static Content Read(string appPath, string machineId)
        {
            string path = Path.Combine(appPath ?? "", FileName);
            if (!File.Exists(path))
                return null;
            try
            {
                byte[] plain = ProtectedData.Unprotect(File.ReadAllBytes(path), Entropy, DataProtectionScope.LocalMachine);
                var content = JsonConvert.DeserializeObject<Content>(Encoding.UTF8.GetString(plain));
                if (content == null || string.IsNullOrWhiteSpace(content.SerialNo) || content.MachineId != machineId)
                    return null;
                return content;
            }
            catch (Exception e) when (e is CryptographicException || e is JsonException)
            {
                return null;
            }
        }

        internal static void Write(string appPath, Content content)
        {
            byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(content));
            File.WriteAllBytes(Path.Combine(appPath ?? "", FileName),
                ProtectedData.Protect(plain, Entropy, DataProtectionScope.LocalMachine));
        }
    }
}
