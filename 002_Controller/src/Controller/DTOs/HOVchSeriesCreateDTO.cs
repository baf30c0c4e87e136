/*
 * Describes one voucher series by RefId, name and SeriesId, plus a VoucherNumberingDTO and a
 * SyncRightDTO that both stay null until set.
 */
namespace Controller.DTOs
{
    public partial class HOVchSeriesCreateDTO
    {
        public int RefId { get; set; }
        public string SeriesName { get; set; }
        public long SeriesId { get; set; }
        public VoucherNumberingDTO VchNumbering { get; set; }
        public SyncRightDTO SyncRightsOnAssgn { get; set; }
    }
}
