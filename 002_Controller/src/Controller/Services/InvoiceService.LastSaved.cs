namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>
        /// Code of the voucher a voucher form saved last; the form opened from the cloud-sync import sets it
        /// on save, and the import reads and resets it (0 = left without saving).
        /// </summary>
        public static long LastSavedVchCode { get; set; }

        /// <summary>Source of the voucher being imported from cloud sync (InvoiceDTO.Source); 0 = none.</summary>
        public static int OverrideSource { get; set; }
    }
}
