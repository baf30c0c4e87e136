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
    /// Bills receivable and payable screen report on a FIFO basis, holding its options, option
    /// value and field list.
    /// </summary>
    public class CSR_BillsRecPayFIFO : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a bill, oldest first within each party: C1 party, C2 bill no.,
        /// Date1 bill date, D1 bill amount, D2 the party's total unadjusted receipts (or payments),
        /// L1 voucher code.
        /// </summary>
        const string SRC_PARTY = "C1", SRC_BILLNO = "C2", SRC_DATE = "Date1", SRC_AMT = "D1", SRC_PARTYRECD = "D2", SRC_VCHCODE = "L1";
        string mCurParty;
        double mCredit, mPartyPending;

        void reset() { mCurParty = null; mCredit = mPartyPending = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Party", "Bill No.", "@Date", "!Days", "#Bill Amount", "#Adjusted", "#Pending", "%Party Pending"));
        }

        /// <summary>
        /// First in, first out: the party's receipts settle its oldest bills first, so a bill stays
        /// pending only for what the receipts left after the bills before it.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            string party = SR.Text(recordset, SRC_PARTY);
            bool newParty = party != mCurParty;
            if (newParty) { mCurParty = party; mCredit = SR.Dbl(recordset, SRC_PARTYRECD); mPartyPending = 0; }
            double amt = SR.Dbl(recordset, SRC_AMT);
            double adjusted = Math.Round(Math.Min(amt, Math.Max(0, mCredit)), 2);
            mCredit = Math.Round(mCredit - adjusted, 2);
            double pending = Math.Round(amt - adjusted, 2);
            mPartyPending = Math.Round(mPartyPending + pending, 2);
            DateTime? date = SR.Date(recordset, SRC_DATE);
            return SR.VchRow(recordset, SRC_VCHCODE, new List<object>
            {
                newParty ? party : "", SR.Text(recordset, SRC_BILLNO), date, SR.Days(SR.AsOn(mRepOptions), date), amt, adjusted, pending, mPartyPending
            });
        }
    } // end public class CSR_BillsRecPayFIFO 
} // end namespace Controller.Reports.ReportClass 
