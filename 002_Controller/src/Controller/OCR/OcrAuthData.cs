namespace Controller.OCR
{
    /// <summary>OCR service authentication data returned after successful sign-in</summary>
    public class OcrAuthData
    {
        /// <summary>
        /// Lower-case names match the service JSON; renaming them breaks deserialisation.
        /// </summary>
        public string token { get; set; }
        public string message { get; set; }
    }
}
