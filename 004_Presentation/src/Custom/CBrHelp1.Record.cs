public partial class CBrHelp1
{
    /// <summary>
    /// Browse record kinds the screens name (RecType): the executive browse of the super-user form lists salesmen,
    /// the broker list (MasterConstants.H1_BROKER), as Views/Reports/RepOptionViewCodes' RecType.TradersOrSalesman.
    /// </summary>
    public enum Record
    {
        Salesman = Controller.Constants.MasterConstants.H1_BROKER
    }
}
