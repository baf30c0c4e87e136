namespace Controller.DTOs
{
    /// <summary>
    /// The SeriesCountRowDTO members the data-sync statistics reports print (vouchers counted per
    /// voucher type and series).
    /// </summary>
    public partial class SeriesCountRowDTO
    {
        public int VchType { get; set; }
        public long SeriesCode { get; set; }
        public string SeriesName { get; set; }
        public long Count { get; set; }
    }
}
