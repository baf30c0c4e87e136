/*
 * Reports a validation run as a three-level tree: the counts checked and succeeded, one result per
 * checked record, and for each result the fields with their current value, suggested value and
 * reason. Lists start empty. The counts are set on their own and are not computed from Results.
 */
using System.Collections.Generic;

namespace Controller.OCR
{
    public class OcrValidationDTO
    {
        public int TotalChecked { get; set; }
        public int SuccessCount { get; set; }
        public List<OcrValidationResultDTO> Results { get; set; } = new();
    }

    public class OcrValidationResultDTO
    {
        public string Identifier { get; set; }
        public string Voucher { get; set; }
        /// <summary>
        /// Nullable, so a record with no voucher id stays null rather than zero.
        /// </summary>
        public int? VoucherId { get; set; }
        public string VoucherName { get; set; }
        public List<OcrValidationFieldDTO> Fields { get; set; } = new();
    }

    public class OcrValidationFieldDTO
    {
        public string Field { get; set; }
        public string CurrentValue { get; set; }
        public string SuggestedValue { get; set; }
        public string Reason { get; set; }
    }
}
