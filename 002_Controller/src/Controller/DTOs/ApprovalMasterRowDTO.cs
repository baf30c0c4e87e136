#region

using Domain.Enums;
using System;

#endregion

namespace Controller.DTOs
{
    /// <summary>
    /// Nullable times distinguish steps not yet reached; _isalter separates an alteration from a
    /// new master.
    /// </summary>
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
    }
}
