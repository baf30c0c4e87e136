using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CCMastDTO members the program reads and sets.
    /// </summary>
    public partial class CCMastDTO
    {
        public AddressDTO Address { get { return address; } set { address = value; } }
        public string Alias { get; set; }
        public ApprovalDetailsDTO ApprovalDetails { get; set; }
        public string BlockedNotes { get; set; }
        /// <summary>Branch-wise opening balances of the cost centre (the record's OPBAL list).</summary>
        public List<CCOpBalDTO> CCOpBalCol { get { return opBal; } set { opBal = value; } }
        public bool ChangeGrpNameInOtherFY { get; set; }
        public bool ChangeNameInOtherFY { get; set; }
        public int Code { get; set; }
        public bool MasterBlocked { get; set; }
        public bool MasterDeactive { get; set; }
        public string MasterSeriesGroup { get; set; }
        public short MasterType { get; set; }
        public string Name { get; set; }
        /// <summary>Opening balance of the cost centre, signed (Cr positive).</summary>
        public double OPBal { get; set; }
        public string ParentGroup { get; set; }
        public string PrintName { get; set; }
    }
}
