namespace Controller.OCR
{
    /// <summary>
    /// Bank account details extracted by OCR
    /// </summary>
    public class OcrBank
    {
        /// <summary>
        /// Names match the OCR JSON keys; any of them can be null if the field was not read.
        /// </summary>
        public string account_number { get; set; }
        public string bank_name { get; set; }
        public string branch { get; set; }
        public string ifsc_code { get; set; }
        public string swift_code { get; set; }
    }
}
