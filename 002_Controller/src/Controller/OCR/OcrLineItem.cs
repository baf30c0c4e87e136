/*
 * Carries one line item's values as plain settable properties. The numeric ones are nullable
 * decimals or a nullable int, so a value that was never given stays null and is not read as zero.
 */
namespace Controller.OCR
{
    public class OcrLineItem
    {

        public int? LineNumber { get; set; }
        public string Hsn { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal? Qty { get; set; }
        public string Uom { get; set; }
        public decimal? Rate { get; set; }
        public decimal? Amount { get; set; }

        public decimal? Discount { get; set; }
        public decimal? Deduction { get; set; }
        public decimal? LocalTax { get; set; }
        public decimal? LocalTaxPer { get; set; }
    }
}
