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
        public bool BackDateEntry { get; set; }
        public bool CrLimitForClrCheq { get; set; }
        public int CreditLimit { get; set; }
        public bool DashboardAmountPayable { get; set; }
        public bool DashboardAmountReceivable { get; set; }
        public bool DashboardBankBalance { get; set; }
        public bool DashboardBillPayable { get; set; }
        public bool DashboardBillReceivable { get; set; }
        public bool DashboardCashBalance { get; set; }
        public bool DashboardPayment { get; set; }
        public bool DashboardPurchaseTurnover { get; set; }
        public bool DashboardReceipt { get; set; }
        public bool DashboardSalesTurnover { get; set; }
        public bool DiscChange { get; set; }
        public bool DueBillsForOrder { get; set; }
        public bool InactiveCustomers { get; set; }
        public bool InactiveItems { get; set; }
        public int MinSalePrice { get; set; }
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
        public int SPGreaterThanMRP { get; set; }
        public bool SQListingRights { get; set; }
        public bool SRListingRights { get; set; }
        public bool SalesListingRights { get; set; }
        public bool ShareInv { get; set; }
        public bool ShareReport { get; set; }
        public bool StockLedger { get; set; }
        public bool StockStatus { get; set; }
        public bool TopCustomerlist { get; set; }
        public bool TopItemPurchasebyQty { get; set; }
        public bool TopItemPurchasebyValue { get; set; }
        public bool TopItemSoldbyQty { get; set; }
        public bool TopItemSoldbyValue { get; set; }
        public bool TopSupplierlist { get; set; }
        public bool TrialBalance { get; set; }
    }
}
