/*
 * String constants for bill sundry options, in four groups: type, nature, basis of charges and
 * applied-on. The values read as display text, so default string equality must match them exactly,
 * including case, spaces and trailing periods, as in "Round Off" and "Per Main Qty.". Changing a
 * value changes what those comparisons match.
 */
namespace Controller.OCR
{
    /// <summary>
    /// Constants for OCR-to-BS (Bill Sundry) option values.
    /// </summary>
    public static partial class OcrBsOptions
    {
        // BS Type
        public const string Additive = "Additive";
        public const string Subtractive = "Subtractive";

        // Nature
        public const string NatureOthers = "Others";
        public const string NatureCGST = "CGST";
        public const string NatureIGST = "IGST";
        public const string NatureDiscount = "Discount";
        public const string NatureRoundOff = "Round Off";

        // Basis of Charges
        public const string BasisPercentage = "Percentage";
        public const string BasisAbsolute = "Absolute Amount";
        public const string BasisMainQty = "Per Main Qty.";
        public const string BasisAltQty = "Per Alt. Qty.";
        public const string BasisPackQty = "Per Packaging Qty.";

        // Applied On
        public const string AppliedOnNettBill = "Nett Bill amount";
        public const string AppliedOnTaxable = "Taxable Amount";
    }
}
