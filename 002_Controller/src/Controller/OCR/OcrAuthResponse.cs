namespace Controller.OCR
{
    /// <summary>
    /// OCR service authentication response structure
    /// </summary>
    public class OcrAuthResponse
    {
        /// <summary>
        /// data may be null when success is false; message then tells why.
        /// </summary>
        public OcrAuthData data { get; set; }
        public string message { get; set; }
        public bool success { get; set; }
    }
}
