namespace Controller.DTOs
{
    /// <summary>
    /// Where opening balances and bank reconciliation of a branch are updated (head office
    /// config screen).
    /// </summary>
    public partial class HoBoSyncConfigDTO
    {
        public DirectionalFlagDTO AccountOpeningBalance { get; set; } = new DirectionalFlagDTO();
        public DirectionalFlagDTO ItemOpeningBalance { get; set; } = new DirectionalFlagDTO();
        public DirectionalFlagDTO CostCentreOpeningBalance { get; set; } = new DirectionalFlagDTO();
        public DirectionalFlagDTO BankReconciliation { get; set; } = new DirectionalFlagDTO();
    }
}
