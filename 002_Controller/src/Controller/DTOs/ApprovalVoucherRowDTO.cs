#region

using Domain.Enums;
using System;
using System.Collections.Generic;

#endregion

namespace Controller.DTOs
{
    /// <summary>
    /// Voucher and bill dates are strings while the audit times are nullable DateTime.
    /// </summary>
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
        /// <summary>
        /// Both lists start as null until created.
        /// </summary>
        private List<string> _vchDetails;
        private List<ApprovalAccountLineDTO> _acLine;
        private string _userName;
        private DateTime? _postedAt;
        private string _postedBy;
        private bool _isalter;
    }
}
