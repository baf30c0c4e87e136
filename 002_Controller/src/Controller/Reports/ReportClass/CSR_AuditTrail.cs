using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Controller.Services;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Audit trail report that hands rows off to an inner report.
    /// </summary>
    public class CSR_AuditTrail : IScreenReport
{
        private RepOptionsDTO repOpt;
        private List<SRFieldInfoDTO> srFields;
        private IScreenReport innerReport;
        /// <summary>
        /// The last report id and operation status are kept so the inner report is built again only
        /// when one of them changes.
        /// </summary>
        private int lastRptID;
        private int lastOperStatus;

        public RepOptionsDTO RepOpt { get { return repOpt; } set { repOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOpt = p_RepOpt; srFields = null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a logged operation: Date1 when, C1 user, I1 operation (1 add, 2
        /// modify, 3 delete), C2 voucher type, C3 voucher no., D1 amount, C4 machine, L1 voucher
        /// code. With details (the options' FullDet) the rows are changed fields, read by the
        /// detail report.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", null, "C2", "C3", "D1", "C4" };
        private static readonly string[] OPERATIONS = { "", "Add", "Modify", "Delete" };

        /// <summary>
        /// The detail report takes over when details are asked for; it is made again only when the
        /// report id or the operation filter changed.
        /// </summary>
        public bool generateReport()
        {
            if (repOpt == null) return false;
            int oper = repOpt.EntryStatus;
            if (repOpt.FullDet && (innerReport == null || lastRptID != repOpt.RepID || lastOperStatus != oper))
                innerReport = new CSR_AuditTrailDet();
            if (!repOpt.FullDet) innerReport = null;
            lastRptID = repOpt.RepID;
            lastOperStatus = oper;
            if (innerReport != null) { innerReport.init(repOpt); return innerReport.generateReport(); }
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (innerReport != null) return innerReport.getFieldsInfo();
            return srFields ?? (srFields = SR.Layout("@Date", "User", "Operation", "Vch. Type", "Vch. No.", "#Amount", "Machine"));
        }

        /// <summary>
        /// With an operation filter (the options' EntryStatus, 0 for all) only those operations
        /// are shown.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            if (innerReport != null) return innerReport.getSRRepData(recordset);
            int op = (int)SR.Lng(recordset, "I1");
            if (lastOperStatus != 0 && op != lastOperStatus) return null;
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[2] = op > 0 && op < OPERATIONS.Length ? OPERATIONS[op] : "";
            return SR.VchRow(recordset, "L1", v, op == 3 ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
    }
}
