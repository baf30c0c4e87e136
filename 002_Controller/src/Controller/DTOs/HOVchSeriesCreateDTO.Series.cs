namespace Controller.DTOs
{
    /// <summary>The names the branch office's configuration screen reads a head office series by.</summary>
    public partial class HOVchSeriesCreateDTO
    {
        /// <summary>Voucher type of the series.</summary>
        public int VchType { get; set; }
        public VoucherNumberingDTO Numbering { get => VchNumbering; set => VchNumbering = value; }
        public SyncRightDTO Right { get => SyncRightsOnAssgn; set => SyncRightsOnAssgn = value; }
    }

    public partial class SyncRightDTO
    {
        /// <summary>The local code of the voucher series the rights are assigned on.</summary>
        public long SeriesCode { get; set; }
    }
}
