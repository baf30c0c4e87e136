using System.Diagnostics;
using System.IO;
using Domain.DTOs;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Name (full name of its voucher type) and number of the voucher with this code, for naming
        /// its exported/mailed PDF; both blank when no such voucher exists.
        /// </summary>
        public static InvoiceSubjectDTO getInvoiceSubject(long vchCode)
        {
            var subject = new InvoiceSubjectDTO { vchName = "", vchNo = "" };
            int vchType = 0;
            string vchNo = "";
            System.DateTime vchDate = System.DateTime.MinValue;
            if (vchCode != 0 && VchHelper.getVchTypeNoDateFromVchCode(vchCode, ref vchType, ref vchNo, ref vchDate))
            {
                subject.vchName = vchType2FullName(vchType) ?? "";
                subject.vchNo = vchNo ?? "";
            }
            subject.Name = subject.vchName;
            subject.Subject = string.IsNullOrEmpty(subject.vchNo) ? subject.vchName : subject.vchName + " - " + subject.vchNo;
            return subject;
        }

        /// <summary>Opens the PDF with the program Windows associates with it (browser or reader).</summary>
        public static void OpenPdfInBrowser(string pdfPath)
        {
            Process.Start(new ProcessStartInfo(pdfPath) { UseShellExecute = true });
        }

        /// <summary>
        /// Moves fileName from sourceDir to targetDir under the same name. An existing file of that
        /// name in targetDir is replaced when overwrite is set; otherwise it stays and nothing moves
        /// (false).
        /// </summary>
        public static bool movePdf(string sourceDir, string targetDir, string fileName, bool overwrite = true)
        {
            string src = Path.Combine(sourceDir ?? "", fileName);
            string dst = Path.Combine(targetDir ?? "", fileName);
            if (string.Equals(Path.GetFullPath(src), Path.GetFullPath(dst), System.StringComparison.OrdinalIgnoreCase)) return true;
            if (File.Exists(dst))
            {
                if (!overwrite) return false;
                File.Delete(dst);
            }
            if (!string.IsNullOrEmpty(targetDir)) Directory.CreateDirectory(targetDir);
            File.Move(src, dst);
            return true;
        }
    }
}
