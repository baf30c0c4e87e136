/*
 * Lists receipt and payment vouchers as a day book, filtered by entry kind (normal, receipt,
 * payment) and by the user who made the entry. reset reads the options into switches when init is
 * given options. A row that fails a filter comes back as null instead of a row. The layout is
 * cached until init.
 */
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
    public class CSR_CL_PayDayBook : IScreenReport
    {
        const string mcAllUsers = "--All Users--";
        const string mcAll = "All Users";
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        bool bNormalEntry, bReceiptEntry, bPaymentEntry;
        int iLocDocNo;
        string mLocDocDisplay, sMastUser;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a payment or receipt: Date1 date, C1 voucher type, C2 voucher no.,
        /// C3 account, D1 receipt, D2 payment, C4 user, I1 entry kind (1 normal, 2 receipt, 3
        /// payment), L2 local document no., L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", "C4", "L2" };

        void reset()
        {
            bNormalEntry = mRepOptions.Bool1; bReceiptEntry = mRepOptions.Bool2; bPaymentEntry = mRepOptions.Bool3;
            // Choosing none of the three kinds turns all three on.
            if (!(bNormalEntry || bReceiptEntry || bPaymentEntry)) bNormalEntry = bReceiptEntry = bPaymentEntry = true;
            // No name, or either of the two all-users texts, means no user filter.
            sMastUser = mRepOptions.UserName == null || mRepOptions.UserName == mcAllUsers || mRepOptions.UserName == mcAll ? "" : mRepOptions.UserName.Trim();
            iLocDocNo = 0;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Account", "#Receipt", "#Payment", "User", "!Local Doc. No."));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            int kind = (int)SR.Lng(recordset, "I1");
            bool[] on = { false, bNormalEntry, bReceiptEntry, bPaymentEntry };
            // Kinds outside 1 to 3, including 0, skip this test and are kept.
            if (kind > 0 && kind < on.Length && !on[kind]) return null;
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // v[6] is the user. It is compared trimmed and without regard to case against the
            // chosen name.
            if (sMastUser.Length > 0 && !string.Equals(((string)v[6]).Trim(), sMastUser, StringComparison.OrdinalIgnoreCase)) return null;
            iLocDocNo++;
            // The row is linked to the voucher code in L1 rather than to any visible column.
            return SR.VchRow(recordset, "L1", v);
        }
    } // end public class CSR_CL_PayDayBook 
} // end namespace Controller.Reports.ReportClass 
