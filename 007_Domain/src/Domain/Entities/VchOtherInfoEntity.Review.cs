namespace Domain.Entities
{
    /// <summary>
    /// VchOtherInfo.B2: set on a voucher saved with a temporary number (a mobile voucher waiting for
    /// review), as the voucher review screen's own SQL names it.
    /// </summary>
    public partial class VchOtherInfoEntity
    {
        public bool? B2 { get; set; }
    }
}
