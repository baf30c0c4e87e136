using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Account day book screen report, filtered by user and by entry kind.
    /// </summary>
    public class CSR_CL_AccDayBook : IScreenReport
    {
        /// <summary>
        /// The two user labels differ, so a match on one will never equal the other; keep each
        /// where it is used.
        /// </summary>
        const string mcAllUsers = "--All Users--";
        const string mcAll = "All Users";
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        bool bNormalEntry, bPurEntry, bExptEntry, bSaleEntry, bCrDrNoteEntry;
        int iLocDocNo;
        string mLocDocDisplay, sMastUser;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher line: Date1 date, C1 voucher type, C2 voucher no., C3
        /// account, D1 debit, D2 credit, C4 user, I1 entry kind (1 normal, 2 purchase, 3 expense,
        /// 4 sale, 5 credit/debit note), L2 local document no., L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", "C4", "L2" };

        void reset()
        {
            bNormalEntry = mRepOptions.Bool1; bPurEntry = mRepOptions.Bool2; bExptEntry = mRepOptions.Bool3; bSaleEntry = mRepOptions.Bool4; bCrDrNoteEntry = mRepOptions.Bool5;
            if (!(bNormalEntry || bPurEntry || bExptEntry || bSaleEntry || bCrDrNoteEntry)) bNormalEntry = bPurEntry = bExptEntry = bSaleEntry = bCrDrNoteEntry = true;
            sMastUser = mRepOptions.UserName == null || mRepOptions.UserName == mcAllUsers || mRepOptions.UserName == mcAll ? "" : mRepOptions.UserName.Trim();
            iLocDocNo = 0;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Account", "#Debit", "#Credit", "User", "!Local Doc. No."));
        }

        /// <summary>
        /// Only the entry kinds chosen (all when none is) and, with a user chosen, only that
        /// user's entries are shown.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int kind = (int)SR.Lng(recordset, "I1");
            bool[] on = { false, bNormalEntry, bPurEntry, bExptEntry, bSaleEntry, bCrDrNoteEntry };
            if (kind > 0 && kind < on.Length && !on[kind]) return null;
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if (sMastUser.Length > 0 && !string.Equals(((string)v[6]).Trim(), sMastUser, StringComparison.OrdinalIgnoreCase)) return null;
            iLocDocNo++;
            return SR.VchRow(recordset, "L1", v);
        }
    } // end public class CSR_CL_AccDayBook 
} // end namespace Controller.Reports.ReportClass 
