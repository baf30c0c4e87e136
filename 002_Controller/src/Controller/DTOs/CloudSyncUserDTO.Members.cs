using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CloudSyncUserDTO members the program reads and sets.
    /// </summary>
    public partial class CloudSyncUserDTO
    {
        public bool AccDayBook { get; set; }
        public bool AccountLedger { get; set; }
        public object BackDateEntry { get; set; }
        public bool CrLimitForClrCheq { get; set; }
        public int CreditLimit { get; set; }
        public bool DashboardAmountPayable { get; set; }
        public bool DashboardAmountReceivable { get; set; }
        public double DashboardBankBalance { get; set; }
        public bool DashboardBillPayable { get; set; }
        public bool DashboardBillReceivable { get; set; }
        public double DashboardCashBalance { get; set; }
        public bool DashboardPayment { get; set; }
        public bool DashboardPurchaseTurnover { get; set; }
        public bool DashboardReceipt { get; set; }
        public bool DashboardSalesTurnover { get; set; }
        public object DiscChange { get; set; }
        public bool DueBillsForOrder { get; set; }
        public bool InactiveCustomers { get; set; }
        public bool InactiveItems { get; set; }
        public double MinSalePrice { get; set; }
        public int NegativeStock { get; set; }
        public bool OrderProcess { get; set; }
        public bool PDCForCrLimit { get; set; }
        public bool PDCForDueBills { get; set; }
        public bool PRListingRights { get; set; }
        public bool PaymentListingRights { get; set; }
        public int PendingBills { get; set; }
        public bool PriceChange { get; set; }
        public bool PurcListingRights { get; set; }
        public bool ReceiptListingRights { get; set; }
        public bool SOListingRights { get; set; }
        public double SPGreaterThanMRP { get; set; }
        public bool SQListingRights { get; set; }
        public bool SRListingRights { get; set; }
        public bool SalesListingRights { get; set; }
        public object ShareInv { get; set; }
        public object ShareReport { get; set; }
        public bool StockLedger { get; set; }
        public string StockStatus { get; set; }
        public bool TopCustomerlist { get; set; }
        public double TopItemPurchasebyQty { get; set; }
        public double TopItemPurchasebyValue { get; set; }
        public double TopItemSoldbyQty { get; set; }
        public double TopItemSoldbyValue { get; set; }
        public bool TopSupplierlist { get; set; }
        public double TrialBalance { get; set; }
    }
}
