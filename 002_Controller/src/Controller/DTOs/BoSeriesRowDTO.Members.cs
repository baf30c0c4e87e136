namespace Controller.DTOs
{
    /// <summary>
    /// The BoSeriesRowDTO members the data-sync repository fills (a voucher series of a branch).
    /// </summary>
    public partial class BoSeriesRowDTO
    {
        public int Number { get => _Number; set => _Number = value; }
        public string Description { get => _Description; set => _Description = value; }
        public long SiteID { get => _SiteID; set => _SiteID = value; }
    }
}
