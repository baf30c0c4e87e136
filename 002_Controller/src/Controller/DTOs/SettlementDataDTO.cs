/*
 * Describes one side of a settlement: amounts as doubles, identifying longs, reference text, a
 * list of SettlementDetail rows and a POS voucher config. SettlementInputDataDTO holds one
 * instance for creditors and one for debtors.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public class SettlementDataDTO
    {
        /// <summary>
        /// Not initialised, so it is null until assigned. Any code adding details must create the
        /// list first.
        /// </summary>
        public List<SettlementDetail> AdjustmentDetails { get; set; }
        public POSVchConfigDTO AguVchConfig { get; set; }
        public double AmtFromOnAccount { get; set; }
        public double AmtInBase { get; set; }
        public double AmtInLocal { get; set; }
        public double CashAmt { get; set; }
        public double OutstandingFromOnBalAmt { get; set; }
        public string BalOrRef { get; set; }
        public string Bal_RefTypeDesc { get; set; }
        public string LedgerType { get; set; }
        public string LedSubType { get; set; }
        public string UnsettledOnRef { get; set; }
        public double RDAmt { get; set; }
        public double RDAmtInBase { get; set; }
        public double RDAmtInLocal { get; set; }
        public long AccountID { get; set; }
        public long CostCentreID { get; set; }
        public long F_BillByBillConfigID { get; set; }
        public long LedgerID { get; set; }
        public long RealACID { get; set; }
        public long VchId { get; set; }
        public string VchTypeCode { get; set; }
        public string VouNo { get; set; }
        public string RefNo { get; set; }
        /// <summary>
        /// RefDate is a string, not a DateTime, so no date format is checked here.
        /// </summary>
        public string RefDate { get; set; }
        public string Narration { get; set; }
    }

    public class SettlementDetail
    {
        public string Bal_Ref { get; set; }
        public double Amount { get; set; }
        public string Gst { get; set; }
    }
}
