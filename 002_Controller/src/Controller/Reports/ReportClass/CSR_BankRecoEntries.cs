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
    /// Bank reconciliation entries screen report, using a transaction service together with its
    /// options and field list.
    /// </summary>
    public class CSR_BankRecoEntries : IScreenReport
    {
        TranServices mTranServ;
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a bank entry: Date1 date, C1 voucher type, C2 voucher no., C3
        /// account, D1 deposit (debit), D2 withdrawal (credit), C4 cheque no., Date2 date the bank
        /// cleared it (empty while not cleared), L1 voucher code.
        /// </summary>
        const string SRC_CLEARED = "Date2", SRC_VCHCODE = "L1";
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", "C4", "Date2" };
        double mUnrecon;

        void reset() { mUnrecon = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (mFieldList != null) return mFieldList;
            mFieldList = SR.VoucherFields();
            mFieldList.AddRange(SR.Layout("Account", "#Deposit", "#Withdrawal", "Cheque No.", "@Bank Date", "Status", "%Unreconciled"));
            for (int i = 3; i < mFieldList.Count; i++) { mFieldList[i].ColumnID = i + 1; mFieldList[i].Name = "F" + (i + 1); }
            return mFieldList;
        }

        /// <summary>
        /// An entry the bank has not cleared adds to the unreconciled amount (deposits less
        /// withdrawals).
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            bool cleared = SR.Date(recordset, SRC_CLEARED).HasValue;
            if (!cleared) mUnrecon = Math.Round(mUnrecon + (double)vals[4] - (double)vals[5], 2);
            vals[8] = cleared ? "Reconciled" : "Unreconciled";
            vals[9] = mUnrecon;
            return SR.VchRow(recordset, SRC_VCHCODE, vals);
        }
    } // end public class CSR_BankRecoEntries 
} // end namespace Controller.Reports.ReportClass 
