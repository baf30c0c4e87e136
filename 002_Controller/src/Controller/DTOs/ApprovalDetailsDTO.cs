/*
 * Holds the approval state of a record: the current stage with its user and posting time,
 * rejection details, bill, due, tax and advance amounts, and the data of a selective-approval
 * trigger.
 */
#region

using System;

#endregion

namespace Controller.DTOs
{
    public partial class ApprovalDetailsDTO
    {
        private short _stage;
        private string _approvalStageOpsUser;
        /// <summary>
        /// These DateTime fields are not nullable, so an unset time reads DateTime.MinValue rather
        /// than null.
        /// </summary>
        private DateTime _approvalStagePostedAT;
        private string _rejectBy;
        private DateTime _rejectedOn;
        private string _rejectRemark;
        private DateTime _rejectPostedAT;
        private string _remark;
        private DateTime _postedAT;
        private string _rejectStatus;
        private double _billAmount;
        private double _dueAmount;
        private double _amtVariation;
        private double _taxAmount;
        private double _pendingDueAmount;
        private double _advanceAgainst;
        private short _selectiveApprovalTriggerOp;
        private string _selectiveApprovalTriggerOpGuid;
        private DateTime _selectiveApprovalTriggerOn;
        /// <summary>
        /// The payable request ID and row number are short, so the largest value either can hold is
        /// 32,767.
        /// </summary>
        private short _selectivePayableRequestId;
        private short _rowNo;
        private string _cmClosingStatus;
        private DateTime _executedAt;
        private bool _itemInMultipleApprovers;
    }
}
