/*
 * Signs PDFs for iTextSharp's external signature container flow using the stored certificate.
 * iText calls ModifySigningDictionary while preparing the signature field, then calls Sign with
 * the document bytes covered by the signature. The dictionary declares a detached PKCS#7
 * signature, and Sign builds exactly that, so the signed content is never embedded in the result.
 */
namespace CrossCutting.Firma
{
    internal partial class CertificateSignatureContainer : iTextSharp.text.pdf.security.IExternalSignatureContainer
    {
        /// <summary>
        /// The certificate must carry an accessible private key, or ComputeSignature throws
        /// CryptographicException.
        /// </summary>
        private readonly System.Security.Cryptography.X509Certificates.X509Certificate2 _certificate;

        public CertificateSignatureContainer(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            _certificate = certificate;
        }

        /// <summary>
        /// Filter Adobe.PPKLite with SubFilter adbe.pkcs7.detached tells verifiers that /Contents
        /// holds a detached PKCS#7 blob. This must match the detached SignedCms built in Sign.
        /// </summary>
        public void ModifySigningDictionary(iTextSharp.text.pdf.PdfDictionary signDic)
        {
            signDic.Put(iTextSharp.text.pdf.PdfName.FILTER, iTextSharp.text.pdf.PdfName.ADOBE_PPKLITE);
            signDic.Put(iTextSharp.text.pdf.PdfName.SUBFILTER, iTextSharp.text.pdf.PdfName.ADBE_PKCS7_DETACHED);
        }

        /// <summary>Detached CMS (SHA-256) signature of the signed byte range.</summary>
        public byte[] Sign(System.IO.Stream data)
        {
            // The whole byte range is buffered in memory before signing, so memory use grows with
            // the size of the document.
            using (var ms = new System.IO.MemoryStream())
            {
                data.CopyTo(ms);
                // Passing true makes the SignedCms detached. The PDF itself supplies the signed
                // bytes, and only the signature is encoded.
                var cms = new System.Security.Cryptography.Pkcs.SignedCms(new System.Security.Cryptography.Pkcs.ContentInfo(ms.ToArray()), true);
                // IssuerAndSerialNumber identifies the signer in the CMS by the certificate's
                // issuer name and serial number.
                var signer = new System.Security.Cryptography.Pkcs.CmsSigner(System.Security.Cryptography.Pkcs.SubjectIdentifierType.IssuerAndSerialNumber, _certificate)
                {
                    DigestAlgorithm = new System.Security.Cryptography.Oid("2.16.840.1.101.3.4.2.1")
                };
                // With silent set to false, the platform may show UI, such as a PIN prompt, if the
                // key requires it.
                cms.ComputeSignature(signer, false);
                // Encode returns the DER bytes that iText writes into the space it reserved. A
                // result larger than that space makes signing fail.
                return cms.Encode();
            }
        }
    }
}
