namespace Controller.DTOs
{
    /// <summary>A voucher saved with a temporary number on a mobile device, as the review screen lists it.</summary>
    public partial class VchReconDTO
    {
        public long VchCode { get; set; }
        /// <summary>The voucher number it carries (the temporary number until it is reviewed).</summary>
        public string Vchno { get; set; }
        /// <summary>Where it was made (device / user).</summary>
        public string SourceDet { get; set; }
        public long PartyCode { get; set; }
        public double TotalAmt { get; set; }
        public string CreationDateTime { get; set; }
    }
}
