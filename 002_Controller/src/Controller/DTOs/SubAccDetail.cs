/*
 * Holds one sub-account line: a date, master and sub-account identifiers, double amounts,
 * cost-centre and party data, and a customer record. AccDate is non-nullable, so when unset it
 * reads DateTime.MinValue.
 */
using System;

namespace Controller.DTOs
{
    public partial class SubAccDetail
    {
        public DateTime AccDate { get; set; }
        public int AccMasterID { get; set; }
        public string AccMasterName { get; set; }
        public int AccSubCode { get; set; }
        public string AccSubName { get; set; }
        public int AccSubType { get; set; }
        public double AgencyCommission { get; set; }
        public double Amount { get; set; }
        public double AmtInBase { get; set; }
        public string ApproxTime { get; set; }
        public double AmtInLocalCurr { get; set; }
        public long AssUnitId { get; set; }
        /// <summary>
        /// BalOrRef is an int here, whereas ShortMasterDTO and SettlementDataDTO hold BalOrRef as a
        /// string.
        /// </summary>
        public int BalOrRef { get; set; }
        /// <summary>
        /// CanpostExpInLocCost is a bool, while CanPostExpenses below is an int.
        /// </summary>
        public bool CanpostExpInLocCost { get; set; }
        public int CanPostExpenses { get; set; }
        public bool ForeignCurrency { get; set; }
        public string CentreCode { get; set; }
        public int CostCentreID { get; set; }
        public long F_MachineConfigID { get; set; }
        public long F_VoucherNo { get; set; }
        public AccountDTO CustomerRec { get; set; }
        public double DcurValue { get; set; }
        public string PartyCode { get; set; }
        public bool PartyRefDefined { get; set; }
        public string RefType { get; set; }
    }
}
