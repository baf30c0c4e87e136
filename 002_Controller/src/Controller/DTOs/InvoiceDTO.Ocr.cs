namespace Controller.DTOs
{
    public partial class InvoiceDTO
    {
        /// <summary>The party's GSTIN as a scanned document (AI Scan) printed it; "" when none was read.</summary>
        public string tmpPartyGstin { get; set; }

        /// <summary>The PAN and the GST state digits taken from tmpPartyGstin once it passed its check (OCRService.applyGstinDerivedFields).</summary>
        public string tmpPartyPan { get; set; }
        public string tmpPartyStateTin { get; set; }

        /// <summary>The party's state, address, e-mail and phone as the scanned document printed them (for creating its account).</summary>
        public string tmpPartyState { get; set; }
        public string tmpPartyAddress { get; set; }
        public string tmpPartyEmail { get; set; }
        public string tmpPartyPhone { get; set; }
    }
}
