/*
 * Row for a master in an approval list. Some public properties wrap private fields under different
 * names, and the others are auto-properties with their own hidden storage.
 */
#region

using Domain.Enums;
using System;

#endregion

namespace Controller.DTOs
{
    public class ApprovalMasterRowDTO
    {
        private int _lineId;
        private int _mastId;
        private string _mastName;
        private string _mastType;
        private DateTime? _postedAt;
        private string _postedBy;
        private DateTime? _forwardedAt;
        private string _forwardedBy;
        private DateTime? _rejectAt;
        private string _rejectBy;
        private bool _isalter;

        /// <summary>
        /// MasterCode reads and writes _mastId, so both names refer to one value; setting
        /// MasterCode to 42 makes _mastId 42.
        /// </summary>
        public int MasterCode { get { return _mastId; } set { _mastId = value; } }
        /// <summary>
        /// Auto-property that is separate from the string field _mastType; setting one does not
        /// change the other.
        /// </summary>
        public int MasterTypeInt { get; set; }
        public string MasterName { get { return _mastName; } set { _mastName = value; } }
        public string AddedBy { get { return _postedBy; } set { _postedBy = value; } }
        public string ModifiedBy { get; set; }
        public string RejectedBy { get { return _rejectBy; } set { _rejectBy = value; } }
        public string RejectionReason { get; set; }
        public DateTime? AdditionTime { get { return _postedAt; } set { _postedAt = value; } }
        public DateTime? ModificationTime { get; set; }
        public DateTime? RejectionDateTime { get { return _rejectAt; } set { _rejectAt = value; } }
        /// <summary>
        /// IsRejected is stored apart from RejectedBy and RejectionDateTime, so a row can carry a
        /// rejection time while IsRejected is still false.
        /// </summary>
        public bool IsRejected { get; set; }
    }
}
