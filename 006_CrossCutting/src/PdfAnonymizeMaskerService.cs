/*
 * Opens a PDF from bytes and handles the first page or every page. Depending on AnonymizeType it
 * paints a black band across the top of the page, scans the extracted text for reference keywords,
 * or does both. Each processed page is then copied into a new document, and that document's bytes
 * are returned. AnonymizePdf drives the loop and calls the two helpers, which share no state
 * beyond the keyword list.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using CrossCuttingConcerns;
using iText.Kernel.Colors;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Canvas.Parser;

class PdfAnonymizeMaskerService
{
    private readonly string[] ReferenceKeywords = { "REF:", "Referentie:", "DocNr:" };

    public byte[] AnonymizePdf(byte[] pdfBytes, AnonymizeOptions options)
    {
        using (MemoryStream inputStream = new MemoryStream(pdfBytes))
        using (PdfReader reader = new PdfReader(inputStream))
        using (PdfDocument pdfDoc = new PdfDocument(reader))
        using (MemoryStream outputStream = new MemoryStream())
        {
            PdfWriter writer = new PdfWriter(outputStream);
            PdfDocument modifiedDoc = new PdfDocument(writer);

            // Only processed pages are copied, so "first" yields a one-page output.
            int totalPages = options.AnonymizePages == "first" ? 1 : pdfDoc.GetNumberOfPages();

            for (int i = 1; i <= totalPages; i++)
            {
                PdfPage page = pdfDoc.GetPage(i);
                string pageText = PdfTextExtractor.GetTextFromPage(page);
                PdfCanvas canvas = new PdfCanvas(page);
                Rectangle pageSize = page.GetPageSize();

                switch (options.AnonymizeType)
                {
                    case 1:
                        MaskContentArea(canvas, pageSize);
                        break;
                    case 2:
                        AnonymizeReferenceKeywords(pageText);
                        break;
                    case 3:
                        MaskContentArea(canvas, pageSize);
                        AnonymizeReferenceKeywords(pageText);
                        break;
                    default:
                        throw new ArgumentException("Invalid anonymization type.");
                }

                modifiedDoc.AddPage(page.CopyTo(modifiedDoc));
            }

            modifiedDoc.Close();
            return outputStream.ToArray();
        }
    }

    private void MaskContentArea(PdfCanvas canvas, Rectangle pageSize)
    {
        // The band covers the top fifth of the page, measured from y = 0. For a height of 842 it
        // starts at 673.6 and is 168.4 high.
        var topCorners = pageSize.GetHeight() * 0.8f;
        canvas.SetFillColor(ColorConstants.BLACK)
              .Rectangle(pageSize.GetLeft(), topCorners, pageSize.GetWidth(), pageSize.GetHeight() * 0.2f)
              .Fill();
    }

    private string AnonymizeReferenceKeywords(string text)
    {
        foreach (var keyword in ReferenceKeywords)
        {
            // Each match captures the run of non-whitespace after the keyword; for example, "REF:
            // AB12" gives "AB12". Every occurrence of that value in the text is then replaced by
            // the same number of asterisks.
            foreach (Match match in Regex.Matches(text, $@"{keyword}\s*(\S+)", RegexOptions.IgnoreCase))
            {
                string original = match.Groups[1].Value;
                string anonymized = new string('*', original.Length);
                text = text.Replace(original, anonymized);
            }
        }
        return text;
    }

}
