/*
 * Records one approval history step: stage number, user name, nullable forwarding time and remark.
 */
#region

using System;

#endregion

namespace Controller.DTOs
{
    public class ApprovalHistDTO
    {
        private int _stage;
        private string _username;
        private DateTime? _forwardedAt;
        private string _remark;
    }
}
