namespace Controller.DTOs
{
    /// <summary>
    /// The AccDetail members the account vouchers copy onto a sub-ledger line (SubAccDetail) when a
    /// row's account is a sub ledger; typed as SubAccDetail types them.
    /// </summary>
    public partial class AccDetail
    {
        public object CashFlow { get; set; }
        public int TranType { get; set; }
        public object SettlementAcc { get; set; }
    }
}
