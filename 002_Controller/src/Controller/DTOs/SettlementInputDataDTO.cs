/*
 * Bundles the inputs for one settlement: the settings object, the creditor and debtor sides,
 * voucher identifiers, limits and mode flags. VchDate is non-nullable, so when unset it reads
 * DateTime.MinValue.
 */
using System;

namespace Controller.DTOs
{
    public class SettlementInputDataDTO
    {
        public SettlementConfigDTO Btn_BillWise { get; set; }
        public double RD_Amt_Rate { get; set; }
        public SettlementDataDTO Creditors { get; set; }
        public SettlementDataDTO Debtors { get; set; }
        public int Days { get; set; }
        public long F_VouNo { get; set; }
        public string F_VouSubTypeCode { get; set; }
        public long F_VouTypeID { get; set; }
        /// <summary>
        /// MaximumAmt and MaximumAmtInBase are separate values, and nothing here keeps them
        /// consistent.
        /// </summary>
        public double MaximumAmt { get; set; }
        public double MaximumAmtInBase { get; set; }
        public int SettlementType { get; set; }
        public bool btnWithoutBill { get; set; }
        public bool EditMode { get; set; }
        public POSVchConfigDTO aguVch { get; set; }
        public bool Bifurcation { get; set; }
        public long BillByBillConfigID { get; set; }
        public long CostcentreID { get; set; }
        public DateTime VchDate { get; set; }
    }
}
