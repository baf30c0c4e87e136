using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The TDSCatMastDTO members the program reads and sets.
    /// </summary>
    public partial class TDSCatMastDTO
    {
        public ApprovalDetailsDTO ApprovalDetails { get { return approvalDetails; } set { approvalDetails = value; } }
        public string BlockedNotes { get; set; }
        public bool MasterBlocked { get; set; }
        public bool MasterDeactive { get; set; }
        public short MasterType { get; set; }
        public string TDSCatName { get; set; }
        public List<TDSCatMastDTO.TDSCategoryDet> TDSCategoryDetails { get; set; }
        public long TDSCode { get; set; }
        public string TDSSecCode { get; set; }
        public DateTime? wefDate { get; set; }
    }
}
