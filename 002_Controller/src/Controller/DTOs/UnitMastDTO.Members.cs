using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The UnitMastDTO members the program reads and sets.
    /// </summary>
    public partial class UnitMastDTO
    {
        public string Alias { get; set; }
        public ApprovalDetailsDTO ApprovalDetails { get { return approvalDetails; } set { approvalDetails = value; } }
        public int Code { get; set; }
        public short MasterType { get; set; }
        public string Name { get; set; }
        public string PrintName { get; set; }
        public string UQC { get; set; }
        public string UQCEInvoice { get; set; }
        public string UQCEWayBill { get; set; }
    }
}
