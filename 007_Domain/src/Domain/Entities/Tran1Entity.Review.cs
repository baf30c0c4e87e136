namespace Domain.Entities
{
    /// <summary>
    /// The automatic number of a voucher (Tran1.AutoVchNo, as the voucher review screen's own SQL
    /// names it).
    /// </summary>
    public partial class Tran1Entity
    {
        public int AutoVchNo { get; set; }
    }
}
