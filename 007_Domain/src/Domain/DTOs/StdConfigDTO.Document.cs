namespace Domain.DTOs
{
    /// <summary>
    /// The rest of what the document design screens (FrmConfigStdDoc, frmConfigStdDoc1/2) enter, kept with the
    /// report's standard format; the logo path and size and the Show* switches are in PrintSettingsDTO.cs.
    /// </summary>
    public partial class StdConfigDTO
    {
        public string InvoiceHeading { get; set; }
        public string Footer { get; set; }
        public bool PrePrintedHeader { get; set; }
        public int LinesToSkip { get; set; }

        /// <summary>Where the logo is printed ("Left"/"Right") and how ("Logo"/"Watermark").</summary>
        public string LogoPosition { get; set; }
        public string LogoType { get; set; }

        /// <summary>"Single" or "Double" body.</summary>
        public string Body { get; set; }

        public bool PrintOuterBox { get; set; }
        public bool PrintITCEligibility { get; set; }
        public bool PrintPreAuthenticated { get; set; }
        public bool PrintGSTSeparately { get; set; }
        public bool PrintEInvIRNAckNo { get; set; }
        public bool PrintQuotationOrderChallan { get; set; }
        public bool PrintPartyDetails { get; set; }
        public bool PrintBillingShipping { get; set; }
        public bool PrintBillSundryDetails { get; set; }
        public bool PrintSalesmanName { get; set; }
        public bool PrintFullPage { get; set; }
        public bool PrintZeroAmountItems { get; set; }
        public bool PrintVchCreationTime { get; set; }
        public bool PrintSerialNoDetails { get; set; }
        public bool PrintParameterizedDetails { get; set; }
        public bool PrintBillReference { get; set; }
        public bool PrintPartyAddress { get; set; }
        public bool PrintShortNarration { get; set; }
        public bool PrintCostCentre { get; set; }
        public bool PrintInstrumentDetails { get; set; }

        public string Declaration1 { get; set; }
        public string Declaration2 { get; set; }
        public string Terms1 { get; set; }
        public string Terms2 { get; set; }
        public string Terms3 { get; set; }
        public string Terms4 { get; set; }
        public string Terms5 { get; set; }
        public string BankDetails { get; set; }

        /// <summary>The "For ..." line above the authorised signatory (Sign1).</summary>
        public string SignatoryFor { get; set; }
        public bool PrintUserSignature { get; set; }
        public double SignHeight { get; set; }
        public double SignWidth { get; set; }

        /// <summary>The body layout (each column's width and caption) the body configuration (Config_StdDoc3) enters.</summary>
        public InvoiceCompInfoDTO InvoiceCompInfo { get => invoiceCompInfoDto; set => invoiceCompInfoDto = value; }
    }
}
