using Controller.DTOs;
using Controller.OCR;
using Presentation.ViewModels;

namespace Presentation.Services
{
    public static partial class OcrBatchScanService
    {
        /// <summary>An inline scan a voucher screen runs (and may hand over with AdoptRunningScan).</summary>
        public static OcrScanOutcome RunScan(OCRService ocr, string filePath, string ocrType)
            => OcrScanWorker.ScanFile(ocr, filePath, ocrType);

        /// <summary>Scans a logged file as the document type its row names.</summary>
        static partial void scanLoggedFile(AILogInfoDTO row, ref OcrScanOutcome outcome)
        {
            if (!FrmOcrBatchScanViewModel.TryMapType(row.DocType, out short _, out string ocrType))
                throw new System.InvalidOperationException("Please pick a document type.");
            outcome = OcrScanWorker.ScanFile(new OCRService(), row.FilePath, ocrType);
        }
    }
}
