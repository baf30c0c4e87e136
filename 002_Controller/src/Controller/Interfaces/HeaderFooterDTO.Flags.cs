namespace Controller.Interfaces
{
    /// <summary>
    /// The additional print fields of a report (IPrintRepository.getAdditionalFldsForBusyMagic /
    /// saveAdditionalFldsForBusyMagic): header and footer on every page, the party balance, the two
    /// amounts, and the logo / QR settings of the fields above.
    /// </summary>
    public partial class HeaderFooterDTO
    {
        public bool PrintHeaderOnEveryPage { get; set; }
        public bool PrintFooterOnEveryPage { get; set; }
        public bool? PrintPartyBalance { get; set; }
        public double? Amount1 { get; set; }
        public double? Amount2 { get; set; }
        public bool PrintLogo { get => printLogo; set => printLogo = value; }
        public bool PrintQRCode { get => printQRCode; set => printQRCode = value; }
        public double WidthLogo { get => widthLogo; set => widthLogo = value; }
        public double HeightLogo { get => heightLogo; set => heightLogo = value; }
        public bool PrintLogoForA4LP { get => printLogoForA4LP; set => printLogoForA4LP = value; }
    }
}
