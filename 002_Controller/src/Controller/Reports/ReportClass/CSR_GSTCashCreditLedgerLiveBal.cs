using SR = Controller.Reports.ReportClass.ScreenReportData;
using Controller.DTOs;
using Controller.Services;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GST cash and credit ledger showing live balances.
    /// </summary>
    public class CSR_GSTCashCreditLedgerLiveBal : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;
        List<SRRepDataDTO> mRepData;
        /// <summary>
        /// Separator used between master values.
        /// </summary>
        static readonly string mMastSep = ";";
        /// <summary>
        /// Balance entries are collected here before they are written out.
        /// </summary>
        List<LiveBalanceEntry> maMast = new List<LiveBalanceEntry>();

        string sFrTo;
        private string mSqyBillTable, sTo;
        Func<int, (string, bool)> LedNm; Func<string, string, bool> CheckDbCr;
        Action<string, string> WriteRepHeader;
        Action WriteEmptyRow;
        int lLedSel, mItemCnt;
        /// <summary>
        /// A single balance line; amounts are held as strings, with flags that mark whether it is a
        /// reference or an account.
        /// </summary>
        internal class LiveBalanceEntry
        {
            string RefDt;
            string RefNm, RefBalType, AccNm;
            string CrAmt, DrAmt;
            bool bRef, bAcc;
            long BillId;
        };

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a tax head: C1 head (IGST, CGST, SGST/UTGST, cess), D1 balance in
        /// the cash ledger, D2 in the credit ledger, D3 liability not yet paid.
        /// </summary>
        static readonly string[] SRC = { "C1", "D1", "D2", "D3" };

        void reset() { mRepData = new List<SRRepDataDTO>(); maMast = new List<LiveBalanceEntry>(); mItemCnt = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Tax Head", "#Cash Balance", "#Credit Balance", "#Liability", "#Total Available", "#Short (Pay in Cash)"));
        }

        /// <summary>
        /// What cash and credit together do not cover of the liability is still to be paid.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double avail = Math.Round((double)v[1] + (double)v[2], 2);
            v[4] = avail;
            v[5] = Math.Max(0, Math.Round((double)v[3] - avail, 2));
            mItemCnt++;
            SRRepDataDTO row = SR.Row(v);
            mRepData.Add(row);
            return row;
        }
    } // end public class CSR_GSTCashCreditLedgerLiveBal 
} // end namespace Controller.Reports.ReportClass 
