namespace Controller.DTOs
{
    public partial class VchConfigDTO
    {
        /// <summary>
        /// Quantity a new item row of the series starts with (0 = none): the default quantity of the series' grid
        /// configuration (POSGridConfigDTO.ValQuantity), set when the configuration is loaded.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public double DefaultQty { get; set; }
    }
}
