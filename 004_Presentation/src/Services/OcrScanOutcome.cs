using Controller.DTOs;

namespace Presentation.Services
{
    /// <summary>
    /// Outcome of a single OCR scan. Holds the mapped invoice plus the raw payload so callers
    /// can each continue the pipeline their own way.
    /// </summary>
    public sealed class OcrScanOutcome
    {
        /// <summary>
        /// Dto holds the mapped invoice, while StandardJson and Resp keep the raw payloads so each
        /// caller can continue its own pipeline.
        /// </summary>
        public InvoiceDTO Dto;
        public string StandardJson;
        public string Resp;
        public bool Ok;
        public bool GstinValidated;
        public Controller.OCR.OCRService.OcrTimingBreakdown Timing;
    }
}
