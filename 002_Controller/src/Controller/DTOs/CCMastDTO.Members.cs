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
        public object ApprovalDetails { get; set; }
        public string BlockedNotes { get; set; }
        public object CCOpBalCol { get; set; }
        public bool ChangeGrpNameInOtherFY { get; set; }
        public bool ChangeNameInOtherFY { get; set; }
        public int Code { get; set; }
        public bool MasterBlocked { get; set; }
        public bool MasterDeactive { get; set; }
        public string MasterSeriesGroup { get; set; }
        public short MasterType { get; set; }
        public string Name { get; set; }
        public System.Collections.Generic.List<CCOpBalDTO> OPBal { get { return opBal; } set { opBal = value; } }
        public string ParentGroup { get; set; }
        public string PrintName { get; set; }
    }
}
