using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.DTOs;
using Domain.Entities;
using Controller.Services;
using Controller.Helpers;
using Domain.Inx.Wheat.Extensions;
using Domain.Inx.Wheat.Constants;
using Domain.Enums.Constants;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Approval entries report.
    /// </summary>
    public class CSR_ApprovalEntries : IScreenReport
    {
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        private readonly TranServices tranService;
        /// <summary>
        /// Entry in the user list that means no filter by user.
        /// </summary>
        private const string ALL_USERS = "--All Users--";

        public RepOptionsDTO RepOpt { get { return rO; } set { rO = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rO = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return rO != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher awaiting or given approval: Date1 date, C1 voucher type,
        /// C2 voucher no., C3 party, D1 amount, C4 entered by, I1 status (0 pending, 1 approved,
        /// 2 rejected), C5 approved (or rejected) by, L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "C4", null, "C5" };
        private static readonly string[] STATUS = { "Pending", "Approved", "Rejected" };
        private string user;

        private void reset() { user = rO.UserName == null || rO.UserName == ALL_USERS ? "" : rO.UserName.Trim(); }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return srFields ?? (srFields = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Party", "#Amount", "Entered By", "Status", "Approved By"));
        }

        /// <summary>
        /// With a user chosen, only the vouchers that user entered are shown.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if (user.Length > 0 && !string.Equals(((string)v[5]).Trim(), user, StringComparison.OrdinalIgnoreCase)) return null;
            int st = (int)SR.Lng(recordset, "I1");
            v[6] = st >= 0 && st < STATUS.Length ? STATUS[st] : "";
            recGrp++;
            return SR.VchRow(recordset, "L1", v, st == 0 ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
    }
}
