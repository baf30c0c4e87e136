using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Domain.DTOs;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Signatures;

namespace Controller.Printing.Services
{
    // Merging the copies of a printed document into one PDF, and signing it with the user's digital
    // signature certificate (DSC), both with PDFsharp.
    public partial class PrintingService
    {
        /// <summary>
        /// Merges every PDF of <paramref name="folderPath"/> (other than the target itself), in file-name
        /// order, into <paramref name="targetFileName"/> in the same folder; an existing target is replaced.
        /// The copies generatePdfForCopies writes are named so that this order is the copy order.
        /// </summary>
        public static void combinePdf(string folderPath, string targetFileName)
        {
            string target = Path.Combine(folderPath, targetFileName);
            var sources = Directory.GetFiles(folderPath, "*.pdf")
                .Where(f => !string.Equals(Path.GetFullPath(f), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => Path.GetFileName(f), StringComparer.OrdinalIgnoreCase)
                .ToList();
            if (sources.Count == 0) return;

            using (var output = new PdfDocument())
            {
                foreach (string source in sources)
                {
                    using (PdfDocument input = PdfReader.Open(source, PdfDocumentOpenMode.Import))
                    {
                        foreach (PdfPage page in input.Pages)
                            output.AddPage(page);
                    }
                }
                if (File.Exists(target)) File.Delete(target);
                output.Save(target);
            }
        }

        /// <summary>
        /// Signs the PDF in place with the certificate the request names (dscCertName, a certificate with a
        /// private key in the user's personal store, unlocked with dscPin) when the request asks for a
        /// signature (printDSC); does nothing otherwise. Throws with the reason when the certificate is
        /// missing or the signing fails.
        /// </summary>
        public static void SignPdfIfRequested(string pdfPath, DSCRequestDTO request)
        {
            if (request == null || !request.printDSC || string.IsNullOrWhiteSpace(pdfPath)) return;

            X509Certificate2 cert = null;
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                try
                {
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                    cert = store.Certificates.Cast<X509Certificate2>().FirstOrDefault(c => c.HasPrivateKey &&
                        string.Equals(c.GetNameInfo(X509NameType.SimpleName, false), request.dscCertName, StringComparison.OrdinalIgnoreCase));
                }
                catch (CryptographicException)
                {
                    // No personal certificate store for this user: so no such certificate either.
                }
            }
            if (cert == null)
                throw new InvalidOperationException("Digital signature certificate '" + request.dscCertName + "' was not found.");

            RSACryptoServiceProvider pinKey = null;
            try
            {
                X509Certificate2 signingCert = cert;
                if (!string.IsNullOrEmpty(request.dscPin) && cert.PrivateKey is ICspAsymmetricAlgorithm csp)
                {
                    // The token's key is opened with the PIN and no prompt, as DSCServices.CheckPINOfDSCOfVendor does.
                    var info = csp.CspKeyContainerInfo;
                    var pin = new SecureString();
                    foreach (char ch in request.dscPin) pin.AppendChar(ch);
                    pinKey = new RSACryptoServiceProvider(new CspParameters(info.ProviderType, info.ProviderName, info.KeyContainerName)
                    {
                        KeyPassword = pin,
                        Flags = CspProviderFlags.NoPrompt | CspProviderFlags.UseExistingKey,
                    });
                    signingCert = new X509Certificate2(cert.RawData) { PrivateKey = pinKey };
                }

                byte[] original = File.ReadAllBytes(pdfPath);
                using (var input = new MemoryStream(original))
                using (PdfDocument doc = PdfReader.Open(input, PdfDocumentOpenMode.Modify))
                {
                    var options = new DigitalSignatureOptions
                    {
                        Reason = "Digitally signed",
                        AppName = "Accounting",
                        PageIndex = doc.PageCount - 1,
                    };
                    DigitalSignatureHandler.ForDocument(doc, new PdfSharpDefaultSigner(signingCert, PdfMessageDigestType.SHA256), options);
                    using (var signedOut = new MemoryStream())
                    {
                        doc.Save(signedOut);
                        File.WriteAllBytes(pdfPath, signedOut.ToArray());
                    }
                }
            }
            finally
            {
                pinKey?.Dispose();
            }
        }
    }
}
