using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Controller.Printing.Services
{
    public partial class PrintingService
    {
        /// <summary>
        /// Writes a copy of sourcePdf to targetPdf that opens only with the given password.
        /// </summary>
        public static void lockPdf(string sourcePdf, string targetPdf, string password)
        {
            using (PdfDocument doc = PdfReader.Open(sourcePdf, PdfDocumentOpenMode.Modify))
            {
                doc.SecuritySettings.UserPassword = password;
                doc.SecuritySettings.OwnerPassword = password;
                doc.Save(targetPdf);
            }
        }
    }
}
