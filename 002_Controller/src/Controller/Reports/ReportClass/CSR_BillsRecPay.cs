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
    /// Bills receivable and payable screen report, using a transaction service together with its
    /// options and field list.
    /// </summary>
    public class CSR_BillsRecPay : IScreenReport
    {
        readonly TranServices mTranServ;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a pending bill, party by party: C1 party, C2 bill no., Date1 bill
        /// date, Date2 due date, D1 bill amount, D2 amount pending, L1 voucher code.
        /// </summary>
        const string SRC_PARTY = "C1", SRC_BILLNO = "C2", SRC_DATE = "Date1", SRC_DUEDATE = "Date2", SRC_AMT = "D1", SRC_PENDING = "D2", SRC_VCHCODE = "L1";
        string mCurParty;
        double mPartyPending;

        void reset() { mCurParty = null; mPartyPending = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Party", "Bill No.", "@Date", "@Due Date", "#Bill Amount", "#Pending", "!Overdue Days", "%Party Pending"));
        }

        /// <summary>
        /// The party is named on its first bill only; the party's pending amount runs over its
        /// bills, and the overdue days count from the due date to the report date.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            string party = SR.Text(recordset, SRC_PARTY);
            bool newParty = party != mCurParty;
            if (newParty) { mCurParty = party; mPartyPending = 0; }
            double pending = SR.Dbl(recordset, SRC_PENDING);
            mPartyPending = Math.Round(mPartyPending + pending, 2);
            DateTime? due = SR.Date(recordset, SRC_DUEDATE) ?? SR.Date(recordset, SRC_DATE);
            long overdue = Math.Max(0, SR.Days(SR.AsOn(mRepOptions), due));
            return SR.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                newParty ? party : "", SR.Text(recordset, SRC_BILLNO), SR.Date(recordset, SRC_DATE), SR.Date(recordset, SRC_DUEDATE),
                SR.Dbl(recordset, SRC_AMT), pending, overdue, mPartyPending
            });
        }
    } // end public class CSR_BillsRecPay 
} // end namespace Controller.Reports.ReportClass 
