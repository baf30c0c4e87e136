namespace Domain.Entities
{
    /// <summary>
    /// The automatic number a serial number was generated with (ItemSerialNoDetail.AutoSrNo, which the
    /// serial-number entry reads back to continue the numbering); null for a serial entered by hand.
    /// </summary>
    public partial class ItemSerialNoEntity
    {
        public long? AutoSrNo { get; set; }
    }
}
