using System;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class MasterService
    {
        /// <summary>
        /// Closing stock at the end of financial month monthIndex (1 = the year's first month) by the
        /// gross-profit method: the stock at the start of the year, plus the purchases, less the cost
        /// of the sales (sales less gpRatio per cent) from the year's start to that month's end.
        /// </summary>
        public double getClosingStockWithGPRatio(double gpRatio, int monthIndex)
        {
            var dashboard = ServiceRegistry.Resolve<IDashboardRepository>();
            DateTime fyStart = CompSettings.CurFY;
            DateTime monthEnd = fyStart.AddMonths(Math.Max(1, Math.Min(12, monthIndex))).AddDays(-1);
            double openingStock = dashboard.getClosingStock(fyStart.AddDays(-1));
            double purchases = dashboard.getTotalPurchaseAmt(fyStart, monthEnd);
            double sales = dashboard.getTotalSalesAmt(fyStart, monthEnd);
            return Math.Round(openingStock + purchases - sales * (1 - gpRatio / 100.0), 2);
        }
    }
}
