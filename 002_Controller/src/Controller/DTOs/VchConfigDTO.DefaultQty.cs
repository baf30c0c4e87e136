namespace Controller.DTOs
{
    public partial class VchConfigDTO
    {
        /// <summary>Quantity a new item row of the series starts with (0 = none).</summary>
        public double DefaultQty { get; set; }
    }
}
