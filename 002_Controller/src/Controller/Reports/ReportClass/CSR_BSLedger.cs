using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Balance sheet ledger report.
    /// </summary>
    public class CSR_BSLedger : IScreenReport
    {
        private RepOptionsDTO rOpt;
        private int grpCount;
        private List<SRFieldInfoDTO> srFields;
        /// <summary>
        /// Group references that are currently expanded.
        /// </summary>
        private readonly List<int> expndLvlRefs;
        private bool isOpeningNeeded;
        /// <summary>
        /// Each entry pairs a parent group reference with a group name.
        /// </summary>
        private static readonly (int parentGrpRef, string gName)[] formattedAccounts;
        private HashSet<int> finalGOR;

        public RepOptionsDTO RepOpt { get { return rOpt; } set { rOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rOpt = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return rOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: I1 its level below the balance sheet head (0 the head), I2
        /// = 1 for a group and 0 for an account, C1 name, D1 closing balance (debit positive), L1
        /// the group's code.
        /// </summary>
        private const string SRC_LEVEL = "I1", SRC_ISGROUP = "I2", SRC_NAME = "C1", SRC_AMT = "D1", SRC_CODE = "L1";

        private void reset() { grpCount = 0; finalGOR = new HashSet<int>(); }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return srFields ?? (srFields = SR.Layout("Particulars", "%Account Balance", "%Group Total", "Dr/Cr"));
        }

        /// <summary>
        /// Names are indented by level; a group shows its total in its own column and in bold.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int level = (int)SR.Lng(recordset, SRC_LEVEL);
            bool isGroup = SR.Lng(recordset, SRC_ISGROUP) == 1;
            double amt = SR.Dbl(recordset, SRC_AMT);
            string name = new string(' ', Math.Max(0, level) * 3) + SR.Text(recordset, SRC_NAME);
            if (isGroup) { grpCount++; finalGOR.Add((int)SR.Lng(recordset, SRC_CODE)); }
            return SR.Row(new List<object> { name, isGroup ? null : (object)Math.Abs(amt), isGroup ? (object)Math.Abs(amt) : null, SR.DrCr(amt) },
                isGroup ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
    }
}
