namespace Controller.DTOs
{
    /// <summary>The serial-number entry members the item serial screen (ItemSNQtyIn) copies into its input.</summary>
    public partial class ItemSerialNoInput
    {
        public int VchItemSN { get; set; }
        public bool ManualNumbering { get; set; }
        public int DefaultPricesAppliedOnSales { get; set; }
        public int DefaultPricesAppliedOnPurc { get; set; }
        public bool SerialNoChanged { get; set; }
    }
}
