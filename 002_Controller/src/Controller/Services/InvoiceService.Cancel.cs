namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>
        /// Cancels the voucher, keeping the narration as the reason; false with the reason in
        /// errorMessage when the store refuses. The voucher type names the list the cancel comes
        /// from; the voucher code alone identifies the voucher.
        /// </summary>
        public bool cancelInvoice(long vchCode, string narration, int vchType, ref string errorMessage)
            => Repo.cancelInvoice(vchCode, narration, ref errorMessage);
    }
}
