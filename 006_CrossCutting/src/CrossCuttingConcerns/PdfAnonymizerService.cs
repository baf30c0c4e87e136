/*
 * Masks parts of PDF pages by painting over them, in two ways that can be combined per request.
 * One is a filled rectangle above the first form widget; the other is a label drawn at a widget
 * found near a reference keyword in the page text. AnonymizePdfWithTextBox drives the loop: for
 * each processed page it opens a canvas on a new content stream and calls MaskContentArea and/or
 * AnonymizeReferenceKeywords according to AnonymizeType. It then copies the page into a new
 * document written with full compression. The reference path picks its widget through
 * findReferenceToReplace, which uses FindOccurrences, getBoarders and findCorrectAnnotation, and
 * then grabReferenceID draws the label and edits the text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using iText.IO.Font.Constants;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using QRCoder;
using iText.Kernel.Pdf.Annot;
using iText.Kernel.Pdf.Canvas.Parser;
using iText.Kernel.Pdf.Extgstate;
using iText.Kernel.Pdf.Xobject;
using iText.Layout;
using iText.Layout.Element;
using iText.Kernel.Pdf.Canvas;
using iText.Layout.Properties;
using iText.Layout.Borders;
using Constants;
using System.Linq;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Http;
using System.Diagnostics.CodeAnalysis;

namespace CrossCuttingConcerns
{
    public class PdfAnonymizerService
    {
        /// <summary>
        /// Labels searched for in the page text, in this order. The first one that leads to a
        /// widget annotation decides which field is anonymized.
        /// </summary>
        private readonly string[] ReferenceKeywords = { "REF:", "Debiteurnummer:" };
        public byte[] AnonymizePdfWithTextBox(byte[] pdfBytes, AnonymizeOptions options)
        {
            // Null or zero-length input is rejected before any PDF parsing.
            if (pdfBytes == null || pdfBytes.Length == 0)
                throw new ArgumentException(AXConstants.ERROR_PDF_EMPTY);

            // Use MemoryStream for input PDF bytes
            using (var inputPdfStream = new MemoryStream(pdfBytes))
            using (var reader = new PdfReader(inputPdfStream))
            using (var pdfDoc = new PdfDocument(reader))
            using (var outputStream = new MemoryStream())
            {
                // Set PDF output version and compression
                var writerProperties = new WriterProperties()
                                            .SetFullCompressionMode(true);

                var writer = new PdfWriter(outputStream, writerProperties);
                var modifiedDoc = new PdfDocument(writer);

                // With AnonymizePages "first", only page 1 is processed and copied. Any other
                // value processes every page. The output holds only the processed pages.
                int totalPages = options.AnonymizePages == "first"? 1 : pdfDoc.GetNumberOfPages();

                for (int pageNum = 1; pageNum <= totalPages; pageNum++)
                {
                    PdfPage page = pdfDoc.GetPage(pageNum);
                    // Drawing goes into a content stream placed after the existing one, so the
                    // mask is painted over the original page content.
                    PdfCanvas pdfCanvas = new PdfCanvas(page.NewContentStreamAfter(), page.GetResources(), modifiedDoc);
                    
                    // AnonymizeType 1 paints the mask, 2 handles the reference widget, and 3 does
                    // both in that order. Any other value throws before the page is copied.
                    switch (options.AnonymizeType)
                    {
                        case 1:
                            MaskContentArea(page, pdfCanvas, modifiedDoc, options.MaskChar);
                            break;
                        case 2:
                            AnonymizeReferenceKeywords(page, pdfCanvas, modifiedDoc);
                            break;
                        case 3:
                            MaskContentArea(page, pdfCanvas, modifiedDoc, options.MaskChar);
                            AnonymizeReferenceKeywords(page, pdfCanvas, modifiedDoc);
                            break;
                        default:
                            throw new ArgumentException(AXConstants.ERROR_INVALID_ANONYMIZE);

                    }

                    // Copying happens after the mask calls, so the copy is taken from the page
                    // with its added content stream.
                    modifiedDoc.AddPage(page.CopyTo(modifiedDoc));
                }
                modifiedDoc.Close();
                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// Fills a rectangle across the full page width, from just above the first widget
        /// annotation up to the page top. When there is no such widget or it has no rectangle, the
        /// rectangle covers the whole page height from y = 0.
        /// </summary>
        private void MaskContentArea(PdfPage page, PdfCanvas pdfCanvas, PdfDocument pdfDoc, char maskChar)
        {
            var pageSize = page.GetPageSize();
            var width = pageSize.GetWidth();
            var bottomMargin = 0f;

            var debitOrSenderIsh = page.GetAnnotations().FirstOrDefault(annot => PdfName.Widget.Equals(annot.GetSubtype()));
            if(debitOrSenderIsh != null)
            {
                var tmp = debitOrSenderIsh.GetRectangle();
                if(tmp != null)
                {
                    // The 4-point gap keeps the mask off the widget itself. For example, a widget
                    // whose top is at 700 on a page whose top is 842 gives bottomMargin 704 and
                    // maskHeight 138.
                    bottomMargin = tmp.ToRectangle().GetTop()+4;
                }
            }
            float maskHeight = pageSize.GetTop()-(bottomMargin);

            Console.WriteLine("bottomMargin: " + bottomMargin);
            Console.WriteLine("maskHeight: " + maskHeight);
            Console.WriteLine("width: " + width);

            // MaskChar 'b' selects white, 'g' selects light gray, and every other character
            // selects black.
            iText.Kernel.Colors.Color maskColor = maskChar == 'b'? ColorConstants.WHITE : maskChar == 'g'? ColorConstants.LIGHT_GRAY : ColorConstants.BLACK;
            maskColor = maskColor != null? maskColor : ColorConstants.BLACK;
            
            var x = 0f;

            pdfCanvas.SetFillColor(maskColor) 
                     .Rectangle(x, bottomMargin, width, maskHeight) 
                     .FillStroke(); 
        }



        /// <summary>
        /// Extracts the page text and hands it to grabReferenceID. The result is always null, so
        /// callers use this method only for its effect on the page and canvas.
        /// </summary>
        public byte[] AnonymizeReferenceKeywords(PdfPage page, PdfCanvas pdfCanvas, PdfDocument document)
        {
            // Extract text from page
            string pageText = PdfTextExtractor.GetTextFromPage(page);

            grabReferenceID(page, pdfCanvas, document, pageText);
            
            return null;
        }

        private void grabReferenceID(PdfPage page, PdfCanvas pdfCanvas, PdfDocument doc, string pageText)
        {
            // If no keyword leads to a widget, nothing is drawn or changed on this page.
            var referenceToUse = findReferenceToReplace(page, doc, pageText);

            if(referenceToUse == null)
            {
                return;
            }

            String cypher_input = "";

            // Tagged documents take the text to find from the widget's Alt entry; untagged ones
            // take it from the V entry.
            if(doc.IsTagged())
            {
                var debitorInfo = referenceToUse.GetPdfObject();
                if(debitorInfo != null && debitorInfo.Size() != 0)
                {
                    cypher_input = debitorInfo.Get(PdfName.Alt)?.ToString();
                }
            }
            else
            {
                cypher_input = referenceToUse.GetPdfObject().GetAsString(PdfName.V)?.ToString();
            }
            // The label is placed at the bottom-left corner of the widget rectangle.
            var rectangle = referenceToUse.GetRectangle().ToRectangle();

            // The fixed label is drawn whenever a widget was found, even if its value cannot be
            // located in the text. Rendering mode 1 strokes the glyph outlines without filling
            // them, so the cyan stroke color is what shows, in Courier 14 with half fill opacity.
            string replacement = "AHLARSONY";

            //********* Start anonymize section *********
            pdfCanvas.BeginText()
                    .SetFontAndSize(PdfFontFactory.CreateFont(StandardFonts.COURIER), 14)
                    .SetColor(new DeviceRgb(0f, 0f, 0f), true)
                    .SetTextRenderingMode(1)
                    .SetStrokeColor(new DeviceRgb(0f, 1f, 1f))
                    .SetExtGState(new PdfExtGState().SetFillOpacity(0.5f)) // Apply slight transparency
                    .SetTextMatrix(
                            rectangle.GetLeft(),
                            rectangle.GetBottom())
                    .ShowText(replacement)
                    .EndText();

            // A null cypher_input leaves the page text as is.
            if(cypher_input == null) {
                return;
            }
            // The value is escaped so that FindOccurrences treats it as literal text, matched
            // without regard to case.
            var indexes = FindOccurrences(pageText, Regex.Escape(cypher_input));
            
            if(indexes == null || indexes.Count == 0) {
                return;
            }

            // Only the first occurrence is edited.
            var cypher_index = indexes[0];

            // Overwrites as many characters as the label has, starting at the value and stopping
            // at the end of the text. For example, a 6-character value at index 5 turns characters
            // 5 to 13 into dashes: the 6 value characters plus the next 3.
            for(int i = 0; i < replacement.Length && cypher_index + i < pageText.Length; i++)
            {
                pageText = pageText.Remove(cypher_index+i,1);
                pageText = pageText.Insert(cypher_index+i,"-");
            }

            page.GetContentStream(0).SetData(Encoding.UTF8.GetBytes(pageText));
    
            
            
            //********* End Anonymize section *********
        }

        /// <summary>
        /// Tries each keyword in order, using only its first occurrence in the text. The position
        /// just after the keyword is passed on as the index; for example, "REF:" found at 20 gives
        /// 24.
        /// </summary>
        private PdfAnnotation findReferenceToReplace(PdfPage page, PdfDocument doc, string pageText){
            foreach (var keyword in ReferenceKeywords)
            {
                var indexes = FindOccurrences(pageText, Regex.Escape(keyword));
                if (indexes.Count == 0)
                    continue;
                
                int index = indexes[0]+ keyword.Length;
                // Border settings are read from the page's first annotation, whatever its type,
                // and are used for every widget tested.
                var borders = getBoarders(page.GetAnnotations().FirstOrDefault()?.GetPdfObject().Get(PdfName.Border), doc);
                var debitorAnnotation = findCorrectAnnotation(page, borders, index);
                
                if(debitorAnnotation == null)
                {
                    continue;
                }

                return debitorAnnotation;
            }

            return null;
        }

        /// <summary>
        /// Returns the first widget annotation, in the page's annotation order, that has a
        /// rectangle and passes the test. Non-widget annotations and annotations without a
        /// rectangle are skipped.
        /// </summary>
        private PdfAnnotation findCorrectAnnotation(PdfPage page, PdfArray border, int index)
        {
            foreach (var annot in page.GetAnnotations()) {

                if(annot.GetSubtype() != PdfName.Widget) {
                    continue;
                }

                PdfArray bbox = annot.GetRectangle();
                if(bbox == null) {
                    continue;
                }

                // Adds the second number of the border array to the rectangle's bottom and
                // compares the sum with the index. With the default array [10, 0], a widget whose
                // bottom is at 300 is accepted for any index up to 300.
                if(bbox.ToRectangle().GetBottom() + border.GetAsNumber(1).FloatValue()  >= index)
                {
                    return annot;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves the Border entry, following an indirect reference when there is one, and
        /// returns that dictionary's D array. When there is no entry, or it does not resolve to a
        /// dictionary, the default array [10, 0] is returned instead.
        /// </summary>
        private PdfArray getBoarders(PdfObject border, PdfDocument doc)
        {
            PdfDictionary annotDictionary = null;
            if(border == null){
                return new PdfArray(new List<PdfObject> { new PdfNumber(10), new PdfNumber(0) });
            }

            if(border.GetIndirectReference() != null)
            {
                annotDictionary = border.GetIndirectReference().GetRefersTo() as PdfDictionary;
            }else {
                annotDictionary = border as PdfDictionary;
            }

            if(annotDictionary == null)
            {
                return new PdfArray(new List<PdfObject> { new PdfNumber(10), new PdfNumber(0) });
            }
            return annotDictionary.Get(PdfName.D) as PdfArray;
        }

        /// <summary>
        /// Returns the start index of every case-insensitive match of pattern in input, in order,
        /// or an empty list when there is none. The pattern is a regex, so callers escape literal
        /// text first.
        /// </summary>
        public static List<int> FindOccurrences(string input, string pattern)
        {
            List<int> indexes = new List<int>();

            // Use Regex to find matches with full case insensitivity
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            MatchCollection matches = regex.Matches(input);

            // Store starting index of each match
            foreach (Match match in matches)
            {
                indexes.Add(match.Index);
            }

            return indexes;
        }
    }
}
