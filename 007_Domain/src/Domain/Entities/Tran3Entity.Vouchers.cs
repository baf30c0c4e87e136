namespace Domain.Entities
{
    /// <summary>
    /// The bill-reference columns a voucher's references need beyond the ones the readers already
    /// name: the reference number as typed and the serial number of the account line it belongs to.
    /// </summary>
    public partial class Tran3Entity
    {
        public string RefNo { get; set; }
        public int AccSrNo { get; set; }
    }
}
