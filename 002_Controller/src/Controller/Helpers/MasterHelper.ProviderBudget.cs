using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>
        /// Data source the program is connected to (GlobalVars.provider): the database providers of
        /// DatabaseProviders, and Tally's company data on 3, the code they leave free; masters read
        /// from Tally keep no images.
        /// </summary>
        public enum ConnectingProvider
        {
            Access = DatabaseProviders.Access,
            SQLServer = DatabaseProviders.SQLServer,
            Tally = 3,
            SQLite = DatabaseProviders.SQLite,
        }

        /// <summary>
        /// Budgets and targets are kept for accounts of the revenue and expense groups (sales and
        /// income, purchase and expenses) and for parties (their sale / purchase targets).
        /// </summary>
        public static bool ifBudgetsApplicable(long grpCode)
            => grpCode > 0 && (ifSaleIncome(grpCode) || ifPurchaseExpense(grpCode) || ifParty(grpCode));
    }
}
