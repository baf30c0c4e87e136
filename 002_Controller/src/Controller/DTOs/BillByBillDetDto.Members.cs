using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BillByBillDetDto members the program reads and sets.
    /// </summary>
    public partial class BillByBillDetDto
    {
        public string BranchName { get; set; }
        public DateTime Date { get; set; }
        public DateTime DueDate { get; set; }
        public int Method { get; set; }
        public DateTime MfgDate { get; set; }
        public string RefGroup { get; set; }
        public string RefNarration { get; set; }
        public string RefNo { get; set; }
        public string SrNo { get; set; }
        public double Value1 { get; set; }
        public int VchType { get; set; }
        public int tmpBranchCode { get; set; }
        public string tmpBrokerName { get; set; }
        public int tmpRecType { get; set; }
    }
}
