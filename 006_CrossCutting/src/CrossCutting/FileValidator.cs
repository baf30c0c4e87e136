using System.IO;
using iTextSharp.text.pdf;
using iTextSharp.text.exceptions;

namespace CrossCutting
{
    // بازگشت وضعیت بررسی یک فایل PDF
    public class PdfCheckResult
    {
        public PdfCheckStatus Status { get; set; }
        public int PageCount { get; set; }   // فقط وقتی Ok است
    }

    public static class FileValidator
    {
        // بررسی کامل فایل PDF:
        //  - آیا فایل وجود دارد؟
        //  - آیا رمزدار است؟
        //  - آیا ساختارش خراب است؟
        public static PdfCheckResult InspectPdf(string filePath)
        {
            // A missing or blank path is reported as Corrupt, not as a separate status, so callers
            // cannot tell it apart from a damaged file.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                return new PdfCheckResult { Status = PdfCheckStatus.Corrupt };

            bool passwordAsked = false;

            try
            {
                // تلاش برای باز کردن سند در حالت InformationOnly
                // اگر رمز داشته باشد، بهعلت اینکه متن رمز را نمیدهیم، خطا زده میشود
                using (PdfSharp.Pdf.PdfDocument doc =
                    PdfSharp.Pdf.IO.PdfReader.Open(
                        filePath,
                        PdfSharp.Pdf.IO.PdfDocumentOpenMode.InformationOnly,
                        new PdfSharp.Pdf.IO.PdfPasswordProvider(args =>
                        {
                            // اگر PdfSharp چیزی راجع به رمز بپرسد، معطل نگه ندارد
                            passwordAsked = true;
                            // Aborting makes PdfSharp throw instead of waiting for a password, so
                            // the catch below handles every password case.
                            args.Abort = true;
                        })))
                {
                    return new PdfCheckResult
                    {
                        Status = PdfCheckStatus.Ok,
                        PageCount = doc.PageCount
                    };
                }
            }
            catch
            {
                // اگر PdfSharp رمز خواسته بود، فایل رمزدار است
                if (passwordAsked)
                    return new PdfCheckResult { Status = PdfCheckStatus.PasswordProtected };

                // ✅ Fallback با iTextSharp برای PDFهای رمزدار (مثل RC4/128-bit)
                var fallback = TryInspectWithITextSharp(filePath);
                // A non-null result from iTextSharp (Ok or PasswordProtected) wins over the
                // Corrupt default when PdfSharp cannot read an encryption scheme.
                if (fallback != null) return fallback;

                // سایر خطاها: فرض می‌کنیم فایل خراب یا پشتیبانی‌نشده است
                return new PdfCheckResult { Status = PdfCheckStatus.Corrupt };
            }
        }

        private static PdfCheckResult TryInspectWithITextSharp(string filePath)
        {
            try
            {
                // iTextSharp برای رمزدار بودن BadPasswordException می‌دهد
                using (var reader = new iTextSharp.text.pdf.PdfReader(filePath))
                {
                    return new PdfCheckResult { Status = PdfCheckStatus.Ok, PageCount = reader.NumberOfPages };
                }
            }
            catch (iTextSharp.text.exceptions.BadPasswordException)
            {
                return new PdfCheckResult { Status = PdfCheckStatus.PasswordProtected };
            }
            catch
            {
                // Null means iTextSharp also failed, and the caller then reports Corrupt.
                return null;
            }
        }

        // بررسی قابل خواندن بودن تصویر (QR) به عنوان فایل
        public static bool IsImageReadable(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                return false;

            try
            {
                // FileShare.ReadWrite lets the check succeed while another process still has the
                // file open for writing.
                using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // An empty file counts as unreadable; only existence and non-zero length are
                    // checked, not image content.
                    return fs.Length > 0;
                }
            }
            catch
            {
                return false;
            }
        }

        // برای اینکه bool قبلی هم همچنان کار کند
        public static int GetPdfPageCount(string filePath)
        {
            var info = InspectPdf(filePath);
            if (info.Status != PdfCheckStatus.Ok)
                return -1; // بدون خطا برای حالت قدیمی
            return info.PageCount;
        }
    }
}
