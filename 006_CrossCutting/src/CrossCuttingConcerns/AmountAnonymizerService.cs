/*
 * Reads a PDF from bytes, extracts the text of the first page or of every page, and looks for a
 * total amount that follows a Dutch total label. Each processed page is then copied into a new
 * document, and that document's bytes are returned. ExtractAmount finds the amount for each page.
 */
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas.Parser;
using iText.Layout;
using iText.Layout.Element;
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Runtime;
using System.Text.RegularExpressions;

namespace CrossCuttingConcerns
{
    public class AmountAnonymizerService
    {
        private readonly string[] AmountKeywords = { "Totaal te betalen", "Totaalbedrag", "Eindbedrag" };

        public byte[] AnonymizeAmount(byte[] pdfBytes, AmountAnonymizeOptions options)
        {
            using (MemoryStream inputStream = new MemoryStream(pdfBytes))
            {
                using (PdfReader reader = new PdfReader(inputStream))
                using (PdfDocument pdfDoc = new PdfDocument(reader))
                using (MemoryStream outputStream = new MemoryStream())
                {
                    PdfWriter writer = new PdfWriter(outputStream);
                    PdfDocument modifiedDoc = new PdfDocument(writer);
                    // With AnonymizePages "first", only page 1 is processed. The output holds only
                    // the processed pages.
                    int totalPages = options.AnonymizePages == "first" ? 1 : pdfDoc.GetNumberOfPages();

                    for (int i = 1; i <= totalPages; i++)
                    {
                        PdfPage page = pdfDoc.GetPage(i);
                        string pageText = PdfTextExtractor.GetTextFromPage(page);

                        string extractedAmount = ExtractAmount(pageText);
                        if (!string.IsNullOrEmpty(extractedAmount))
                        {
                            pageText = pageText.Replace(extractedAmount, options.MaskChar.ToString());
                        }

                        modifiedDoc.AddPage(page.CopyTo(modifiedDoc));
                    }

                    modifiedDoc.Close();
                    return outputStream.ToArray();
                }
            }
        }

        private string ExtractAmount(string text)
        {
            foreach (var keyword in AmountKeywords)
            {
                // Keywords are tried in order, and the first one that matches wins. The amount may
                // contain one dot or comma, so "Totaalbedrag: 1.234,56" yields "1.234".
                var match = Regex.Match(text, $@"{keyword}\s*[:]?\s*(\d+[.,]?\d*)", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    return match.Groups[1].Value; // Extract digits from match
                }
            }
            // Null tells the caller that no label followed by an amount was found.
            return null;
        }
    }
}
