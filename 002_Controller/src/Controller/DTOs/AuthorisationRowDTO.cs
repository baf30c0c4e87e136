/*
 * Describes one authorisation rule row through public fields: serial number, type codes, a voucher
 * series, the users it covers, permission flags, and optional selective-approval trigger data.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Management.Instrumentation;

#endregion

namespace Controller.DTOs
{
    public class AuthorisationRowDTO
    {
        public int SrNo;
        public int Type;
        public int MasterType;
        public long VchSeriesCode;
        public List<string> Users;
        public bool RestrictPrintEmailSMS;
        public bool PostVoucher;
        public bool ShowMastersInList;
        public bool SelectiveApproval;
        public SelectiveApprovalTriggerDTO SelectiveApprovalData;
        public bool CanNotChangeInfo;
    }
}
