using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MCMastDTO members the program reads and sets.
    /// </summary>
    public partial class MCMastDTO
    {
        public bool AccInSTkTfr { get; set; }
        public string AccNameAffectedBYMC { get; set; }
        public AddressDTO Address { get { return address; } set { address = value; } }
        public string Alias { get { return alias; } set { alias = value; } }
        public ApprovalDetailsDTO ApprovalDetails { get { return approvalDetails; } set { approvalDetails = value; } }
        public bool ChangeGrpNameInOtherFY { get; set; }
        public int Code { get { return code; } set { code = value; } }
        public bool MasterBlocked { get; set; }
        public bool MasterDeactive { get; set; }
        public string MasterSeriesGroup { get; set; }
        public short MasterType { get { return masterType; } set { masterType = value; } }
        public string Name { get { return name; } set { name = value; } }
        public string ParentGroup { get; set; }
        public string PrintName { get { return printName; } set { printName = value; } }
        public string PurchaseAccount { get { return purchaseAccount; } set { purchaseAccount = value; } }
        public string SalesAccount { get { return salesAccount; } set { salesAccount = value; } }
        public string StockAccount { get { return stockAccount; } set { stockAccount = value; } }
        public bool StockBelongsToYou { get; set; }
    }
}
