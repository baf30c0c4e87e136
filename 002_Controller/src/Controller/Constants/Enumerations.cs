namespace Controller.Constants
{
    /// <summary>
    /// Code tables FrmPurchaseDetails names as Controller.Constants.Enumerations.*.
    /// </summary>
    public static class Enumerations
    {
        /// <summary>
        /// InvoiceDTO.SupplierType: the supplier document a purchase-side voucher carries. No constant exists in the
        /// tree; 0 (the default) is a plain bill, 1 a supplier's debit note, 2 a supplier's credit note.
        /// </summary>
        public enum ESUPTYPE
        {
            BILL = 0,
            DNSUP = 1,
            CNSUP = 2
        }

        /// <summary>
        /// Country codes as CompSettings.Country holds them (CommonFnc.Countries: 1 India, 3 Nepal, 13 UAE,
        /// 14 Vietnam). The tree gives no code for Ethiopia, Saudi Arabia or Egypt: they take negative values that
        /// no company carries, so their branches stay unused until the codes are known.
        /// </summary>
        public enum ECountry
        {
            INDIA = COUNTRY.INDIA,
            NEPAL = 3,
            UAE = 13,
            VIETNAM = 14,
            ETHIOPIA = -1,
            SAUDI = -2,
            EGYPT = -3
        }
    }
}
