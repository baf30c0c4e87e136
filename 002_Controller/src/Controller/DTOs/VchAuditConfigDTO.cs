namespace Controller.DTOs
{
    /// <summary>
    /// A row of the Voucher Audit Configuration page: a voucher type, its series and the users who can audit it.
    /// </summary>
    public class VchAuditConfigDTO
    {
        public string VoucherType { get; set; }
        public string VoucherSeries { get; set; }
        public string UsersWhoCanAudit { get; set; }
    }
}
