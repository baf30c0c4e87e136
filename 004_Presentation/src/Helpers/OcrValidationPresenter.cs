using System.Text;
using Controller.OCR;
using Presentation.Services;

namespace Presentation.Helpers
{
    /// <summary>
    /// Shows the checks a document scan reports (OCRService.LastValidation): for each voucher the fields whose
    /// read value differs from the suggested one, with the reason. Nothing is shown when no field was flagged.
    /// </summary>
    public static class OcrValidationPresenter
    {
        public static void ShowIfAny(OcrValidationDTO validation)
        {
            if (validation?.Results == null) return;
            var text = new StringBuilder();
            foreach (OcrValidationResultDTO result in validation.Results)
            {
                if (result?.Fields == null || result.Fields.Count == 0) continue;
                string voucher = !string.IsNullOrWhiteSpace(result.VoucherName) ? result.VoucherName
                    : (!string.IsNullOrWhiteSpace(result.Voucher) ? result.Voucher : result.Identifier);
                if (!string.IsNullOrWhiteSpace(voucher)) text.AppendLine(voucher + ":");
                foreach (OcrValidationFieldDTO field in result.Fields)
                {
                    if (field == null) continue;
                    text.Append("  ").Append(field.Field).Append(": ").Append(field.CurrentValue)
                        .Append(" -> ").Append(field.SuggestedValue);
                    if (!string.IsNullOrWhiteSpace(field.Reason)) text.Append(" (").Append(field.Reason).Append(')');
                    text.AppendLine();
                }
            }
            if (text.Length == 0) return;
            PopupService.Instance.ShowWarning("Please Check Scanned Data", text.ToString().TrimEnd());
        }
    }
}
