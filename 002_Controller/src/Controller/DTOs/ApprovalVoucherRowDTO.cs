/*
 * Row describing a voucher in an approval list, with its account lines and detail text. Several
 * properties map onto differently named fields, such as Particulars onto _mastName and
 * ShortNarration onto _remark, while VchDate, VchNo, VchSeries and others are independent
 * auto-properties.
 */
#region

using Domain.Enums;
using System;
using System.Collections.Generic;

#endregion

namespace Controller.DTOs
{
    public class ApprovalVoucherRowDTO
    {
        private int _vchId;
        private int _lineId;
        private DateTime? _forwardedAt;
        private string _forwardedBy;
        private string _remark;
        private int _mastId;
        private string _vchType;
        private string _mastName;
        private double _amount;
        private string _vchDate;
        private string _billDate;
        private DateTime? _rejectAt;
        private string _rejectBy;
        private DateTime? _lastModifiedAt;
        private List<string> _vchDetails;
        private List<ApprovalAccountLineDTO> _acLine;
        private string _userName;
        private DateTime? _postedAt;
        private string _postedBy;
        private bool _isalter;

        public int VchCode { get { return _vchId; } set { _vchId = value; } }
        public int VchTypeInt { get; set; }
        public int VchSeriesCode { get; set; }
        /// <summary>
        /// VchDate is a DateTime? auto-property, separate from the string field _vchDate, so
        /// setting one leaves the other unchanged.
        /// </summary>
        public DateTime? VchDate { get; set; }
        public string VchType { get { return _vchType; } set { _vchType = value; } }
        public string VchSeries { get; set; }
        public string VchNo { get; set; }
        /// <summary>
        /// Particulars and ShortNarration store into _mastName and _remark, so code in this class
        /// that reads those fields sees the same values.
        /// </summary>
        public string Particulars { get { return _mastName; } set { _mastName = value; } }
        public string ShortNarration { get { return _remark; } set { _remark = value; } }
        public string AddedBy { get { return _postedBy; } set { _postedBy = value; } }
        public string ModifiedBy { get; set; }
        public string RejectedBy { get { return _rejectBy; } set { _rejectBy = value; } }
        public string RejectionReason { get; set; }
        public double Amount { get { return _amount; } set { _amount = value; } }
        public DateTime? AdditionTime { get { return _postedAt; } set { _postedAt = value; } }
        /// <summary>
        /// ModificationTime shares storage with _lastModifiedAt, unlike ApprovalMasterRowDTO where
        /// it is an auto-property.
        /// </summary>
        public DateTime? ModificationTime { get { return _lastModifiedAt; } set { _lastModifiedAt = value; } }
        public DateTime? RejectionDateTime { get { return _rejectAt; } set { _rejectAt = value; } }
        public bool IsRejected { get; set; }
        /// <summary>
        /// Returns and stores the list reference itself, so a caller that adds to the returned list
        /// changes this row's lines.
        /// </summary>
        public List<ApprovalAccountLineDTO> AccountLines { get { return _acLine; } set { _acLine = value; } }
        /// <summary>
        /// The setter copies the sequence into a new List&lt;string&gt;, so assigning a two-string
        /// array stores a fresh two-item list and later edits to the array do not reach this row;
        /// null stays null. The getter hands back the stored list typed as
        /// IEnumerable&lt;string&gt;.
        /// </summary>
        public IEnumerable<string> DetailLines { get { return _vchDetails; } set { _vchDetails = value == null ? null : new List<string>(value); } }
    }
}
