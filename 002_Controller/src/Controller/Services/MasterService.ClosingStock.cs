namespace Controller.Services
{
    public partial class MasterService
    {
        /// <summary>
        /// Saves a stock account's closing stock per financial month (index 1..12, negative = debit)
        /// with each month's freeze flag (ClosingStocks screen).
        /// </summary>
        public void saveClosingStock(int mastCode, double[] closingStock, bool[] freeze) =>
            Repo.saveClosingStockWithFreeze(mastCode, closingStock, freeze);
    }
}
