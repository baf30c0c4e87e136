/*
 * Acts as an iTextSharp external signature container that makes a detached CMS (PKCS#7) signature
 * over the bytes iTextSharp passes in. The constructor stores a certificate and optional CSP
 * parameters. ModifySigningDictionary marks the PDF signature as adbe.pkcs7.detached, and Sign
 * reads the whole stream, signs it with SHA-256, embeds the certificate chain and returns the
 * encoded CMS bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;

namespace CrossCutting.PrintModule.Services
{
    internal class NetCmsExternalContainer : IExternalSignatureContainer
    {
        private readonly X509Certificate2 cert;
        private readonly CspParameters cspParams;

        public NetCmsExternalContainer(X509Certificate2 cert, CspParameters cspParams = null)
        {
            this.cert = cert;
            this.cspParams = cspParams;
        }


        public void ModifySigningDictionary(PdfDictionary signDic)
        {
            signDic.Put(PdfName.FILTER, PdfName.ADOBE_PPKLITE);
            signDic.Put(PdfName.SUBFILTER, PdfName.ADBE_PKCS7_DETACHED);
        }

        public byte[] Sign(Stream data)
        {
            // 1) همان محتوا را به bytes تبدیل می‌کنیم
            byte[] contentBytes;
            using (var ms = new MemoryStream())
            {
                data.CopyTo(ms);
                contentBytes = ms.ToArray();
            }

            // 2) اگر CSP داریم، یک private key بساز و روی یک کپی از certificate ست کن
            RSACryptoServiceProvider rsaProvider = null;
            X509Certificate2 certWithPrivateKey = null;

            try
            {
                var certForSign = cert;

                // With CSP parameters, the private key comes from that provider and is attached to
                // a new certificate built from the raw bytes, so the caller's certificate object
                // is left unchanged. Without them, the stored certificate must already carry its
                // own private key.
                if (cspParams != null)
                {
                    rsaProvider = new RSACryptoServiceProvider(cspParams);

                    // یک نمونه‌ی جدید از cert می‌سازیم تا cert اصلی دست نخورد
                    certWithPrivateKey = new X509Certificate2(cert.RawData)
                    {
                        PrivateKey = rsaProvider
                    };

                    certForSign = certWithPrivateKey;
                }

                // The true flag makes the signature detached: the content is hashed but not
                // embedded, which matches the subfilter set in ModifySigningDictionary.
                var cms = new SignedCms(new ContentInfo(contentBytes), true);

                var signer = new CmsSigner(
                    SubjectIdentifierType.IssuerAndSerialNumber,
                    certForSign
                )
                {
                    DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1"), // SHA256
                    IncludeOption = X509IncludeOption.WholeChain
                };

                cms.ComputeSignature(signer, false);
                return cms.Encode();
            }
            finally
            {
                // cleanup
                if (certWithPrivateKey != null) certWithPrivateKey.Reset();
                if (rsaProvider != null) rsaProvider.Dispose();
            }
        }

    }
}
