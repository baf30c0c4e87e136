using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    /// <summary>
    /// DashboardService for the screens: each member goes to the IDashboardRepository registered in ServiceRegistry
    /// (looked up on first use, so a screen can create the service before a company is open).
    /// </summary>
    public partial class DashboardService
    {
        private IDashboardRepository repository;

        public DashboardService()
        {
        }

        public DashboardService(IDashboardRepository repository)
        {
            this.repository = repository;
        }

        private IDashboardRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<IDashboardRepository>());

        public void setPrivateFields() => Repo.setPrivateFields();
        public double getTotalPurchaseAmt(DateTime fromDate, DateTime toDate) => Repo.getTotalPurchaseAmt(fromDate, toDate);
        public double getClosingBalanceOfCashAccounts(DateTime asAtDate) => Repo.getClosingBalanceOfCashAccounts(asAtDate);
        public double getClosingBalanceOfBankAccounts(DateTime asAtDate) => Repo.getClosingBalanceOfBankAccounts(asAtDate);
        public Domain.DTOs.ReceivablesPayablesDTO getReceivablesAndPayables(DateTime fromDate, DateTime toDate) => Repo.getReceivablesAndPayables(fromDate, toDate);
        public int getTotalUnmovedItems(DateTime fromDate, DateTime toDate) => Repo.getTotalUnmovedItems(fromDate, toDate);
        public int getTotalItemBelowMinQty(DateTime asAtDate) => Repo.getTotalItemBelowMinQty(asAtDate);
        public int getPendingOrder(DateTime fromDate, DateTime toDate, bool presentYear) => Repo.getPendingOrder(fromDate, toDate, presentYear);
        public void getPendingOrdersBoth(DateTime fromDate, DateTime toDate, out int presentCount, out int prevCount) => Repo.getPendingOrdersBoth(fromDate, toDate, out presentCount, out prevCount);
        public int getPendingChallans(DateTime fromDate, DateTime toDate, bool presentYear) => Repo.getPendingChallans(fromDate, toDate, presentYear);
        public void getPendingChallansBoth(DateTime fromDate, DateTime toDate, out int presentCount, out int prevCount) => Repo.getPendingChallansBoth(fromDate, toDate, out presentCount, out prevCount);
        public List<int> getVchSeriesCodeListBasedOnVsGrp(int vsGrpCode) => Repo.getVchSeriesCodeListBasedOnVsGrp(vsGrpCode);
        public DateTime getOldestTran3Date() => Repo.getOldestTran3Date();
        public int getEwayBillCount(DateTime fromDate, DateTime toDate) => Repo.getEwayBillCount(fromDate, toDate);
        public int getEinvoiceCount(DateTime fromDate, DateTime toDate) => Repo.getEinvoiceCount(fromDate, toDate);
        public bool showDataDashboard() => Repo.showDataDashboard();
        public void releaseInMemoryStore() => Repo.releaseInMemoryStore();
    }
}
