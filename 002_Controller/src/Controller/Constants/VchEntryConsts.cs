namespace Controller
{
    /// <summary>
    /// Voucher types of the Advance/RCM/GST journal (AdvanceRCMJVViewModel, the only user): it posts,
    /// lists series for and saves (config L13) its journals as Receipt, and detectGSTPaymentVchTypeName
    /// reads 16 back as Journal, so Receipt is the journal type 16 (createAccEntry's default); payment 19.
    /// </summary>
    public static class TVchType
    {
        public const int Receipt = 16;
        public const int Journal = 16;
        public const int Payment = 19;
    }

    /// <summary>Side of an account line (AccDetail.AmountType): 1 debit, 2 credit.</summary>
    public static class TobeCreditedType
    {
        public const int Dr = 1;
        public const int Cr = 2;
    }

    /// <summary>Region of a GST report (RepOptionsDTO.RegionType): within the state or between states.</summary>
    public static class TLocalType
    {
        public const int ltIntra = 1;
        public const int ltInter = 2;
    }

    /// <summary>
    /// The company's GST dealer type (CompSettings.TypeOfDealer): 0 regular, 1 composition (the
    /// quarterly flow of RepOptionsViewModel), 2 services.
    /// </summary>
    public static class __enGSTCompType
    {
        public const int dtRegular = 0;
        public const int dtComposition = 1;
        public const int dtServices = 2;
    }

    /// <summary>
    /// Account tax types (AccountDTO.TaxType) of the default tax accounts the Advance/RCM journal
    /// looks up with OtherServices.getAccCodeFromTaxType. The GST heads follow FrmGSTInfoViewModel:
    /// 73 IGST, 72 CGST, 71 SGST, 74 cess, 75 additional cess; 8x the same heads under RCM; 91-93
    /// the third (output) group. The TCS output heads (86-88) are named by no code in the tree.
    /// </summary>
    public static class AccdeftaxtypedetailEnum
    {
        public const int dsTaxableMaterial = 73;
        public const int dsCentIGSTOffset = 72;
        public const int dsSateIGSTOffset = 71;
        public const int dsCessOffset = 74;
        public const int dsAdditionalSurchargeOffset = 75;
        public const int dsTaxableMaterialRCM = 83;
        public const int dsCentIGSTOffsetRCM = 82;
        public const int dsSateIGSTOffsetRCM = 81;
        public const int dsCessIGSTOffsetRCM = 84;
        public const int dsTDSOutputOffset = 91;
        public const int dsTDSCentOutputOffset = 92;
        public const int dsTDSSateOutputOffset = 93;
        public const int dsTCSOutputOffset = 86;
        public const int dsTCSCentOutputOffset = 87;
        public const int dsTCSSateOutputOffset = 88;
    }
}
