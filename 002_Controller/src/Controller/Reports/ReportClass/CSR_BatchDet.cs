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
    /// Batch detail screen report; it keeps the current column key, ledger name and bill type
    /// between calls.
    /// </summary>
    public class CSR_BatchDet : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;
        string mCurColKey, mLedName;
        int mBillType;
        readonly TranServices mTranServ;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a batch: C1 item, C2 batch no., Date1 manufacturing date, Date2
        /// expiry date, D1 quantity received, D2 quantity issued.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "Date1", "Date2", "D1", "D2" };
        const string SRC_EXPIRY = "Date2";

        void reset() { mCurColKey = null; mLedName = null; mBillType = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Item", "Batch No.", "@Mfg. Date", "@Expiry", "%Received", "%Issued", "%Balance", "!Days to Expiry"));
        }

        /// <summary>
        /// The balance is what was received less issued; the days to expiry count from the report
        /// date (negative once expired). The item is named on its first batch.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            string item = (string)vals[0];
            if (item == mLedName) vals[0] = ""; else mLedName = item;
            vals[6] = Math.Round((double)vals[4] - (double)vals[5], 3);
            DateTime? exp = SR.Date(recordset, SRC_EXPIRY);
            vals[7] = exp.HasValue ? -SR.Days(SR.AsOn(mRepOptions), exp) : 0L;
            return SR.Row(vals);
        }
    } // end public class CSR_BatchDet 
} // end namespace Controller.Reports.ReportClass 
