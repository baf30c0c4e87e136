using iText.Forms;
using iText.Forms.Fields;
using iText.Kernel.Pdf;

namespace CrossCuttingConcerns;

using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads and masks a fixed set of AcroForm fields, each found under one of several alternative
/// names.
/// </summary>
public class PdfFieldService
{
    /// <summary>
    /// Extracts specific fields from a given PDF document by attempting
    /// multiple possible field names, returning null if fields don't exist.
    /// </summary>
    /// <param name="pdfBytes">The PDF document bytes.</param>
    /// <returns>A dictionary containing the extracted fields.</returns>
    public Dictionary<string, string> ExtractFieldValues(byte[] pdfBytes)
    {
        // Every logical key is always present in the result; a key stays null when none of its
        // alternative names exist in the form.
        var extractedFields = new Dictionary<string, string>
        {
            { "TaalId", null },
            { "KvkNummer", null },
            { "Kenmerk/Referentie/Uw kenmerk", null },
            { "AmountTotalToPay", null }
        };
        
        using (var pdfReaderStream = new MemoryStream(pdfBytes))
        using (var pdfReader = new PdfReader(pdfReaderStream))
        using (var pdfDoc = new PdfDocument(pdfReader))
        {
            // Passing false means no AcroForm is created when the document has none, so null here
            // means the PDF has no form.
            PdfAcroForm form = PdfAcroForm.GetAcroForm(pdfDoc, false);
            if (form == null)
            {
                Console.WriteLine("❌ PDF does not contain any form fields.");
                return extractedFields;
            }

            // Define field mappings with multiple possible names
            var fieldMappings = new Dictionary<string, string[]>
            {
                { "TaalId", new[] { "TaalId", "TaalID" } },
                { "KvkNummer", new[] { "KvkNummer", "KVKnummer", "KVK_Nr" } },
                { "Kenmerk/Referentie/Uw kenmerk", new[] { "Kenmerk", "Referentie", "Uw kenmerk" } },
                { "AmountTotalToPay", new[] { "totaalbedrag_betalen", "AmountTotalToPay" } }
            };

            // Extract values, checking multiple possible field names
            foreach (var entry in fieldMappings)
            {
                // Names are tried in array order and the first field found wins, so earlier
                // spellings take priority.
                foreach (var fieldName in entry.Value)
                {
                    PdfFormField field = form.GetField(fieldName);
                    if (field != null)
                    {
                        extractedFields[entry.Key] = field.GetValueAsString();
                        break; // Stop checking once a valid field is found
                    }
                }
            }
        }

        return extractedFields;
    }
    
    /// <summary>
    /// Extracts and returns a pdf with the fields mutated to *s instead
    /// </summary>
    /// <param name="pdfBytes">The PDF document bytes.</param>
    /// <returns>A memorystream that already has been closed again but you can use the toArray method on it.</returns>
    public MemoryStream GetPDFWithAnonymizedFields(byte[] pdfBytes, string pseudonymizedAmount)
    {
        // The input reader and document are never closed here; only the output document is closed
        // below.
        var pdfInputStream = new MemoryStream(pdfBytes);
        PdfReader pdfReader = new PdfReader(pdfInputStream);
        PdfDocument pdfDoc = new PdfDocument(pdfReader);

        PdfAcroForm form = PdfAcroForm.GetAcroForm(pdfDoc, false);
        // Unlike extraction, masking treats a formless PDF as an error rather than returning the
        // document unchanged.
        if (form == null)
        {
            Console.WriteLine("❌ PDF does not contain any form fields.");
            // We throw an exception here as we don't know what we need to anonimize if it doesn't contain any fields
            throw new InvalidOperationException("❌ PDF does not contain any form fields.");
        }
        
        var fieldMappings = new Dictionary<string, string[]>
        {
            { "TaalId", new[] { "TaalId", "TaalID" } },
            { "KvkNummer", new[] { "KvkNummer", "KVKnummer", "KVK_Nr" } },
            { "Kenmerk/Referentie/Uw kenmerk", new[] { "Kenmerk", "Referentie", "Uw kenmerk" } },
            { "AmountTotalToPay", new[] { "totaalbedrag_betalen", "AmountTotalToPay" } }
        };
        
        foreach (var entry in fieldMappings)
        {
            foreach (var fieldName in entry.Value)
            {
                PdfFormField field = form.GetField(fieldName);
                if (field != null)
                {
                    // The amount field gets the caller's pseudonym; every other field is replaced
                    // by as many asterisks as its value has characters, e.g. "12345678" becomes
                    // "********".
                    field.SetValue(entry.Key == "AmountTotalToPay" ? pseudonymizedAmount: new string('*', field.GetValueAsString().Length));
                    break; // Stop checking once a valid field is found
                }
            }
        }
        
        MemoryStream outputPDF = new MemoryStream();
        PdfWriter outputPDFWriter = new PdfWriter(outputPDF);

        PdfDocument outputPDFDoc = new PdfDocument(outputPDFWriter);
        // Flattening turns the field values into page content, so the copied pages keep the masked
        // text but no longer have editable fields.
        form.FlattenFields();
        
        pdfDoc.CopyPagesTo(1, pdfDoc.GetNumberOfPages(), outputPDFDoc);
    
        outputPDFDoc.Close();
        // Closing outputPDFDoc also closes this stream, but ToArray still works on a closed
        // MemoryStream.
        return outputPDF;
    }
}
