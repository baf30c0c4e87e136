/*
 * Flags interstate and zero-tax cases and holds a GST rate as a double.
 */
namespace Domain.DTOs
{
    public class MasterSupportTaxData
    {
        public bool InterState { get; set; }
        public bool IsZeroTax { get; set; }
        public double GSTTaxRate { get; set; }
    }
}
