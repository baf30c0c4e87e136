namespace Controller.Services
{
    /// <summary>The type-of-dealer code of its option text (CommonFnc.getDealerStr's table).</summary>
    public partial class AccountService
    {
        public int getTypeOfDealer(string dealerText) => Controller.Helpers.CommonFnc.getDealerType(dealerText);
    }
}
