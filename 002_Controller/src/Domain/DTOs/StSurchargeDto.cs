/*
 * Surcharge settings: code, name and caption, with switches for applying on tax or on amount,
 * being inclusive, and printing separately.
 */
namespace Domain.DTOs
{
    public class StSurchargeDto
    {
        private int code;
        private string name;
        private bool applyOnTax;
        private bool applyOnAmount;
        private bool isInclusive;
        private string caption;
        private bool printSeparately;
    }
}
