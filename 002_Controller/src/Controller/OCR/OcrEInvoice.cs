namespace Controller.OCR
{
    /// <summary>
    /// E-Invoice reference details from OCR extraction
    /// </summary>
    public class OcrEInvoice
    {
        /// <summary>
        /// Values come as text; ackDate is not parsed here.
        /// </summary>
        public string irn { get; set; }
        public string ackNo { get; set; }
        public string ackDate { get; set; }
    }
}
