/*
 * Holds nine independent bool switches with no logic. All of them are false on a new instance, so
 * each switch is off until a caller sets it.
 */
namespace Controller.DTOs
{
    /// <summary>
    /// Packing details show/hide configuration flags.
    /// </summary>
    public class PackingDetailsConfigDTO
    {
        public bool ShowRate { get; set; }
        public bool ShowMRP { get; set; }
        public bool ShowQty { get; set; }
        public bool ShowNN { get; set; }
        public bool ShowStock { get; set; }
        public bool ShowTaxableValue { get; set; }
        public bool ShowVatAmt { get; set; }
        public bool ShowSalesRate { get; set; }
        public bool ShowLineNo { get; set; }
    }
}
