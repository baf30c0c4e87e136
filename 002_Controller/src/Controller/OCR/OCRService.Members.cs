using CrossCutting;

namespace Controller.OCR
{
    public partial class OCRService
    {
        /// <summary>
        /// The validation and the unmapped data of the last scan this service read.
        /// </summary>
        public OcrValidationDTO LastValidation => _validation;

        public OcrUnmappedDataDTO LastUnmappedData => _unmappedData;

        /// <summary>
        /// Whether a PDF can be scanned (not password protected, not damaged) and its page count.
        /// </summary>
        public static PdfCheckResult CheckPdf(string filePath) => FileValidator.InspectPdf(filePath);

        public static bool IsImageReadable(string filePath) => FileValidator.IsImageReadable(filePath);
    }
}
