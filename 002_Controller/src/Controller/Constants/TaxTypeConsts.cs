namespace Controller.Constants
{
    /// <summary>
    /// Country codes as CompSettings.Country holds them (1 = India; BSMast and the GST screens
    /// test Country == 1).
    /// </summary>
    public static class COUNTRY
    {
        public const int INDIA = 1;
    }

    /// <summary>
    /// CompSettings.SalesTaxType values: 0 VAT, 1 GST, 2 CST (FrmUpdateMasterBalances shows 0 as
    /// "VAT" and 1 as "GST"; FrmPurchaseDetails groups 0 and 2 as the pre-GST types).
    /// </summary>
    public static class VAT_GST_TYPE
    {
        public const int VAT_TYPE = 0;
        public const int GST_TYPE = 1;
        public const int CST_TYPE = 2;
    }

    /// <summary>
    /// Account tax types (AccountDTO.TaxType, getTaxTypeFromAccCode) of the GST heads, as
    /// FrmGSTInfoViewModel reads them: 72 CGST, 73 IGST, 71 SGST/UTGST, 74 cess, 75 additional
    /// cess. CESS_STATE_TYPE is 85, the first head after the GST group in the account
    /// screen's tax type list (no code names it).
    /// </summary>
    public static class TAX_TYPE
    {
        public const int SGST_TYPE = 71;
        public const int CGST_TYPE = 72;
        public const int IGST_TYPE = 73;
        public const int CESS_ON_GST_TYPE = 74;
        public const int ADDL_CESS_ON_GST_TYPE = 75;
        public const int CESS_STATE_TYPE = 85;
    }
}
