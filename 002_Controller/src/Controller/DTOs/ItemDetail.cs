namespace Controller.DTOs
{
    /// <summary>
    /// One item line of an inventory voucher (InvoiceDTO.ItemDets): item, quantities in main and
    /// alternate unit, prices, discount and markup, batches, serial numbers and parameter stock.
    /// </summary>
    public partial class ItemDetail
    {
    }
}
