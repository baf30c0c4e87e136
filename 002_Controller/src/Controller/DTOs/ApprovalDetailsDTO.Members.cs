using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ApprovalDetailsDTO members the program reads and sets.
    /// </summary>
    public partial class ApprovalDetailsDTO
    {
        public int ApprovalStatus { get; set; }
        public DateTime ApprovalTime { get; set; }
        public object ApprovedBy { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime ModificationTime { get; set; }
        public string ModifiedBy { get; set; }
        public string RejectedBy { get; set; }
        public int RejectionStatus { get; set; }
        public DateTime RejectionTime { get; set; }
    }
}
