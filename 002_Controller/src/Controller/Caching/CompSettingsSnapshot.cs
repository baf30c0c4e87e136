using System;

namespace Controller.Caching.DashboardRefresher
{
    /// <summary>
    /// The CompSettings values the dashboard computation depends on, taken once so a
    /// background computation works on one consistent set.
    /// </summary>
    public class CompSettingsSnapshot
    {
        public DateTime CurFY { get; set; }
        public bool BillByBill { get; set; }
        public bool StockValMCWise { get; set; }
        public int EWayBillAmtType { get; set; }
        public double EWayBillApplicableOnAmt { get; set; }
        public double EWayBillLocalAmt { get; set; }
        public bool EWayBillRequiredInLocal { get; set; }
        public int EWayBillLocalTranApplicableOn { get; set; }
        public double EWayBillApplicableOnLocalDist { get; set; }
        public int CurDecimal { get; set; }
    }
}
