namespace CrossCutting.Firma
{
    internal partial class CertificateSignatureContainer : iTextSharp.text.pdf.security.IExternalSignatureContainer
    {
        /// <summary>
        /// This certificate must carry a private key in order to produce the signature.
        /// </summary>
        private readonly System.Security.Cryptography.X509Certificates.X509Certificate2 _certificate;
    }
}
