using Controller.Helpers;
using Controller.OCR;

namespace Presentation.Services
{
    /// <summary>
    /// Runs one document scan (on a worker thread) and gathers what the voucher screens and the AI Scan
    /// page continue with: the voucher data, the reason when it failed, the payload in standard form,
    /// whether the party's GSTIN passed its check, and the timing. The scan's unmapped data and checks
    /// stay on <paramref name="ocr"/> (LastUnmappedData, LastValidation).
    /// </summary>
    public static class OcrScanWorker
    {
        public static OcrScanOutcome ScanFile(OCRService ocr, string filePath, string ocrType)
        {
            ocr = ocr ?? new OCRService();
            var dto = ocr.Scan(filePath, ocrType, out string resp, out string standardJson);
            string msg = null;
            return new OcrScanOutcome
            {
                Dto = dto,
                Ok = dto != null,
                Resp = resp,
                StandardJson = standardJson,
                GstinValidated = dto != null && !string.IsNullOrEmpty(dto.tmpPartyGstin)
                    && MasterHelper.GSTINValidation4CheckSum(dto.tmpPartyGstin, ref msg),
                Timing = ocr.Timing
            };
        }
    }
}
