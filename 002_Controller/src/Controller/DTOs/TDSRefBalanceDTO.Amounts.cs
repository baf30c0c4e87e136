namespace Controller.DTOs
{
    /// <summary>
    /// The balance of a TDS reference as the TDS reversal screen totals it: voucher amount, TDS,
    /// surcharge, cess and SHE cess.
    /// </summary>
    public partial class TDSRefBalanceDTO
    {
        public double VchAmt { get; set; }
        public double TdsAmt { get; set; }
        public double SurchargeAmt { get; set; }
        public double CessAmt { get; set; }
        public double SHECessAmt { get; set; }
    }
}
