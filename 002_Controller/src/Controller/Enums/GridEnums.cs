namespace Controller.Enums
{
    /// <summary>Codes the account master's save reads (CustomerMast).</summary>
    public static class GridEnums
    {
        /// <summary>Type of ledger as MasterHelper.getLedgerTypeStr numbers it: 0 general, 1 statutory (sub) ledger.</summary>
        public enum LedgerType
        {
            General = 0,
            Statutory = 1,
        }

        /// <summary>Type of dealer as AccountService.getTypeOfDealer / CommonFnc.getDealerStr number it.</summary>
        public enum TypeOfDealer
        {
            UnregisteredDealer = Constants.MasterConstants.GST_TYPE_OF_DEALER_UNREG,
            RegisteredDealer = Constants.MasterConstants.GST_TYPE_OF_DEALER_REG,
            Composition = Constants.MasterConstants.GST_TYPE_OF_DEALER_COMPOSITION,
        }
    }
}
