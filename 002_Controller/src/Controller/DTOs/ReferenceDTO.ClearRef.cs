using System;

namespace Controller.DTOs
{
    /// <summary>
    /// Reference members the bill-reference clearing and cancelling screens write into a cleared
    /// reference line (ClearBillRefViewModel, FrmCancelRefViewModel).
    /// </summary>
    public partial class ReferenceDTO
    {
        public int tmpExeCode { get; set; }
        public int BrokerCode { get; set; }
        public DateTime MfgDate { get; set; }
        public double SalePrice { get; set; }
        public double MRP { get; set; }
        public int TranType { get; set; }
        public int NewRefVchType { get; set; }
        public int ApprovalStatus { get; set; }
        public int tmpBranchCode { get; set; }
    }
}
