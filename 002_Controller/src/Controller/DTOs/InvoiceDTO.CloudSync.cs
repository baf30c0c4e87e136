namespace Controller.DTOs
{
    public partial class InvoiceDTO
    {
        /// <summary>Whether a broker is involved in the voucher (the mobile app's voucher data carries it).</summary>
        public bool BrokerInvolved { get; set; }
    }
}
