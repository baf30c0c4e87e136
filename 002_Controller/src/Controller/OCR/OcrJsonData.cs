/*
 * The deserialization target for an invoice extraction response. Its lowercase property names
 * match the JSON keys, so renaming a property breaks the mapping. Nested parts such as parties,
 * line items, charges, summary and transport come as their own classes.
 */
namespace Controller.OCR
{
    /// <summary>
    /// OCR JSON response structure for invoice data extraction.
    /// </summary>
    public class OcrJsonData
    {
        public OcrParty buyer { get; set; }
        public OcrParty consignee { get; set; }
        public OcrSeller seller { get; set; }
        public OcrEInvoice eInvoice { get; set; }
        /// <summary>
        /// The invoice date arrives as text, not a DateTime, so callers must parse it themselves.
        /// </summary>
        public string invoiceDate { get; set; }
        public string invoiceNo { get; set; }
        public string placeOfSupply { get; set; }
        /// <summary>
        /// A nullable long: it holds whole numbers only and is null when the value is absent.
        /// </summary>
        public long? totalAmount { get; set; }
        public string transactionType { get; set; }
        public System.Collections.Generic.List<OcrLineItem> lineItems { get; set; }
        public System.Collections.Generic.List<OcrOtherCharge> otherCharges { get; set; }

        public string lutarnNo { get; set; }
        public string vesselNo { get; set; }
        public string shippingBillNo { get; set; }

        /// <summary>
        /// Summary section with totals
        /// </summary>
        public OcrSummary summary { get; set; }

        /// <summary>
        /// Transport details section
        /// </summary>
        public OcrTransport transport { get; set; }
    }
}
