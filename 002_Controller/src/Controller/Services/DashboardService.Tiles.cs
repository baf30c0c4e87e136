using System;
using System.Globalization;

namespace Controller.Services
{
    // The dashboard tiles' totals and trends, in the forms the dashboard screens read them.
    public partial class DashboardService
    {
        /// <summary>
        /// Whether each dashboard tile may run on its own scoped service in parallel; off unless
        /// the registered repository can be used from several threads at once.
        /// </summary>
        public static bool ShouldRunParallel { get; set; }

        /// <summary>A service with its own repository reference, for one tile.</summary>
        public static DashboardService CreateScoped() => new DashboardService();

        public double getTotalSaleAmt(DateTime fromDate, DateTime toDate) => Repo.getTotalSalesAmt(fromDate, toDate);

        public double getTotalPaymentAmtAsDouble(DateTime fromDate, DateTime toDate) => Repo.getTotalPaymentAmt(fromDate, toDate);

        public double getTotalReceiptAmtAsDouble(DateTime fromDate, DateTime toDate) => Repo.getTotalReceiptAmt(fromDate, toDate);

        /// <summary>
        /// Change of sales against the comparison period, as "+12.5%" / "-3%"; "" when there is
        /// no change to show.
        /// </summary>
        public string getSaleTrendPercentage(DateTime fromDate, DateTime toDate, double saleAmt)
        {
            bool up = false;
            return trendText(Repo.getSaleAmtTrendComparison(fromDate, toDate, ref up, saleAmt), up);
        }

        /// <summary>Change of purchases against the comparison period (see getSaleTrendPercentage).</summary>
        public string getPurchaseTrendPercentage(DateTime fromDate, DateTime toDate, double purchaseAmt)
        {
            bool up = false;
            return trendText(Repo.getPurchaseAmtTrendComparison(fromDate, toDate, ref up, purchaseAmt), up);
        }

        private static string trendText(double pct, bool up)
        {
            if (pct == 0 || double.IsNaN(pct) || double.IsInfinity(pct)) return "";
            return (up ? "+" : "-") + Math.Abs(pct).ToString("0.##", CultureInfo.InvariantCulture) + "%";
        }

        /// <summary>Items held longest without movement; unmovedItemDays gets the age used.</summary>
        public int getMaxAgeingItems(DateTime fromDate, DateTime toDate, out int unmovedItemDays)
        {
            unmovedItemDays = 0;
            return Repo.getMaxAgeingItems(fromDate, toDate, ref unmovedItemDays);
        }

        public void getSalePurchaseNet(DateTime fromDate, DateTime toDate, ref double netSale, ref double netPurchase) =>
            Repo.getSalePurchaseNet(fromDate, toDate, out netSale, out netPurchase);

        public int getTotalUnmovedItemsFast(DateTime fromDate, DateTime toDate) => Repo.getTotalUnmovedItemsFast(fromDate, toDate);

        public int getTotalItemsCount() => Repo.getTotalItemsCount();

        /// <summary>Lets go of this service's repository (disposing it when it holds resources).</summary>
        public void disposeDashboardRepository()
        {
            (repository as IDisposable)?.Dispose();
            repository = null;
        }
    }
}
