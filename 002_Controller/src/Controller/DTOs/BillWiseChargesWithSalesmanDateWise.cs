/*
 * Holds one row of bill-wise charges with salesman shares. Every property is a string, including
 * rates, amounts, percentages and the quantity, so assignment checks no format and any arithmetic
 * depends on the caller parsing the text.
 */
namespace Controller.DTOs
{
    /// <summary>
    /// Empty or non-numeric text is stored exactly as given, so a caller that totals NETAMT or QTY
    /// must decide how to treat such values.
    /// </summary>
    public class BillWiseChargesWithSalesmanDateWise
    {
        public string CHARGESTYPE { get; set; }
        public string LOCATION { get; set; }
        public string BATCH { get; set; }
        public string VARIANTCODE { get; set; }
        public string ACTUALRATE { get; set; }
        public string NETAMT { get; set; }
        public string NARRATION { get; set; }
        public string CDATE { get; set; }
        public string SERIAL { get; set; }
        public string FBRMASTID { get; set; }
        public string ADJUSTMENTTYPE { get; set; }
        public string SEAFREIGHT { get; set; }
        public string AIRFREIGHT { get; set; }
        public string INTRESTPERCENT { get; set; }
        public string INSURANCEPERCENT { get; set; }
        public string REFSERIAL { get; set; }
        public string DELVFLAG { get; set; }
        public string INSBYOURCORESSPERCENT { get; set; }
        public string INSANDPACK { get; set; }
        public string INTRESTAMT { get; set; }
        public string REFDLVSERIAL { get; set; }
        public string CHARGESGROUP { get; set; }
        public string POTYPE { get; set; }
        public string MFGPERCENT { get; set; }
        public string INCENTIVEPER { get; set; }
        public string QTY { get; set; }
        /// <summary>
        /// SALESMANKEY with SALESMANPERCENT, and OTHERSALESMANKEY with OTHERSALESMANPER further
        /// down, pair a key with its share; the role percentages between them are separate strings,
        /// and no sum is enforced here.
        /// </summary>
        public string SALESMANKEY { get; set; }
        public string SALESMANPERCENT { get; set; }
        public string CHANGE { get; set; }
        public string LOCALPER { get; set; }
        public string PROMOTERPER { get; set; }
        public string BRANDMANAGERPER { get; set; }
        public string MARKETINGHEADPER { get; set; }
        public string ACCOUNTSECTIONPER { get; set; }
        public string PROMOSECTIONPER { get; set; }
        public string REGIONALMANAGERPER { get; set; }
        public string OTHERSALESMANKEY { get; set; }
        public string OTHERSALESMANPER { get; set; }
        public string ADDLTAX1PER { get; set; }
        public string ADDLTAX2PER { get; set; }
    }
}
