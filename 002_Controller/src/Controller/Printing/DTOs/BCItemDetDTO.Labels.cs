namespace Controller.Printing.DTOs
{
    /// <summary>The names the barcode label options use for an item line: its code and name, and how many labels to print.</summary>
    public partial class BCItemDetDTO
    {
        public int itemCode { get => Item_ID; set => Item_ID = value; }
        public string itemName { get => Item_Name; set => Item_Name = value; }
        public int barcodeQty { get; set; }
    }
}
